// Stand-in for Unity: Resources.Load and the plain-text prefab layouts (format in README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            // A Sprite is made for any path, even one with no file, whereas Unity returns null
            // when no asset exists at the path; the audio and texture cases below do the same.
            if (type == typeof(Sprite)) return new Sprite { name = name };
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2) { name = name };
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            string file = Path.Combine(Folder, path);
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                if (prefabs.TryGetValue(path, out GameObject g) && g) return g;
                if (File.Exists(file + ".prefab")) return prefabs[path] = Layout.Parse(File.ReadAllText(file + ".prefab"), path);
                if (type == typeof(GameObject)) return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string dir = Path.GetDirectoryName(file);
                if (!Directory.Exists(dir)) return null;
                string found = Directory.GetFiles(dir, Path.GetFileName(file) + ".*").Where(f => !f.EndsWith(".prefab")).OrderBy(f => f).FirstOrDefault();
                if (found == null) return null;
                return new TextAsset(File.ReadAllBytes(found)) { name = name };
            }
            // Any other asset type gives null here, whereas Unity loads whatever asset of that
            // type exists at the path.
            return null;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    // Parser of the layout format: "name [!] [| Component field=value; ...]...", two spaces a level.
    internal static class Layout
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                foreach (Type x in all)
                    if (x.Name == name && typeof(Component).IsAssignableFrom(x) && (t == null || x.Assembly != typeof(Object).Assembly)) t = x;
            }
            if (t != null) types[name] = t;
            return t;
        }

        internal static GameObject Parse(string text, string source)
        {
            bool was = Scene.building;
            Scene.building = true;
            try
            {
                GameObject root = null;
                var stack = new List<GameObject>();
                var refs = new List<Action>();
                int n = 0;
                foreach (string raw in text.Replace("\r", "").Split('\n'))
                {
                    n++;
                    if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) continue;
                    int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
                    string[] segs = raw.Trim().Split('|');
                    string head = segs[0].Trim();
                    bool inactive = head.EndsWith("!");
                    if (inactive) head = head.Substring(0, head.Length - 1).Trim();
                    var g = new GameObject(head) { selfActive = !inactive };
                    if (root == null) root = g;
                    else
                    {
                        if (depth < 1 || depth > stack.Count) throw new FormatException(source + ":" + n + ": bad indentation");
                        Transform p = stack[depth - 1].transform;
                        g.transform.parentT = p;
                        p.children.Add(g.transform);
                    }
                    if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
                    stack.Add(g);
                    for (int i = 1; i < segs.Length; i++) AddSegment(g, segs[i].Trim(), refs, source + ":" + n);
                }
                foreach (Action a in refs) a();
                return root;
            }
            finally { Scene.building = was; }
        }

        static void AddSegment(GameObject g, string seg, List<Action> refs, string where)
        {
            int sp = seg.IndexOf(' ');
            string typeName = sp < 0 ? seg : seg.Substring(0, sp);
            Type t = FindType(typeName) ?? throw new FormatException(where + ": unknown component " + typeName);
            Component c = g.GetComponent(t) ?? g.AddComponent(t);
            Scene.FillDefaults(c);
            string rest = sp < 0 ? "" : seg.Substring(sp + 1).Trim();
            while (rest.Length > 0)
            {
                int eq = rest.IndexOf('=');
                if (eq < 0) throw new FormatException(where + ": expected field=value in '" + rest + "'");
                string field = rest.Substring(0, eq).Trim();
                rest = rest.Substring(eq + 1);
                MemberInfo m = Member(c.GetType(), field) ?? throw new FormatException(where + ": " + typeName + " has no " + field);
                Type ft = m is FieldInfo fi ? fi.FieldType : ((PropertyInfo)m).PropertyType;
                string value;
                int semi = rest.IndexOf(';');
                if (ft == typeof(string)) semi = NextField(c.GetType(), rest);   // a string runs on to the next "; member="
                if (semi < 0) { value = rest.Trim(); rest = ""; }
                else { value = rest.Substring(0, semi).Trim(); rest = rest.Substring(semi + 1).Trim(); }
                if (ft == typeof(string)) value = value.Replace("\\n", "\n");
                if (value.StartsWith("@") || (value.Contains("@") && (ft.IsArray || ft.IsGenericType)))
                    refs.Add(() => Set(c, m, Convert(value, ft, g.transform.root, where)));
                else Set(c, m, Convert(value, ft, null, where));
            }
        }

        static int NextField(Type t, string rest)
        {
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(rest, @";\s*(\w+)\s*="))
                if (Member(t, m.Groups[1].Value) != null) return m.Index;
            return -1;
        }

        static MemberInfo Member(Type t, string name)
        {
            for (Type b = t; b != null; b = b.BaseType)
            {
                const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                MemberInfo m = (MemberInfo)b.GetField(name, F) ?? b.GetProperty(name, F);
                if (m is PropertyInfo p && !p.CanWrite) m = null;
                if (m != null) return m;
            }
            return null;
        }

        static void Set(Component c, MemberInfo m, object v)
        {
            if (m is FieldInfo f) f.SetValue(c, v); else ((PropertyInfo)m).SetValue(c, v);
        }

        static float F(string s) => float.Parse(s.Trim(), CultureInfo.InvariantCulture);

        internal static object Convert(string s, Type t, Transform root, string where)
        {
            s = s.Trim();
            if (t == typeof(string)) return s;
            if (t == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(float)) return F(s);
            if (t == typeof(double)) return double.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(long)) return long.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(byte)) return byte.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsEnum) return Enum.Parse(t, s, true);
            float[] Numbers() => s.Split(',').Select(F).ToArray();
            if (t == typeof(Vector2)) { var a = Numbers(); return new Vector2(a[0], a[1]); }
            if (t == typeof(Vector3)) { var a = Numbers(); return new Vector3(a[0], a[1], a.Length > 2 ? a[2] : 0); }
            if (t == typeof(Color)) { var a = Numbers(); return new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1); }
            if (t == typeof(Quaternion)) { var a = Numbers(); return Quaternion.Euler(a[0], a[1], a[2]); }
            if (t == typeof(Sprite)) return new Sprite { name = s };
            if (t == typeof(AudioClip)) return new AudioClip { name = s };
            if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(2, 2) { name = s };
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                string[] items = s.Length == 0 ? new string[0] : s.Split(',');
                if (t.IsArray)
                {
                    Array arr = Array.CreateInstance(e, items.Length);
                    for (int i = 0; i < items.Length; i++) arr.SetValue(Convert(items[i], e, root, where), i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (string item in items) list.Add(Convert(item, e, root, where));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(t) && s.StartsWith("@"))
            {
                string path = s.Substring(1);
                Transform target = path == "." ? root : root.Find(path);
                if (target == null) throw new FormatException(where + ": no node " + s);
                if (t == typeof(GameObject)) return target.gameObject;
                return target.GetComponent(t) ?? throw new FormatException(where + ": " + s + " has no " + t.Name);
            }
            throw new FormatException(where + ": cannot read '" + s + "' as " + t.Name);
        }
    }
}
