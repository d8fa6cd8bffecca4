// Stand-in for Unity's physics: Collider, BoxCollider, CharacterController, CollisionFlags,
// Rigidbody and Physics.Raycast. Plain: bounds are axis-aligned world boxes, CharacterController.Move
// stops at the solid boxes (non-trigger colliders) in its way, Rigidbody integrates velocity with
// gravity and drag, and each physics step sends OnTriggerEnter/Stay/Exit for overlapping boxes.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public class Collider : Component
    {
        static Collider()
        {
            PhysicsWorld.Hook();
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        // The axis-aligned world box around the local box (center, size) under the transform's
        // position, rotation and lossyScale.
        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 e = Vector3.Scale(t.lossyScale, size) * 0.5f;
            Quaternion r = t.rotation;
            Vector3 x = r * new Vector3(e.x, 0, 0);
            Vector3 y = r * new Vector3(0, e.y, 0);
            Vector3 z = r * new Vector3(0, 0, e.z);
            Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
            b.extents = new Vector3(
                Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
                Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y),
                Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            return WorldBox(transform, center, size);
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2;
        public float radius { get; set; } = 0.5f;

        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        // Moves the transform by motion, one axis at a time (y, then x, then z), stopping at the
        // face of any solid box of another object in the way; a box it already overlaps lets it out
        // but not deeper in. isGrounded is true when the move was stopped from below. A disabled
        // controller does not move, as in Unity.
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled)
            {
                return CollisionFlags.None;
            }
            CollisionFlags flags;
            transform.position += PhysicsWorld.Sweep(WorldBounds(), motion, PhysicsWorld.Solids(gameObject), out flags);
            collisionFlags = flags;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            return flags;
        }

        // An upright capsule: it keeps its axis vertical whatever the rotation, the radius scaled
        // by the larger horizontal scale and the height by the vertical one.
        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
            float h = Math.Max(height * Math.Abs(s.y), 2 * r);
            return new Bounds(transform.TransformPoint(center), new Vector3(2 * r, h, 2 * r));
        }
    }

    // Mass and inertia are 1, so AddForce and AddTorque (Unity's default ForceMode.Force) add
    // force * fixedDeltaTime to the velocity and angular velocity (radians a second).
    public class Rigidbody : Component
    {
        const float Gravity = -9.81f;
        // Unity's default angularDrag.
        const float AngularDrag = 0.05f;
        Vector3 angularVelocity;

        static Rigidbody()
        {
            PhysicsWorld.Hook();
        }

        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool freezeRotation { get; set; }
        public float drag { get; set; }

        public void AddForce(Vector3 force)
        {
            velocity += force * Time.fixedDeltaTime;
        }

        public void AddTorque(Vector3 torque)
        {
            angularVelocity += torque * Time.fixedDeltaTime;
        }

        // A body with solid colliders of its own (on it or under it, not under another body) stops
        // where its position meets another solid box, so a spinning body rests on the floor by its
        // pivot; the velocity into the face that stopped it ends, and one resting on a floor slows
        // by friction (a tenth a step). colliders are the step's solid ones.
        Vector3 Collide(Vector3 motion, List<Collider> colliders)
        {
            List<Collider> own = new List<Collider>();
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                if (c.GetComponentInParent<Rigidbody>() == this)
                {
                    own.Add(c);
                }
            }
            List<Bounds> solids = new List<Bounds>();
            bool solid = false;
            foreach (Collider c in colliders)
            {
                if (own.Contains(c))
                {
                    solid = true;
                }
                else
                {
                    solids.Add(c.bounds);
                }
            }
            if (!solid)
            {
                return motion;
            }
            CollisionFlags flags;
            Vector3 moved = PhysicsWorld.Sweep(new Bounds(transform.position, Vector3.zero), motion, solids, out flags);
            float friction = (flags & CollisionFlags.Below) != 0 ? 0.9f : 1;
            velocity = new Vector3(moved.x == motion.x ? velocity.x * friction : 0, moved.y == motion.y ? velocity.y : 0, moved.z == motion.z ? velocity.z * friction : 0);
            return moved;
        }

        internal void Step(float dt, List<Collider> solids)
        {
            if (useGravity)
            {
                velocity += new Vector3(0, Gravity * dt, 0);
            }
            velocity *= Math.Max(0, 1 - drag * dt);
            if (velocity.x != 0 || velocity.y != 0 || velocity.z != 0)
            {
                transform.position += Collide(velocity * dt, solids);
            }
            angularVelocity *= Math.Max(0, 1 - AngularDrag * dt);
            float w = angularVelocity.magnitude;
            if (!freezeRotation && w > 0)
            {
                transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
            }
        }
    }

    // The physics step, run by Engine after FixedUpdate: moves the rigidbodies, then sends the
    // trigger messages.
    internal static class PhysicsWorld
    {
        const float Skin = 1e-4f;
        static HashSet<Pair> touching = new HashSet<Pair>();

        struct Pair : IEquatable<Pair>
        {
            public Collider a;
            public Collider b;

            public bool Equals(Pair o)
            {
                return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a);
            }

            public override bool Equals(object o)
            {
                return o is Pair && Equals((Pair)o);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        static PhysicsWorld()
        {
            Engine.PhysicsStep += Step;
            Engine.ResetState += () => touching.Clear();
        }

        // Runs the static constructor once.
        internal static void Hook() { }

        static void Step()
        {
            List<GameObject> scene = Engine.SceneObjects();
            List<Collider> colliders = new List<Collider>();
            List<bool> bodies = new List<bool>();
            List<GameObject> attached = new List<GameObject>();
            foreach (GameObject go in scene)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                bool body = go.GetComponent<Rigidbody>() != null;
                foreach (CharacterController cc in go.GetComponents<CharacterController>())
                {
                    body |= cc.enabled;
                }
                GameObject bodyObject = Body(go);
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.enabled)
                    {
                        colliders.Add(c);
                        bodies.Add(body || bodyObject != null);
                        attached.Add(bodyObject);
                    }
                }
            }
            // Moving the bodies changes no collider's state, so one list of solids serves them all.
            List<Collider> solids = colliders.FindAll(c => !c.isTrigger);
            foreach (GameObject go in scene)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Rigidbody rb in go.GetComponents<Rigidbody>())
                    {
                        rb.Step(Time.fixedDeltaTime, solids);
                    }
                }
            }
            // Unity's rule: a trigger on one side, and a Rigidbody or an enabled
            // CharacterController on one side's GameObject; a collider under a Rigidbody belongs to
            // it. Colliders of one GameObject, or of one Rigidbody, never meet.
            HashSet<Pair> now = new HashSet<Pair>();
            List<Pair> order = new List<Pair>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                Bounds ab = a.bounds;
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider b = colliders[j];
                    if (a.gameObject == b.gameObject || attached[i] != null && attached[i] == attached[j] || !(a.isTrigger || b.isTrigger) || !(bodies[i] || bodies[j]))
                    {
                        continue;
                    }
                    if (Overlaps(ab, b.bounds))
                    {
                        Pair p = new Pair();
                        p.a = a;
                        p.b = b;
                        now.Add(p);
                        order.Add(p);
                    }
                }
            }
            // A pair that left the step because a collider was disabled, destroyed or deactivated
            // is dropped without OnTriggerExit, as in Unity; only separating boxes get one.
            List<Pair> exits = new List<Pair>();
            HashSet<Collider> live = new HashSet<Collider>(colliders, ReferenceEqualityComparer.Instance);
            foreach (Pair p in touching)
            {
                if (!now.Contains(p) && live.Contains(p.a) && live.Contains(p.b))
                {
                    exits.Add(p);
                }
            }
            HashSet<Pair> before = touching;
            touching = now;
            foreach (Pair p in exits)
            {
                Send(p, "OnTriggerExit");
            }
            foreach (Pair p in order)
            {
                Send(p, before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            }
        }

        // Every MonoBehaviour of each side gets the message with the other side's collider,
        // disabled ones included, as in Unity; so does the Rigidbody's GameObject a side belongs to.
        static void Send(Pair p, string message)
        {
            Send(p.a, p.b, message);
            Send(p.b, p.a, message);
        }

        static void Send(Collider self, Collider other, string message)
        {
            GameObject bodyObject = Body(self.gameObject);
            Deliver(self.gameObject, other, message);
            if (bodyObject != null && bodyObject != self.gameObject)
            {
                Deliver(bodyObject, other, message);
            }
        }

        static void Deliver(GameObject go, Collider other, string message)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                Engine.Call(mb, message, new object[] { other });
            }
        }

        // Boxes that only touch do not meet, so bodies stopped against each other stay apart.
        static bool Overlaps(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y && amin.z < bmax.z && amax.z > bmin.z;
        }

        // The nearest GameObject with a Rigidbody at or above go, or null.
        static GameObject Body(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (t.GetComponent<Rigidbody>() != null)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // Moves box b by motion, one axis at a time (y, then x, then z), stopping at the face of any
        // of the solids in the way; a solid it already overlaps from one side lets it out but not
        // deeper in. Gives the move made and which faces stopped it.
        internal static Vector3 Sweep(Bounds b, Vector3 motion, List<Bounds> solids, out CollisionFlags flags)
        {
            float[] lo = { b.min.x, b.min.y, b.min.z };
            float[] hi = { b.max.x, b.max.y, b.max.z };
            float[] step = { motion.x, motion.y, motion.z };
            flags = CollisionFlags.None;
            foreach (int axis in new[] { 1, 0, 2 })
            {
                float d = step[axis];
                foreach (Bounds s in solids)
                {
                    float[] slo = { s.min.x, s.min.y, s.min.z };
                    float[] shi = { s.max.x, s.max.y, s.max.z };
                    bool across = true;
                    for (int o = 0; o < 3; o++)
                    {
                        across &= o == axis || lo[o] < shi[o] - Skin && hi[o] > slo[o] + Skin;
                    }
                    if (!across)
                    {
                        continue;
                    }
                    if (d > 0 && (hi[axis] <= slo[axis] + Skin || lo[axis] < slo[axis] - Skin && hi[axis] < shi[axis] - Skin) && hi[axis] + d > slo[axis])
                    {
                        d = Math.Max(0, slo[axis] - hi[axis]);
                        flags |= axis == 1 ? CollisionFlags.Above : CollisionFlags.Sides;
                    }
                    else if (d < 0 && (lo[axis] >= shi[axis] - Skin || hi[axis] > shi[axis] + Skin && lo[axis] > slo[axis] + Skin) && lo[axis] + d < shi[axis])
                    {
                        d = Math.Min(0, shi[axis] - lo[axis]);
                        flags |= axis == 1 ? CollisionFlags.Below : CollisionFlags.Sides;
                    }
                }
                lo[axis] += d;
                hi[axis] += d;
                step[axis] = d;
            }
            return new Vector3(step[0], step[1], step[2]);
        }

        // The world boxes of the enabled solid (non-trigger) colliders of active objects other than
        // self: what a CharacterController stops at.
        internal static List<Bounds> Solids(GameObject self)
        {
            List<Bounds> list = new List<Bounds>();
            foreach (Collider c in SolidColliders())
            {
                if (c.gameObject != self)
                {
                    list.Add(c.bounds);
                }
            }
            return list;
        }

        internal static List<Collider> SolidColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Collider c in go.GetComponents<Collider>())
                    {
                        if (c.enabled && !c.isTrigger)
                        {
                            list.Add(c);
                        }
                    }
                }
            }
            return list;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        // The nearest solid box the ray enters within maxDistance (a slab test on each box); a box
        // around the origin is not hit, as in Unity.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction / direction.magnitude;
            float[] o = { origin.x, origin.y, origin.z };
            float[] d = { dir.x, dir.y, dir.z };
            bool found = false;
            foreach (Collider c in PhysicsWorld.SolidColliders())
            {
                if (!(c is BoxCollider))
                {
                    continue;
                }
                Bounds b = c.bounds;
                float[] lo = { b.min.x, b.min.y, b.min.z };
                float[] hi = { b.max.x, b.max.y, b.max.z };
                float near = float.NegativeInfinity, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (d[i] == 0)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i])
                        {
                            far = -1;
                        }
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near >= 0 && near <= far && (!found || near < hitInfo.distance))
                {
                    found = true;
                    hitInfo.distance = near;
                    hitInfo.point = origin + dir * near;
                    hitInfo.collider = c;
                }
            }
            return found;
        }
    }
}
