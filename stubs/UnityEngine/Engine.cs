// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: the engine's inside, that is the
// scene's objects, the frame loop (Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame,
// destroy), the activation rules and coroutines. Not Unity API; EngineHost.cs is its public door.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The scene and the frame loop.
    /// </summary>
    internal static class Engine
    {
        private struct DestroyEntry
        {
            public Object Target;
            public float Time;
        }

        private static readonly List<GameObject> sObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        private static readonly List<DestroyEntry> sDestroyQueue = new List<DestroyEntry>();
        private static bool sQuitHandled;

        internal static bool sQuitRequested;

        internal static void RegisterObject(GameObject go)
        {
            sObjects.Add(go);
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            sBehaviours.Add(mb);
        }

        internal static List<GameObject> SceneGameObjects()
        {
            return new List<GameObject>(sObjects);
        }

        /// <summary>
        /// Every live scene GameObject and component; the inactive ones only when asked.
        /// </summary>
        internal static List<Object> AllSceneObjects(bool includeInactive)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in sObjects)
            {
                if (go.mDestroyed || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                result.Add(go);
                foreach (Component c in go.mComponents)
                {
                    Behaviour b = c as Behaviour;
                    if (includeInactive || b == null || b.mEnabled)
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The tree under go has just become active: Awake, then OnEnable, object by object.
        /// </summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                if (!go.activeInHierarchy || go.mDestroyed)
                {
                    return;
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.mDestroyed)
                    {
                        continue;
                    }
                    mb.CallAwake();
                    if (mb.mEnabled && !mb.mDestroyed && go.activeInHierarchy)
                    {
                        mb.CallEnable();
                    }
                }
                else
                {
                    ComponentActivated(c);
                }
            }
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                if (child.mGameObject.mActiveSelf && go.activeInHierarchy)
                {
                    Activate(child.mGameObject);
                }
            }
        }

        /// <summary>
        /// The tree under go has just become inactive: OnDisable, and its coroutines end.
        /// </summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    mb.CallDisable();
                    Coroutines.StopAll(mb);
                }
            }
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                if (child.mGameObject.mActiveSelf)
                {
                    Deactivate(child.mGameObject);
                }
            }
        }

        /// <summary>
        /// A built-in component woke up in an active object (a VideoPlayer set to play on awake starts).
        /// </summary>
        internal static void ComponentActivated(Component c)
        {
            UnityEngine.Video.VideoPlayer vp = c as UnityEngine.Video.VideoPlayer;
            if (vp != null && vp.playOnAwake && vp.clip != null)
            {
                vp.Play();
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            obj.mDestroyQueued = true;
            DestroyEntry e;
            e.Target = obj;
            e.Time = UnityEngine.Time.time + Math.Max(0f, delay);
            sDestroyQueue.Add(e);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.mDestroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
            {
                DestroyGameObject(go);
            }
            else if (c != null)
            {
                if (c is Transform)
                {
                    // Destroying a Transform is ignored here without any message. Unity also
                    // refuses it, but logs an error.
                    return;
                }
                bool active = c.mGameObject != null && c.mGameObject.activeInHierarchy;
                DestroyComponent(c, active);
                if (c.mGameObject != null)
                {
                    c.mGameObject.mComponents.Remove(c);
                }
            }
            else
            {
                obj.mDestroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                DestroyGameObject(child.mGameObject);
            }
            foreach (Component c in go.mComponents.ToArray())
            {
                DestroyComponent(c, active);
            }
            Transform parent = go.transform.mParent;
            if (parent != null)
            {
                parent.mChildren.Remove(go.transform);
            }
            go.mDestroyed = true;
            sObjects.Remove(go);
        }

        private static void DestroyComponent(Component c, bool active)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb.mDestroyed && !mb.mOnDestroyCalled)
            {
                mb.mOnDestroyCalled = true;
                if (active)
                {
                    mb.CallDisable();
                }
                Coroutines.StopAll(mb);
                if (mb.mAwoken)
                {
                    Messages.Call(mb, "OnDestroy", null);
                }
            }
            c.mDestroyed = true;
        }

        private static bool Runs(MonoBehaviour mb)
        {
            return !mb.mDestroyed && mb.mStarted && mb.mEnabled && mb.mGameObject != null && mb.mGameObject.activeInHierarchy;
        }

        private static void StartPass()
        {
            foreach (MonoBehaviour mb in sBehaviours.ToArray())
            {
                if (!mb.mStarted && mb.mAwoken && !mb.mDestroyed && mb.isActiveAndEnabled)
                {
                    mb.CallStart();
                }
            }
        }

        private static void UpdatePass(int which)
        {
            foreach (MonoBehaviour mb in sBehaviours.ToArray())
            {
                if (!Runs(mb))
                {
                    continue;
                }
                Action a = which == 0 ? mb.mFixedUpdate : (which == 1 ? mb.mUpdate : mb.mLateUpdate);
                if (a != null)
                {
                    a();
                }
            }
        }

        private static void DestroyPass()
        {
            DestroyEntry[] due = sDestroyQueue.FindAll(e => e.Time <= UnityEngine.Time.time).ToArray();
            sDestroyQueue.RemoveAll(e => e.Time <= UnityEngine.Time.time);
            foreach (DestroyEntry e in due)
            {
                DestroyNow(e.Target);
            }
        }

        /// <summary>
        /// Sends OnApplicationPause, OnApplicationFocus or OnApplicationQuit to every script that is running.
        /// </summary>
        internal static void Broadcast(string message, object value)
        {
            foreach (MonoBehaviour mb in sBehaviours.ToArray())
            {
                if (!mb.mDestroyed && mb.mAwoken && mb.isActiveAndEnabled)
                {
                    Messages.Call(mb, message, value);
                }
            }
        }

        /// <summary>
        /// One frame of the given length in seconds.
        /// </summary>
        internal static void RunFrame(float seconds)
        {
            UnityEngine.Time.BeginFrame(seconds);
            Input.BeginFrame();
            StartPass();
            float step = UnityEngine.Time.fixedDeltaTime;
            int steps = 0;
            while (step > 0f && UnityEngine.Time.sFixedTime + step <= UnityEngine.Time.time + 1e-5f && steps < 50)
            {
                UnityEngine.Time.sFixedTime += step;
                UnityEngine.Time.sInFixedStep = true;
                UpdatePass(0);
                UnityEngine.Time.sInFixedStep = false;
                steps++;
            }
            // After 50 fixed steps, the time still owed is dropped here. Unity limits this
            // catch-up by Time.maximumDeltaTime, not by a count of steps.
            if (steps == 50)
            {
                UnityEngine.Time.sFixedTime = UnityEngine.Time.time;
            }
            StartPass();
            UpdatePass(1);
            Coroutines.FramePass();
            StartPass();
            UpdatePass(2);
            Coroutines.EndOfFramePass();
            DestroyPass();
            if (sQuitRequested && !sQuitHandled)
            {
                sQuitHandled = true;
                Broadcast("OnApplicationQuit", null);
            }
            Input.EndFrame();
            sBehaviours.RemoveAll(mb => mb.mDestroyed);
        }
    }

    /// <summary>
    /// The running coroutines and how each waits.
    /// </summary>
    internal static class Coroutines
    {
        private static readonly List<Coroutine> sRunning = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.mOwner = owner;
            c.mStack.Push(routine);
            sRunning.Add(c);
            Step(c);
            return c;
        }

        /// <summary>
        /// Runs the coroutine to its next wait; a nested IEnumerator runs at once inside it, and when
        /// it ends its parent goes on at once.
        /// </summary>
        private static void Step(Coroutine c)
        {
            while (!c.mDone)
            {
                IEnumerator top = c.mStack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c, true);
                    return;
                }
                if (c.mDone)
                {
                    return;
                }
                if (!moved)
                {
                    c.mStack.Pop();
                    if (c.mStack.Count == 0)
                    {
                        Finish(c, true);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                c.mWaitFrame = Time.frameCount;
                c.mWaitUntil = -1f;
                c.mWaitEndOfFrame = false;
                c.mWaitCoroutine = null;
                c.mWaitOperation = null;
                if (y == null)
                {
                    return;
                }
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null)
                {
                    c.mWaitUntil = Time.time + ws.mSeconds;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    c.mWaitEndOfFrame = true;
                    return;
                }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.mDone)
                    {
                        continue;
                    }
                    c.mWaitCoroutine = other;
                    return;
                }
                AsyncOperation op = y as AsyncOperation;
                if (op != null)
                {
                    c.mWaitOperation = op;
                    return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    c.mStack.Push(nested);
                    continue;
                }
                // Any other yielded value waits one frame, as null does. In Unity, a yielded
                // WaitForFixedUpdate resumes after the next fixed step instead.
                return;
            }
        }

        private static void Finish(Coroutine c, bool resumeWaiters)
        {
            c.mDone = true;
            sRunning.Remove(c);
            if (!resumeWaiters)
            {
                return;
            }
            foreach (Coroutine waiter in sRunning.ToArray())
            {
                if (waiter.mWaitCoroutine == c && !waiter.mDone)
                {
                    waiter.mWaitCoroutine = null;
                    Step(waiter);
                }
            }
        }

        private static bool OwnerGone(Coroutine c)
        {
            return c.mOwner.mDestroyed || c.mOwner.mGameObject == null || !c.mOwner.mGameObject.activeInHierarchy;
        }

        /// <summary>
        /// After Update: resumes what waited a frame, its seconds, or an operation that is now done.
        /// </summary>
        internal static void FramePass()
        {
            foreach (Coroutine c in sRunning.ToArray())
            {
                if (c.mDone || c.mWaitEndOfFrame || c.mWaitCoroutine != null || c.mWaitFrame >= Time.frameCount)
                {
                    continue;
                }
                if (OwnerGone(c))
                {
                    Finish(c, false);
                    continue;
                }
                if (c.mWaitOperation != null && !c.mWaitOperation.isDone)
                {
                    continue;
                }
                if (c.mWaitUntil >= 0f && Time.time < c.mWaitUntil)
                {
                    continue;
                }
                Step(c);
            }
        }

        internal static void EndOfFramePass()
        {
            foreach (Coroutine c in sRunning.ToArray())
            {
                if (c.mDone || !c.mWaitEndOfFrame)
                {
                    continue;
                }
                c.mWaitEndOfFrame = false;
                if (OwnerGone(c))
                {
                    Finish(c, false);
                    continue;
                }
                c.mWaitFrame = -1;
                Step(c);
            }
        }

        internal static void Stop(Coroutine c)
        {
            if (!c.mDone)
            {
                Finish(c, false);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in sRunning.ToArray())
            {
                if (ReferenceEquals(c.mOwner, owner))
                {
                    Finish(c, false);
                }
            }
        }
    }
}
