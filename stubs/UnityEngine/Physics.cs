// Stand-in for Unity: boxes and capsules, sphere casts and a plain rigid-body step, written from
// what the scripts call. No friction, no rotation from contacts.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Acceleration,
        VelocityChange
    }

    public struct RaycastHit
    {
        public Vector3 normal;
        public Transform transform;
    }

    public abstract class Collider : Component
    {
        // The nearest point of the collider's core: the box itself, or the capsule's axis.
        internal abstract Vector3 Closest(Vector3 point);
        internal virtual float Radius => 0;

        // How far a sphere's surface is from the collider, with the normal from the collider to it.
        internal float Gap(Vector3 centre, float radius, out Vector3 normal)
        {
            Vector3 away = centre - Closest(centre);
            normal = away.normalized;
            return away.magnitude - Radius - radius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 Closest(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (point - transform.position);
            local = new Vector3(Math.Clamp(local.x, -size.x / 2, size.x / 2), Math.Clamp(local.y, -size.y / 2, size.y / 2), Math.Clamp(local.z, -size.z / 2, size.z / 2));
            return transform.position + transform.rotation * local;
        }
    }

    public class CapsuleCollider : Collider
    {
        public float height = 2, radius = 0.5f;
        internal override float Radius => radius;
        // Half the axis between the two end spheres; shorter than two radii the capsule is a sphere.
        internal float half => Mathf.Max(height / 2 - radius, 0);

        internal override Vector3 Closest(Vector3 point) => transform.position + transform.up * Math.Clamp(Vector3.Dot(point - transform.position, transform.up), -half, half);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        private Vector3 acceleration, velocityChange, target;
        private bool moved;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            (mode == ForceMode.Acceleration ? ref acceleration : ref velocityChange) += force;
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode) => AddForce(rotation * force, mode);

        public void MovePosition(Vector3 position)
        {
            target = position;
            moved = true;
        }

        internal void Step(float deltaTime)
        {
            if (isKinematic)
            {
                velocity = moved ? (target - position) / deltaTime : Vector3.zero;
                position += velocity * deltaTime;
            }
            else
            {
                velocity += (Physics.gravity + acceleration) * deltaTime + velocityChange;
                position += velocity * deltaTime;
                Physics.PushOut(this);
            }
            acceleration = velocityChange = Vector3.zero;
            moved = false;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        private const float contactOffset = 0.01f;

        // Sphere tracing: each move is the gap to the collider, so it never passes a surface.
        // Colliders that the sphere overlaps where it starts are skipped.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            direction = direction.normalized;
            foreach (Collider collider in Engine.All<Collider>().Where(c => c.Gap(origin, radius, out _) >= 0))
            {
                for (float distance = 0; distance <= maxDistance;)
                {
                    float gap = collider.Gap(origin + direction * distance, radius, out Vector3 normal);
                    if (gap < 1e-4f)
                    {
                        maxDistance = distance;
                        hitInfo = new RaycastHit { normal = normal, transform = collider.transform };
                        break;
                    }
                    distance += gap;
                }
            }
            return hitInfo.transform;
        }

        // Kinematic bodies move first, so the others are pushed out of where they now are.
        internal static void Simulate() => Engine.All<Rigidbody>().OrderBy(b => !b.isKinematic).ToList().ForEach(b => b.Step(Time.deltaTime));

        // Pushes the capsule, as five spheres along its axis, out of every other collider to the
        // contact offset, and takes away the velocity into that surface relative to its body.
        internal static void PushOut(Rigidbody body)
        {
            CapsuleCollider capsule = body.GetComponent<CapsuleCollider>();
            foreach (Collider other in Engine.All<Collider>().Where(c => c != capsule))
            {
                for (int i = -2; i <= 2; i++)
                {
                    float gap = other.Gap(body.position + body.transform.up * (capsule.half * i / 2), capsule.radius, out Vector3 normal);
                    if (gap < contactOffset)
                    {
                        body.position += normal * (contactOffset - gap);
                        Rigidbody otherBody = other.GetComponent<Rigidbody>();
                        Vector3 relative = body.velocity - (otherBody ? otherBody.velocity : Vector3.zero);
                        body.velocity -= normal * Mathf.Min(Vector3.Dot(relative, normal), 0);
                    }
                }
            }
        }
    }
}
