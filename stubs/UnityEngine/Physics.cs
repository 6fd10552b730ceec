// Stand-in for Unity's physics: colliders as axis-aligned boxes, CharacterController moves, Rigidbody falls, raycasts, layer ignores, and trigger and collision messages at each fixed step.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Collider() { Physics.Hook(); }

        /// <summary>The world box around the collider's local box.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>The world axis-aligned box around a box in this object's local space.</summary>
        internal Bounds WorldBox(Vector3 localCenter, Vector3 localSize)
        {
            Vector3 lo = Vector3.zero, hi = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = localCenter + Vector3.Scale(localSize * 0.5f, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
                Vector3 p = transform.TransformPoint(corner);
                lo = i == 0 ? p : Vector3.Min(lo, p);
                hi = i == 0 ? p : Vector3.Max(hi, p);
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds { get { return WorldBox(center, size); } }
    }

    public class MeshCollider : Collider
    {
        public bool convex;
        public Mesh sharedMesh;

        public override Bounds bounds { get { return sharedMesh == null ? base.bounds : WorldBox(sharedMesh.bounds.center, sharedMesh.bounds.size); } }
    }

    /// <summary>The capsule is taken as its upright box, 2 radius wide and deep and height tall; it does not turn with the object.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float height = 2f;
        public float radius = 0.5f;
        public bool isGrounded { get; internal set; }

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
                return new Bounds(transform.position + Vector3.Scale(center, s), new Vector3(2f * r, Mathf.Max(height * Mathf.Abs(s.y), 2f * r), 2f * r));
            }
        }

        /// <summary>Moves by motion, stopping at solid colliders one axis at a time; grounded when stopped from below.</summary>
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            int blocked;
            Vector3 moved = Physics.Sweep(transform, gameObject.layer, bounds, motion, out blocked, null);
            transform.position += moved;
            isGrounded = (blocked & Physics.Below) != 0;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;

        public Rigidbody() { Physics.Hook(); }

        public Vector3 position { get { return transform.position; } }

        /// <summary>A force on a body of mass 1 over one fixed step.</summary>
        public void AddForce(Vector3 force) { velocity += force * Time.fixedDeltaTime; }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
        /// <summary>Bodies do not turn here, so torque changes nothing.</summary>
        public void AddTorque(Vector3 torque) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
    }

    /// <summary>
    /// Rays and moves see only solid colliders (queries do not hit triggers), and rays skip any box
    /// they start inside. Bodies have mass 1 and no friction, and they do not turn. A Collision's
    /// relativeVelocity is the other body's velocity less this one's.
    /// </summary>
    public static class Physics
    {
        internal const int Below = 1 << 2;
        const float skin = 1e-4f;
        static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static HashSet<int> ignoredLayers = new HashSet<int>();
        static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();
        static HashSet<long> contacts = new HashSet<long>();

        /// <summary>Runs the physics after each fixed step of the engine that the first collider or body was made in.</summary>
        internal static void Hook()
        {
            if (Host.physicsStep == (Action)Step) return;
            ignoredLayers.Clear();
            touching.Clear();
            contacts.Clear();
            Host.physicsStep = Step;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, Mathf.Infinity); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Live())
            {
                if (c.isTrigger) continue;
                Bounds b = c.bounds;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (d[i] == 0f)
                    {
                        if (origin[i] <= b.min[i] || origin[i] >= b.max[i]) far = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (b.min[i] - origin[i]) / d[i], t2 = (b.max[i] - origin[i]) / d[i];
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (near < 0f || near > far || near > best) continue;
                best = near;
                hitInfo.point = origin + d * near;
                hitInfo.collider = c;
            }
            return hitInfo.collider != null;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            Hook();
            if (ignore) { ignoredLayers.Add(layer1 * 32 + layer2); ignoredLayers.Add(layer2 * 32 + layer1); }
            else { ignoredLayers.Remove(layer1 * 32 + layer2); ignoredLayers.Remove(layer2 * 32 + layer1); }
        }

        static bool Ignored(int layer1, int layer2) { return ignoredLayers.Contains(layer1 * 32 + layer2); }

        static List<Collider> Live()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Host.Objects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Collider col && col.enabled && !c.destroyed) list.Add(col);
            return list;
        }

        static Rigidbody Body(Collider c) { return c.GetComponentInParent<Rigidbody>(); }

        static bool Overlap(Bounds a, Bounds b, int skipAxis)
        {
            for (int i = 0; i < 3; i++)
                if (i != skipAxis && (a.min[i] >= b.max[i] - skin || a.max[i] <= b.min[i] + skin)) return false;
            return true;
        }

        /// <summary>
        /// How far a box moves toward motion, one axis after another, before it touches a solid collider
        /// that is not part of self and that its centre is not already inside. blocked gets a bit per stopped
        /// side (axis * 2, +1 for the positive side; Below is y going down); hits gets the colliders touched.
        /// </summary>
        internal static Vector3 Sweep(Transform self, int layer, Bounds box, Vector3 motion, out int blocked, List<Collider> hits)
        {
            blocked = 0;
            List<KeyValuePair<Collider, Bounds>> solids = new List<KeyValuePair<Collider, Bounds>>();
            foreach (Collider c in Live())
                if (!c.isTrigger && !c.transform.IsChildOf(self) && !Ignored(layer, c.gameObject.layer))
                    solids.Add(new KeyValuePair<Collider, Bounds>(c, c.bounds));
            Vector3 moved = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                float d = motion[axis];
                if (d == 0f) continue;
                Collider first = null;
                foreach (KeyValuePair<Collider, Bounds> s in solids)
                {
                    Bounds b = s.Value;
                    if (!Overlap(box, b, axis)) continue;
                    float gap = Gap(box, b, axis, d);
                    if (d > 0f ? gap < d : gap > d) { d = gap; first = s.Key; }
                }
                if (first != null)
                {
                    blocked |= 1 << (axis * 2 + (motion[axis] > 0f ? 1 : 0));
                    if (hits != null)
                        foreach (KeyValuePair<Collider, Bounds> s in solids)
                            if (Overlap(box, s.Value, axis) && Mathf.Abs(Gap(box, s.Value, axis, d) - d) <= skin) hits.Add(s.Key);
                }
                moved[axis] = d;
                Vector3 c2 = box.center;
                c2[axis] += d;
                box.center = c2;
            }
            return moved;
        }

        /// <summary>How far the box may go along the axis toward the sign of d before it meets b, if b lies
        /// that way from the box's centre; the box never moves back out of b. Infinity if b is not that way.</summary>
        static float Gap(Bounds box, Bounds b, int axis, float d)
        {
            if (d > 0f) return box.center[axis] <= b.min[axis] ? Mathf.Max(0f, b.min[axis] - box.max[axis]) : float.PositiveInfinity;
            return box.center[axis] >= b.max[axis] ? Mathf.Min(0f, b.max[axis] - box.min[axis]) : float.NegativeInfinity;
        }

        /// <summary>One physics step: bodies fall and collide, then trigger overlaps send their messages.</summary>
        static void Step()
        {
            float dt = Time.deltaTime;
            HashSet<long> nowContacts = new HashSet<long>();
            foreach (GameObject go in Host.Objects())
            {
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (rb == null || rb.isKinematic || !go.activeInHierarchy) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                List<Collider> own = Live().FindAll(c => !c.isTrigger && Body(c) == rb);
                if (own.Count == 0) { rb.transform.position += rb.velocity * dt; continue; }
                Bounds box = own[0].bounds;
                foreach (Collider c in own) box = Union(box, c.bounds);
                List<Collider> hits = new List<Collider>();
                int blocked;
                Vector3 before = rb.velocity;
                rb.transform.position += Sweep(rb.transform, go.layer, box, before * dt, out blocked, hits);
                for (int axis = 0; axis < 3; axis++)
                    if ((blocked & (3 << (axis * 2))) != 0) { Vector3 v = rb.velocity; v[axis] = 0f; rb.velocity = v; }
                foreach (Collider other in hits)
                {
                    long key = Key(rb, other);
                    if (!nowContacts.Add(key) || contacts.Contains(key)) continue;
                    Rigidbody ob = Body(other);
                    Vector3 relative = (ob != null && !ob.isKinematic ? ob.velocity : Vector3.zero) - before;
                    Send(go, "OnCollisionEnter", new Collision { collider = other, relativeVelocity = relative });
                    Send(ob != null ? ob.gameObject : other.gameObject, "OnCollisionEnter", new Collision { collider = own[0], relativeVelocity = -relative });
                }
            }
            contacts = nowContacts;

            List<Collider> live = Live();
            Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = Body(a), rb = Body(b);
                    if (ra == null && rb == null && !(a is CharacterController) && !(b is CharacterController)) continue;
                    if ((ra != null && ra == rb) || a.gameObject == b.gameObject || Ignored(a.gameObject.layer, b.gameObject.layer)) continue;
                    if (Overlap(a.bounds, b.bounds, -1)) now[Key(a, b)] = new[] { a, b };
                }
            foreach (KeyValuePair<long, Collider[]> p in now)
                Touch(p.Value[0], p.Value[1], touching.ContainsKey(p.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            // A collider that is disabled, deactivated or destroyed leaves without OnTriggerExit, as in Unity.
            foreach (KeyValuePair<long, Collider[]> p in touching)
                if (!now.ContainsKey(p.Key) && live.Contains(p.Value[0]) && live.Contains(p.Value[1]))
                    Touch(p.Value[0], p.Value[1], "OnTriggerExit");
            touching = now;
        }

        static Bounds Union(Bounds a, Bounds b)
        {
            Vector3 lo = Vector3.Min(a.min, b.min), hi = Vector3.Max(a.max, b.max);
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        static long Key(Object a, Object b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        /// <summary>The trigger's own object hears of the other; the other's body (or its own object) hears of the trigger.</summary>
        static void Touch(Collider a, Collider b, string message)
        {
            Send(Listener(a), message, b);
            Send(Listener(b), message, a);
        }

        static GameObject Listener(Collider c)
        {
            Rigidbody body = c.isTrigger ? null : Body(c);
            return body != null ? body.gameObject : c.gameObject;
        }

        /// <summary>Sends a physics message to every script of the object, enabled or not, as Unity does.</summary>
        static void Send(GameObject go, string message, object argument)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed || !go.activeInHierarchy) continue;
                MethodInfo m = Host.FindMethod(mb.GetType(), message);
                if (m != null) Host.Guard(() => m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { argument }));
            }
        }
    }
}
