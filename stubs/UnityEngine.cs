// Stand-in for the Unity engine core (UnityEngine): objects, components, the player loop, coroutines, Time, Input,
// PlayerPrefs, Application, Debug. Written from its callers in src/; a plain engine that runs the scripts, no renderer.
// Stand-in-only API (host and tests):
//   PlayerLoop.sceneBuilder = n => ...  builds scene n in code; while it runs, new objects get no Awake/OnEnable; after it
//       returns: Awake then OnEnable per object in creation order (active objects, enabled scripts), then Destroys are done.
//   PlayerLoop.Boot(n) loads scene n at once.  PlayerLoop.Frame() runs one 0.02 s frame.  PlayerLoop.Run(s) frames unpaced.
//   Frame order: Time += 0.02; Start (pending); FixedUpdate; physics (motor joints, bodies, triggers); Start; Update;
//       coroutines; animator events; LateUpdate; end-of-frame coroutines; Destroy; a pending LoadScene (new buildIndex
//       from the next frame); key presses cleared.
//   PlayerLoop.Reset() destroys all objects and clears Time, scene, prefabs, input (sceneBuilder stays).
//   PlayerLoop.MakePrefab(root): root's hierarchy becomes an asset (no lifecycle, not found by Find*, kept by LoadScene);
//       Instantiate(prefab) makes a live copy (fields copied, references into the copy remapped), Awake/OnEnable at once.
//       Build prefabs inside sceneBuilder, or MakePrefab the root before adding scripts: outside it AddComponent wakes at once.
//   animator.AddEvent(state, time, function): Play(state) calls SendMessage(function) on its object after time s.
//   Input.SimulateKeyUp(key): GetKeyUp(key) is true during the next frame.  Input.mousePosition is a plain field.
//   Object.FindObjectsOfType<T>() lists components on active objects.  Debug.Log* and script exceptions print to Console.Out.
//   Camera.main is the enabled Camera on the active object tagged MainCamera; UI objects needing RectTransform get one by
//       AddComponent<RectTransform>() or new GameObject(name, typeof(RectTransform)).
//   PlayerPrefs live in <persistentDataPath>/PlayerPrefs.txt; persistentDataPath = $PERSISTENT_DATA_PATH or ~/.dragracing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name = "";
        public virtual string name { get { return _name; } set { _name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public override bool Equals(object o) { return o is Object u ? this == u : o is null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(GameObject o) { if (o) PlayerLoop.destroyQueue.Add(o); }
        /// <summary>
        /// Only a GameObject is queued, so given a component this does nothing; Unity removes that
        /// component at the end of the frame.
        /// </summary>
        public static void Destroy(Object o) { if (o is GameObject g) Destroy(g); }
        public static void DontDestroyOnLoad(GameObject o) { PlayerLoop.Root(o).ddol = true; }
        public static GameObject Instantiate(GameObject original) { return PlayerLoop.Clone(original, null, null); }
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) { return PlayerLoop.Clone(original, position, rotation); }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return PlayerLoop.components.Where(c => !c.destroyed && c.gameObject.activeInHierarchy && !PlayerLoop.IsPrefab(c.gameObject)).OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>()
        {
            return PlayerLoop.Subtree(go).Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                var m = this as MonoBehaviour;
                if (m != null && m.awoken && go.activeInHierarchy && PlayerLoop.Quiet(go) == false)
                    PlayerLoop.Call(m, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCo(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = PlayerLoop.Method(GetType(), methodName);
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            return PlayerLoop.StartCo(this, e, methodName);
        }
        public void StopCoroutine(string methodName) { PlayerLoop.StopCos(c => ReferenceEquals(c.owner, this) && c.method == methodName); }
        public void StopCoroutine(Coroutine routine) { PlayerLoop.StopCos(c => c == routine); }
        public void StopAllCoroutines() { PlayerLoop.StopCos(c => ReferenceEquals(c.owner, this)); }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool active = true, ddol, prefab;
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; internal set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            PlayerLoop.objects.Add(this);
            PlayerLoop.created?.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parentT is null || transform.parentT.go.activeInHierarchy); } }
        public void SetActive(bool value)
        {
            if (active != value) PlayerLoop.ChangeHierarchy(this, () => active = value);
        }

        internal void Attach(Component c) { c.go = this; comps.Add(c); PlayerLoop.components.Add(c); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is RectTransform rt)
            {
                // A RectTransform takes the place of the plain Transform, as in Unity (callers add it to new objects only).
                rt.go = this; comps[0] = rt; PlayerLoop.components.Add(rt);
                transform.destroyed = true; transform = rt;
                return rt;
            }
            Attach(c);
            var m = c as MonoBehaviour;
            if (m != null && !PlayerLoop.Quiet(this) && activeInHierarchy) PlayerLoop.Wake(m);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t && !c.destroyed) return t; return default(T); }
        public T[] GetComponents<T>() { return comps.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        /// <summary>
        /// Calls the method on every MonoBehaviour of the object and silently skips those that lack
        /// it. By default Unity logs an error when no script on the object has a receiver.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var m in comps.OfType<MonoBehaviour>().ToArray()) PlayerLoop.Call(m, methodName);
        }

        static IEnumerable<GameObject> Live() { return PlayerLoop.objects.Where(g => !g.destroyed && g.activeInHierarchy && !PlayerLoop.IsPrefab(g)).ToArray(); }
        /// <summary>
        /// Matches the whole name of a live object. Unlike Unity, a name containing '/' is not read
        /// as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) { return Live().FirstOrDefault(g => g.name == name); }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return Live().FirstOrDefault(g => g.tag == tag); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> kids = new List<Transform>();
        Vector3 euler;
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        /// <summary>
        /// World position is the parent's position plus the local one, so parent rotation and scale
        /// are ignored, while Unity applies the parent's full transform. For example, a child at
        /// local (1, 0, 0) under a parent at (5, 0, 0) turned 90° about z is at (6, 0, 0) here, not
        /// (5, 1, 0).
        /// </summary>
        public Vector3 position
        {
            get { return parentT is null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT is null ? value : value - parentT.position; }
        }
        public Vector3 localEulerAngles { get { return new Vector3(Deg(euler.x), Deg(euler.y), Deg(euler.z)); } set { euler = value; } }
        /// <summary>
        /// World angles are the parent's and the local Euler angles added axis by axis, each
        /// wrapped into [0, 360). Unity composes the rotations, which gives the same result only
        /// when both turn about one shared axis.
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return parentT is null ? localEulerAngles : Norm(parentT.eulerAngles + euler); }
            set { euler = parentT is null ? value : value - parentT.eulerAngles; }
        }
        public Quaternion rotation { get { return new Quaternion { e = eulerAngles }; } set { eulerAngles = value.e; } }
        static float Deg(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
        static Vector3 Norm(Vector3 v) { return new Vector3(Deg(v.x), Deg(v.y), Deg(v.z)); }
        public void Rotate(Vector3 eulers) { euler = euler + eulers; }

        public Transform root { get { return parentT is null ? this : parentT.root; } }
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var wp = position;
            PlayerLoop.ChangeHierarchy(go, () =>
            {
                parentT?.kids.Remove(this);
                parentT = p;
                p?.kids.Add(this);
                if (worldPositionStays) position = wp;
            });
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Built from sizeDelta and pivot alone. Unity also stretches the rect with the parent's
        /// rect when anchorMin and anchorMax differ, so the two agree only for anchors that meet at
        /// one point. For example, sizeDelta (100, 100) with pivot (0.5, 0.5) gives x = -50, y =
        /// -50, 100 by 100.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }

    public sealed class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame { }
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done, stopped, endOfFrame;
        internal float wakeAt;
        internal int frame;
        internal Coroutine waitOn, waiter;
    }

    public static class PlayerLoop
    {
        public static Action<int> sceneBuilder;
        public static bool quit;
        internal static int scene, pendingScene = -1, frame, loading, cloning;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<GameObject> created;
        internal static List<GameObject> destroyQueue = new List<GameObject>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Boot(int scene) { PlayerLoop.scene = scene; Load(scene); }
        public static void Run(float seconds) { for (int i = (int)Math.Round(seconds / 0.02f); i > 0; i--) Frame(); }
        public static void MakePrefab(GameObject go) { go.prefab = true; }

        public static void Frame()
        {
            frame++;
            Input.BeginFrame();
            Starts();
            Broadcast("FixedUpdate");
            Physics2DStep.Step();
            Starts();
            Broadcast("Update");
            Resume(false);
            foreach (var a in Live<Animator>()) a.Tick();
            Broadcast("LateUpdate");
            Resume(true);
            DestroyPending();
            if (pendingScene >= 0) { int n = pendingScene; pendingScene = -1; Load(n); }
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            objects.Clear(); components.Clear(); coroutines.Clear(); destroyQueue.Clear();
            created = null; frame = loading = cloning = scene = 0; pendingScene = -1; quit = false;
            Input.Reset(); PlayerPrefs.data = null; Physics2DStep.lastX.Clear();
        }

        // ---- lifecycle ----
        internal static void Load(int n)
        {
            foreach (var g in objects.ToArray())
                if (g.transform.parentT is null && !g.ddol && !g.prefab && !g.destroyed) DestroyNow(g);
            var list = created = new List<GameObject>();
            loading++;
            try { sceneBuilder?.Invoke(n); }
            finally { loading--; created = null; }
            foreach (var g in list)
                if (!g.destroyed && !IsPrefab(g) && g.activeInHierarchy) WakeObject(g);
            scene = n;
            DestroyPending();
        }

        internal static GameObject Root(GameObject g) { return g.transform.root.go; }
        internal static bool IsPrefab(GameObject g) { return Root(g).prefab; }
        internal static bool Quiet(GameObject g) { return loading > 0 || cloning > 0 || IsPrefab(g); }
        internal static List<GameObject> Subtree(GameObject g)
        {
            var r = new List<GameObject> { g };
            for (int i = 0; i < r.Count; i++) foreach (var k in r[i].transform.kids) r.Add(k.go);
            return r;
        }
        static IEnumerable<T> Live<T>() where T : Component
        {
            return components.OfType<T>().Where(c => !c.destroyed && c.go.activeInHierarchy && !IsPrefab(c.go)).ToArray();
        }

        internal static void Wake(MonoBehaviour m)
        {
            if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
            if (m._enabled && !m.destroyed && m.go.activeInHierarchy) Call(m, "OnEnable");
        }
        static void WakeObject(GameObject g) { foreach (var m in g.comps.OfType<MonoBehaviour>().ToArray()) Wake(m); }

        internal static void ChangeHierarchy(GameObject g, Action change)
        {
            var sub = Subtree(g);
            var before = sub.Select(x => x.activeInHierarchy).ToArray();
            change();
            if (Quiet(g)) return;
            for (int i = 0; i < sub.Count; i++)
            {
                var x = sub[i];
                if (x.destroyed || x.activeInHierarchy == before[i]) continue;
                if (x.activeInHierarchy) { WakeObject(x); continue; }
                foreach (var m in x.comps.OfType<MonoBehaviour>().ToArray())
                {
                    if (m.awoken && m._enabled) Call(m, "OnDisable");
                    StopCos(c => ReferenceEquals(c.owner, m));
                }
            }
        }

        static void Starts()
        {
            foreach (var m in Live<MonoBehaviour>())
                if (m.awoken && !m.started && m._enabled && !m.destroyed && m.go.activeInHierarchy) { m.started = true; Call(m, "Start"); }
        }

        static void Broadcast(string name)
        {
            foreach (var m in Live<MonoBehaviour>())
                if (m.started && m._enabled && !m.destroyed && m.go.activeInHierarchy && Method(m.GetType(), name) != null) Call(m, name);
        }

        internal static MethodInfo Method(Type t, string name)
        {
            MethodInfo m;
            if (methods.TryGetValue((t, name), out m)) return m;
            for (var x = t; m == null && x != null && x != typeof(MonoBehaviour); x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length <= 1);
            return methods[(t, name)] = m;
        }

        internal static void Call(MonoBehaviour b, string name, object arg = null)
        {
            var m = Method(b.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e) StartCo(b, e, name);
            }
            catch (Exception ex) { Debug.LogException(ex is TargetInvocationException t ? t.InnerException : ex); }
        }

        // ---- destruction ----
        internal static void DestroyPending()
        {
            while (destroyQueue.Count > 0)
            {
                var g = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (!g.destroyed) DestroyNow(g);
            }
        }

        static void DestroyNow(GameObject g)
        {
            var sub = Subtree(g);
            foreach (var x in sub)
                foreach (var m in x.comps.OfType<MonoBehaviour>().ToArray())
                    if (m.awoken && !IsPrefab(x))
                    {
                        if (m._enabled && x.activeInHierarchy) Call(m, "OnDisable");
                        Call(m, "OnDestroy");
                    }
            g.transform.parentT?.kids.Remove(g.transform);
            g.transform.parentT = null;
            foreach (var x in sub)
            {
                x.destroyed = true;
                foreach (var c in x.comps) c.destroyed = true;
            }
            StopCos(c => c.owner.destroyed);
            objects.RemoveAll(x => x.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        // ---- coroutines ----
        internal static Coroutine StartCo(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, method = method };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCos(Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(which).ToArray()) { c.stopped = true; coroutines.Remove(c); }
        }

        static void Step(Coroutine c)
        {
            while (true)
            {
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.stopped = true; coroutines.Remove(c); return; }
                if (c.stopped) return;
                if (!more)
                {
                    c.done = true;
                    coroutines.Remove(c);
                    var w = c.waiter;
                    if (w != null && !w.stopped && !w.done && w.waitOn == c) { w.waitOn = null; Step(w); }
                    return;
                }
                object y = c.routine.Current;
                c.waitOn = null; c.endOfFrame = false; c.wakeAt = 0; c.frame = frame;
                if (y is IEnumerator ie) y = StartCo(c.owner, ie, null);
                if (y is Coroutine inner)
                {
                    if (inner.done) continue;
                    c.waitOn = inner; inner.waiter = c;
                }
                else if (y is WaitForSeconds ws) c.wakeAt = Time.time + ws.seconds;
                else if (y is WaitForEndOfFrame) c.endOfFrame = true;
                return;
            }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.stopped || c.done || c.waitOn != null || c.endOfFrame != endOfFrame) continue;
                if (!endOfFrame && (c.frame == frame || c.wakeAt > Time.time + 1e-4f)) continue;
                Step(c);
            }
        }

        // ---- Instantiate ----
        internal static GameObject Clone(GameObject src, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            cloning++;
            try
            {
                copy = CloneTree(src, null, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                copy.name = src.name + "(Clone)";
                if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
            }
            finally { cloning--; }
            if (loading == 0)
                foreach (var g in Subtree(copy))
                    if (!g.destroyed && g.activeInHierarchy) WakeObject(g);
            return copy;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, active = src.active };
            map[src] = g;
            if (src.transform is RectTransform srt)
            {
                var rt = g.AddComponent<RectTransform>();
                CopyFields(srt, rt, map);
            }
            var t = g.transform;
            t.localPosition = src.transform.localPosition; t.localEulerAngles = src.transform.localEulerAngles; t.localScale = src.transform.localScale;
            map[src.transform] = t;
            foreach (var c in src.comps.Skip(1)) map[c] = g.AddComponent(c.GetType());
            if (parent != null) { t.parentT = parent; parent.kids.Add(t); }
            foreach (var k in src.transform.kids) CloneTree(k.go, t, map);
            return g;
        }

        /// <summary>
        /// Copies every instance field by reference, private and non-serialized ones included. A
        /// list or array field ends up shared by the original and the copy, and only references to
        /// objects inside the copied hierarchy are swapped for their copies through map. Unity
        /// copies serialized fields only and gives the copy its own lists and arrays.
        /// </summary>
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(dst, Remap(f.GetValue(src), map));
            if (src is Behaviour b) ((Behaviour)dst)._enabled = b._enabled;
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            object r;
            return v is Object && map.TryGetValue(v, out r) ? r : v;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Time moves exactly 0.02 s per Frame, and deltaTime and the other step lengths are fixed
        /// at that, while Unity measures real frame times. After 50 frames Time.time is 50 × 0.02 =
        /// 1.0.
        /// </summary>
        public static float time { get { return (float)(PlayerLoop.frame * 0.02); } }
        public static float deltaTime { get { return 0.02f; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float smoothDeltaTime { get { return 0.02f; } }
    }

    /// <summary>
    /// Only Escape is defined here, while Unity's KeyCode lists every key.
    /// </summary>
    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static HashSet<KeyCode> next = new HashSet<KeyCode>(), now = new HashSet<KeyCode>();
        public static bool multiTouchEnabled;
        public static Vector3 mousePosition;
        public static bool GetKeyUp(KeyCode key) { return now.Contains(key); }
        public static void SimulateKeyUp(KeyCode key) { next.Add(key); }
        internal static void BeginFrame() { now = next; next = new HashSet<KeyCode>(); }
        internal static void EndFrame() { now.Clear(); }
        internal static void Reset() { now.Clear(); next.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        /// <summary>
        /// Log, LogWarning and LogError all write the bare message to standard output with no level
        /// marker or stack trace, unlike the Unity console.
        /// </summary>
        public static void LogWarning(object message) { Console.Out.WriteLine(message); }
        public static void LogError(object message) { Console.Out.WriteLine(message); }
        public static void LogException(Exception exception) { Console.Out.WriteLine(exception); }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> data;
        static string file;
        static Dictionary<string, string> Data
        {
            get
            {
                var f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (data != null) return data;
                file = f;
                data = new Dictionary<string, string>();
                if (File.Exists(f))
                    foreach (var line in File.ReadAllLines(f))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0) data[line.Substring(0, i)] = line.Substring(i + 1);
                    }
                return data;
            }
        }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static int GetInt(string key)
        {
            string v; int i;
            return Data.TryGetValue(key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : 0;
        }
        /// <summary>
        /// Rewrites the whole file on every SetInt, where Unity keeps changes in memory until
        /// PlayerPrefs.Save or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Data[key] = value.ToString(CultureInfo.InvariantCulture); File.WriteAllLines(file, data.Select(p => p.Key + "=" + p.Value)); }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dragracing");
                Directory.CreateDirectory(p);
                return p;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080, so Camera.aspect is always 1920 / 1080, about 1.78; Unity reports
        /// the real window or display size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
