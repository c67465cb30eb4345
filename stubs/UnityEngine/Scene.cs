// Stand-in for Unity: the scene (live objects, lifecycle messages, Destroy, Instantiate) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scene
    {
        internal static bool building;                // set while a prefab template is built
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Collider> colliders = new List<Collider>();
        static readonly List<(Object obj, float time)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Objects() => objects.ToArray();
        internal static IEnumerable<GameObject> Roots()
        {
            foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.transform.parent == null) yield return g;
        }
        internal static Transform FindPath(string path)
        {
            int i = path.IndexOf('/');
            string root = i < 0 ? path : path.Substring(0, i);
            foreach (GameObject g in Roots())
                if (g.name == root)
                {
                    Transform t = i < 0 ? g.transform : g.transform.Find(path.Substring(i + 1));
                    if (t != null) return t;
                }
            return null;
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider col) colliders.Add(col);
        }

        static MethodInfo Method(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
            for (Type b = t; m == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
                foreach (MethodInfo mi in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
            return methods[(t, name)] = m;
        }

        // Calls a message method on one behaviour if it has it; exceptions are logged, as Unity does.
        internal static bool Call(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = Method(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static void Send(GameObject g, string name, object arg)
        {
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Call(mb, name, arg);
        }

        internal static bool Runnable(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;

        // Awake and OnEnable for everything under g that is now active.
        internal static void Enable(GameObject g)
        {
            if (!g.live || !g.activeInHierarchy) return;
            foreach (Component c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                if (mb.enabled && !mb.onEnabled && !mb.destroyed && g.activeInHierarchy) { mb.onEnabled = true; Call(mb, "OnEnable"); }
            }
            foreach (Transform t in g.transform.children.ToArray()) Enable(t.gameObject);
        }

        internal static void Disable(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour mb) DisableOne(mb);
            foreach (Transform t in g.transform.children.ToArray()) Disable(t.gameObject);
        }
        internal static void DisableOne(MonoBehaviour mb)
        {
            if (!mb.onEnabled) return;
            mb.onEnabled = false;
            Call(mb, "OnDisable");
        }

        internal static void Destroy(Object o, float t)
        {
            if (o is null) return;
            doomed.Add((o, Time.time + t));
        }

        internal static void EndOfFrame()
        {
            foreach (var d in doomed.ToArray())
                if (d.time <= Time.time) { doomed.Remove(d); DestroyNow(d.obj); }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            // A Transform falls through to the last branch and is only flagged destroyed in this
            // stub; Unity refuses to destroy a Transform, logs an error and leaves it in place.
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.live && g.activeInHierarchy) Disable(g);
                Kill(g);
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    DisableOne(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject?.components.Remove(c);
            }
            else o.destroyed = true;
        }
        static void Kill(GameObject g)
        {
            foreach (Transform t in g.transform.children.ToArray()) Kill(t.gameObject);
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
            foreach (Component c in g.components) c.destroyed = true;
            g.destroyed = true;
        }

        // ---- Instantiate: deep copy of a tree, component fields copied, references inside remapped.
        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // An Object that is neither a GameObject nor a Component comes back as the same
            // instance in this stub, while Unity's Instantiate returns a new copy of it.
            if (src == null) return original;
            var map = new Dictionary<Object, Object>();
            bool was = building;
            building = true;
            GameObject copy;
            try { copy = CloneTree(src, map); }
            finally { building = was; }
            copy.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            if (!building)
            {
                MakeLive(copy);
                Enable(copy);
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { selfActive = src.selfActive, layer = src.layer, tag = src.tag };
            map[src] = g;
            Transform st = src.transform, t = g.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            var rt = (RectTransform)t; var srt = st as RectTransform;
            if (srt != null) rt.sizeDelta = srt.sizeDelta;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in st.children)
            {
                if (child.gameObject.destroyed) continue;
                Transform ct = CloneTree(child.gameObject, map).transform;
                ct.parentT = t;
                t.children.Add(ct);
            }
            return g;
        }

        static void MakeLive(GameObject g)
        {
            g.live = true;
            objects.Add(g);
            foreach (Component c in g.components) Register(c);
            foreach (Transform t in g.transform.children) MakeLive(t.gameObject);
        }

        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (Type b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        // Fields Unity would serialise: public or [SerializeField], of value, string, Object, array or list type.
        // The engine's own components copy all their fields.
        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            Type t = f.FieldType;
            if (t.IsArray) t = t.GetElementType();
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
            // Fields whose type is a user [Serializable] class or struct outside UnityEngine fail
            // this test, so Instantiate leaves them as the new component's constructor made them;
            // Unity serialises such fields and copies their contents.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            foreach (FieldInfo f in Fields(from.GetType()))
                if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType());
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in l) nl.Add(CopyValue(x, map));
                    return nl;
                default: return v;
            }
        }

        // Unity leaves serialised arrays and lists empty (not null) and strings "".
        internal static void FillDefaults(Component c)
        {
            if (c.GetType().Assembly == typeof(Object).Assembly) return;
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                if (!Serialized(f) || f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
                else if (t == typeof(string)) f.SetValue(c, "");
            }
        }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal float until = float.MinValue;
        internal object waitFor;
        internal int lastFrame;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.gameObject != null && owner.gameObject.live && !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner)
        {
            foreach (Coroutine c in running)
                if (c.owner == (object)owner) c.done = true;
        }

        static void Step(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            c.waitFor = null; c.until = float.MinValue;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case WaitForSeconds w: c.until = Time.time + w.seconds; return;
                    case WWW www: c.waitFor = www; return;
                    case Coroutine co: c.waitFor = co; return;
                    default: return; // null, an int, anything else: next frame
                }
            }
        }

        internal static void Update()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || c.lastFrame == Time.frameCount) continue;
                if (c.owner.destroyed || (c.owner.gameObject != null && c.owner.gameObject.live && !c.owner.gameObject.activeInHierarchy)) { c.done = true; continue; }
                if (Time.time < c.until) continue;
                if (c.waitFor is WWW w && !w.isDone) continue;
                if (c.waitFor is Coroutine co && !co.done) continue;
                Step(c);
            }
            running.RemoveAll(c => c.done);
        }
    }
}
