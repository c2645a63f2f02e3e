// Stand-in for the Unity engine (UnityEngine): colliders with real ray and closest-point tests,
// rigidbodies that keep velocity from their forces and move on fixed steps, and Physics.Raycast
// over the live colliders. Contacts and triggers are not simulated: a host calls the contact
// messages as the physics engine would.
using System;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float staticFriction = 0.6f;
        public float dynamicFriction = 0.6f;
    }

    public abstract class Collider : Component
    {
        static readonly PhysicMaterial defaultMaterial = new PhysicMaterial { name = "Default" };
        PhysicMaterial ownMaterial;

        public bool enabled { get; set; } = true;

        /// <summary>The engine's default material (both frictions 0.6) until one is set.</summary>
        public PhysicMaterial material { get { return ownMaterial ?? defaultMaterial; } set { ownMaterial = value; } }

        /// <summary>The rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>The first hit of the ray on this collider within maxDistance; a ray from inside hits nothing.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!enabled || !gameObject.activeInHierarchy) return false;
            float t;
            if (!Cast(ray, maxDistance, out t)) return false;
            hitInfo.distance = t;
            hitInfo.point = ray.GetPoint(t);
            hitInfo.collider = this;
            return true;
        }

        /// <summary>The point of the collider nearest to position; position itself when it is inside.</summary>
        public abstract Vector3 ClosestPoint(Vector3 position);

        protected virtual bool Cast(Ray ray, float maxDistance, out float distance)
        {
            // Sphere tracing: step by the distance to the surface until it is reached.
            distance = 0f;
            Vector3 p = ray.origin;
            if (Distance(p) <= 0f) return false;
            for (int i = 0; i < 1000 && distance <= maxDistance; i++)
            {
                float d = Distance(p);
                if (d < 1e-5f) return true;
                distance += d;
                p = ray.GetPoint(distance);
            }
            return false;
        }

        /// <summary>Signed distance from the surface, negative inside.</summary>
        protected virtual float Distance(Vector3 p)
        {
            Vector3 c = ClosestPoint(p);
            return c == p ? -1f : (p - c).magnitude;
        }

        protected float MaxScale()
        {
            Vector3 s = transform.lossyScale;
            return Mathf.Max(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center = Vector3.zero;

        Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 d = position - WorldCenter;
            float r = radius * MaxScale();
            return d.magnitude <= r ? position : WorldCenter + d.normalized * r;
        }

        protected override float Distance(Vector3 p) { return (p - WorldCenter).magnitude - radius * MaxScale(); }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center = Vector3.zero;
        /// <summary>0, 1 or 2: the local x, y or z axis.</summary>
        public int direction = 1;

        void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            Vector3 axis = direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward;
            float axisScale = Math.Abs(direction == 0 ? s.x : direction == 1 ? s.y : s.z);
            float crossScale = direction == 0 ? Math.Max(Math.Abs(s.y), Math.Abs(s.z))
                : direction == 1 ? Math.Max(Math.Abs(s.x), Math.Abs(s.z)) : Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            r = radius * crossScale;
            float half = Math.Max(0f, height * axisScale / 2f - r);
            Vector3 c = transform.TransformPoint(center);
            Vector3 w = transform.TransformDirection(axis).normalized * half;
            a = c - w;
            b = c + w;
        }

        Vector3 OnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len == 0f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
            return a + ab * t;
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            Vector3 s = OnSegment(position, a, b);
            Vector3 d = position - s;
            return d.magnitude <= r ? position : s + d.normalized * r;
        }

        protected override float Distance(Vector3 p)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            return (p - OnSegment(p, a, b)).magnitude - r;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center = Vector3.zero;

        Vector3 Local(Vector3 p, out Vector3 half)
        {
            Vector3 s = transform.lossyScale;
            half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2f;
            return Quaternion.Inverse(transform.rotation) * (p - transform.TransformPoint(center));
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 q = Local(position, out Vector3 h);
            Vector3 c = new Vector3(Math.Clamp(q.x, -h.x, h.x), Math.Clamp(q.y, -h.y, h.y), Math.Clamp(q.z, -h.z, h.z));
            if (c.x == q.x && c.y == q.y && c.z == q.z) return position;
            return transform.TransformPoint(center) + transform.rotation * c;
        }

        protected override float Distance(Vector3 p)
        {
            Vector3 q = Local(p, out Vector3 h);
            Vector3 d = new Vector3(Math.Abs(q.x) - h.x, Math.Abs(q.y) - h.y, Math.Abs(q.z) - h.z);
            Vector3 outside = new Vector3(Math.Max(d.x, 0f), Math.Max(d.y, 0f), Math.Max(d.z, 0f));
            return outside.magnitude + Math.Min(Mathf.Max(d.x, d.y, d.z), 0f);
        }
    }

    public class TerrainData : Object
    {
        public Vector3 size = new Vector3(1000f, 600f, 1000f);

        /// <summary>The terrain is flat, so its normal is up everywhere; x and y run 0..1 across it.</summary>
        public Vector3 GetInterpolatedNormal(float x, float y) { return Vector3.up; }
    }

    /// <summary>A flat terrain over terrainData's x and z size, at its transform's height, hit from either side.</summary>
    public class TerrainCollider : Collider
    {
        public TerrainData terrainData = new TerrainData();

        bool Over(Vector3 p)
        {
            Vector3 o = transform.position;
            return p.x >= o.x && p.x <= o.x + terrainData.size.x && p.z >= o.z && p.z <= o.z + terrainData.size.z;
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 o = transform.position;
            return new Vector3(Math.Clamp(position.x, o.x, o.x + terrainData.size.x), o.y, Math.Clamp(position.z, o.z, o.z + terrainData.size.z));
        }

        protected override bool Cast(Ray ray, float maxDistance, out float distance)
        {
            distance = 0f;
            if (ray.direction.y == 0f) return false;
            distance = (transform.position.y - ray.origin.y) / ray.direction.y;
            return distance >= 0f && distance <= maxDistance && Over(ray.GetPoint(distance));
        }
    }

    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;
        public Vector3 velocity = Vector3.zero;
        /// <summary>In radians per second, around a world axis.</summary>
        public Vector3 angularVelocity = Vector3.zero;
        /// <summary>In local space.</summary>
        public Vector3 centerOfMass = Vector3.zero;

        Vector3 force, torque;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force) this.force += force;
            else velocity += force / mass;
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }

        /// <summary>The body is taken as a unit sphere of inertia 1 around each axis.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Vector3 t = transform.TransformDirection(torque);
            if (mode == ForceMode.Impulse) angularVelocity += t / mass;
            else this.torque += t;
        }

        internal void Step(float dt)
        {
            velocity += force / mass * dt;
            angularVelocity += torque / mass * dt;
            force = torque = Vector3.zero;
            if (useGravity) velocity += Physics.gravity * dt;
            transform.position += velocity * dt;
            if (angularVelocity != Vector3.zero)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }

    public class Collision
    {
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        /// <summary>True when the ray hits any enabled collider of an active object within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            Ray ray = new Ray(origin, direction);
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.Raycast(ray, out RaycastHit hit, maxDistance)) return true;
            return false;
        }
    }
}
