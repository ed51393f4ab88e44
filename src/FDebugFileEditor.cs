/*
 * Calls the Java method EditUserConfig on the current Android activity through JNI, passing
 * filename and saveMethod as Java strings and discarding the result.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Xml.Serialization;

public class FDebugFileEditor {
    public FDebugFileEditor()
    {}


    public static void Show(string filename, string saveMethod=null, string cancelMethod=null)
    {
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
    
        // The JNI signature takes two java.lang.String arguments and returns java.lang.Boolean, so
        // it must match the Java method exactly for the lookup to find it.
        IntPtr javaMethod = AndroidJNIHelper.GetMethodID(activity.GetRawClass(), "EditUserConfig", "(Ljava/lang/String;Ljava/lang/String;)Ljava/lang/Boolean;");
    
        jvalue[] methodArgs = new jvalue[2];
    
        methodArgs[0].l = AndroidJNI.NewStringUTF(filename);
        methodArgs[1].l = AndroidJNI.NewStringUTF(saveMethod);
        AndroidJNI.CallObjectMethod(activity.GetRawObject(), javaMethod, methodArgs);
    }
}
