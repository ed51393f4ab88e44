// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: MonoBehaviour with its life calls
// found by reflection, coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A script component. Its private Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable,
    /// OnDestroy, OnApplicationPause/Focus/Quit are found by name and called by the frame loop.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mStarted;
        internal bool mEnableCalled;
        internal bool mOnDestroyCalled;
        internal Action mUpdate;
        internal Action mLateUpdate;
        internal Action mFixedUpdate;
        internal bool mCallbacksBound;

        internal void BindCallbacks()
        {
            if (mCallbacksBound)
            {
                return;
            }
            mCallbacksBound = true;
            mUpdate = Messages.Bind(this, "Update");
            mLateUpdate = Messages.Bind(this, "LateUpdate");
            mFixedUpdate = Messages.Bind(this, "FixedUpdate");
        }

        internal void CallAwake()
        {
            if (mAwoken)
            {
                return;
            }
            mAwoken = true;
            BindCallbacks();
            Messages.Call(this, "Awake", null);
        }

        internal void CallEnable()
        {
            if (mEnableCalled)
            {
                return;
            }
            mEnableCalled = true;
            Messages.Call(this, "OnEnable", null);
        }

        internal void CallDisable()
        {
            if (!mEnableCalled)
            {
                return;
            }
            mEnableCalled = false;
            Messages.Call(this, "OnDisable", null);
        }

        /// <summary>
        /// Runs Start once; a Start that returns IEnumerator runs as a coroutine, as in Unity.
        /// </summary>
        internal void CallStart()
        {
            if (mStarted)
            {
                return;
            }
            mStarted = true;
            MethodInfo m = Messages.Find(GetType(), "Start", 0);
            if (m == null)
            {
                return;
            }
            object result = Messages.Invoke(this, m, null);
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
            {
                StartCoroutine(routine);
            }
        }

        /// <summary>
        /// Starts a coroutine: runs it at once up to its first yield, then the frame loop resumes it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (mGameObject == null || !mGameObject.activeInHierarchy || mDestroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                Coroutines.Stop(routine);
            }
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }
    }

    /// <summary>
    /// Base of what a coroutine may yield to wait.
    /// </summary>
    public class YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine; yielding it waits until it ends.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal bool mDone;
        internal int mWaitFrame;
        internal float mWaitUntil = -1f;
        internal bool mWaitEndOfFrame;
        internal Coroutine mWaitCoroutine;
        internal AsyncOperation mWaitOperation;

        internal Coroutine()
        {
        }
    }

    /// <summary>
    /// Waits the given seconds of scaled game time.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    /// <summary>
    /// Waits until the end of the current frame, after LateUpdate.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A yield that waits as long as keepWaiting is true, asked once a frame.
    /// </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// Work that finishes later; yielding it waits until isDone. The engine's own ones are done at once.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool mIsDone = true;

        public bool isDone { get { return mIsDone; } }
    }

    /// <summary>
    /// Finds and calls a script's messages (Update, Awake, ...) by name, private ones too, as Unity does.
    /// An exception thrown by one is logged as Unity logs it, and the frame goes on.
    /// </summary>
    internal static class Messages
    {
        private static readonly Dictionary<string, MethodInfo> sCache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int paramCount)
        {
            string key = type.AssemblyQualifiedName + "|" + name + "|" + paramCount;
            MethodInfo found;
            if (sCache.TryGetValue(key, out found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            sCache[key] = found;
            return found;
        }

        internal static Action Bind(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m == null)
            {
                return null;
            }
            return () => Invoke(target, m, null);
        }

        /// <summary>
        /// Calls the method with no argument, or with the value when it takes one; false when there is none.
        /// </summary>
        internal static bool Call(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name, 1);
            if (m != null && (value != null || !m.GetParameters()[0].ParameterType.IsValueType))
            {
                Invoke(target, m, new object[] { value });
                return true;
            }
            m = Find(target.GetType(), name, 0);
            if (m != null)
            {
                Invoke(target, m, null);
                return true;
            }
            return false;
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }
}
