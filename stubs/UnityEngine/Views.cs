// Stand-in for Unity's scenes, prefabs and Resources folder. Scenes and prefabs are not Unity
// assets here: one plain text file, Resources/Views.txt, lists each view by name with its
// objects, their components and the field links the code needs; Instantiate makes a real copy.
// Unset inspector fields get blank placeholders, as a prefab with no art would hold; a field set
// to None stays empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// The folder that holds Views.txt and the data files.
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = Views.Template(path);
                if (prefab == null)
                {
                    Debug.Log("Resources.Load: no view named " + path);
                    return null;
                }
                return type == typeof(Object) || type == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(type);
            }
            string key = type.FullName + ":" + path;
            Object asset;
            if (_assets.TryGetValue(key, out asset))
            {
                return asset;
            }
            if (type == typeof(TextAsset))
            {
                string file = FindFile(path);
                asset = file == null ? null : new TextAsset(File.ReadAllBytes(file));
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
            }
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                _assets[key] = asset;
            }
            return asset;
        }

        static string FindFile(string path)
        {
            foreach (string ext in new[] { "", ".txt", ".json", ".bytes" })
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file))
                {
                    return file;
                }
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        public TextAsset()
        {
            _bytes = new byte[0];
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF'); }
        }
    }

    internal static class Views
    {
        class ObjectSpec
        {
            public string Name;
            public bool Inactive;
            public int Indent;
            public readonly List<string> Components = new List<string>();
            public readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
            public readonly List<ObjectSpec> Children = new List<ObjectSpec>();
        }

        static Dictionary<string, List<ObjectSpec>> _specs;
        static readonly Dictionary<string, List<GameObject>> _templates = new Dictionary<string, List<GameObject>>();
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        static Dictionary<string, List<ObjectSpec>> Specs
        {
            get
            {
                if (_specs == null)
                {
                    _specs = Parse(Path.Combine(Resources.Root, "Views.txt"));
                }
                return _specs;
            }
        }

        static Dictionary<string, List<ObjectSpec>> Parse(string file)
        {
            var specs = new Dictionary<string, List<ObjectSpec>>();
            if (!File.Exists(file))
            {
                Debug.LogError("View table not found: " + file);
                return specs;
            }
            List<ObjectSpec> roots = null;
            var stack = new List<ObjectSpec>();
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.TrimEnd();
                string trimmed = line.TrimStart();
                if (trimmed.Length == 0 || trimmed.StartsWith("#"))
                {
                    continue;
                }
                int indent = line.Length - trimmed.Length;
                if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
                {
                    roots = new List<ObjectSpec>();
                    specs[trimmed.Substring(1, trimmed.Length - 2).Trim()] = roots;
                    stack.Clear();
                    continue;
                }
                if (trimmed.StartsWith("-"))
                {
                    string field = trimmed.Substring(1);
                    int eq = field.IndexOf('=');
                    stack[stack.Count - 1].Fields.Add(new KeyValuePair<string, string>(field.Substring(0, eq).Trim(), field.Substring(eq + 1).Trim()));
                    continue;
                }
                var spec = new ObjectSpec { Indent = indent };
                int colon = trimmed.IndexOf(':');
                spec.Name = (colon < 0 ? trimmed : trimmed.Substring(0, colon)).Trim();
                if (spec.Name.EndsWith(" (inactive)"))
                {
                    spec.Inactive = true;
                    spec.Name = spec.Name.Substring(0, spec.Name.Length - " (inactive)".Length);
                }
                if (colon >= 0)
                {
                    foreach (string c in trimmed.Substring(colon + 1).Split(','))
                    {
                        if (c.Trim().Length > 0)
                        {
                            spec.Components.Add(c.Trim());
                        }
                    }
                }
                while (stack.Count > 0 && stack[stack.Count - 1].Indent >= indent)
                {
                    stack.RemoveAt(stack.Count - 1);
                }
                if (stack.Count == 0)
                {
                    roots.Add(spec);
                }
                else
                {
                    stack[stack.Count - 1].Children.Add(spec);
                }
                stack.Add(spec);
            }
            return specs;
        }

        /// The prefab of that name (its first root object), built once and kept out of the scene.
        internal static GameObject Template(string name)
        {
            List<GameObject> roots = Templates(name);
            return roots == null || roots.Count == 0 ? null : roots[0];
        }

        static List<GameObject> Templates(string name)
        {
            List<GameObject> roots;
            if (_templates.TryGetValue(name, out roots))
            {
                return roots;
            }
            List<ObjectSpec> specs;
            if (!Specs.TryGetValue(name, out specs))
            {
                return null;
            }
            roots = new List<GameObject>();
            _templates[name] = roots;
            var built = new List<KeyValuePair<ObjectSpec, GameObject>>();
            foreach (ObjectSpec spec in specs)
            {
                roots.Add(Build(spec, null, built));
            }
            foreach (var pair in built)
            {
                foreach (var field in pair.Key.Fields)
                {
                    SetField(pair.Value, field.Key, field.Value, roots);
                }
            }
            foreach (var pair in built)
            {
                foreach (Component c in pair.Value.components.ToArray())
                {
                    Placeholders.Fill(c, new List<Type>(), pair.Key.Fields.FindAll(f => f.Value == "None").ConvertAll(f => f.Key));
                }
            }
            return roots;
        }

        static GameObject Build(ObjectSpec spec, GameObject parent, List<KeyValuePair<ObjectSpec, GameObject>> built)
        {
            GameObject go = new GameObject(spec.Name, true);
            if (spec.Inactive)
            {
                go.SetActive(false);
            }
            if (parent != null)
            {
                go.transform._parent = parent.transform;
                parent.transform.children.Add(go.transform);
            }
            foreach (string name in spec.Components)
            {
                Type type = FindType(name);
                if (type == null)
                {
                    Debug.LogError("View table: no component type " + name);
                }
                else if (!typeof(Transform).IsAssignableFrom(type))
                {
                    go.AddComponent(type);
                }
            }
            built.Add(new KeyValuePair<ObjectSpec, GameObject>(spec, go));
            foreach (ObjectSpec child in spec.Children)
            {
                Build(child, go, built);
            }
            return go;
        }

        internal static Type FindType(string name)
        {
            Type found;
            if (_types.TryGetValue(name, out found))
            {
                return found;
            }
            try
            {
                Assembly.Load("Game");
            }
            catch (Exception)
            {
            }
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(name) ?? asm.GetType("UnityEngine." + name) ?? asm.GetType("UnityEngine.UI." + name);
                if (t != null && typeof(Component).IsAssignableFrom(t))
                {
                    found = t;
                    break;
                }
            }
            _types[name] = found;
            return found;
        }

        static void SetField(GameObject go, string name, string value, List<GameObject> roots)
        {
            foreach (Component c in go.components)
            {
                FieldInfo f = Placeholders.FindField(c.GetType(), name);
                if (f != null)
                {
                    f.SetValue(c, Convert(f.FieldType, value, roots, go, name));
                    return;
                }
                PropertyInfo p = c.GetType().GetProperty(name);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(c, Convert(p.PropertyType, value, roots, go, name));
                    return;
                }
            }
            Debug.LogError("View table: no field " + name + " on " + go.name);
        }

        static object Convert(Type type, string value, List<GameObject> roots, GameObject owner, string name)
        {
            if (value == "None")
            {
                return null;
            }
            if ((type.IsArray || type.IsGenericType) && value.StartsWith("@"))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (string item in value.Split(','))
                {
                    list.Add(Convert(element, item.Trim(), roots, owner, name));
                }
                if (!type.IsArray)
                {
                    return list;
                }
                Array array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (value.StartsWith("[") && value.EndsWith("]"))
            {
                int count = int.Parse(value.Substring(1, value.Length - 2), CultureInfo.InvariantCulture);
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                for (int i = 0; i < count; i++)
                {
                    list.Add(Placeholders.Make(element, owner, name + i, new List<Type>()));
                }
                if (!type.IsArray)
                {
                    return list;
                }
                Array array = Array.CreateInstance(element, count);
                list.CopyTo(array, 0);
                return array;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                GameObject target = value.StartsWith("@") ? FindPath(roots, value.Substring(1)) : Template(value);
                if (target == null)
                {
                    Debug.LogError("View table: no view or object " + value);
                    return null;
                }
                return Placeholders.As(target, type);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static GameObject FindPath(List<GameObject> roots, string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (GameObject root in roots)
            {
                if (root.name == parts[0])
                {
                    return parts.Length == 1 ? root : root.transform.Find(parts[1]) == null ? null : root.transform.Find(parts[1]).gameObject;
                }
            }
            return null;
        }

        internal static void LoadScene(string name)
        {
            List<GameObject> roots = Templates(name);
            if (roots == null)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it is not in the view table");
                return;
            }
            Cloner.CloneScene(roots);
        }
    }

    /// Blank placeholders for inspector fields that no view sets ([HideInInspector] fields are
    /// not wired by a scene and stay as the code left them, but for the empty list that Unity's
    /// serializer gives a list).
    internal static class Placeholders
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Flags);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    bool own = t.Assembly == typeof(Object).Assembly;
                    if ((f.IsPublic || own || f.IsDefined(typeof(SerializeField), false)) && (own || IsSerializable(f.FieldType)))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType)
            {
                return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            }
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType)
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        internal static void Fill(Component c, List<Type> chain, List<string> none = null)
        {
            if (c.GetType().Assembly == typeof(Object).Assembly)
            {
                return;
            }
            chain.Add(c.GetType());
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) == null && !chain.Contains(f.FieldType) && chain.Count < 5 && (!f.IsDefined(typeof(HideInInspector), false) || f.FieldType.IsGenericType) && (none == null || !none.Contains(f.Name)))
                {
                    f.SetValue(c, Make(f.FieldType, c.gameObject, f.Name, chain));
                }
            }
            chain.RemoveAt(chain.Count - 1);
        }

        internal static object Make(Type type, GameObject owner, string name, List<Type> chain)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType)
            {
                return Activator.CreateInstance(type);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract)
                {
                    return null;
                }
                GameObject blank = new GameObject(name, true);
                blank.transform._parent = owner.transform;
                owner.transform.children.Add(blank.transform);
                if (type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type))
                {
                    return As(blank, type);
                }
                Component added = blank.AddComponent(type);
                Fill(added, chain);
                return added;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    return null;
                }
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            if (type.IsClass && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        internal static Object As(GameObject go, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                return go;
            }
            return go.GetComponent(type);
        }
    }

    /// Instantiate: a copy of an object tree with its serialized fields, references inside the
    /// tree pointing at the copies.
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, bool appendClone)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, null, map);
            if (appendClone)
            {
                copy.name = source.name + "(Clone)";
            }
            CopyFields(map);
            Lifecycle.Refresh(copy);
            return map[original];
        }

        internal static void CloneScene(List<GameObject> roots)
        {
            var map = new Dictionary<Object, Object>();
            var copies = new List<GameObject>();
            foreach (GameObject root in roots)
            {
                copies.Add(CloneTree(root, null, map));
            }
            CopyFields(map);
            foreach (GameObject copy in copies)
            {
                Lifecycle.Refresh(copy);
            }
        }

        static GameObject CloneTree(GameObject source, GameObject parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, false);
            if (!source.activeSelf)
            {
                copy.SetActive(false);
            }
            if (parent != null)
            {
                Scene.roots.Remove(copy.transform);
                copy.transform._parent = parent.transform;
                parent.transform.children.Add(copy.transform);
            }
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, copy, map);
            }
            return copy;
        }

        static void CopyFields(Dictionary<Object, Object> map)
        {
            foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
            {
                if (!(pair.Key is Component))
                {
                    continue;
                }
                foreach (FieldInfo f in Placeholders.SerializedFields(pair.Key.GetType()))
                {
                    f.SetValue(pair.Value, Map(f.GetValue(pair.Key), map));
                }
            }
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Map(array.GetValue(i), map), i);
                }
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(Map(item, map));
                }
                return copy;
            }
            if (type.IsClass && type != typeof(string) && type.GetConstructor(Type.EmptyTypes) != null && Placeholders.IsSerializable(type))
            {
                object copy = Activator.CreateInstance(type);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (!f.IsInitOnly)
                    {
                        f.SetValue(copy, Map(f.GetValue(value), map));
                    }
                }
                return copy;
            }
            return value;
        }
    }
}
