// Stand-in for the Unity engine core: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, coroutines,
// the script attributes, and the scene bookkeeping (lifecycle messages, teardown) that EngineHost drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        internal string m_name = "";
        internal bool m_destroyed;

        /// <summary>A component shares its GameObject's name.</summary>
        public string name {
            get => this is Component c && c.m_gameObject is not null ? c.m_gameObject.m_name : m_name;
            set { if (this is Component c && c.m_gameObject is not null) c.m_gameObject.m_name = value; else m_name = value; }
        }

        static bool IsNull(Object o) => o is null || o.m_destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Scene.Clone(original, position, rotation);

        /// <summary>The one scene here is never unloaded, so a root object already lives on; like Unity, it warns for the others.</summary>
        public static void DontDestroyOnLoad(Object target) {
            Transform t = (target as GameObject)?.transform ?? (target as Component)?.transform;
            if (t != null && t.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
        }

        public static Object FindObjectOfType(Type type) => Scene.Find(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => Scene.Find(typeof(T)).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object {
        internal bool m_activeSelf = true;
        internal readonly List<Component> m_components = new List<Component>();
        Transform m_transform;

        public GameObject(string name, params Type[] components) {
            m_name = name;
            m_transform = new Transform { m_gameObject = this };
            m_components.Add(m_transform);
            Scene.s_objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when a tag that is not defined in the
        /// project is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && !m_destroyed && (m_transform.m_parent is null || m_transform.m_parent.m_gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            Scene.Sync(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour b && activeInHierarchy) b.Sync();
            return c;
        }

        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool inactive, List<T> list) {
            if (!inactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.m_transform.m_children) Collect(child.m_gameObject, inactive, list);
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object (disabled ones too); inactive objects get nothing.</summary>
        public void SendMessage(string methodName, object value = null) {
            // A message that no component has is skipped silently here; Unity's SendMessage, with
            // its default options, logs an error when nothing receives the message.
            if (!activeInHierarchy) return;
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour b && !b.m_destroyed) Scene.Call(b, methodName, value);
        }

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Scene.s_objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }

    public class Component : Object {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string t) => m_gameObject.CompareTag(t);
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component {
        internal bool m_enabled = true;
        public bool enabled {
            get => m_enabled;
            set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour b) b.Sync(); }
        }
    }

    public class MonoBehaviour : Behaviour {
        internal bool m_awoken, m_on, m_started;

        /// <summary>Brings messages in line with the object's state: Awake on first activation, then OnEnable/OnDisable.</summary>
        internal void Sync() {
            if (m_destroyed) return;
            bool active = m_gameObject.activeInHierarchy;
            if (active && !m_awoken) { m_awoken = true; Scene.Call(this, "Awake"); }
            if (!active) Scene.StopAll(this);
            bool on = !m_destroyed && m_enabled && m_gameObject.activeInHierarchy;
            if (on == m_on) return;
            m_on = on;
            Scene.Call(this, on ? "OnEnable" : "OnDisable");
        }

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (!m_gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Scene.s_coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
    }

    public sealed class WaitForSeconds {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    /// <summary>A running coroutine; it may yield another coroutine, an IEnumerator, WaitForSeconds, or anything else (next frame).</summary>
    public sealed class Coroutine {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal bool m_done, m_stopped;
        readonly List<Coroutine> m_waiters = new List<Coroutine>();
        Func<bool> m_ready;
        int m_frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_routine = routine; }
        internal bool Running => !m_done && !m_stopped;
        /// <summary>A yield made in this frame is looked at from the next frame on, as Unity resumes coroutines once per frame.</summary>
        internal bool Ready => m_ready != null && Time.frameCount > m_frame && m_ready();

        internal void Step() {
            while (Running) {
                m_ready = null;
                bool more;
                try { more = m_routine.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); more = false; }
                if (m_stopped) return;
                if (!more) { Finish(); return; }
                object y = m_routine.Current;
                m_frame = Time.frameCount;
                if (y is IEnumerator e2) y = m_owner.StartCoroutine(e2);
                if (y is Coroutine c) {
                    if (c.m_done) continue;
                    c.m_waiters.Add(this);   // resumed by c.Finish; a stopped c never finishes
                    return;
                }
                if (y is WaitForSeconds w) { double until = Time.s_time + w.m_seconds; m_ready = () => Time.s_time >= until; return; }
                m_ready = () => true;
                return;
            }
        }

        void Finish() {
            m_done = true;
            Scene.s_coroutines.Remove(this);
            foreach (Coroutine w in m_waiters.ToArray()) if (w.Running) w.Step();
        }

        internal void Stop() { m_stopped = true; m_ready = null; Scene.s_coroutines.Remove(this); }
    }

    public class Transform : Component, IEnumerable {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        Vector3 m_pos, m_scale = Vector3.one;
        Quaternion m_rot = Quaternion.identity;

        public Vector3 localPosition { get => m_pos; set => m_pos = value; }
        public Quaternion localRotation { get => m_rot; set => m_rot = value; }
        public Vector3 localScale { get => m_scale; set => m_scale = value; }
        public Vector3 localEulerAngles { get => m_rot.eulerAngles; set => m_rot = Quaternion.Euler(value); }

        public Vector3 position {
            get => m_parent is null ? m_pos : m_parent.TransformPoint(m_pos);
            set => m_pos = m_parent is null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation {
            get => m_parent is null ? m_rot : m_parent.rotation * m_rot;
            set => m_rot = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        /// <summary>
        /// Scales are multiplied axis by axis here, ignoring rotation; Unity derives lossyScale
        /// from the full world matrix, so a rotated parent can swap or skew the axes.
        /// </summary>
        public Vector3 lossyScale => m_parent is null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale);
        public Transform root => m_parent is null ? this : m_parent.root;

        public Vector3 TransformPoint(Vector3 p) {
            Vector3 q = m_pos + m_rot * Vector3.Scale(m_scale, p);
            return m_parent is null ? q : m_parent.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 q = Quaternion.Inverse(m_rot) * ((m_parent is null ? p : m_parent.InverseTransformPoint(p)) - m_pos);
            return new Vector3(Div(q.x, m_scale.x), Div(q.y, m_scale.y), Div(q.z, m_scale.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform GetChild(int index) => m_children[index];
        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();

        /// <summary>With worldPositionStays the world position, rotation and scale are kept; otherwise the local values are.</summary>
        public void SetParent(Transform p, bool worldPositionStays) {
            if (ReferenceEquals(p, m_parent)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            if (worldPositionStays) {
                position = pos;
                rotation = rot;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                m_scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Scene.Sync(m_gameObject);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public Type m_Type0;
        /// <summary>
        /// Only the one-type constructor exists here; Unity's RequireComponent also takes two or
        /// three types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    /// <summary>
    /// Only the parameterless form exists here; Unity's attribute also takes a
    /// RuntimeInitializeLoadType.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    /// <summary>The scene: every live GameObject, running coroutines, and the message dispatch.</summary>
    internal static class Scene {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly HashSet<Type> s_core = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        internal static IEnumerable<MonoBehaviour> Behaviours() =>
            s_objects.ToArray().SelectMany(g => g.m_components.ToArray()).OfType<MonoBehaviour>();

        internal static IEnumerable<Object> Find(Type type) =>
            s_objects.Where(g => g.activeInHierarchy).SelectMany(g => type.IsInstanceOfType(g) ? new Object[] { g } : g.m_components.Where(type.IsInstanceOfType).Cast<Object>());

        /// <summary>Finds a message by name through the base classes, private ones included (cached per type).</summary>
        static MethodInfo Method(Type type, string name) {
            if (s_methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && !s_core.Contains(t); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return s_methods[(type, name)] = m;
        }

        /// <summary>Calls the message if the behaviour has it; an exception is logged as Unity does.</summary>
        internal static void Call(MonoBehaviour b, string name, object arg = null) {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null) return;
            ParameterInfo[] ps = m.GetParameters();
            try {
                object r = m.Invoke(b, ps.Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && name == "Start") b.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            catch (ArgumentException) { Debug.LogError("Message " + name + " has the wrong argument type on " + b.name); }
        }

        /// <summary>Sends Awake/OnEnable/OnDisable down a hierarchy after its activity may have changed.</summary>
        internal static void Sync(GameObject go) {
            if (go.m_destroyed) return;
            foreach (Component c in go.m_components.ToArray()) if (c is MonoBehaviour b) b.Sync();
            foreach (Transform t in go.transform.m_children.ToArray()) Sync(t.m_gameObject);
        }

        internal static void StopAll(MonoBehaviour b) {
            foreach (Coroutine c in s_coroutines.Where(c => c.m_owner == b).ToList()) c.Stop();
        }

        static void DestroyTree(GameObject go) {
            foreach (Transform t in go.transform.m_children.ToArray()) DestroyTree(t.m_gameObject);
            foreach (Component c in go.m_components.ToArray()) Kill(c);
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        static void Kill(Component c) {
            if (c is MonoBehaviour b) {
                StopAll(b);
                if (b.m_on) { b.m_on = false; Call(b, "OnDisable"); }
                if (b.m_awoken) Call(b, "OnDestroy");
            }
            c.m_destroyed = true;
        }

        /// <summary>Copies the hierarchy of original (a GameObject or a component's GameObject); the copy's fields point into the copy.</summary>
        internal static Object Clone(Object original, Vector3 pos, Quaternion rot) {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(src, map);
            root.m_name = src.m_name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && c is not Transform) CopyFields(c, (Component)pair.Value, map);
            root.transform.localPosition = pos;
            root.transform.localRotation = rot;
            Sync(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
            var go = new GameObject(src.m_name);
            go.m_activeSelf = src.m_activeSelf;
            go.tag = src.tag;
            map[src] = go;
            Transform st = src.transform, gt = go.transform;
            map[st] = gt;
            gt.localPosition = st.localPosition;
            gt.localRotation = st.localRotation;
            gt.localScale = st.localScale;
            foreach (Component c in src.m_components) {
                if (c is Transform || c.m_destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_children) {
                Transform ct = CloneTree(child.m_gameObject, map).transform;
                ct.m_parent = gt;
                gt.m_children.Add(ct);
            }
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
            for (Type t = src.GetType(); !s_core.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    object v = f.GetValue(src);
                    // Value-type and string fields are copied here whether or not they are private
                    // or readonly, and a public reference to a plain class object is shared with
                    // the copy. Unity's Instantiate copies only serialized fields, so
                    // non-serialized private fields keep their initial values there, and each
                    // serializable class object gets its own copy.
                    bool serialized = f.IsPublic && !f.IsInitOnly;
                    if (v is Object o) v = map.TryGetValue(o, out Object m) ? m : o;
                    else if (v is Array a) {
                        var copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++) if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
                        v = copy;
                    }
                    else if (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in (IList)v) copy.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
                        v = copy;
                    }
                    else if (v is Delegate || (v != null && !(v is string) && !v.GetType().IsValueType && !serialized))
                        continue; // Unity does not copy event subscribers or unserialized objects: the copy keeps its own.
                    f.SetValue(dst, v);
                }
        }

        /// <summary>Destroys everything at once (OnDisable, OnDestroy), including objects made during the teardown.</summary>
        internal static void Clear() {
            for (int round = 0; s_objects.Count > 0 && round < 5; round++)
                foreach (GameObject go in s_objects.Where(g => g.transform.m_parent is null).ToList()) if (!go.m_destroyed) DestroyTree(go);
            foreach (GameObject go in s_objects) { go.m_destroyed = true; go.m_components.ForEach(c => c.m_destroyed = true); }
            s_objects.Clear();
            s_coroutines.Clear();
        }
    }
}
