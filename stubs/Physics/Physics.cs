// Stand-in for Unity's physics: Collider, BoxCollider, CharacterController, CollisionFlags and
// Rigidbody. Plain: bounds are axis-aligned world boxes, CharacterController.Move does not collide
// yet, Rigidbody integrates velocity with gravity and drag, and each physics step sends
// OnTriggerEnter/Stay/Exit for overlapping boxes.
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

        // Moves the transform by motion; collision is not resolved yet, so nothing is touched.
        // A disabled controller does not move, as in Unity.
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled)
            {
                return CollisionFlags.None;
            }
            transform.position += motion;
            collisionFlags = CollisionFlags.None;
            isGrounded = false;
            return collisionFlags;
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

        internal void Step(float dt)
        {
            if (useGravity)
            {
                velocity += new Vector3(0, Gravity * dt, 0);
            }
            velocity *= Math.Max(0, 1 - drag * dt);
            if (velocity.x != 0 || velocity.y != 0 || velocity.z != 0)
            {
                transform.position += velocity * dt;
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
            foreach (GameObject go in scene)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Rigidbody rb in go.GetComponents<Rigidbody>())
                    {
                        rb.Step(Time.fixedDeltaTime);
                    }
                }
            }
            List<Collider> colliders = new List<Collider>();
            List<bool> bodies = new List<bool>();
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
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.enabled)
                    {
                        colliders.Add(c);
                        bodies.Add(body);
                    }
                }
            }
            // Unity's rule: a trigger on one side, and a Rigidbody or an enabled
            // CharacterController on one side's GameObject. Colliders of one GameObject never meet.
            HashSet<Pair> now = new HashSet<Pair>();
            List<Pair> order = new List<Pair>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                Bounds ab = a.bounds;
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider b = colliders[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !(bodies[i] || bodies[j]))
                    {
                        continue;
                    }
                    if (ab.Intersects(b.bounds))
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
        // disabled ones included, as in Unity.
        static void Send(Pair p, string message)
        {
            foreach (MonoBehaviour mb in p.a.gameObject.GetComponents<MonoBehaviour>())
            {
                Engine.Call(mb, message, new object[] { p.b });
            }
            foreach (MonoBehaviour mb in p.b.gameObject.GetComponents<MonoBehaviour>())
            {
                Engine.Call(mb, message, new object[] { p.a });
            }
        }
    }
}
