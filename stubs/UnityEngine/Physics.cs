// Stand-in for the Unity engine: rigid bodies that fall under gravity, sphere and box colliders with
// trigger and collision messages, ray casts, and the perspective camera. No real physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        public float mass = 1;
        private Vector3 _force;

        public void AddForce(float x, float y, float z)
        {
            _force = _force + new Vector3(x, y, z);
        }

        /// <summary>
        /// Only integrates motion: unlike Unity, bodies are never pushed apart or bounced on
        /// contact, and there is no drag, angular motion or sleeping.
        /// </summary>
        internal void Move(float dt)
        {
            var acceleration = (useGravity ? Physics.gravity : Vector3.zero) + _force / mass;
            _force = Vector3.zero;
            transform.position = transform.position + (velocity + acceleration * (dt / 2)) * dt;
            velocity = velocity + acceleration * dt;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        /// <summary>The point of this collider nearest to the given one.</summary>
        internal abstract Vector3 Closest(Vector3 point);

        /// <summary>The distance along the ray (direction of length 1) to where it enters this collider, if it does.</summary>
        internal abstract float? Enter(Vector3 origin, Vector3 direction);

        /// <summary>
        /// Box against box never overlaps here, whereas Unity detects contact between any two
        /// collider shapes.
        /// </summary>
        internal bool Overlaps(Collider other)
        {
            var sphere = this as SphereCollider ?? other as SphereCollider;
            if (sphere == null) return false;
            var rest = sphere == this ? other : this;
            return (rest.Closest(sphere.transform.position) - sphere.transform.position).magnitude <= sphere.radius;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 Closest(Vector3 point)
        {
            var offset = point - transform.position;
            return offset.magnitude <= radius ? point : transform.position + offset.normalized * radius;
        }

        internal override float? Enter(Vector3 origin, Vector3 direction)
        {
            var offset = origin - transform.position;
            var b = Vector3.Dot(offset, direction);
            var discriminant = b * b - Vector3.Dot(offset, offset) + radius * radius;
            if (discriminant < 0) return null;
            var root = (float)Math.Sqrt(discriminant);
            var t = -b - root >= 0 ? -b - root : -b + root;
            return t >= 0 ? t : (float?)null;
        }
    }

    /// <summary>An axis-aligned box of transform.localScale around the object's position.</summary>
    public class BoxCollider : Collider
    {
        private Vector3 Low { get { return transform.position - transform.localScale / 2; } }
        private Vector3 High { get { return transform.position + transform.localScale / 2; } }

        internal override Vector3 Closest(Vector3 point)
        {
            return Vector3.Min(Vector3.Max(point, Low), High);
        }

        internal override float? Enter(Vector3 origin, Vector3 direction)
        {
            float near = 0, far = float.MaxValue;
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] low = { Low.x, Low.y, Low.z }, high = { High.x, High.y, High.z };
            for (var i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < low[i] || o[i] > high[i]) return null;
                    continue;
                }
                var t1 = (low[i] - o[i]) / d[i];
                var t2 = (high[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : (float?)null;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    /// <summary>
    /// Carries only the other object; Unity's Collision also gives the contact points, the collider
    /// and the relative velocity.
    /// </summary>
    public class Collision
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        private static HashSet<Tuple<Collider, Collider>> _contacts = new HashSet<Tuple<Collider, Collider>>();

        /// <summary>
        /// Hits come back sorted by distance, which Unity does not promise, and unlike Unity a
        /// collider that contains the origin is still hit.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance)
        {
            var hits = new List<RaycastHit>();
            direction = direction.normalized;
            foreach (var collider in Colliders())
            {
                var t = collider.Enter(origin, direction);
                if (t <= distance) hits.Add(new RaycastHit { collider = collider, point = origin + direction * t.Value, distance = t.Value });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>Moves each non-kinematic body, then sends the messages for the overlaps that begin.</summary>
        internal static void Step(float dt)
        {
            var bodies = Player.Components<Rigidbody>().Where(b => !b.isKinematic).ToList();
            foreach (var body in bodies) body.Move(dt);
            var colliders = Colliders();
            var contacts = new HashSet<Tuple<Collider, Collider>>();
            foreach (var mine in bodies.SelectMany(b => b.gameObject.components.OfType<Collider>()))
            {
                foreach (var other in colliders.Where(c => c.gameObject != mine.gameObject && mine.Overlaps(c)))
                {
                    var pair = Tuple.Create(mine, other);
                    var reverse = Tuple.Create(other, mine);
                    if (contacts.Contains(reverse)) continue;
                    contacts.Add(pair);
                    if (_contacts.Contains(pair) || _contacts.Contains(reverse)) continue;
                    Touch(mine, other);
                    Touch(other, mine);
                }
            }
            _contacts = contacts;
        }

        /// <summary>
        /// Only the Enter messages exist here; Unity also sends the Stay and Exit messages for
        /// triggers and collisions.
        /// </summary>
        private static void Touch(Collider self, Collider other)
        {
            var trigger = self.isTrigger || other.isTrigger;
            foreach (var component in self.gameObject.components.ToList())
            {
                if (trigger) Player.Send(component, "OnTriggerEnter", other);
                else Player.Send(component, "OnCollisionEnter", new Collision { gameObject = other.gameObject });
            }
        }

        private static List<Collider> Colliders()
        {
            return Player.Components<Collider>();
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float far = 100;

        /// <summary>
        /// With no camera tagged MainCamera this falls back to any camera, where Unity's
        /// Camera.main gives null.
        /// </summary>
        internal static Camera Main
        {
            get
            {
                var cameras = Player.Components<Camera>();
                return cameras.FirstOrDefault(c => c.tag == "MainCamera") ?? cameras.FirstOrDefault();
            }
        }

        private float Tangent { get { return (float)Math.Tan(fieldOfView * Math.PI / 360); } }
        private float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var direction = new Vector3((2 * position.x / Screen.width - 1) * Tangent * Aspect, (2 * position.y / Screen.height - 1) * Tangent, 1);
            return new Ray(transform.position, transform.rotation * direction);
        }

        internal Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((v.x / (v.z * Tangent * Aspect) + 1) * Screen.width / 2, (v.y / (v.z * Tangent) + 1) * Screen.height / 2, v.z);
        }
    }
}
