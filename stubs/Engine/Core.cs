// Stand-in for the Unity engine (for the player): objects, components, hierarchy and life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Objects made before Engine.Reset carry an older generation and compare equal to null
        /// afterwards. Unity itself has no such reset.
        /// </summary>
        internal int gen = Engine.gen;
        internal bool dead;
        string nm;
        public virtual string name { get { return nm; } set { nm = value; } }
        internal bool Alive => !dead && gen == Engine.gen;

        static bool Null(Object o) => (object)o == null || !o.Alive;
        public static bool operator ==(Object a, Object b) => Null(a) || Null(b) ? Null(a) && Null(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Null(o);

        public static void DestroyObject(Object o) => Destroy(o);
        public static void Destroy(Object o)
        {
            // Destruction happens at once here, whereas Unity waits until the end of the current
            // frame. Destroying a Transform is silently ignored, where Unity logs an error
            // instead.
            if (o == null || o is Transform) return;
            if (o is GameObject g)
            {
                var t = g.transform;
                if (t.p != null) t.p.kids.Remove(t); else g.scn?.roots.Remove(g);
                Kill(g);
            }
            else if (o is Component c) { c.go.comps.Remove(c); Kill(c); }
            else o.dead = true;
        }
        static void Kill(GameObject g)
        {
            foreach (var k in g.transform.kids.ToArray()) Kill(k.go);
            foreach (var c in g.comps.ToArray()) Kill(c);
            g.dead = true;
        }
        static void Kill(Component c)
        {
            if (c is MonoBehaviour m)
            {
                if (m.isOn) { m.isOn = false; Engine.Send(m, "OnDisable"); }
                if (m.awoken) Engine.Send(m, "OnDestroy");
                Engine.Stop(m);
            }
            c.dead = true;
        }

        public static void DontDestroyOnLoad(Object o)
        {
            var g = (o as GameObject ?? (o as Component)?.go)?.transform.root.go;
            if (g == null || g.scn == null || g.scn == Engine.ddol) return;
            g.scn.roots.Remove(g);
            Engine.ddol.roots.Add(g);
            g.SetScene(Engine.ddol);
            Engine.Sync(g);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type t)
        {
            foreach (var g in Engine.Live())
                foreach (var c in g.comps) if (t.IsInstanceOfType(c)) return c;
            return null;
        }

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            var src = original as GameObject ?? ((Component)(object)original).go;
            var map = new Dictionary<Object, Object>();
            var n = Copy(src, map);
            n.name = src.name + "(Clone)";
            foreach (var kv in map) if (kv.Key is Component c) Engine.CopyFields(c, (Component)kv.Value, map);
            if (parent != null) n.transform.SetParent(parent, false);
            else { var s = Engine.Target; n.SetScene(s); s.roots.Add(n); Engine.Sync(n); }
            return (T)map[original];
        }
        static GameObject Copy(GameObject g, Dictionary<Object, Object> map)
        {
            var n = new GameObject(g.name, null) { act = g.act };
            map[g] = n;
            map[g.transform] = n.transform;
            foreach (var c in g.comps)
                if (!(c is Transform))
                {
                    var k = (Component)Activator.CreateInstance(c.GetType());
                    k.go = n;
                    n.comps.Add(k);
                    map[c] = k;
                }
            foreach (var t in g.transform.kids)
            {
                var k = Copy(t.go, map).transform;
                k.p = n.transform;
                n.transform.kids.Add(k);
            }
            return n;
        }
    }

    public sealed class GameObject : Object
    {
        internal Scene scn;
        internal bool act = true;
        internal List<Component> comps = new List<Component>();
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Engine.Target) { }
        internal GameObject(string name, Scene s)
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, while in Unity only UI objects do and
            // the rest get a plain Transform.
            transform = new RectTransform { go = this };
            comps.Add(transform);
            scn = s;
            s?.roots.Add(this);
        }

        public Scene scene => scn;
        public GameObject gameObject => this;
        public bool activeSelf => act;
        public bool activeInHierarchy => act && (transform.p == null || transform.p.go.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (act == value) return;
            act = value;
            Engine.Sync(this);
        }
        internal void SetScene(Scene s)
        {
            scn = s;
            foreach (var k in transform.kids) k.go.SetScene(s);
        }

        public static GameObject Find(string name)
        {
            foreach (var g in Engine.Live()) if (g.name == name) return g;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t) return t;
            return default(T);
        }
        public T GetComponentInChildren<T>()
        {
            var l = GetComponentsInChildren<T>();
            return l.Length > 0 ? l[0] : default(T);
        }
        // Looks at this object whatever its state, and at its active descendants.
        public T[] GetComponentsInChildren<T>()
        {
            var l = new List<T>();
            Collect(l);
            return l.ToArray();
        }
        void Collect<T>(List<T> l)
        {
            foreach (var c in comps) if (c is T t) l.Add(t);
            foreach (var k in transform.kids) if (k.go.act) k.go.Collect(l);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.go = this;
            comps.Add(c);
            Engine.SyncComp(c);
            return c;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get { return go?.name; } set { go.name = value; } }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        internal virtual void Cloned() { }
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        public bool enabled
        {
            get { return on; }
            set { if (on == value) return; on = value; if (go != null) Engine.SyncComp(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, isOn, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCo(this, routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform p;
        [NonSerialized] internal List<Transform> kids = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // World position is just the sum of local positions up the parent chain. Unlike Unity,
            // parent rotation and scale are not applied.
            get { return p == null ? localPosition : p.position + localPosition; }
            set { localPosition = p == null ? value : value - p.position; }
        }
        public Transform root => p == null ? this : p.root;
        public Transform parent { get { return p; } set { SetParent(value); } }
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var w = position;
            var g = go;
            if (p != null) p.kids.Remove(this); else g.scn?.roots.Remove(g);
            p = parent;
            var s = parent != null ? parent.go.scn : g.scn;
            if (parent != null) parent.kids.Add(this); else s?.roots.Add(g);
            g.SetScene(s);
            if (worldPositionStays) position = w;
            Engine.Sync(g);
        }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public Transform Find(string n)
        {
            var t = this;
            foreach (var s in n.Split('/'))
                if ((t = t.kids.Find(k => k.name == s)) == null) return null;
            return t;
        }
        public Transform FindChild(string n) => Find(n);
        public void DetachChildren()
        {
            foreach (var k in kids.ToArray()) k.SetParent(null);
        }
        public void SetSiblingIndex(int index)
        {
            if (p == null) return;
            p.kids.Remove(this);
            p.kids.Insert(Math.Min(Math.Max(index, 0), p.kids.Count), this);
        }
        public void Translate(float x, float y, float z) => localPosition = localPosition + new Vector3(x, y, z);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// The rect is always centred, as if the pivot were fixed at the middle, whereas in Unity
        /// it follows the pivot.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float s;
        public WaitForSeconds(float seconds) { s = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mb;
        internal Stack<IEnumerator> st = new Stack<IEnumerator>();
        internal object w;
        internal int f;
        internal double until;
        internal bool done;
    }
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal Func<bool> check;
        public bool isDone => done || (check != null && check());
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    public sealed class DisallowMultipleComponent : Attribute { }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
