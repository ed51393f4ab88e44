// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: Object.Instantiate, copying the
// object tree and the components' serialized fields as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies objects for Instantiate. A game script's public fields are copied,
    /// with references into the copied tree pointed at the copies; a built-in component's whole state is
    /// copied. Private state of game scripts starts fresh, as in Unity.
    /// </summary>
    internal static class Cloner
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3 position, Quaternion rotation, bool placed)
        {
            if (Object.IsNullish(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent != null)
            {
                sourceRoot = sourceComponent.mGameObject;
            }
            if (sourceRoot == null)
            {
                // Any other Object is copied field by field and only one level deep, so its
                // arrays, lists and other references stay shared with the original. Unity instead
                // copies a ScriptableObject's serialized data into new values.
                Object copy = (Object)CloneMemberwise(original);
                copy.mName = original.mName + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ReferenceComparer());
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(sourceRoot, map, pairs);
            root.mName = sourceRoot.mName + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }

            // The copy is built inactive so its place can be set before anything in it wakes.
            bool active = root.mActiveSelf;
            root.mActiveSelf = false;
            if (parent != null)
            {
                root.transform.SetParent(parent, worldPositionStays);
            }
            if (placed)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            root.SetActive(active);
            return sourceComponent != null ? map[sourceComponent] : root;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.mName, false);
            map[source] = copy;
            copy.mActiveSelf = source.mActiveSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.isStatic = source.isStatic;
            Transform st = source.transform;
            Transform ct = copy.transform;
            RectTransform srt = st as RectTransform;
            if (srt != null)
            {
                RectTransform crt = copy.UseRectTransform();
                // Of a RectTransform's own state, only sizeDelta is copied here, so anchors, pivot
                // and anchored position start at their defaults. Unity's copy keeps all of them.
                crt.sizeDelta = srt.sizeDelta;
                ct = crt;
            }
            map[st] = ct;
            ct.mLocalPosition = st.mLocalPosition;
            ct.mLocalRotation = st.mLocalRotation;
            ct.mLocalScale = st.mLocalScale;
            foreach (Component c in source.mComponents)
            {
                if (c is Transform || c.mDestroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachComponent(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in st.mChildren)
            {
                GameObject childCopy = CloneTree(child.mGameObject, map, pairs);
                childCopy.transform.mParent = ct;
                ct.mChildren.Add(childCopy.transform);
            }
            return copy;
        }

        private static object CloneMemberwise(object source)
        {
            MethodInfo mwc = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            Object copy = (Object)mwc.Invoke(source, null);
            copy.mInstanceID = new Object().mInstanceID;
            copy.mDestroyed = false;
            copy.mDestroyQueued = false;
            return copy;
        }

        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            Behaviour sb = source as Behaviour;
            if (sb != null)
            {
                ((Behaviour)target).mEnabled = sb.mEnabled;
            }
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool builtIn = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (!builtIn && !IsSerialized(f))
                    {
                        continue;
                    }
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    object value;
                    if (TryCloneValue(f.GetValue(source), f.FieldType, map, 0, builtIn, out value))
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>
        /// A game script's field that Unity would save: public, not static, readonly or [NonSerialized].
        /// </summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            // Only public fields count here, so a private field marked [SerializeField] is not
            // copied, although Unity copies it.
            return f.IsPublic && !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized;
        }

        private static bool TryCloneValue(object value, Type type, Dictionary<Object, Object> map, int depth, bool builtIn, out object result)
        {
            result = value;
            // A null stays null here. Unity's copy of a null serialized field holds an empty array
            // or list, or a new instance of a serializable class.
            if (value == null || value is string || type.IsPrimitive || type.IsEnum)
            {
                return true;
            }
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                if (map.TryGetValue(o, out mapped))
                {
                    result = mapped;
                }
                return true;
            }
            if (value.GetType().IsValueType)
            {
                return true;
            }
            if (depth > 8)
            {
                return false;
            }
            Array array = value as Array;
            if (array != null)
            {
                Type element = array.GetType().GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    TryCloneValue(array.GetValue(i), element, map, depth + 1, builtIn, out item);
                    copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            Type vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = vt.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    object itemCopy;
                    TryCloneValue(item, element, map, depth + 1, builtIn, out itemCopy);
                    copy.Add(itemCopy);
                }
                result = copy;
                return true;
            }
            if (vt.IsSerializable && !typeof(Delegate).IsAssignableFrom(vt) && !(value is IEnumerable))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(vt);
                ConstructorInfo ctor = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null)
                {
                    ctor.Invoke(copy, null);
                }
                for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(InstanceFields))
                    {
                        if (!builtIn && !IsSerialized(f))
                        {
                            continue;
                        }
                        object fieldValue;
                        if (TryCloneValue(f.GetValue(value), f.FieldType, map, depth + 1, builtIn, out fieldValue))
                        {
                            f.SetValue(copy, fieldValue);
                        }
                    }
                }
                result = copy;
                return true;
            }
            // Unity does not save other kinds of reference (dictionaries, delegates): the copy keeps its own.
            return builtIn;
        }

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                return obj.mInstanceID;
            }
        }
    }
}
