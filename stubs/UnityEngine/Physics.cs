// Stand-in for the Unity engine (not Unity itself): plain physics on axis-aligned boxes (rotation ignored).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Rebuilds Unity physics on boxes only: sphere, capsule and controller colliders all become
    /// world-aligned boxes from scale, center and extents, so rays and contacts hit box corners
    /// where Unity would miss a round shape. Step moves the bodies and then sends contact messages
    /// from box overlaps.
    /// </summary>
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }

    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal abstract Vector3 LocalExtents { get; }
        internal abstract Vector3 LocalCenter { get; }

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
                return new Bounds(transform.position + Vector3.Scale(s, LocalCenter), Vector3.Scale(s, LocalExtents) * 2f);
            }
        }

        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb) return rb;
                }
                return null;
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            if (!bounds.IntersectRay(ray, out d) || d > maxDistance) return false;
            hitInfo.collider = this;
            hitInfo.distance = d;
            hitInfo.point = ray.GetPoint(d);
            return true;
        }

        internal bool IsLive { get { return enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.isPrefab; } }
        internal bool IsStaticSolid { get { return !isTrigger && !(this is CharacterController) && attachedRigidbody == null; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalExtents { get { return size * 0.5f; } }
        internal override Vector3 LocalCenter { get { return center; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal override Vector3 LocalExtents { get { return Vector3.one * radius; } }
        internal override Vector3 LocalCenter { get { return center; } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        internal override Vector3 LocalExtents
        {
            get { Vector3 e = Vector3.one * radius; e[direction] = Math.Max(height * 0.5f, radius); return e; }
        }
        internal override Vector3 LocalCenter { get { return center; } }
    }

    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>
        /// stepOffset is never read in this stub, so a ledge of any height stops the controller,
        /// unlike Unity, where the controller steps up ledges lower than this.
        /// </summary>
        public float stepOffset = 0.3f;
        [NonSerialized] CollisionFlags flags;
        [NonSerialized] float fallSpeed;

        internal override Vector3 LocalExtents { get { return new Vector3(radius, Math.Max(height * 0.5f, radius), radius); } }
        internal override Vector3 LocalCenter { get { return center; } }
        public bool isGrounded { get { return (flags & CollisionFlags.Below) != 0; } }
        public CollisionFlags collisionFlags { get { return flags; } }

        /// <summary>Moves along x, z, then y, stopping against static solid colliders.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            Transform root = transform.root;
            // Only static solids block the controller here; other controllers and rigidbody
            // colliders are passed through, unlike Unity, where the controller is stopped by any
            // non-trigger collider.
            List<Collider> statics = Physics.Live().Where(c => c.IsStaticSolid && c.transform.root != root).ToList();
            CollisionFlags result = CollisionFlags.None;
            foreach (int axis in new[] { 0, 2, 1 })
            {
                if (motion[axis] == 0f) continue;
                Vector3 p = transform.position;
                p[axis] += motion[axis];
                transform.position = p;
                foreach (Collider s in statics)
                {
                    Bounds b = bounds, sb = s.bounds;
                    if (!Physics.Overlap(b, sb, -1e-4f)) continue;
                    float shift = motion[axis] > 0 ? sb.min[axis] - b.max[axis] : sb.max[axis] - b.min[axis];
                    p = transform.position;
                    p[axis] += shift;
                    transform.position = p;
                    result |= axis != 1 ? CollisionFlags.Sides : motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
                }
            }
            flags = result;
            return result;
        }

        /// <summary>Moves at a speed along the ground; gravity is added.</summary>
        public bool SimpleMove(Vector3 speed)
        {
            if (isGrounded) fallSpeed = 0f;
            fallSpeed += Physics.gravity.y * Time.deltaTime;
            Move(new Vector3(speed.x, fallSpeed, speed.z) * Time.deltaTime);
            return isGrounded;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>
        /// angularVelocity is never applied in this stub, so bodies never rotate.
        /// </summary>
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        [NonSerialized] internal Vector3 force;

        /// <summary>A force over the next physics step.</summary>
        public void AddForce(Vector3 f) { force += f; }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force;
    }

    public class CharacterJoint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 axis = Vector3.right;
        public Vector3 swingAxis = Vector3.up;
    }

    public struct ContactPoint
    {
        public Collider thisCollider;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<long> ignored = new HashSet<long>();
        static HashSet<long> touching = new HashSet<long>();

        static long Key(Collider a, Collider b) { long i = Math.Min(a.id, b.id), j = Math.Max(a.id, b.id); return i << 32 | j; }

        internal static IEnumerable<Collider> Live()
        {
            foreach (GameObject go in Host.objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is Collider && ((Collider)c).IsLive) yield return (Collider)c;
        }

        /// <summary>margin below 0 demands a real overlap; 0 or above lets touching boxes count.</summary>
        internal static bool Overlap(Bounds a, Bounds b, float margin)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            for (int i = 0; i < 3; i++) if (amin[i] > bmax[i] + margin || amax[i] < bmin[i] - margin) return false;
            return true;
        }

        public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
        /// <summary>
        /// Ignored pairs only lose their messages in Contacts; Step never reads this set, so the
        /// stub has no ignored collision to drop, unlike Unity, where an ignored pair also stops
        /// colliding.
        /// </summary>
        public static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            if (ignore) ignored.Add(Key(a, b)); else ignored.Remove(Key(a, b));
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Cast(ray, 0f, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Cast(ray, 0f, out hitInfo, distance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Cast(new Ray(origin, direction), 0f, out h, distance, DefaultRaycastLayers); }
        /// <summary>
        /// The sweep is faked by growing the box by the radius on each axis, so it hits near box
        /// corners that Unity's sphere sweep would pass.
        /// </summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            return Cast(new Ray(origin, direction), radius, out hitInfo, distance, DefaultRaycastLayers);
        }

        /// <summary>Nearest hit on enabled colliders, triggers included; a collider the cast starts inside is not hit.</summary>
        static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (Collider c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                b.extents += Vector3.one * radius;
                float d;
                if (!b.IntersectRay(ray, out d) || d <= 0f || d > maxDistance || d >= best) continue;
                best = d;
                hitInfo.collider = c;
                hitInfo.distance = d;
                hitInfo.point = ray.GetPoint(d);
            }
            return hitInfo.collider != null;
        }

        static Bounds BodyBounds(Rigidbody rb, out bool any)
        {
            any = false;
            Bounds result = new Bounds();
            foreach (Collider c in rb.GetComponentsInChildren<Collider>())
            {
                if (!c.IsLive || c.isTrigger || c.attachedRigidbody != rb) continue;
                if (!any) result = c.bounds; else result.Encapsulate(c.bounds);
                any = true;
            }
            return result;
        }

        /// <summary>Moves the bodies, then sends the contact messages.</summary>
        internal static void Step(float dt)
        {
            List<Collider> live = Live().ToList();
            List<Collider> statics = live.Where(c => c.IsStaticSolid).ToList();
            foreach (GameObject go in Host.objects.ToArray())
            {
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (!rb || !go.activeInHierarchy) continue;
                if (rb.isKinematic || rb.constraints == RigidbodyConstraints.FreezeAll) { rb.force = Vector3.zero; continue; }
                Vector3 acc = rb.force / rb.mass;
                if (rb.useGravity) acc += gravity;
                ConstantForce cf = go.GetComponent<ConstantForce>();
                if (cf && cf.enabled) acc += cf.force / rb.mass;
                rb.force = Vector3.zero;
                Vector3 v = rb.velocity + acc * dt;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                bool any;
                Bounds before = BodyBounds(rb, out any);
                go.transform.position += v * dt;
                // Only bodies coming down onto a static solid are stopped; bodies pass through
                // walls from the side and through each other, unlike Unity, which resolves every
                // solid contact.
                if (any)
                {
                    // A body that came down onto a static solid stops on its top: the ground's friction
                    // takes its sliding speed as well as its downward speed.
                    foreach (Collider s in statics)
                    {
                        Bounds after = BodyBounds(rb, out any), sb = s.bounds;
                        if (Overlap(after, sb, -1e-4f) && before.min.y >= sb.max.y - 0.05f)
                        {
                            go.transform.position += new Vector3(0, sb.max.y - after.min.y, 0);
                            v = new Vector3(0, Math.Max(v.y, 0f), 0);
                        }
                    }
                }
                rb.velocity = v;
            }
            Contacts(Live().ToList());
        }

        static void Contacts(List<Collider> live)
        {
            HashSet<long> now = new HashSet<long>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.IsLive || !b.IsLive || a.gameObject == b.gameObject) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra != null && ra == rb) continue;
                    if (ra == null && !(a is CharacterController) && rb == null && !(b is CharacterController)) continue;
                    long key = Key(a, b);
                    if (ignored.Contains(key) || !Overlap(a.bounds, b.bounds, 1e-3f)) continue;
                    now.Add(key);
                    bool trigger = a.isTrigger || b.isTrigger;
                    // The stub sends no OnCollisionExit, OnTriggerExit or OnTriggerStay, which
                    // Unity does send.
                    if (!touching.Contains(key))
                    {
                        if (trigger) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
                        else { Send(a, "OnCollisionEnter", Hit(a, b)); Send(b, "OnCollisionEnter", Hit(b, a)); }
                    }
                    else if (!trigger) { Send(a, "OnCollisionStay", Hit(a, b)); Send(b, "OnCollisionStay", Hit(b, a)); }
                }
            touching = now;
        }

        static Collision Hit(Collider self, Collider other)
        {
            // The contact carries only thisCollider; Unity's ContactPoint also gives the point and
            // normal.
            return new Collision { collider = other, contacts = new[] { new ContactPoint { thisCollider = self } } };
        }

        static void Send(Collider self, string message, object arg)
        {
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            Host.SendToAll(go, message, arg);
            if (rb != null && rb.gameObject != go) Host.SendToAll(rb.gameObject, message, arg);
        }

        internal static void Reset() { touching.Clear(); }
    }
}
