// Stand-in for Unity's rendering, physics and animation components (Camera, Light, Renderer, Material,
// ParticleSystem, LineRenderer, Rigidbody, Collider, Collision, Physics, Animator …). Not Unity: they keep their
// values; nothing is drawn or animated, and physics is gravity, floors and walls only (Physics.Simulate, run in the
// fixed step).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // ---- Rendering ----
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source._props) _props[kv.Key] = kv.Value;
        }
        T Get<T>(string n, T def) { object v; return _props.TryGetValue(n, out v) && v is T ? (T)v : def; }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_Offset", Vector2.zero); } set { _props["_MainTex_ST_Offset"] = value; } }
        public void SetFloat(string n, float v) { _props[n] = v; }
    }

    public class Renderer : Component
    {
        Material[] _shared = new Material[0];
        bool _instanced;
        public Material sharedMaterial
        {
            get { return _shared.Length > 0 ? _shared[0] : null; }
            set { if (_shared.Length == 0) _shared = new Material[1]; _shared[0] = value; _instanced = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])_shared.Clone(); } set { _shared = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; } }
        // Unity gives this renderer its own copies on first use of material/materials.
        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; _instanced = true; }
        }
        public Material[] materials
        {
            get
            {
                if (!_instanced)
                {
                    for (int i = 0; i < _shared.Length; i++) if (_shared[i] != null) _shared[i] = new Material(_shared[i]) { name = _shared[i].name + " (Instance)" };
                    _instanced = true;
                }
                return (Material[])_shared.Clone();
            }
            set { sharedMaterials = value; _instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public sealed class MeshFilter : Component
    {
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool enableEmission { get; set; } = true;
        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) { p.isPlaying = true; p.isPaused = false; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) { p.isPlaying = false; p.isPaused = false; } }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];
        public int positionCount { get { return _positions.Length; } set { Array.Resize(ref _positions, Math.Max(0, value)); } }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
    }

    // ---- Physics (gravity, floors and walls) ----
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // Not Unity: how far a body's bottom may lie below a top and still stand on it.
        const float RestTolerance = 0.01f;

        struct Solid { public Collider Collider; public Bounds Box; public Rigidbody Body; }

        // Not Unity: the engine's fixed step. A body that is not kinematic moves by its velocity, gaining
        // gravity with useGravity, and comes to rest when the bottom of its non-trigger colliders reaches the top of a
        // non-trigger collider of another object below it, not a capsule's round top: it stays on that top and its
        // velocity stops. Coming to rest after a fall sends OnCollisionEnter to both objects, once. Its move stops at
        // the side of scenery (a non-trigger collider of no body) standing above its bottom. A trigger that moves with a
        // body gets OnTriggerStay each step while it overlaps scenery. No pushing, rotation or friction.
        internal static void Simulate(float deltaTime)
        {
            if (deltaTime <= 0f) return;
            var solids = new List<Solid>();
            foreach (Collider collider in EngineLoop.s_Colliders)
                if (!collider.m_Destroyed && !collider.isTrigger && collider.enabled && collider.gameObject.activeInHierarchy)
                    solids.Add(new Solid { Collider = collider, Box = collider.bounds, Body = collider.attachedRigidbody });
            foreach (Rigidbody body in EngineLoop.s_Rigidbodies.ToArray())
            {
                if (body.m_Destroyed || body.isKinematic || !body.gameObject.activeInHierarchy) continue;
                if (body.useGravity) body.velocity += gravity * deltaTime;
                Vector3 move = body.velocity * deltaTime;
                if (move.x == 0f && move.y == 0f && move.z == 0f) continue;
                Collider lowest = null;
                Bounds box = default(Bounds);
                foreach (Solid own in solids)
                {
                    if (own.Body != body) continue;
                    if (lowest == null) box = own.Box; else box.SetMinMax(Vector3.Min(box.min, own.Box.min), Vector3.Max(box.max, own.Box.max));
                    if (lowest == null || own.Box.min.y <= box.min.y) lowest = own.Collider;
                }
                // The highest top of another object's collider that the bottom reaches in this move (a bottom moved into
                // the upper half of a collider without a body, as a floor, is pushed out through its top, as Unity does).
                Solid support = default(Solid);
                Vector3 min = box.min + move, max = box.max + move;
                if (lowest != null && move.y < 0f)
                    foreach (Solid solid in solids)
                        if (solid.Body != body && !(solid.Collider is CapsuleCollider) && solid.Box.max.y <= box.min.y + (solid.Body == null ? solid.Box.size.y * 0.5f : RestTolerance) && solid.Box.max.y >= min.y
                            && solid.Box.max.x > min.x && solid.Box.min.x < max.x && solid.Box.max.z > min.z && solid.Box.min.z < max.z
                            && (support.Collider == null || solid.Box.max.y > support.Box.max.y))
                            support = solid;
                if (support.Collider != null) move.y = support.Box.max.y - box.min.y;
                if (lowest != null) move += OutOfWalls(body, new Bounds(box.center + move, box.size), solids);
                body.position += move;
                if (support.Collider == null)
                {
                    body.m_Resting = false;
                    continue;
                }
                Vector3 impact = body.velocity;
                body.velocity = Vector3.zero;
                if (body.m_Resting) continue;
                body.m_Resting = true;
                GameObject other = support.Body != null ? support.Body.gameObject : support.Collider.gameObject;
                Collider hit = support.Collider;
                EngineLoop.Deliver(() => body.gameObject.SendMessage("OnCollisionEnter", new Collision(hit, impact), SendMessageOptions.DontRequireReceiver));
                EngineLoop.Deliver(() => other.SendMessage("OnCollisionEnter", new Collision(lowest, -impact), SendMessageOptions.DontRequireReceiver));
            }
            // (Only objects with an OnTriggerStay receive it: the others are passed over before their bounds are taken.)
            foreach (Collider trigger in EngineLoop.s_Colliders.ToArray())
            {
                if (!trigger.isTrigger || trigger.m_Destroyed || !trigger.enabled || !trigger.gameObject.m_Components.Exists(c => c is MonoBehaviour && Messages.Find(c.GetType(), "OnTriggerStay", true) != null)
                    || !trigger.gameObject.activeInHierarchy || trigger.attachedRigidbody == null) continue;
                Bounds area = trigger.bounds;
                foreach (Solid scenery in solids)
                    if (scenery.Body == null && !trigger.m_Destroyed && area.Intersects(scenery.Box))
                        EngineLoop.Deliver(() => trigger.gameObject.SendMessage("OnTriggerStay", scenery.Collider, SendMessageOptions.DontRequireReceiver));
            }
        }

        // How far a body's box (where its move takes it) is pushed back out of the nearest side of each piece of scenery
        // it reaches into with its bottom in that piece's lower half (a bottom in the upper half is lifted onto the top).
        // Its velocity into that side stops.
        static Vector3 OutOfWalls(Rigidbody body, Bounds box, List<Solid> solids)
        {
            Vector3 push = Vector3.zero;
            foreach (Solid wall in solids)
            {
                Vector3 min = box.min + push, max = box.max + push;
                if (wall.Body != null || min.y >= wall.Box.center.y || wall.Box.min.y >= max.y) continue;
                float west = max.x - wall.Box.min.x, east = wall.Box.max.x - min.x, south = max.z - wall.Box.min.z, north = wall.Box.max.z - min.z;
                float least = Mathf.Min(Mathf.Min(west, east), Mathf.Min(south, north));
                if (least <= 0f) continue;
                Vector3 velocity = body.velocity;
                if (least == west) { push.x -= west; velocity.x = Mathf.Min(velocity.x, 0f); }
                else if (least == east) { push.x += east; velocity.x = Mathf.Max(velocity.x, 0f); }
                else if (least == south) { push.z -= south; velocity.z = Mathf.Min(velocity.z, 0f); }
                else { push.z += north; velocity.z = Mathf.Max(velocity.z, 0f); }
                body.velocity = velocity;
            }
            return push;
        }
    }

    public sealed class Rigidbody : Component
    {
        internal bool m_Resting;
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
        }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        // The world axis-aligned box around a local box, as Unity's bounds (the world pose is affine: the box's half
        // axes in the world give its extents).
        protected Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 x = transform.TransformPoint(center + new Vector3(size.x * 0.5f, 0f, 0f)) - c;
            Vector3 y = transform.TransformPoint(center + new Vector3(0f, size.y * 0.5f, 0f)) - c;
            Vector3 z = transform.TransformPoint(center + new Vector3(0f, 0f, size.z * 0.5f)) - c;
            Vector3 extents = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            return new Bounds(c, extents * 2f);
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return WorldBox(center, size); } }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { return WorldBox(center, Vector3.one * 2f * radius); } }
    }

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public override Bounds bounds
        {
            get { Vector3 s = Vector3.one * 2f * radius; s[direction] = Mathf.Max(height, 2f * radius); return WorldBox(center, s); }
        }
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        public override Bounds bounds
        {
            get
            {
                if (sharedMesh == null) return base.bounds;
                return WorldBox(sharedMesh.bounds.center, sharedMesh.bounds.size);
            }
        }
    }

    // Unity's ContactPoint and Collision are read-only; the stand-in lets the host build them.
    public struct ContactPoint
    {
    }

    public class Collision
    {
        public Collision(Collider collider, Vector3 relativeVelocity = default(Vector3), ContactPoint[] contacts = null)
        { this.collider = collider; this.relativeVelocity = relativeVelocity; if (contacts != null) this.contacts = contacts; }
        public Collider collider { get; set; }
        public Vector3 relativeVelocity { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
    }

    // ---- Animation (not simulated) ----
    public class ScriptableObject : Object
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
    }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string _name;
        internal AnimatorStateInfo(string name, int fullPathHash, int shortNameHash, float normalizedTime)
        { _name = name; this.fullPathHash = fullPathHash; this.shortNameHash = shortNameHash; this.normalizedTime = normalizedTime; length = 1f; speed = 1f; tagHash = 0; loop = false; }
        public int fullPathHash { get; }
        public int shortNameHash { get; }
        public int tagHash { get; }
        public float normalizedTime { get; }
        public float length { get; }
        public float speed { get; }
        public bool loop { get; }
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<int, object> _params = new Dictionary<int, object>();
        readonly Dictionary<int, AnimatorStateInfo> _states = new Dictionary<int, AnimatorStateInfo>();
        RuntimeAnimatorController _controller;
        // A new controller starts from its default state, which the stand-in does not know: the states are cleared.
        public RuntimeAnimatorController runtimeAnimatorController { get { return _controller; } set { _controller = value; _states.Clear(); } }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        T Get<T>(int id) { object v; return _params.TryGetValue(id, out v) && v is T ? (T)v : default(T); }
        public void SetBool(string name, bool value) { _params[StringToHash(name)] = value; }
        public void SetFloat(string name, float value) { _params[StringToHash(name)] = value; }
        public void SetInteger(string name, int value) { _params[StringToHash(name)] = value; }
        public int GetInteger(string name) { return Get<int>(StringToHash(name)); }

        // A plain state name on layer 0 gets the path "Base Layer.<name>"; a dotted name is taken as the full path.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int l = layer < 0 ? 0 : layer;
            string shortName = stateName, full = stateName;
            int dot = stateName.LastIndexOf('.');
            if (dot >= 0) shortName = stateName.Substring(dot + 1);
            else if (l == 0) full = "Base Layer." + stateName;
            SetState(l, new AnimatorStateInfo(full, StringToHash(full), StringToHash(shortName), float.IsInfinity(normalizedTime) ? 0f : normalizedTime));
        }
        void SetState(int layer, AnimatorStateInfo info) { _states[layer] = info; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info; return _states.TryGetValue(layerIndex, out info) ? info : default(AnimatorStateInfo);
        }
    }
}
