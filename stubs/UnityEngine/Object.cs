// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines, WWW and the
// serialization attributes: the plain object model the game's scripts run on. Not Unity; only the members called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        static int s_NextId;
        internal int m_Id = --s_NextId;
        internal string m_Name;
        internal bool m_Destroyed;

        public string name
        {
            get { return this is Component c ? (c.m_GameObject is null ? null : c.m_GameObject.m_Name) : m_Name; }
            set { if (this is Component c) { if (!(c.m_GameObject is null)) c.m_GameObject.m_Name = value; } else m_Name = value; }
        }
        public override int GetHashCode() { return m_Id; }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && m_Destroyed); }
        public override string ToString() { return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return o is null || o.m_Destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        internal Object ShallowCopy() { var o = (Object)MemberwiseClone(); o.m_Id = --s_NextId; o.m_Destroyed = false; return o; }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, false, default, default); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Any GameObject is flagged here, child or root, and nothing is logged; Unity applies
            // DontDestroyOnLoad only to root GameObjects (or components on them) and warns for
            // others.
            if (!IsNull(go)) go.m_DontDestroy = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (var go in EngineLoop.s_Objects)
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) result.Add(c);
            }
            return result.ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var all = FindObjectsOfType(typeof(T));
            var r = new T[all.Length];
            for (int i = 0; i < all.Length; i++) r[i] = (T)all[i];
            return r;
        }
        public static Object FindObjectOfType(Type type) { var a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroy;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            m_Name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineLoop.s_Objects.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) ActivateTree();
            else if (was && !now) DeactivateTree();
        }

        internal void CollectTree(List<GameObject> list, bool onlyActiveSelf)
        {
            list.Add(this);
            foreach (var child in m_Transform.m_Children.ToArray())
                if (!onlyActiveSelf || child.m_GameObject.m_ActiveSelf) child.m_GameObject.CollectTree(list, onlyActiveSelf);
        }

        internal void ActivateTree()
        {
            var list = new List<GameObject>();
            CollectTree(list, true);
            foreach (var go in list)
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb) mb.AwakeAndEnable();
            }
        }

        internal void DeactivateTree()
        {
            var list = new List<GameObject>();
            CollectTree(list, true);
            foreach (var go in list)
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                        if (mb.m_Live) { mb.m_Live = false; Messages.Send(mb, "OnDisable"); }
                    }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform)) return MakeRectTransform();
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            Component c = AddRaw(componentType);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.AwakeAndEnable();
            return c;
        }

        internal Component AddRaw(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            if (type == typeof(RectTransform)) return MakeRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) EngineLoop.s_Behaviours.Add(mb);
            if (c is Rigidbody body) EngineLoop.s_Rigidbodies.Add(body);
            if (c is Collider collider) EngineLoop.s_Colliders.Add(collider);
            return c;
        }

        RectTransform MakeRectTransform()
        {
            if (m_Transform is RectTransform r) return r;
            var old = m_Transform;
            var rt = new RectTransform { m_GameObject = this, m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale, m_Parent = old.m_Parent };
            rt.m_Children.AddRange(old.m_Children);
            foreach (var ch in rt.m_Children) ch.m_Parent = rt;
            if (!(old.m_Parent is null)) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            m_Components[0] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in m_Components) if (c is T t) r.Add(t);
            return r.ToArray();
        }

        internal List<T> Collect<T>(Type type, bool children, bool parents, bool includeInactive)
        {
            var r = new List<T>();
            if (children) Walk(this, type, includeInactive, r);
            else if (parents)
            {
                for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
                    if (includeInactive || t.m_GameObject.activeInHierarchy) Add(t.m_GameObject, type, r);
            }
            else Add(this, type, r);
            return r;
        }
        static void Add<T>(GameObject go, Type type, List<T> r)
        {
            foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) r.Add((T)(object)c);
        }
        static void Walk<T>(GameObject go, Type type, bool includeInactive, List<T> r)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            Add(go, type, r);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) Walk(ch.m_GameObject, type, includeInactive, r);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { var r = Collect<T>(typeof(T), true, false, includeInactive); return r.Count > 0 ? r[0] : default(T); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(typeof(T), true, false, includeInactive).ToArray(); }
        public T GetComponentInParent<T>(bool includeInactive) { var r = Collect<T>(typeof(T), false, true, includeInactive); return r.Count > 0 ? r[0] : default(T); }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) found |= Messages.Send(mb, methodName, value, value != null);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject is null ? null : m_GameObject.transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(false); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) mb.EnabledChanged();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Live, m_Started;

        internal void AwakeAndEnable()
        {
            if (m_Destroyed || !m_GameObject.activeInHierarchy) return;
            if (!m_Awoken) { m_Awoken = true; Messages.Send(this, "Awake"); }
            if (m_Enabled && !m_Live && !m_Destroyed && m_GameObject.activeInHierarchy) { m_Live = true; Messages.Send(this, "OnEnable"); }
        }
        internal void EnabledChanged()
        {
            if (m_Destroyed || m_GameObject is null || !m_GameObject.activeInHierarchy) return;
            if (m_Enabled) AwakeAndEnable();
            else if (m_Live) { m_Live = false; Messages.Send(this, "OnDisable"); }
        }

        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string methodName, float time) { EngineLoop.s_Invokes.Add(new EngineLoop.Invocation { Target = this, Method = methodName, Due = Time.time + time }); }
        public void CancelInvoke() { foreach (var i in EngineLoop.s_Invokes) if (i.Target == (object)this) i.Cancelled = true; }

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = this, m_Routine = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            EngineLoop.s_Coroutines.Add(co);
            Coroutine.Step(co);
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in EngineLoop.s_Coroutines) if (c.m_Owner == (object)this && c.m_Routine == routine) c.m_Done = true; }
        public void StopAllCoroutines() { foreach (var c in EngineLoop.s_Coroutines) if (c.m_Owner == (object)this) c.m_Done = true; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_ResumeAt;
        internal int m_WaitFrame;
        internal bool m_Done;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal Coroutine() { }

        internal static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator e = co.m_Stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { EngineLoop.LogException(ex); Finish(co); return; }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator sub) { co.m_Stack.Push(sub); continue; }
                if (y is Coroutine c && c.m_Done) continue;
                co.m_Wait = y;
                co.m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.m_ResumeAt = Time.time + w.m_Seconds;
                else if (y is Coroutine c2) c2.m_Waiters.Add(co);
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            foreach (var w in co.m_Waiters.ToArray())
                if (!w.m_Done && w.m_Wait == (object)co) { w.m_Wait = null; Step(w); }
            co.m_Waiters.Clear();
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        static readonly List<Task> s_Pending = new List<Task>();
        readonly System.Threading.CancellationTokenSource m_Cancel = new System.Threading.CancellationTokenSource();
        readonly Task m_Task;
        volatile bool m_IsDone;
        byte[] m_Bytes;
        string m_Error;

        public WWW(string url)
        {
            this.url = url;
            m_Task = Task.Run(async () =>
            {
                try
                {
                    using (var resp = await s_Client.GetAsync(url, m_Cancel.Token))
                    {
                        m_Bytes = await resp.Content.ReadAsByteArrayAsync();
                        if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
                catch (Exception ex) { m_Error = ex.Message; m_Bytes = new byte[0]; }
                finally { m_IsDone = true; }
            });
            lock (s_Pending) s_Pending.Add(m_Task);
        }

        public string url { get; private set; }
        public string text { get { return m_IsDone && m_Bytes != null ? System.Text.Encoding.UTF8.GetString(m_Bytes) : ""; } }
        public override bool keepWaiting { get { return !m_IsDone; } }
        public void Dispose() { if (!m_IsDone) m_Cancel.Cancel(); }

        // Not Unity: lets the host wait (in real time) for the requests in flight, since frames are simulated.
        public static bool WaitAll(int millisecondsTimeout)
        {
            Task[] tasks;
            lock (s_Pending) { s_Pending.RemoveAll(t => t.IsCompleted); tasks = s_Pending.ToArray(); }
            return tasks.Length == 0 || Task.WaitAll(tasks, millisecondsTimeout);
        }
    }

    // Messages are found by name on the most derived class first, then its bases (any visibility, instance).
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_Cache = new Dictionary<(Type, string, bool), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name, bool hasArg)
        {
            var key = (type, name, hasArg);
            if (s_Cache.TryGetValue(key, out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                MethodInfo zero = null, one = null;
                foreach (var mi in t.GetMethods(Flags))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n == 0 && zero == null) zero = mi;
                    else if (n == 1 && one == null) one = mi;
                }
                m = hasArg ? (one ?? zero) : (zero ?? one);
            }
            s_Cache[key] = m;
            return m;
        }

        internal static bool Send(MonoBehaviour target, string name) { return Send(target, name, null, false); }
        internal static bool Send(MonoBehaviour target, string name, object arg, bool hasArg)
        {
            MethodInfo m = Find(target.GetType(), name, hasArg);
            if (m == null) return false;
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type pt = m.GetParameters()[0].ParameterType;
                if (arg != null && !pt.IsInstanceOfType(arg)) { Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": wrong argument type"); return true; }
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try
            {
                object r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is IEnumerator e && !target.m_Destroyed && target.m_GameObject.activeInHierarchy) target.StartCoroutine(e);
            }
            catch (Exception ex) { EngineLoop.LogException(ex); }
            return true;
        }
    }

    // Instantiate: copies a hierarchy the way Unity's serializer does.
    internal static class Cloner
    {
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_Plain = new Dictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if (original is null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src is null)
            {
                var copy = original.ShallowCopy();
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(src, map, pairs);
            root.m_Name = src.m_Name + "(Clone)";
            foreach (var p in pairs) CopyComponent(p.Key, p.Value, map);
            Transform rt = root.transform, st = src.transform;
            rt.m_LocalScale = st.m_LocalScale;
            if (!(parent is null) && !parent.m_Destroyed)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
                if (worldStays && !hasPose) { rt.position = st.position; rt.rotation = st.rotation; }
                else { rt.m_LocalPosition = st.m_LocalPosition; rt.m_LocalRotation = st.m_LocalRotation; }
            }
            else { rt.m_LocalPosition = st.position; rt.m_LocalRotation = st.rotation; }
            if (hasPose) { rt.position = pos; rt.rotation = rot; }
            if (root.activeInHierarchy) root.ActivateTree();
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.m_Name, src.transform is RectTransform);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            foreach (var c in src.m_Components)
            {
                Component cc = c is Transform ? go.transform : go.AddRaw(c.GetType());
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (var child in src.transform.m_Children)
            {
                GameObject cg = CopyTree(child.m_GameObject, map, pairs);
                cg.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cg.transform);
            }
            return go;
        }

        static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object) || t == typeof(ValueType);
        }

        static void CopyComponent(Component a, Component b, Dictionary<object, object> map)
        {
            if (a is Transform ta)
            {
                var tb = (Transform)b;
                tb.m_LocalPosition = ta.m_LocalPosition; tb.m_LocalRotation = ta.m_LocalRotation; tb.m_LocalScale = ta.m_LocalScale;
            }
            if (a is Behaviour ba) ((Behaviour)b).m_Enabled = ba.m_Enabled;
            CopyFields(a, b, map);
        }

        static FieldInfo[] Fields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
                {
                    bool engine = t.Assembly == s_Engine;
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsLiteral) continue;
                        if (!engine)
                        {
                            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                            Type ft = f.FieldType;
                            if (ft.IsInterface || ft == typeof(object) || typeof(Delegate).IsAssignableFrom(ft)) continue;
                        }
                        list.Add(f);
                    }
                }
                return s_Fields[type] = list.ToArray();
            }
        }

        static void CopyFields(object a, object b, Dictionary<object, object> map)
        {
            foreach (var f in Fields(a.GetType()))
            {
                object v = Copy(f.GetValue(a), f.DeclaringType.Assembly == s_Engine, map);
                if (v != Skip) f.SetValue(b, v);
            }
        }

        static bool IsPlain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(decimal)) return true;
            if (!t.IsValueType) return false;
            lock (s_Plain)
            {
                if (s_Plain.TryGetValue(t, out bool p)) return p;
                s_Plain[t] = true;
                p = true;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!IsPlain(f.FieldType)) { p = false; break; }
                return s_Plain[t] = p;
            }
        }

        static bool IsSystem(Type t) { return t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System")); }

        static object Copy(object v, bool engine, Dictionary<object, object> map)
        {
            // A null field stays null in the clone here, whereas Unity's serializer gives a null
            // field of a [Serializable] class type a new default instance in the copy.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mo) ? mo : o;
            if (v is string) return v;
            if (v is Delegate) return Skip;
            Type t = v.GetType();
            if (IsPlain(t)) return v;
            // Two fields that share one plain object keep sharing one copy here, and cycles are
            // followed through the map; Unity's serializer (without SerializeReference) writes
            // each reference as its own separate copy.
            if (map.TryGetValue(v, out var done)) return done;
            if (t.IsArray)
            {
                var arr = (Array)v;
                Type et = t.GetElementType();
                // Multidimensional arrays are copied here with Array.Clone, whereas Unity's
                // serializer does not serialize them, so Unity does not carry them over to the
                // clone.
                if (arr.Rank > 1 || IsPlain(et)) return arr.Clone();
                var na = Array.CreateInstance(et, arr.Length);
                map[v] = na;
                for (int i = 0; i < arr.Length; i++) { var e = Copy(arr.GetValue(i), engine, map); if (e != Skip) na.SetValue(e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var item in src) { var e = Copy(item, engine, map); if (e != Skip) nl.Add(e); }
                return nl;
            }
            if (engine && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var src = (IDictionary)v;
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry de in src) { var e = Copy(de.Value, engine, map); if (e != Skip) nd[de.Key] = e; }
                return nd;
            }
            if (IsSystem(t)) return Skip;
            bool typeEngine = t.Assembly == s_Engine;
            if (!t.IsValueType && !typeEngine && !t.IsDefined(typeof(SerializableAttribute), false)) return Skip;
            object copy;
            try { copy = t.IsValueType ? Activator.CreateInstance(t) : (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t)); }
            catch { return Skip; }
            if (!t.IsValueType) map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
