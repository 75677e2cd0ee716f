// Stand-in for the Unity engine (for the player): the driver that runs frames, scenes, coroutines and copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static int gen, frame;
        internal static double T;
        internal static Scene active, building, ddol = new Scene("DontDestroyOnLoad", true);
        internal static List<Scene> scenes = new List<Scene>();
        internal static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        internal static List<Coroutine> cos = new List<Coroutine>();
        internal static List<(string n, LoadSceneMode m, AsyncOperation op)> loads = new List<(string, LoadSceneMode, AsyncOperation)>();
        static Dictionary<(Type, string), MethodInfo> calls = new Dictionary<(Type, string), MethodInfo>();
        static Dictionary<Type, List<FieldInfo>> fields = new Dictionary<Type, List<FieldInfo>>();

        public static bool QuitRequested { get; internal set; }
        public static IEnumerable<GameObject> DontDestroyOnLoadObjects => ddol.roots.ToArray();

        public static void Reset()
        {
            gen++;
            frame = 0;
            T = 0;
            active = building = null;
            ddol = new Scene("DontDestroyOnLoad", true);
            scenes.Clear();
            builders.Clear();
            prefabs.Clear();
            cos.Clear();
            loads.Clear();
            Input.Clear();
            Input.mousePosition = default(Vector3);
            QuitRequested = false;
        }

        public static void RegisterScene(string name, Action builder) => builders[name] = builder;
        public static void RegisterPrefab(string path, Object asset) => prefabs[path] = asset;
        public static GameObject NewPrefab(string name) => new GameObject(name, null);

        public static void Run(float seconds)
        {
            // Unlike Unity's variable frame time, every frame here lasts exactly 0.02 s. A span
            // therefore becomes whole frames rounded up, with at least one, so 0.1 s gives five.
            for (int n = Math.Max(1, (int)Math.Ceiling(seconds / 0.02 - 1e-4)); n > 0; n--) Frame();
        }

        public static void Frame()
        {
            frame++;
            T += 0.02;
            for (int n = loads.Count; n > 0 && loads.Count > 0; n--)
            {
                var (name, mode, op) = loads[0];
                if (op != null)
                {
                    op.progress = 0.9f;
                    if (!op.allowSceneActivation) break;
                }
                loads.RemoveAt(0);
                Load(name, mode);
                if (op != null) { op.progress = 1f; op.done = true; }
            }
            var mbs = new List<MonoBehaviour>();
            foreach (var g in Live())
                foreach (var c in g.comps) if (c is MonoBehaviour m) mbs.Add(m);
            foreach (var m in mbs) if (m.isOn && !m.started) { m.started = true; Send(m, "Start"); }
            foreach (var m in mbs) if (m.isOn && m.started) Send(m, "Update");
            // Each frame runs Update and then exactly one FixedUpdate. Unity calls FixedUpdate
            // before Update, and as often as its fixed timestep needs, which may be zero or
            // several times.
            foreach (var m in mbs) if (m.isOn && m.started) Send(m, "FixedUpdate");
            foreach (var c in cos.ToArray())
            {
                if (c.done) continue;
                if (!c.mb.Alive || !c.mb.go.activeInHierarchy) { c.done = true; cos.Remove(c); }
                else if (frame > c.f && (c.w is WaitForSeconds ? T >= c.until - 1e-6 : c.w is AsyncOperation a ? a.isDone : !(c.w is Coroutine k) || k.done)) Step(c);
            }
            var anims = new List<Animator>();
            foreach (var g in Live())
                foreach (var c in g.comps) if (c is Animator a) anims.Add(a);
            foreach (var a in anims)
                if (a.Alive && a.enabled && a.go.activeInHierarchy) Safe(a.Tick);
            Input.Clear();
        }

        internal static Scene Target
        {
            get
            {
                if (building != null) return building;
                if (active == null) { active = new Scene("Untitled", true); scenes.Add(active); }
                return active;
            }
        }

        internal static List<GameObject> Live()
        {
            var l = new List<GameObject>();
            foreach (var s in scenes) if (s.awake) foreach (var r in s.roots) Walk(r, l);
            foreach (var r in ddol.roots) Walk(r, l);
            return l;
        }
        static void Walk(GameObject g, List<GameObject> l)
        {
            if (!g.act) return;
            l.Add(g);
            foreach (var k in g.transform.kids) Walk(k.go, l);
        }

        internal static void Load(string name, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered"); return; }
            if (mode == LoadSceneMode.Single) foreach (var old in scenes.ToArray()) Unload(old);
            var s = new Scene(name);
            scenes.Add(s);
            if (active == null) active = s;
            var prev = building;
            building = s;
            try { build(); } finally { building = prev; }
            s.awake = true;
            foreach (var r in s.roots.ToArray()) Sync(r);
            s.isLoaded = true;
        }

        internal static void Unload(Scene s)
        {
            if (s == null || !scenes.Remove(s)) return;
            s.isLoaded = false;
            foreach (var r in s.roots.ToArray()) Object.Destroy(r);
            if (active == s) active = scenes.Count > 0 ? scenes[0] : null;
        }

        internal static void Sync(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) SyncComp(c);
            foreach (var k in g.transform.kids.ToArray()) Sync(k.go);
        }

        // Awake at the first activation in a loaded scene, then OnEnable/OnDisable as the state changes.
        internal static void SyncComp(Component c)
        {
            if (!(c is MonoBehaviour m) || !m.Alive) return;
            var g = m.go;
            if (!m.awoken && g.scn != null && g.scn.awake && g.activeInHierarchy) { m.awoken = true; Send(m, "Awake"); }
            bool want = m.Alive && m.enabled && g.Alive && g.scn != null && g.scn.awake && g.activeInHierarchy;
            if (want != m.isOn) { m.isOn = want; Send(m, want ? "OnEnable" : "OnDisable"); }
            if (!g.activeInHierarchy || !g.Alive) Stop(m);
        }

        internal static void Send(MonoBehaviour m, string name)
        {
            var t = m.GetType();
            if (!calls.TryGetValue((t, name), out var mi))
            {
                for (var x = t; mi == null && x != typeof(MonoBehaviour); x = x.BaseType)
                    mi = x.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                calls[(t, name)] = mi;
            }
            if (mi != null) Safe(() => { if (mi.Invoke(m, null) is IEnumerator e) m.StartCoroutine(e); });
        }

        // Like Unity, an exception in a script is logged and the frame goes on.
        static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogError((e is TargetInvocationException ? e.InnerException : e).ToString()); }
        }

        internal static void SendAll(string name)
        {
            foreach (var g in Live())
                foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m && m.isOn) Send(m, name);
        }

        internal static Coroutine StartCo(MonoBehaviour m, IEnumerator e)
        {
            if (m.go == null || !m.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + m.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { mb = m };
            c.st.Push(e);
            cos.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (true)
            {
                var e = c.st.Peek();
                bool more = false;
                Safe(() => more = e.MoveNext());
                if (!more)
                {
                    c.st.Pop();
                    if (c.st.Count > 0) continue;
                    c.done = true;
                    cos.Remove(c);
                    return;
                }
                if (e.Current is IEnumerator inner) { c.st.Push(inner); continue; }
                c.w = e.Current;
                c.f = frame;
                if (c.w is WaitForSeconds ws) c.until = T + ws.s;
                return;
            }
        }

        internal static void Stop(MonoBehaviour m)
        {
            foreach (var c in cos) if (c.mb == m) c.done = true;
            cos.RemoveAll(c => c.mb == m);
        }

        // Instantiate: engine components keep all their fields, scripts their public and [SerializeField] ones.
        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            var t = from.GetType();
            if (!fields.TryGetValue(t, out var l))
            {
                l = new List<FieldInfo>();
                for (var x = t; x != typeof(Component); x = x.BaseType)
                    foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute)) && (x.Assembly == typeof(Engine).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                            l.Add(f);
                fields[t] = l;
            }
            // Only arrays are copied element by element. Lists, dictionaries and other reference
            // fields end up shared between original and clone, whereas Unity gives the clone its
            // own deep copy of serialized lists and leaves unserialized fields at their initial
            // value.
            foreach (var f in l) f.SetValue(to, Remap(f.GetValue(from), map));
            to.Cloned();
        }

        // References into the copied hierarchy point to the copy (also in arrays, events and lambdas' captures).
        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var r) ? r : o;
            if (v is UnityEventBase ev) return ev.Copy(d => d.Target == null ? d : Delegate.CreateDelegate(d.GetType(), Remap(d.Target, map), d.Method));
            if (v is Array a && a.Rank == 1)
            {
                var n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++) n.SetValue(Remap(n.GetValue(i), map), i);
                return n;
            }
            if (v != null && !v.GetType().IsValueType && v.GetType().IsDefined(typeof(CompilerGeneratedAttribute)))
            {
                var n = RuntimeHelpers.GetUninitializedObject(v.GetType());
                foreach (var f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(n, Remap(f.GetValue(v), map));
                return n;
            }
            return v;
        }
    }
}
