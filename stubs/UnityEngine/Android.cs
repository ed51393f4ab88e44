// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: the Android Java bridge. There is
// no Java machine here: classes and objects are names, calls change nothing and answer false or zero.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A JNI call argument.
    /// </summary>
    public struct jvalue
    {
        public long j;
        public float f;
        public IntPtr l;
    }

    /// <summary>
    /// A Java object, known only by its class name.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        protected string mClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            mClassName = className;
        }

        /// <summary>
        /// A static field: an object of the field's name, or the type's default for a value.
        /// </summary>
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (typeof(FieldType) == typeof(AndroidJavaObject))
            {
                return (FieldType)(object)new AndroidJavaObject(mClassName + "." + fieldName);
            }
            return default(FieldType);
        }

        public IntPtr GetRawObject()
        {
            return IntPtr.Zero;
        }

        public IntPtr GetRawClass()
        {
            return IntPtr.Zero;
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr NewStringUTF(string bytes)
        {
            return IntPtr.Zero;
        }

        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
        }

        public static bool CallBooleanMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return false;
        }

        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return IntPtr.Zero;
        }

        public static IntPtr GetObjectClass(IntPtr obj)
        {
            return IntPtr.Zero;
        }

        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            return IntPtr.Zero;
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            return IntPtr.Zero;
        }

        public static IntPtr ConvertToJNIArray(Array array)
        {
            return IntPtr.Zero;
        }
    }
}
