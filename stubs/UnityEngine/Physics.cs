// Plain stand-in for the engine's physics: Rigidbody, Collider/BoxCollider, Joint (CharacterJoint,
// FixedJoint), Collision, RaycastHit, LayerMask, Bounds and the Physics class. Written from the
// public scripting reference; not the engine's code.
//
// What it simulates, once per fixed step (Physics.Step, called by EngineLoop after FixedUpdate):
//  - non-kinematic bodies: accumulated forces and torques (all four ForceModes), linear and angular
//    drag, the maxAngularVelocity cap, then plain Euler integration of position and rotation;
//  - MovePosition: the body goes to the target this step, with the move's velocity, and shoves the
//    non-kinematic bodies its colliders now overlap out along the axis of the move, giving them
//    that velocity;
//  - OnCollisionEnter once per newly touching pair of bodies (at least one non-kinematic),
//    OnTriggerStay every step for overlapping trigger pairs (at least one side with a body);
//  - joint breaking: a joint breaks (OnJointBreak, then Destroy) when mass * relative speed / dt
//    of its two bodies exceeds breakForce (or the same with angular speed exceeds breakTorque);
//  - raycasts against the colliders' world-aligned bounding boxes, nearest hit first.
// What it does not simulate: gravity (stored only), collision response between moving bodies
// (bodies pass through each other and through static colliders), joint constraints (joints only
// break), friction, sleeping, interpolation, continuous collision detection. Every collider is
// treated as the world-aligned box that encloses it; colliders on one Rigidbody never interact.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    // ---- layers

    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        // The project's layer table: the engine's built-in layers plus the game's own.
        static readonly string[] layerNames = new string[32];
        static LayerMask() { ResetNames(); }
        internal static void ResetNames()
        {
            Array.Clear(layerNames, 0, layerNames.Length);
            layerNames[0] = "Default";
            layerNames[1] = "TransparentFX";
            layerNames[2] = "Ignore Raycast";
            layerNames[4] = "Water";
            layerNames[5] = "UI";
            layerNames[8] = "Pointer";
            layerNames[9] = "Pointer_UI";
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < layerNames.Length; i++) if (layerNames[i] == layerName) return i;
            return -1;
        }
    }

    // ---- bounds

    public struct Bounds
    {
        Vector3 m_Center, m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 min { get { return m_Center - m_Extents; } }
        public Vector3 max { get { return m_Center + m_Extents; } }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }
        public override string ToString() { return "Center: " + m_Center + ", Extents: " + m_Extents; }
    }

    // ---- colliders

    // The engine's Collider is a Component, not a Behaviour, with an enabled flag of its own.
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        /// <summary>The nearest Rigidbody on this object or above it, which the collider belongs to.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = (Rigidbody)t.gameObject.GetComponent(typeof(Rigidbody));
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>The world-space box that encloses the collider.</summary>
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        // The enclosing world-aligned box of the eight transformed corners.
        internal override Bounds WorldBounds()
        {
            Transform t = transform;
            Vector3 h = m_Size * 0.5f;
            Vector3 lo = Vector3.positiveInfinity, hi = Vector3.negativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3(m_Center.x + ((i & 1) != 0 ? h.x : -h.x),
                                         m_Center.y + ((i & 2) != 0 ? h.y : -h.y),
                                         m_Center.z + ((i & 4) != 0 ? h.z : -h.z));
                Vector3 w = t.TransformPoint(corner);
                lo = Vector3.Min(lo, w);
                hi = Vector3.Max(hi, w);
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }

    // ---- rigidbody

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_Drag;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] float m_MaxAngularVelocity = 7f;
        [SerializeField] Quaternion m_InertiaTensorRotation = Quaternion.identity;

        // Motion is run-time state, not saved with the object: a clone starts at rest.
        Vector3 m_Velocity, m_AngularVelocity;
        internal Vector3 pendingVelocityChange, pendingAngularChange;
        internal bool hasMoveTarget;
        internal Vector3 moveTarget;
        // The velocity the body had over the last step (a MovePosition's move / dt; zero for a
        // kinematic body left where it was); pushes, collisions and joints use it.
        internal Vector3 stepVelocity, stepAngularVelocity;

        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(1e-7f, value); } }
        public float drag { get { return m_Drag; } set { m_Drag = Math.Max(0f, value); } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = Math.Max(0f, value); } }
        /// <summary>Stored only: this stand-in does not simulate gravity.</summary>
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set
            {
                // A body made kinematic stops; when it is made dynamic again it starts at rest.
                if (value && !m_IsKinematic) { m_Velocity = Vector3.zero; m_AngularVelocity = Vector3.zero; }
                m_IsKinematic = value;
            }
        }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        /// <summary>In radians per second, world space.</summary>
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public float maxAngularVelocity { get { return m_MaxAngularVelocity; } set { m_MaxAngularVelocity = Math.Max(0f, value); } }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>Nothing to reset: bodies turn about their own position here.</summary>
        public void ResetCenterOfMass() { }

        /// <summary>The diagonal of the inertia tensor, worked out from the body's first box collider
        /// as a solid box of this mass (a unit cube when it has none).</summary>
        public Vector3 inertiaTensor
        {
            get
            {
                var box = FirstBox();
                Vector3 s = Vector3.one;
                if (box != null)
                {
                    Vector3 ls = box.transform.lossyScale;
                    s = Vector3.Scale(box.size, new Vector3(Math.Abs(ls.x), Math.Abs(ls.y), Math.Abs(ls.z)));
                }
                float k = m_Mass / 12f;
                return new Vector3(Math.Max(1e-6f, k * (s.y * s.y + s.z * s.z)),
                                   Math.Max(1e-6f, k * (s.x * s.x + s.z * s.z)),
                                   Math.Max(1e-6f, k * (s.x * s.x + s.y * s.y)));
            }
        }
        public Quaternion inertiaTensorRotation { get { return m_InertiaTensorRotation; } set { m_InertiaTensorRotation = value; } }

        // Forces are turned into velocity changes when added and applied at the next step; a
        // kinematic body ignores them.
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: pendingVelocityChange += force / m_Mass * dt; break;
                case ForceMode.Acceleration: pendingVelocityChange += force * dt; break;
                case ForceMode.Impulse: pendingVelocityChange += force / m_Mass; break;
                case ForceMode.VelocityChange: pendingVelocityChange += force; break;
            }
        }

        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (m_IsKinematic) return;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: pendingAngularChange += InverseInertia(torque) * dt; break;
                case ForceMode.Acceleration: pendingAngularChange += torque * dt; break;
                case ForceMode.Impulse: pendingAngularChange += InverseInertia(torque); break;
                case ForceMode.VelocityChange: pendingAngularChange += torque; break;
            }
        }

        /// <summary>The body goes to this position at the next physics step.</summary>
        public void MovePosition(Vector3 position) { moveTarget = position; hasMoveTarget = true; }

        // World torque to angular acceleration through the principal axes of the inertia tensor.
        Vector3 InverseInertia(Vector3 worldTorque)
        {
            Quaternion q = transform.rotation * m_InertiaTensorRotation;
            Vector3 local = Quaternion.Inverse(q) * worldTorque;
            Vector3 inertia = inertiaTensor;
            return q * new Vector3(local.x / inertia.x, local.y / inertia.y, local.z / inertia.z);
        }

        // The box collider on this object, else the first one below it that belongs to this body.
        BoxCollider FirstBox()
        {
            var own = (BoxCollider)gameObject.GetComponent(typeof(BoxCollider));
            if (own != null) return own;
            foreach (var box in gameObject.GetComponentsInChildren<BoxCollider>(true))
                if (box.attachedRigidbody == this) return box;
            return null;
        }
    }

    // ---- joints (they only break; no constraint is solved)

    public class Joint : Component
    {
        [SerializeField] Rigidbody m_ConnectedBody;
        [SerializeField] Vector3 m_Anchor;
        [SerializeField] Vector3 m_ConnectedAnchor;
        [SerializeField] float m_BreakForce = float.PositiveInfinity;
        [SerializeField] float m_BreakTorque = float.PositiveInfinity;

        public Rigidbody connectedBody { get { return m_ConnectedBody; } set { m_ConnectedBody = value; } }
        public Vector3 anchor { get { return m_Anchor; } set { m_Anchor = value; } }
        public Vector3 connectedAnchor { get { return m_ConnectedAnchor; } set { m_ConnectedAnchor = value; } }
        public float breakForce { get { return m_BreakForce; } set { m_BreakForce = value; } }
        public float breakTorque { get { return m_BreakTorque; } set { m_BreakTorque = value; } }
    }

    public class CharacterJoint : Joint { }
    public class FixedJoint : Joint { }

    // ---- query and message types

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        /// <summary>The Transform of the rigidbody or collider that was hit.</summary>
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                var rb = m_Collider.attachedRigidbody;
                return rb != null ? rb.transform : m_Collider.transform;
            }
        }
    }

    /// <summary>Describes the other side of a contact, for OnCollisionEnter.</summary>
    public class Collision
    {
        readonly Collider m_Collider;
        readonly Rigidbody m_Rigidbody;
        readonly Vector3 m_RelativeVelocity;

        internal Collision(Collider other, Rigidbody otherBody, Vector3 relativeVelocity)
        {
            m_Collider = other; m_Rigidbody = otherBody; m_RelativeVelocity = relativeVelocity;
        }

        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Rigidbody; } }
        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
        public Transform transform { get { return m_Rigidbody != null ? m_Rigidbody.transform : m_Collider != null ? m_Collider.transform : null; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
    }

    // ---- the physics scene

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);
        /// <summary>Stored only: no body falls.</summary>
        public static Vector3 gravity { get; set; } = defaultGravity;

        // Colliders this close count as touching (so a shoved body keeps its contact).
        const float ContactOffset = 0.01f;

        // Pairs of bodies (or static colliders) that were touching at the last step.
        static HashSet<PairKey> touching = new HashSet<PairKey>();

        internal static void Reset()
        {
            touching = new HashSet<PairKey>();
            LayerMask.ResetNames();
            gravity = defaultGravity;
        }

        // ---- raycasts (a ray starting inside a collider does not hit it)

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Cast(origin, direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Cast(ray.origin, ray.direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        // UseGlobal hits triggers, as the engine's "queries hit triggers" setting is on by default.
        static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hit = default(RaycastHit);
            float length = direction.magnitude;
            if (length < 1e-6f || maxDistance < 0f) return false;
            Vector3 dir = direction / length;
            bool found = false;
            float best = maxDistance;
            foreach (var c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
                float t; Vector3 normal;
                if (!RayBox(origin, dir, c.WorldBounds(), out t, out normal)) continue;
                if (t > best || found && t == best) continue;
                found = true;
                best = t;
                hit.m_Collider = c; hit.m_Distance = t; hit.m_Point = origin + dir * t; hit.m_Normal = normal;
            }
            return found;
        }

        // Slab test; false when the box is behind the ray or holds its origin.
        static bool RayBox(Vector3 o, Vector3 d, Bounds box, out float t, out Vector3 normal)
        {
            t = 0f; normal = Vector3.zero;
            Vector3 lo = box.min, hi = box.max;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int axis = -1; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                float enter = Math.Min(t1, t2), exit = Math.Max(t1, t2);
                if (enter > tNear) { tNear = enter; axis = i; sign = d[i] > 0f ? -1f : 1f; }
                if (exit < tFar) tFar = exit;
                if (tNear > tFar) return false;
            }
            if (axis < 0 || tNear < 0f) return false;
            t = tNear;
            normal[axis] = sign;
            return true;
        }

        // ---- the fixed step

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            if (dt <= 0f) return;

            var bodies = new List<Rigidbody>();
            foreach (var go in LiveObjects())
                foreach (var c in go.components.ToArray())
                    if (c is Rigidbody rb && Live(rb)) bodies.Add(rb);

            // 1 and 2: integrate free bodies, carry out MovePosition.
            var movers = new List<KeyValuePair<Rigidbody, Vector3>>();
            foreach (var rb in bodies)
            {
                Transform t = rb.transform;
                Vector3 oldPos = t.position;
                rb.stepVelocity = Vector3.zero;
                rb.stepAngularVelocity = Vector3.zero;
                if (!rb.isKinematic)
                {
                    Vector3 v = rb.velocity + rb.pendingVelocityChange;
                    Vector3 w = rb.angularVelocity + rb.pendingAngularChange;
                    v *= Mathf.Clamp01(1f - rb.drag * dt);
                    w *= Mathf.Clamp01(1f - rb.angularDrag * dt);
                    float speed = w.magnitude;
                    if (speed > rb.maxAngularVelocity) { w = w / speed * rb.maxAngularVelocity; speed = rb.maxAngularVelocity; }
                    rb.velocity = v;
                    rb.angularVelocity = w;
                    rb.stepVelocity = v;
                    rb.stepAngularVelocity = w;
                    if (!rb.hasMoveTarget && (v.sqrMagnitude > 0f || speed > 0f))
                    {
                        Quaternion rot = t.rotation;
                        if (speed > 0f) rot = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * rot;
                        SetPose(rb, oldPos + v * dt, rot);
                    }
                }
                rb.pendingVelocityChange = Vector3.zero;
                rb.pendingAngularChange = Vector3.zero;
                if (rb.hasMoveTarget)
                {
                    rb.hasMoveTarget = false;
                    Vector3 delta = rb.moveTarget - oldPos;
                    rb.stepVelocity = delta / dt;
                    SetPose(rb, rb.moveTarget, t.rotation);
                    if (delta.sqrMagnitude > 0f) movers.Add(new KeyValuePair<Rigidbody, Vector3>(rb, delta));
                }
            }

            // Which body each live collider belongs to (worked out once for the step).
            var colliders = LiveColliders().ToList();
            var bodyOf = new Dictionary<Collider, Rigidbody>();
            var collidersOf = new Dictionary<Rigidbody, List<Collider>>();
            foreach (var c in colliders)
            {
                var rb = c.attachedRigidbody;
                if (rb != null && !Live(rb)) rb = null;
                bodyOf[c] = rb;
                if (rb == null) continue;
                List<Collider> list;
                if (!collidersOf.TryGetValue(rb, out list)) collidersOf[rb] = list = new List<Collider>();
                list.Add(c);
            }

            // 2: movers shove the free bodies they now overlap out along the axis of the move.
            foreach (var pair in movers) Shove(pair.Key, pair.Value, bodies, collidersOf);

            // 3 and 4: contacts and triggers, found by sweeping boxes sorted along x.
            var entries = colliders.Select(c => new Entry { collider = c, body = bodyOf[c], box = c.WorldBounds() })
                .OrderBy(e => e.box.min.x).ToList();
            var nowTouching = new HashSet<PairKey>();
            var newContacts = new List<KeyValuePair<Entry, Entry>>();
            var triggerPairs = new List<KeyValuePair<Entry, Entry>>();
            for (int i = 0; i < entries.Count; i++)
            {
                Entry a = entries[i];
                float reach = a.box.max.x + ContactOffset;
                for (int j = i + 1; j < entries.Count && entries[j].box.min.x <= reach; j++)
                {
                    Entry b = entries[j];
                    if (a.body == null && b.body == null) continue;
                    if (a.body != null && ReferenceEquals(a.body, b.body)) continue;
                    if (a.collider.isTrigger || b.collider.isTrigger)
                    {
                        if (Overlap(a.box, b.box, 0f)) triggerPairs.Add(new KeyValuePair<Entry, Entry>(a, b));
                        continue;
                    }
                    bool anyFree = a.body != null && !a.body.isKinematic || b.body != null && !b.body.isKinematic;
                    if (!anyFree || !Overlap(a.box, b.box, ContactOffset)) continue;
                    var key = new PairKey((Object)a.body ?? a.collider, (Object)b.body ?? b.collider);
                    if (!nowTouching.Add(key)) continue;
                    if (!touching.Contains(key)) newContacts.Add(new KeyValuePair<Entry, Entry>(a, b));
                }
            }
            touching = nowTouching;

            foreach (var pair in newContacts)
            {
                SendCollision(pair.Key, pair.Value);
                SendCollision(pair.Value, pair.Key);
            }
            foreach (var pair in triggerPairs)
            {
                SendTrigger(pair.Key, pair.Value.collider);
                SendTrigger(pair.Value, pair.Key.collider);
            }

            // 5: joints break when the pull between their bodies is too strong.
            foreach (var go in LiveObjects())
            {
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is Joint joint) || !Object.IsAlive(joint) || joint.destroyQueued) continue;
                    var body = (Rigidbody)go.GetComponent(typeof(Rigidbody));
                    if (body == null || body.destroyQueued) continue;
                    Rigidbody other = joint.connectedBody;
                    bool otherLive = other != null && !other.destroyQueued;
                    Vector3 relV = body.stepVelocity - (otherLive ? other.stepVelocity : Vector3.zero);
                    Vector3 relW = body.stepAngularVelocity - (otherLive ? other.stepAngularVelocity : Vector3.zero);
                    float force = body.mass * relV.magnitude / dt;
                    float torque = body.mass * relW.magnitude / dt;
                    float breakWith;
                    if (force > joint.breakForce) breakWith = force;
                    else if (torque > joint.breakTorque) breakWith = torque;
                    else continue;
                    EngineLoop.SendToObject(go, "OnJointBreak", breakWith);
                    if (Object.IsAlive(joint)) Object.Destroy(joint);
                }
            }
        }

        static void Shove(Rigidbody mover, Vector3 delta, List<Rigidbody> bodies, Dictionary<Rigidbody, List<Collider>> collidersOf)
        {
            List<Collider> own;
            if (!collidersOf.TryGetValue(mover, out own)) return;
            var moverBoxes = own.Where(c => !c.isTrigger).Select(c => c.WorldBounds()).ToList();
            if (moverBoxes.Count == 0) return;

            int axis = 0;
            for (int i = 1; i < 3; i++) if (Math.Abs(delta[i]) > Math.Abs(delta[axis])) axis = i;
            float sign = delta[axis] > 0f ? 1f : -1f;
            Vector3 axisDir = Vector3.zero;
            axisDir[axis] = sign;

            foreach (var other in bodies)
            {
                if (ReferenceEquals(other, mover) || other.isKinematic || !Object.IsAlive(other)) continue;
                List<Collider> theirs;
                if (!collidersOf.TryGetValue(other, out theirs)) continue;
                bool pushed = false;
                for (int pass = 0; pass < 4; pass++)
                {
                    float push = 0f;
                    foreach (var c in theirs)
                    {
                        if (c.isTrigger) continue;
                        Bounds ob = c.WorldBounds();
                        foreach (var mb in moverBoxes)
                        {
                            if (!Overlap(ob, mb, 0f)) continue;
                            float need = sign < 0f ? ob.max[axis] - mb.min[axis] : mb.max[axis] - ob.min[axis];
                            if (need > push) push = need;
                        }
                    }
                    if (push <= 0f) break;
                    SetPose(other, other.transform.position + axisDir * push, other.transform.rotation);
                    pushed = true;
                }
                if (pushed)
                {
                    other.velocity = mover.stepVelocity;
                    other.stepVelocity = mover.stepVelocity;
                }
            }
        }

        // The engine sends collision messages to the object that holds the Rigidbody (to the
        // collider's own object when it has none).
        static void SendCollision(Entry self, Entry other)
        {
            GameObject receiver = self.body != null ? self.body.gameObject : self.collider.gameObject;
            Vector3 relative = (self.body != null ? self.body.stepVelocity : Vector3.zero) - (other.body != null ? other.body.stepVelocity : Vector3.zero);
            EngineLoop.SendToObject(receiver, "OnCollisionEnter", new Collision(other.collider, other.body, relative));
        }

        // Trigger messages go to the collider's object and, if different, to its body's object.
        static void SendTrigger(Entry self, Collider other)
        {
            if (!Object.IsAlive(other)) return;
            EngineLoop.SendToObject(self.collider.gameObject, "OnTriggerStay", other);
            if (self.body != null && self.body.gameObject != self.collider.gameObject)
                EngineLoop.SendToObject(self.body.gameObject, "OnTriggerStay", other);
        }

        // Moves a body, leaving the free (non-kinematic) bodies below it where they are, since the
        // engine moves each body on its own rather than through the transform hierarchy.
        static void SetPose(Rigidbody rb, Vector3 position, Quaternion rotation)
        {
            var kept = new List<KeyValuePair<Transform, KeyValuePair<Vector3, Quaternion>>>();
            CollectFreeBodiesBelow(rb.transform, kept);
            rb.transform.rotation = rotation;
            rb.transform.position = position;
            foreach (var k in kept) { k.Key.rotation = k.Value.Value; k.Key.position = k.Value.Key; }
        }
        static void CollectFreeBodiesBelow(Transform t, List<KeyValuePair<Transform, KeyValuePair<Vector3, Quaternion>>> kept)
        {
            foreach (var child in t.children)
            {
                var rb = (Rigidbody)child.gameObject.GetComponent(typeof(Rigidbody));
                if (rb != null && !rb.isKinematic)
                    kept.Add(new KeyValuePair<Transform, KeyValuePair<Vector3, Quaternion>>(child, new KeyValuePair<Vector3, Quaternion>(child.position, child.rotation)));
                else CollectFreeBodiesBelow(child, kept);
            }
        }

        // ---- helpers

        static bool Overlap(Bounds a, Bounds b, float margin)
        {
            Vector3 alo = a.min, ahi = a.max, blo = b.min, bhi = b.max;
            return alo.x < bhi.x + margin && blo.x < ahi.x + margin
                && alo.y < bhi.y + margin && blo.y < ahi.y + margin
                && alo.z < bhi.z + margin && blo.z < ahi.z + margin;
        }

        static bool Live(Component c)
        {
            return Object.IsAlive(c) && !c.destroyQueued && Object.IsAlive(c.gameObject) && !c.gameObject.destroyQueued && c.gameObject.activeInHierarchy;
        }

        static IEnumerable<GameObject> LiveObjects()
        {
            foreach (var go in EngineLoop.objects.ToArray())
                if (Object.IsAlive(go) && !go.destroyQueued && go.activeInHierarchy) yield return go;
        }

        // Enabled colliders of live, active objects.
        static IEnumerable<Collider> LiveColliders()
        {
            foreach (var go in LiveObjects())
                foreach (var c in go.components.ToArray())
                    if (c is Collider col && Object.IsAlive(col) && !col.destroyQueued && col.enabled) yield return col;
        }

        struct Entry
        {
            public Collider collider;
            public Rigidbody body;
            public Bounds box;
        }

        // An unordered pair of bodies (or static colliders).
        struct PairKey : IEquatable<PairKey>
        {
            readonly Object a, b;
            public PairKey(Object a, Object b) { this.a = a; this.b = b; }
            public bool Equals(PairKey o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a); }
            public override bool Equals(object obj) { return obj is PairKey k && Equals(k); }
            public override int GetHashCode() { return a.GetInstanceID() ^ b.GetInstanceID(); }
        }
    }
}
