// Stand-in for Unity's Resources and scene loading: prefabs/scenes built from assets/prefabs|scenes/<name>.txt layouts; blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine
{
    public class Resources
    {
        // A loaded prefab stays outside the scene (no Awake, no Update) until Instantiate copies it.
        public static T Load<T>(string path) where T : Object
        {
            Type type = typeof(T);
            // Object, GameObject and component types always go to a prefab layout, so unlike
            // Unity, Load<Object> never returns a texture, clip or material at that path.
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // Where Unity returns null for a path with no asset, a missing layout here still
                // gives a blank GameObject named after the last path segment, so a GameObject load
                // is never null.
                GameObject prefab = Layouts.LoadPrefab(path);
                return (type == typeof(Object) || type == typeof(GameObject) ? prefab : (Object)prefab.GetComponent(type)) as T;
            }
            // Only audio clips, textures and materials are produced; any other asset type gives
            // null here.
            return Layouts.LoadAsset(path, type) as T;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing here, unlike Unity, which unloads assets that nothing references.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    internal static class Layouts
    {
        private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<(Type, string), Object> s_assets = new Dictionary<(Type, string), Object>();
        private static readonly HashSet<string> s_loading = new HashSet<string>();
        private static Dictionary<string, Type> s_componentTypes;

        internal static void Reset()
        {
            foreach (GameObject prefab in s_prefabs.Values)
            {
                Engine.DestroyNow(prefab);
            }
            foreach (Object asset in s_assets.Values)
            {
                asset.m_destroyed = true;
            }
            s_prefabs.Clear();
            s_assets.Clear();
            s_loading.Clear();
        }

        private static string LastSegment(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash < 0 ? path : path.Substring(slash + 1);
        }

        internal static Object LoadAsset(string path, Type type)
        {
            Type kind = typeof(AudioClip).IsAssignableFrom(type) ? typeof(AudioClip)
                : typeof(Texture).IsAssignableFrom(type) ? typeof(Texture2D)
                : typeof(Material).IsAssignableFrom(type) ? typeof(Material)
                : null;
            if (kind == null)
            {
                return null;
            }
            if (!s_assets.TryGetValue((kind, path), out Object asset))
            {
                // Any path yields an empty asset named after its last segment, cached per kind and
                // path, where Unity returns null when no such asset exists; a Texture request
                // receives a Texture2D.
                asset = kind == typeof(AudioClip) ? new AudioClip()
                    : kind == typeof(Texture2D) ? new Texture2D()
                    : (Object)new Material();
                asset.name = LastSegment(path);
                s_assets[(kind, path)] = asset;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (s_prefabs.TryGetValue(path, out GameObject cached) && !cached.m_destroyed)
            {
                return cached;
            }
            string dir = Path.Combine(Engine.AssetsPath, "prefabs");
            string file = Path.Combine(dir, path + ".txt");
            // Unlike Unity's Resources paths, which must match the folder layout, a path whose
            // file is missing falls back to a layout named by its last segment, so 'enemies/Orc'
            // can load prefabs/Orc.txt.
            if (!File.Exists(file))
            {
                file = Path.Combine(dir, LastSegment(path) + ".txt");
            }
            Engine.s_buildDepth++;
            try
            {
                GameObject root = new GameObject(LastSegment(path), false);
                if (!File.Exists(file))
                {
                    Console.Error.WriteLine("[engine] no layout for prefab '" + path + "': blank placeholder");
                }
                else if (!s_loading.Add(file))
                {
                    Console.Error.WriteLine("[engine] prefab '" + path + "' places itself: left empty inside");
                }
                else
                {
                    try
                    {
                        new LayoutFile(file, root).Build();
                    }
                    finally
                    {
                        s_loading.Remove(file);
                    }
                }
                s_prefabs[path] = root;
                return root;
            }
            finally
            {
                Engine.s_buildDepth--;
            }
        }

        internal static void BuildScene(string name)
        {
            string file = Path.Combine(Engine.AssetsPath, "scenes", name + ".txt");
            if (!File.Exists(file))
            {
                Debug.LogError("Scene '" + name + "' has no layout file " + file);
                return;
            }
            LayoutFile layout = new LayoutFile(file, null);
            Engine.s_buildDepth++;
            try
            {
                layout.Build();
            }
            finally
            {
                Engine.s_buildDepth--;
            }
            foreach (GameObject root in layout.m_sceneRoots)
            {
                Lifecycle.MarkInScene(root);
                Engine.s_roots.Add(root);
            }
            foreach (GameObject root in layout.m_sceneRoots)
            {
                Lifecycle.Activate(root);
            }
        }

        // Component types by simple name (a top-level type before a nested one), across the loaded assemblies
        // that use this one: the game's and the stand-ins'. A test may build a scene before it touches a game
        // type, so the program's own assemblies that a loaded user references are loaded first.
        internal static Type FindComponentType(string name)
        {
            if (s_componentTypes == null)
            {
                Assembly self = typeof(Object).Assembly;
                AssemblyLoadContext context = AssemblyLoadContext.GetLoadContext(self);
                Func<Assembly, bool> usesEngine = a => a == self || a.GetReferencedAssemblies().Any(r => r.Name == self.GetName().Name);
                foreach (Assembly user in context.Assemblies.Where(usesEngine).ToArray())
                {
                    foreach (AssemblyName reference in user.GetReferencedAssemblies())
                    {
                        if (File.Exists(Path.Combine(AppContext.BaseDirectory, reference.Name + ".dll")))
                        {
                            context.LoadFromAssemblyName(reference);
                        }
                    }
                }
                s_componentTypes = context.Assemblies.Where(usesEngine)
                    .SelectMany(a => a.GetTypes())
                    .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                    .OrderBy(t => t.IsNested)
                    .GroupBy(t => t.Name)
                    .ToDictionary(g => g.Key, g => g.First());
            }
            return s_componentTypes.TryGetValue(name, out Type found) ? found : null;
        }
    }

    // One layout file: `PATH: Comp1 Comp2 [-inactive]`, `PATH < PrefabName`, `PATH[.Comp].field = value`, `#` comments.
    internal sealed class LayoutFile
    {
        private readonly string m_file;
        private readonly GameObject m_prefabRoot;
        internal readonly List<GameObject> m_sceneRoots = new List<GameObject>();
        private readonly List<(string left, string value, int line)> m_sets = new List<(string, string, int)>();

        internal LayoutFile(string file, GameObject prefabRoot)
        {
            m_file = file;
            m_prefabRoot = prefabRoot;
        }

        private void Report(int line, string message)
        {
            Console.Error.WriteLine("[engine] " + Path.GetFileName(m_file) + ":" + line + ": " + message);
        }

        internal void Build()
        {
            string[] lines = File.ReadAllLines(m_file);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                int cut = line.IndexOfAny(new[] { '=', '<', ':' });
                if (cut < 0)
                {
                    Resolve(line, true);
                    continue;
                }
                string left = line.Substring(0, cut).Trim();
                string right = line.Substring(cut + 1).Trim();
                switch (line[cut])
                {
                    case '=':
                        m_sets.Add((left, right, i + 1));
                        break;
                    case '<':
                        Place(left, right, i + 1);
                        break;
                    default:
                        Declare(left, right, i + 1);
                        break;
                }
            }
            foreach ((string left, string value, int line) in m_sets)
            {
                try
                {
                    SetField(left, value, line);
                }
                catch (Exception e)
                {
                    Report(line, "cannot set " + left + " = " + value + ": " + e.Message);
                }
            }
        }

        private void Declare(string path, string spec, int line)
        {
            GameObject go = Resolve(path, true);
            var listed = new Dictionary<Type, int>();
            foreach (string token in spec.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                if (token == "-inactive")
                {
                    go.m_activeSelf = false;
                    continue;
                }
                Type type = Layouts.FindComponentType(token);
                if (type == null)
                {
                    Report(line, "unknown component type " + token + ": skipped");
                    continue;
                }
                // A type listed n times on the line: n of it on the object (a placed prefab may hold some already).
                listed[type] = listed.TryGetValue(type, out int n) ? n + 1 : 1;
                if (go.m_components.Count(c => c.GetType() == type && !c.m_destroyed) < listed[type])
                {
                    go.AddComponent(type);
                }
            }
        }

        private void Place(string path, string prefabName, int line)
        {
            GameObject template = Layouts.LoadPrefab(prefabName);
            string norm = Normalize(path);
            int slash = norm.LastIndexOf('/');
            string parentPath = slash < 0 ? null : norm.Substring(0, slash);
            GameObject instance = Cloner.CloneTree(template, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            instance.name = SegmentName(slash < 0 ? norm : norm.Substring(slash + 1), out int _);
            if (parentPath == null && m_prefabRoot == null)
            {
                m_sceneRoots.Add(instance);
                return;
            }
            GameObject parent = parentPath == null ? m_prefabRoot : Resolve(parentPath, true);
            instance.m_transform.SetParent(parent.m_transform, false);
        }

        private static string Normalize(string path)
        {
            path = path.Trim();
            while (path.StartsWith("./"))
            {
                path = path.Substring(2);
            }
            return path == "." ? "" : path.Trim('/');
        }

        // `name#2` = the second sibling of that name.
        private static string SegmentName(string segment, out int index)
        {
            int hash = segment.LastIndexOf('#');
            if (hash > 0 && int.TryParse(segment.Substring(hash + 1), out index) && index > 0)
            {
                return segment.Substring(0, hash);
            }
            index = 1;
            return segment;
        }

        // The candidate that the path segment names, active or not; null when none.
        internal static GameObject Nth(IEnumerable<Transform> candidates, string segment)
        {
            string name = SegmentName(segment, out int index);
            foreach (Transform t in candidates)
            {
                if (t.name == name && --index == 0)
                {
                    return t.m_gameObject;
                }
            }
            return null;
        }

        // PATH inside this file; null when missing and not created.
        internal GameObject Resolve(string path, bool create)
        {
            GameObject current = m_prefabRoot;
            foreach (string segment in Normalize(path).Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                Transform parent = current == null ? null : current.m_transform;
                IEnumerable<Transform> siblings = parent == null ? m_sceneRoots.Select(g => g.m_transform) : parent.m_children;
                GameObject next = Nth(siblings, segment);
                while (next == null && create)
                {
                    GameObject created = new GameObject(SegmentName(segment, out int _), false);
                    if (parent == null)
                    {
                        m_sceneRoots.Add(created);
                    }
                    else
                    {
                        created.m_transform.SetParent(parent, false);
                    }
                    next = Nth(siblings, segment);
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        // `PATH.field`, `PATH.Comp.field`, `.field` (prefab root), `..field`.
        private void SetField(string left, string value, int line)
        {
            int dot = left.LastIndexOf('.');
            if (dot < 0)
            {
                Report(line, "no field in '" + left + "'");
                return;
            }
            string field = left.Substring(dot + 1).Trim();
            string rest = left.Substring(0, dot);
            string compName = null;
            string path = rest;
            int dot2 = rest.LastIndexOf('.');
            if (dot2 >= 0)
            {
                string candidate = rest.Substring(dot2 + 1);
                if (candidate.Length > 0 && Layouts.FindComponentType(candidate) != null && Resolve(rest.Substring(0, dot2), false) != null)
                {
                    compName = candidate;
                    path = rest.Substring(0, dot2);
                }
            }
            GameObject go = Resolve(path, true);
            if (go == null)
            {
                Report(line, "no object at '" + path + "'");
                return;
            }
            foreach (Component c in go.m_components)
            {
                if (compName != null && !IsNamed(c.GetType(), compName))
                {
                    continue;
                }
                FieldInfo f = Array.Find(Cloner.SerializedFields(c.GetType()), sf => sf.Name == field);
                if (f != null)
                {
                    f.SetValue(c, Convert(value, f.FieldType, line));
                    return;
                }
            }
            foreach (Component c in go.m_components)
            {
                if (compName != null && !IsNamed(c.GetType(), compName))
                {
                    continue;
                }
                PropertyInfo p = c.GetType().GetProperty(field, BindingFlags.Instance | BindingFlags.Public);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
                {
                    p.SetValue(c, Convert(value, p.PropertyType, line));
                    return;
                }
            }
            if (compName == null)
            {
                switch (field)
                {
                    case "layer":
                        go.m_layer = int.TryParse(value, out int layer) ? layer : LayerMask.NameToLayer(value);
                        return;
                    case "tag":
                        go.m_tag = Unquote(value);
                        return;
                }
            }
            Report(line, "no field '" + field + "' on " + (compName ?? "any component of") + " '" + path + "'");
        }

        private static bool IsNamed(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        private static string Unquote(string v)
        {
            v = v.Trim();
            if (v.Length >= 2 && v[0] == '"' && v[v.Length - 1] == '"')
            {
                return v.Substring(1, v.Length - 2);
            }
            return v;
        }

        private static float ParseFloat(string s)
        {
            s = s.Trim();
            if (s.EndsWith("f") || s.EndsWith("F"))
            {
                s = s.Substring(0, s.Length - 1);
            }
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        private static float[] ParseTuple(string v)
        {
            v = v.Trim();
            if (v.StartsWith("(") && v.EndsWith(")"))
            {
                v = v.Substring(1, v.Length - 2);
            }
            return v.Split(',').Select(ParseFloat).ToArray();
        }

        // Splits `a, b, (1,2,3)` at the commas outside parentheses.
        private static List<string> SplitList(string v)
        {
            List<string> items = new List<string>();
            int depth = 0;
            int start = 0;
            for (int i = 0; i < v.Length; i++)
            {
                if (v[i] == '(')
                {
                    depth++;
                }
                else if (v[i] == ')')
                {
                    depth--;
                }
                else if (v[i] == ',' && depth == 0)
                {
                    items.Add(v.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            string last = v.Substring(start).Trim();
            if (last.Length > 0 || items.Count > 0)
            {
                items.Add(last);
            }
            return items;
        }

        private object Convert(string value, Type t, int line)
        {
            string v = value.Trim();
            if (t == typeof(string))
            {
                return Unquote(v);
            }
            if (v == "null" && !t.IsValueType)
            {
                return null;
            }
            if (t.IsEnum)
            {
                return Enum.Parse(t, v, true);
            }
            if (t == typeof(bool))
            {
                return bool.Parse(v);
            }
            if (t == typeof(float))
            {
                return ParseFloat(v);
            }
            if (t == typeof(double))
            {
                return (double)ParseFloat(v);
            }
            if (t.IsPrimitive)
            {
                return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            }
            if (t == typeof(Vector2))
            {
                float[] a = ParseTuple(v);
                return new Vector2(a[0], a[1]);
            }
            if (t == typeof(Vector3))
            {
                float[] a = ParseTuple(v);
                return new Vector3(a[0], a[1], a.Length > 2 ? a[2] : 0f);
            }
            if (t == typeof(Vector4))
            {
                float[] a = ParseTuple(v);
                return new Vector4(a[0], a[1], a.Length > 2 ? a[2] : 0f, a.Length > 3 ? a[3] : 0f);
            }
            if (t == typeof(Quaternion))
            {
                float[] a = ParseTuple(v);
                return a.Length == 4 ? new Quaternion(a[0], a[1], a[2], a[3]) : Quaternion.Euler(a[0], a[1], a[2]);
            }
            if (t == typeof(Color))
            {
                float[] a = ParseTuple(v);
                return new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1f);
            }
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                List<string> items = SplitList(v);
                Array array = Array.CreateInstance(e, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Convert(items[i], e, line), i);
                }
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (string item in SplitList(v))
                {
                    list.Add(Convert(item, e, line));
                }
                return list;
            }
            if (t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                return Reference(Unquote(v), t, line);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return Layouts.LoadAsset(Unquote(v), t);
            }
            throw new NotSupportedException("values of type " + t.Name + " are not supported");
        }

        // A path inside this file, else a prefab name.
        private Object Reference(string v, Type t, int line)
        {
            GameObject go = Resolve(v, false);
            bool isPrefab = false;
            if (go == null)
            {
                go = Layouts.LoadPrefab(v);
                isPrefab = true;
            }
            if (t == typeof(Object) || t == typeof(GameObject))
            {
                return go;
            }
            Component c = go.GetComponent(t);
            if (c == null)
            {
                if (isPrefab && go.m_components.Count == 1 && go.m_transform.m_children.Count == 0 && !t.IsAbstract)
                {
                    // A blank placeholder prefab: give it the component the field needs.
                    c = Lifecycle.Create(t, go);
                }
                else
                {
                    Report(line, "'" + v + "' has no " + t.Name);
                }
            }
            return c;
        }
    }
}
