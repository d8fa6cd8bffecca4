// Stand-in for Unity's Resources folder and its assets. Resources.Load(path) builds a view
// (Resources/<path>.view, a plain text prefab) into a GameObject asset, reads a text asset
// (<path>.txt or .json), or gives a blank placeholder for art named in Resources/art.list
// (Sprite, Texture2D, Font, AudioClip, Material...). A path that names none of these gives null.
//
// View format: one object a line, indentation gives the children, '#' starts a comment.
//   name [: components]
// components: '!' (inactive), Type, or Type(member=value; member=value). A value is a number,
// bool, text ("quoted" when it holds ';' or ')'), a comma list for vectors and colours, #path for
// an object of this view ('#' alone is the root), $name for a resource, [a b c] for arrays and
// lists, and Type.method or Type.method(arg) or #path:Type.method(arg) for an event's listeners
// (the Type is looked for on the object, then its parents; GameObject names the object itself,
// as in #panel:GameObject.SetActive(true)).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels = new Color[0];

        Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        /// <summary>
        /// This does nothing; in Unity, Apply uploads the pixels changed by SetPixel to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public sealed class Sprite : Object { }

    public sealed class Shader : Object { }

    public sealed class AnimationClip : Object { }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Unity's length is the clip's read-only duration in seconds; here it is a writable field
        /// that starts at 1 for every clip.
        /// </summary>
        public float length = 1;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Font : Object
    {
        // The material the font's glyphs draw with.
        public Material material { get; set; } = new Material();
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// This is always true; in Unity, isDone becomes true only when the operation finishes.
        /// </summary>
        public bool isDone { get { return true; } }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static Dictionary<string, GameObject> views = new Dictionary<string, GameObject>();
        static List<KeyValuePair<string, Type>> art;

        static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        internal static void Reset()
        {
            loaded.Clear();
            views.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            Object found;
            if (loaded.TryGetValue(key, out found))
            {
                return found;
            }
            found = Find(path, type);
            if (found != null)
            {
                loaded[key] = found;
            }
            return found;
        }

        static Object Find(string path, Type type)
        {
            string file = Path.Combine(Folder, path);
            bool wantsObject = type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type);
            if (wantsObject && File.Exists(file + ".view"))
            {
                GameObject view;
                if (!views.TryGetValue(path, out view))
                {
                    view = View.Build(file + ".view");
                    views[path] = view;
                }
                if (typeof(Component).IsAssignableFrom(type))
                {
                    return view.GetComponent(type);
                }
                return view;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in new string[] { ".txt", ".json" })
                {
                    if (File.Exists(file + ext))
                    {
                        TextAsset text = new TextAsset();
                        text.name = Path.GetFileName(path);
                        text.text = File.ReadAllText(file + ext);
                        return text;
                    }
                }
            }
            foreach (KeyValuePair<string, Type> entry in Art())
            {
                if (type.IsAssignableFrom(entry.Value) && Matches(path, entry.Key))
                {
                    Object placeholder = (Object)Activator.CreateInstance(entry.Value, true);
                    placeholder.name = Path.GetFileName(path);
                    return placeholder;
                }
            }
            return null;
        }

        static bool Matches(string path, string pattern)
        {
            return pattern.EndsWith("*") ? path.StartsWith(pattern.Substring(0, pattern.Length - 1), StringComparison.Ordinal) : path == pattern;
        }

        static List<KeyValuePair<string, Type>> Art()
        {
            if (art == null)
            {
                art = new List<KeyValuePair<string, Type>>();
                string list = Path.Combine(Folder, "art.list");
                if (File.Exists(list))
                {
                    foreach (string raw in File.ReadAllLines(list))
                    {
                        string line = raw.Trim();
                        if (line.Length == 0 || line.StartsWith("#"))
                        {
                            continue;
                        }
                        int space = line.IndexOf(' ');
                        art.Add(new KeyValuePair<string, Type>(line.Substring(space + 1).Trim(), View.FindType(line.Substring(0, space), typeof(Object))));
                    }
                }
            }
            return art;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            // The asset is loaded at once, before the request is returned, so the request is
            // complete immediately; Unity loads in the background.
            ResourceRequest request = new ResourceRequest();
            request.asset = Load(path);
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded here, and the returned operation already reports isDone; Unity
            // frees assets that nothing references.
            return new AsyncOperation();
        }

        // Scene objects, inactive ones included, and the loaded views' objects.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            // Only GameObjects and their components are found here; Unity's version also returns
            // loaded assets such as textures, materials and clips.
            List<T> found = new List<T>();
            List<GameObject> all = Engine.SceneObjects();
            foreach (GameObject view in views.Values)
            {
                all.AddRange(Array.ConvertAll(view.GetComponentsInChildren<Transform>(true), t => t.gameObject));
            }
            foreach (GameObject go in all)
            {
                if (go is T)
                {
                    found.Add((T)(Object)go);
                }
                found.AddRange(go.GetComponents<T>());
            }
            return found.ToArray();
        }
    }

    // Builds a view file into a GameObject asset (not in the scene until instantiated).
    static class View
    {
        static Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static Type FindType(string name, Type baseType)
        {
            Type found;
            if (types.TryGetValue(baseType.Name + ":" + name, out found))
            {
                return found;
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try
                {
                    all = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    all = e.Types;
                }
                foreach (Type t in all)
                {
                    if (t != null && (t.Name == name || t.FullName == name) && baseType.IsAssignableFrom(t) && (found == null || t.Namespace == null))
                    {
                        found = t;
                    }
                }
            }
            if (found == null)
            {
                throw new ArgumentException("No " + baseType.Name + " type named " + name);
            }
            types[baseType.Name + ":" + name] = found;
            return found;
        }

        class Pending
        {
            public object target;
            public MemberInfo member;
            public string value;
            public GameObject owner;
        }

        internal static GameObject Build(string file)
        {
            GameObject root = null;
            List<KeyValuePair<int, GameObject>> stack = new List<KeyValuePair<int, GameObject>>();
            List<Pending> pending = new List<Pending>();
            int lineNo = 0;
            foreach (string raw in File.ReadAllLines(file))
            {
                lineNo++;
                string line = raw.TrimEnd();
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                int indent = line.Length - line.TrimStart().Length;
                line = line.Trim();
                int colon = line.IndexOf(" :");
                string name = colon < 0 ? line : line.Substring(0, colon).Trim();
                List<string> tokens = colon < 0 ? new List<string>() : Split(line.Substring(colon + 2), ' ');
                try
                {
                    Transform transform = tokens.Exists(t => t == "RectTransform" || t.StartsWith("RectTransform(")) ? new RectTransform() : new Transform();
                    GameObject go = new GameObject(name, transform, false);
                    while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent)
                    {
                        stack.RemoveAt(stack.Count - 1);
                    }
                    if (stack.Count > 0)
                    {
                        go.transform.parentTransform = stack[stack.Count - 1].Value.transform;
                        stack[stack.Count - 1].Value.transform.children.Add(go.transform);
                    }
                    else if (root == null)
                    {
                        root = go;
                    }
                    else
                    {
                        throw new FormatException("a view has one root");
                    }
                    stack.Add(new KeyValuePair<int, GameObject>(indent, go));
                    foreach (string token in tokens)
                    {
                        AddComponent(go, token, pending);
                    }
                }
                catch (Exception e)
                {
                    throw new FormatException(file + ":" + lineNo + ": " + e.Message, e);
                }
            }
            foreach (Pending p in pending)
            {
                try
                {
                    Assign(p.target, p.member, p.value, p.owner, root);
                }
                catch (Exception e)
                {
                    throw new FormatException(file + ": " + p.owner.name + "." + p.member.Name + ": " + e.Message, e);
                }
            }
            return root;
        }

        static List<string> Split(string text, char separator)
        {
            List<string> parts = new List<string>();
            int depth = 0;
            bool quoted = false;
            int start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : separator;
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && (c == '(' || c == '['))
                {
                    depth++;
                }
                else if (!quoted && (c == ')' || c == ']'))
                {
                    depth--;
                }
                else if (!quoted && depth == 0 && (c == separator || separator == ' ' && char.IsWhiteSpace(c)))
                {
                    string part = text.Substring(start, i - start).Trim();
                    if (part.Length > 0)
                    {
                        parts.Add(part);
                    }
                    start = i + 1;
                }
            }
            return parts;
        }

        static void AddComponent(GameObject go, string token, List<Pending> pending)
        {
            if (token == "!")
            {
                go.active = false;
                return;
            }
            int paren = token.IndexOf('(');
            string typeName = paren < 0 ? token : token.Substring(0, paren);
            Component c;
            if (typeName == "Transform" || typeName == "RectTransform")
            {
                c = go.transform;
            }
            else
            {
                Type type = FindType(typeName, typeof(Component));
                c = go.GetComponent(type);
                if (c == null || c.GetType() != type)
                {
                    c = go.AddComponent(type);
                }
            }
            if (paren < 0)
            {
                return;
            }
            foreach (string pair in Split(token.Substring(paren + 1, token.Length - paren - 2), ';'))
            {
                int eq = pair.IndexOf('=');
                string memberName = pair.Substring(0, eq).Trim();
                MemberInfo member = FindMember(c.GetType(), memberName);
                Pending p = new Pending();
                p.target = c;
                p.member = member;
                p.value = pair.Substring(eq + 1).Trim();
                p.owner = go;
                if (p.value.StartsWith("#") || p.value.StartsWith("[#") || typeof(UnityEventBase).IsAssignableFrom(MemberType(member)))
                {
                    pending.Add(p);
                }
                else
                {
                    Assign(p.target, p.member, p.value, go, null);
                }
            }
        }

        static MemberInfo FindMember(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(name, flags);
                if (f != null)
                {
                    return f;
                }
                PropertyInfo p = t.GetProperty(name, flags);
                if (p != null)
                {
                    return p;
                }
            }
            throw new ArgumentException(type.Name + " has no member " + name);
        }

        static Type MemberType(MemberInfo member)
        {
            return member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
        }

        static void Assign(object target, MemberInfo member, string text, GameObject owner, GameObject root)
        {
            Type type = MemberType(member);
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                UnityEventBase ev = (UnityEventBase)(member is FieldInfo ? ((FieldInfo)member).GetValue(target) : ((PropertyInfo)member).GetValue(target));
                foreach (string call in text.StartsWith("[") ? Split(text.Substring(1, text.Length - 2), ' ') : new List<string> { text })
                {
                    AddListener(ev, call, owner, root);
                }
                return;
            }
            object value = Convert(text, type, root);
            if (member is FieldInfo)
            {
                ((FieldInfo)member).SetValue(target, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(target, value);
            }
        }

        static void AddListener(UnityEventBase ev, string call, GameObject owner, GameObject root)
        {
            GameObject from = owner;
            int colon = call.IndexOf(':');
            if (call.StartsWith("#") && colon > 0)
            {
                from = (GameObject)Reference(call.Substring(0, colon), typeof(GameObject), root);
                call = call.Substring(colon + 1);
            }
            string argument = null;
            int paren = call.IndexOf('(');
            if (paren > 0)
            {
                argument = Unquote(call.Substring(paren + 1, call.Length - paren - 2));
                call = call.Substring(0, paren);
            }
            int dot = call.LastIndexOf('.');
            if (call.Substring(0, dot) == "GameObject")
            {
                ev.AddPersistentListener(from, call.Substring(dot + 1), argument);
                return;
            }
            Type type = FindType(call.Substring(0, dot), typeof(Component));
            Component target = null;
            for (Transform t = from.transform; t != null && target == null; t = t.parentTransform)
            {
                target = t.gameObject.GetComponent(type);
            }
            if (target == null)
            {
                throw new ArgumentException("no " + type.Name + " on " + from.name + " or its parents");
            }
            ev.AddPersistentListener(target, call.Substring(dot + 1), argument);
        }

        static string Unquote(string text)
        {
            return text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
        }

        static float[] Floats(string text)
        {
            return Split(text, ',').ConvertAll(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        static object Convert(string text, Type type, GameObject root)
        {
            if (type == typeof(string))
            {
                return Unquote(text);
            }
            if (text == "null")
            {
                return null;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type.IsPrimitive)
            {
                return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Vector3))
            {
                float[] f = Floats(text);
                return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
            }
            if (type == typeof(Vector2))
            {
                float[] f = Floats(text);
                return new Vector2(f[0], f[1]);
            }
            if (type == typeof(Quaternion))
            {
                float[] f = Floats(text);
                return Quaternion.Euler(f[0], f[1], f[2]);
            }
            if (type == typeof(Color))
            {
                float[] f = Floats(text);
                return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
            }
            if (type == typeof(Rect))
            {
                float[] f = Floats(text);
                return new Rect(f[0], f[1], f[2], f[3]);
            }
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<string> items = Split(text.Substring(1, text.Length - 2), ' ');
                IList list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    object item = Convert(items[i], element, root);
                    if (type.IsArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (text.StartsWith("#"))
                {
                    return Reference(text, type, root);
                }
                if (text.StartsWith("$"))
                {
                    Object loaded = Resources.Load(text.Substring(1), type);
                    if (loaded == null)
                    {
                        throw new ArgumentException("no resource " + text.Substring(1) + " of type " + type.Name);
                    }
                    return loaded;
                }
            }
            throw new ArgumentException("cannot read \"" + text + "\" as " + type.Name);
        }

        static Object Reference(string text, Type type, GameObject root)
        {
            Transform t = text == "#" ? root.transform : root.transform.Find(text.Substring(1));
            if (t == null)
            {
                throw new ArgumentException("no object " + text + " in the view");
            }
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                return t.gameObject;
            }
            Component c = t.gameObject.GetComponent(type);
            if (c == null)
            {
                throw new ArgumentException(text + " has no " + type.Name);
            }
            return c;
        }
    }
}
