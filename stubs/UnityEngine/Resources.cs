// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: Resources, loading from the
// "Resources" folder beside the program (src/Game.csproj copies src/Resources there), and the prefab loader.
//
// Prefab files. A prefab is Resources/<path>.prefab, a JSON object for the root GameObject:
//   {
//     "name": "WorldCamera",            optional, default: the file name
//     "active": true,                   optional (activeSelf)
//     "tag": "MainCamera", "layer": 0,  optional
//     "position": [0, 0, -10],          optional, local; also "rotation" (Euler degrees) and "scale"
//     "components": [                   in order; "type" is a class name (UnityEngine's or any
//       { "type": "Camera", "orthographic": true, "orthographicSize": 5 },   MonoBehaviour of any
//       { "type": "Pixelate", "Shader": "Hidden/Pixelate", "Target": "UD Particles" }  loaded assembly)
//     ],
//     "children": [ { "name": "UD Particles", ... same form ... } ]
//   }
// Each other member of a component entry sets the public field or property of that name. Plain values are
// JSON (numbers, strings, booleans, enum names, lists, {"x":1,"y":2} or [1, 2] for vectors and colours).
// A GameObject or Component member takes a path inside the prefab ("" is the root, "A/B" a descendant; a
// Component is taken from that object); any other engine object (Sprite, Shader, AudioClip...) takes a
// Resources path (a Shader its shader name); "@path" loads another Resources asset or prefab.
// A loaded prefab is a template: it is in no scene and nothing runs in it; Instantiate makes the live copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Assets by path under the Resources folder, without extension. Text files (.txt, .xml, .json, .bytes)
    /// give a TextAsset, .prefab files a GameObject template; art (Texture2D, Sprite, AudioClip, VideoClip,
    /// Material, Shader, Font...) asked for by type is a blank placeholder with the asked name.
    /// </summary>
    public static class Resources
    {
        private static readonly string[] sTextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        private static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

        internal static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// The asset at the path, or null; loading the same path again gives the same object.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string key = systemTypeInstance.FullName + ":" + path;
            Object cached;
            if (sCache.TryGetValue(key, out cached) && !Object.IsNullish(cached))
            {
                return cached;
            }
            Object result = LoadUncached(path, systemTypeInstance);
            if (result != null)
            {
                sCache[key] = result;
            }
            return result;
        }

        private static Object LoadUncached(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            string name = Path.GetFileName(path);
            if ((type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)) && File.Exists(file + ".prefab"))
            {
                GameObject prefab = PrefabLoader.Load(file + ".prefab", name);
                return type == typeof(GameObject) || type == typeof(Object) ? (Object)prefab : prefab.GetComponent(type);
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in sTextExtensions)
                {
                    if (File.Exists(file + ext))
                    {
                        return new TextAsset(File.ReadAllBytes(file + ext), name);
                    }
                }
            }
            if (type == typeof(Object))
            {
                // No type asked: the kind of art is told by the file that is there.
                string dir = Path.GetDirectoryName(file);
                if (!Directory.Exists(dir))
                {
                    return null;
                }
                foreach (string candidate in Directory.GetFiles(dir, name + ".*"))
                {
                    Type art = ArtTypeOf(Path.GetExtension(candidate));
                    if (art != null)
                    {
                        return Placeholder(art, name, candidate);
                    }
                }
                return null;
            }
            if (IsArt(type))
            {
                return Placeholder(type, name, FindFile(file));
            }
            return null;
        }

        private static string FindFile(string file)
        {
            string dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string[] found = Directory.GetFiles(dir, Path.GetFileName(file) + ".*");
            return found.Length > 0 ? found[0] : null;
        }

        private static Type ArtTypeOf(string extension)
        {
            switch (extension.ToLowerInvariant())
            {
                case ".png":
                case ".jpg":
                case ".jpeg":
                case ".psd":
                case ".tga":
                    return typeof(Texture2D);
                case ".wav":
                case ".ogg":
                case ".mp3":
                case ".aif":
                    return typeof(AudioClip);
                case ".mp4":
                case ".webm":
                case ".mov":
                    return typeof(UnityEngine.Video.VideoClip);
                case ".mat":
                    return typeof(Material);
                case ".shader":
                    return typeof(Shader);
                case ".ttf":
                case ".otf":
                    return typeof(Font);
                case ".anim":
                    return typeof(AnimationClip);
                default:
                    return null;
            }
        }

        private static bool IsArt(Type type)
        {
            return typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite) || type == typeof(AudioClip)
                || type == typeof(UnityEngine.Video.VideoClip) || type == typeof(Material) || type == typeof(Shader)
                || type == typeof(Font) || type == typeof(AnimationClip) || type == typeof(Mesh);
        }

        /// <summary>
        /// A blank asset of the type with the asked name; a texture takes its size from a PNG file there, a
        /// sound its length from a WAV file.
        /// </summary>
        private static Object Placeholder(Type type, string name, string file)
        {
            if (type == typeof(Texture) || type == typeof(RenderTexture))
            {
                type = typeof(Texture2D);
            }
            Object o = (Object)Activator.CreateInstance(type, true);
            o.mName = name;
            Texture2D tex = o as Texture2D;
            if (tex != null && file != null && file.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
            {
                tex.LoadImage(File.ReadAllBytes(file));
            }
            AudioClip clip = o as AudioClip;
            if (clip != null && file != null && file.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
            {
                clip.ReadWav(File.ReadAllBytes(file));
            }
            return o;
        }

        /// <summary>
        /// Every asset of the type in the folder at the path (by file name), or the one asset at the path;
        /// none when nothing is there.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> result = new List<T>();
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                SortedSet<string> names = new SortedSet<string>(StringComparer.Ordinal);
                foreach (string f in Directory.GetFiles(dir))
                {
                    names.Add(Path.GetFileNameWithoutExtension(f));
                }
                foreach (string n in names)
                {
                    T t = Load<T>(path.TrimEnd('/') + "/" + n);
                    if (t != null)
                    {
                        result.Add(t);
                    }
                }
            }
            else if (FindFile(dir) != null)
            {
                T t = Load<T>(path);
                if (t != null)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Every object of the type: those of the scene (inactive too) and the loaded assets.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in Engine.AllSceneObjects(true))
            {
                T t = o as T;
                if (t != null)
                {
                    result.Add(t);
                }
            }
            foreach (Object o in sCache.Values)
            {
                T t = o as T;
                if (t != null && !t.mDestroyed && !result.Contains(t))
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    /// <summary>
    /// Reads prefab files (the format is at the top of this file).
    /// </summary>
    internal static class PrefabLoader
    {
        private static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

        private struct PendingRef
        {
            public object Target;
            public MemberInfo Member;
            public JToken Value;
        }

        internal static GameObject Load(string file, string name)
        {
            JObject json = JObject.Parse(File.ReadAllText(file));
            List<PendingRef> refs = new List<PendingRef>();
            GameObject root = Build(json, name, null, refs);
            foreach (PendingRef r in refs)
            {
                Type type = MemberType(r.Member);
                SetMember(r.Target, r.Member, ResolveRefs(r.Value, type, root));
            }
            return root;
        }

        private static GameObject Build(JObject json, string defaultName, Transform parent, List<PendingRef> refs)
        {
            GameObject go = new GameObject((string)json["name"] ?? defaultName, true);
            go.mActiveSelf = json["active"] == null || (bool)json["active"];
            if (json["tag"] != null)
            {
                go.tag = (string)json["tag"];
            }
            if (json["layer"] != null)
            {
                go.layer = (int)json["layer"];
            }
            if (parent != null)
            {
                go.transform.mParent = parent;
                parent.mChildren.Add(go.transform);
            }
            if (json["position"] != null)
            {
                go.transform.mLocalPosition = (Vector3)Convert(json["position"], typeof(Vector3));
            }
            if (json["rotation"] != null)
            {
                go.transform.mLocalRotation = Quaternion.Euler((Vector3)Convert(json["rotation"], typeof(Vector3)));
            }
            if (json["scale"] != null)
            {
                go.transform.mLocalScale = (Vector3)Convert(json["scale"], typeof(Vector3));
            }
            JArray components = json["components"] as JArray;
            List<Component> listed = new List<Component>();
            if (components != null)
            {
                foreach (JObject entry in components)
                {
                    Type type = FindType((string)entry["type"]);
                    Component c = go.GetComponent(type);
                    if (c == null || c.GetType() != type || listed.Contains(c))
                    {
                        c = go.AddComponent(type);
                    }
                    listed.Add(c);
                    foreach (JProperty p in entry.Properties())
                    {
                        if (p.Name == "type")
                        {
                            continue;
                        }
                        MemberInfo member = FindMember(type, p.Name);
                        if (member == null)
                        {
                            throw new InvalidDataException(file(go) + ": " + type.Name + " has no public field or property '" + p.Name + "'");
                        }
                        if (HoldsObjects(MemberType(member)))
                        {
                            PendingRef r;
                            r.Target = c;
                            r.Member = member;
                            r.Value = p.Value;
                            refs.Add(r);
                        }
                        else
                        {
                            SetMember(c, member, Convert(p.Value, MemberType(member)));
                        }
                    }
                }
            }
            JArray children = json["children"] as JArray;
            if (children != null)
            {
                foreach (JObject child in children)
                {
                    Build(child, "GameObject", go.transform, refs);
                }
            }
            return go;
        }

        private static string file(GameObject go)
        {
            return "prefab object '" + go.name + "'";
        }

        /// <summary>
        /// A component class by name, from any loaded assembly.
        /// </summary>
        internal static Type FindType(string name)
        {
            Type found;
            if (sTypes.TryGetValue(name, out found))
            {
                return found;
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                    {
                        found = t;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            if (found == null)
            {
                throw new InvalidDataException("prefab: no component class named '" + name + "'");
            }
            sTypes[name] = found;
            return found;
        }

        private static MemberInfo FindMember(Type type, string name)
        {
            FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.Public);
            if (f != null)
            {
                return f;
            }
            PropertyInfo p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            return p != null && p.CanWrite ? p : null;
        }

        private static Type MemberType(MemberInfo m)
        {
            FieldInfo f = m as FieldInfo;
            return f != null ? f.FieldType : ((PropertyInfo)m).PropertyType;
        }

        private static void SetMember(object target, MemberInfo m, object value)
        {
            FieldInfo f = m as FieldInfo;
            if (f != null)
            {
                f.SetValue(target, value);
            }
            else
            {
                ((PropertyInfo)m).SetValue(target, value);
            }
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        private static bool HoldsObjects(Type type)
        {
            Type element = ElementType(type);
            return typeof(Object).IsAssignableFrom(element ?? type);
        }

        private static object ResolveRefs(JToken value, Type type, GameObject root)
        {
            Type element = ElementType(type);
            if (element == null)
            {
                return Resolve(value, type, root);
            }
            JArray items = value as JArray ?? new JArray(value);
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Resolve(items[i], element, root), i);
                }
                return array;
            }
            IList list = (IList)Activator.CreateInstance(type);
            foreach (JToken item in items)
            {
                list.Add(Resolve(item, element, root));
            }
            return list;
        }

        private static Object Resolve(JToken value, Type type, GameObject root)
        {
            if (value == null || value.Type == JTokenType.Null)
            {
                return null;
            }
            string s = (string)value;
            if (s.StartsWith("@"))
            {
                return Resources.Load(s.Substring(1), type);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Transform t = s.Length == 0 ? root.transform : root.transform.Find(s);
                if (t == null)
                {
                    throw new InvalidDataException("prefab '" + root.name + "': no object at path '" + s + "'");
                }
                return type == typeof(GameObject) ? (Object)t.gameObject : t.gameObject.GetComponent(type);
            }
            if (type == typeof(Shader))
            {
                return Shader.Find(s);
            }
            return Resources.Load(s, type);
        }

        /// <summary>
        /// A JSON value as the given type; vectors and colours may also be written as arrays.
        /// </summary>
        internal static object Convert(JToken value, Type type)
        {
            JArray a = value as JArray;
            if (a != null && (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color) || type == typeof(Rect)))
            {
                float[] f = new float[4];
                for (int i = 0; i < a.Count && i < 4; i++)
                {
                    f[i] = (float)a[i];
                }
                if (type == typeof(Vector2))
                {
                    return new Vector2(f[0], f[1]);
                }
                if (type == typeof(Vector3))
                {
                    return new Vector3(f[0], f[1], f[2]);
                }
                if (type == typeof(Rect))
                {
                    return new Rect(f[0], f[1], f[2], f[3]);
                }
                return new Color(f[0], f[1], f[2], a.Count > 3 ? f[3] : 1f);
            }
            return value.ToObject(type);
        }
    }
}
