// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: Object, Component, Behaviour and
// GameObject, a real object tree with Unity's life rules (see Engine.cs for the frame loop).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        private static int sNextInstanceID = 1;

        internal string mName = string.Empty;
        internal bool mDestroyed;
        internal bool mDestroyQueued;
        internal int mInstanceID = sNextInstanceID++;

        public int GetInstanceID()
        {
            return mInstanceID;
        }

        /// <summary>
        /// A component's name is its GameObject's name.
        /// </summary>
        public string name
        {
            get
            {
                Component c = this as Component;
                return c != null && c.mGameObject != null ? c.mGameObject.mName : mName;
            }
            set
            {
                Component c = this as Component;
                if (c != null && c.mGameObject != null)
                {
                    c.mGameObject.mName = value;
                }
                else
                {
                    mName = value;
                }
            }
        }

        /// <summary>
        /// Destroys the object at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>
        /// Destroys the object once t seconds of game time have passed, at the end of that frame.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNullish(obj) || obj.mDestroyQueued || obj is Transform)
            {
                return;
            }
            Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNullish(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>
        /// There is one scene and it is never unloaded, so every object already survives.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity, false);
        }

        /// <summary>
        /// Every live scene object of the type (active ones only, as in Unity).
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in Engine.AllSceneObjects(false))
            {
                T t = o as T;
                if (t != null)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        internal static bool IsNullish(Object o)
        {
            return ReferenceEquals(o, null) || o.mDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullish(x);
            bool yNull = IsNullish(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNullish(exists);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && o == null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return mInstanceID;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }

    /// <summary>
    /// A part of a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject != null ? mGameObject.transform : null; } }

        public bool CompareTag(string tag) { return mGameObject.CompareTag(tag); }
        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
    }

    /// <summary>
    /// A component that can be switched on and off.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool mEnabled = true;

        /// <summary>
        /// Switching a MonoBehaviour on or off in an active GameObject calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled
        {
            get
            {
                return mEnabled;
            }
            set
            {
                if (mEnabled == value)
                {
                    return;
                }
                mEnabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && mGameObject != null && mGameObject.activeInHierarchy && mb.mAwoken)
                {
                    if (value)
                    {
                        mb.CallEnable();
                    }
                    else
                    {
                        mb.CallDisable();
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return mEnabled && mGameObject != null && mGameObject.activeInHierarchy; }
        }
    }

    /// <summary>
    /// A data asset that is not part of any GameObject.
    /// </summary>
    public class ScriptableObject : Object
    {
    }

    /// <summary>
    /// An object of the scene: a Transform and other components, children through the Transform.
    /// A GameObject made by the prefab loader is an asset: it is in no scene and nothing runs in it.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mIsAsset;
        private Transform mTransform;
        private string mTag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool isAsset)
        {
            mName = name;
            mIsAsset = isAsset;
            mTransform = new Transform();
            AttachTransform(mTransform);
            if (!isAsset)
            {
                Engine.RegisterObject(this);
            }
        }

        /// <summary>
        /// Replaces the Transform by a RectTransform (as Unity does for UI objects), keeping its place.
        /// </summary>
        internal RectTransform UseRectTransform()
        {
            RectTransform rt = mTransform as RectTransform;
            if (rt != null)
            {
                return rt;
            }
            rt = new RectTransform();
            mTransform.CopyPlaceTo(rt);
            mComponents[0] = rt;
            rt.mGameObject = this;
            mTransform.mGameObject = null;
            mTransform.mDestroyed = true;
            mTransform = rt;
            return rt;
        }

        private void AttachTransform(Transform t)
        {
            t.mGameObject = this;
            mComponents.Insert(0, t);
        }

        public Transform transform { get { return mTransform; } }
        public int layer { get; set; }
        public bool isStatic { get; set; }

        public string tag
        {
            get { return mTag; }
            set { mTag = value ?? "Untagged"; }
        }

        public bool CompareTag(string tag) { return mTag == tag; }

        public bool activeSelf { get { return mActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = mTransform; t != null; t = t.mParent)
                {
                    if (!t.mGameObject.mActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Activating runs Awake and OnEnable in the newly active part of the tree; deactivating runs
        /// OnDisable and stops its coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            if (mActiveSelf == value || mDestroyed)
            {
                return;
            }
            bool parentActive = mTransform.mParent == null || mTransform.mParent.mGameObject.activeInHierarchy;
            mActiveSelf = value;
            if (parentActive && !mIsAsset)
            {
                if (value)
                {
                    Engine.Activate(this);
                }
                else
                {
                    Engine.Deactivate(this);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds the component (and first the ones its RequireComponent attributes name); in an active
        /// object of the scene a MonoBehaviour gets Awake and OnEnable at once.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return mTransform;
            }
            if (componentType == typeof(RectTransform))
            {
                return UseRectTransform();
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.mRequired) == null)
                {
                    AddComponent(req.mRequired);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            if (!mIsAsset && activeInHierarchy)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    mb.CallAwake();
                    if (mb.mEnabled && !mb.mDestroyed)
                    {
                        mb.CallEnable();
                    }
                }
                else
                {
                    Engine.ComponentActivated(c);
                }
            }
            return c;
        }

        /// <summary>
        /// Adds a component with no life calls (the cloner and the prefab loader call them later).
        /// </summary>
        internal void AttachComponent(Component c)
        {
            c.mGameObject = this;
            mComponents.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mIsAsset)
            {
                Engine.RegisterBehaviour(mb);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents)
            {
                object o = c;
                if (o is T)
                {
                    return (T)o;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectComponents(result);
            return result.ToArray();
        }

        private void CollectComponents<T>(List<T> result)
        {
            foreach (Component c in mComponents)
            {
                object o = c;
                if (o is T)
                {
                    result.Add((T)o);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        /// <summary>
        /// This object's and its descendants' components, depth first; inactive objects only when asked.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(mTransform, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.mGameObject.activeInHierarchy)
            {
                return;
            }
            t.mGameObject.CollectComponents(result);
            foreach (Transform child in t.mChildren)
            {
                CollectInChildren(child, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            T[] all = GetComponentsInParent<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            List<T> result = new List<T>();
            for (Transform t = mTransform; t != null; t = t.mParent)
            {
                if (t.mGameObject.activeInHierarchy)
                {
                    t.mGameObject.CollectComponents(result);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Calls the named method on every MonoBehaviour of this object; logs an error when none has it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in mComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && Messages.Call(mb, methodName, value))
                {
                    received = true;
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// An active object by name, or by path ("A/B/C", a leading '/' meaning A is a root).
        /// </summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            string path = rootOnly ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in Engine.SceneGameObjects())
            {
                if (go.mName != first || (rootOnly && go.mTransform.mParent != null))
                {
                    continue;
                }
                Transform found = slash < 0 ? go.mTransform : go.mTransform.Find(path.Substring(slash + 1));
                if (found != null && found.mGameObject.activeInHierarchy)
                {
                    return found.mGameObject;
                }
            }
            return null;
        }
    }
}
