// Stand-in for the Unity engine's physics (not the engine): no motion is simulated. Bodies keep the
// velocities that forces give them, boxes are world-axis boxes, and contacts are found each frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true, isKinematic;

        /// <summary>Force: F over one 0.02 s physics step; Impulse: F. The mass is 1.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += Change(force, mode);
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += Change(torque, mode);
        /// <summary>
        /// The body moves at once in this stub, whereas Unity applies MovePosition at the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;

        /// <summary>
        /// Forces change velocity here even when isKinematic is set, whereas Unity ignores forces
        /// on a kinematic body.
        /// </summary>
        Vector3 Change(Vector3 force, ForceMode mode) => force * (mode == ForceMode.Impulse ? 1 : 0.02f);
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
        internal Vector3 min => transform.position - size / 2;
        internal Vector3 max => transform.position + size / 2;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public record struct Ray(Vector3 origin, Vector3 direction);

    public static class Physics
    {
        static IEnumerable<BoxCollider> Boxes =>
            Host.Components.OfType<BoxCollider>().Where(b => b.gameObject.activeInHierarchy).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) =>
            Raycast(ray.origin, ray.direction, out hitInfo);

        /// <summary>The nearest box on the ray within the layers of the mask; a ray starting inside a box
        /// doesn't hit it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = ~(1 << 2),
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            foreach (BoxCollider box in Boxes)
            {
                Vector3 min = box.min, max = box.max;
                if ((layerMask & (1 << box.gameObject.layer)) == 0 || Inside(origin, min, max) ||
                    box.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                float near = 0, far = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    if (MathF.Abs(d[i]) < 1e-9f)
                    {
                        if (origin[i] < min[i] || origin[i] > max[i]) far = -1;
                        continue;
                    }
                    float t1 = (min[i] - origin[i]) / d[i], t2 = (max[i] - origin[i]) / d[i];
                    near = MathF.Max(near, MathF.Min(t1, t2));
                    far = MathF.Min(far, MathF.Max(t1, t2));
                }
                if (near > far || near > maxDistance || hitInfo.collider != null && near >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { collider = box, distance = near, point = origin + d * near };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) => Boxes
            .Where(b => Vector3.Distance(Vector3.Max(b.min, Vector3.Min(b.max, position)), position) <= radius)
            .ToArray<Collider>();

        static bool Inside(Vector3 point, Vector3 min, Vector3 max) =>
            Vector3.Max(min, Vector3.Min(max, point)) == point;

        /// <summary>Pairs of overlapping boxes with a body on one side: triggers get OnTriggerEnter in the
        /// first frame and OnTriggerStay each frame, others OnCollisionEnter in the first frame; both sides.</summary>
        internal static void Contacts(HashSet<(BoxCollider, BoxCollider)> touching)
        {
            var boxes = Boxes.ToList();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    var bodyA = a.GetComponent<Rigidbody>();
                    var bodyB = b.GetComponent<Rigidbody>();
                    // Two kinematic bodies still get OnCollisionEnter here, whereas in Unity a
                    // pair of kinematic, non-trigger bodies raises no collision messages.
                    if (a.gameObject == b.gameObject || bodyA == null && bodyB == null || !a.gameObject.activeInHierarchy ||
                        !b.gameObject.activeInHierarchy || !Overlap(a, b)) continue;
                    bool first = now.Add((a, b)) && !touching.Contains((a, b));
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (first) Both(a, b, "OnTriggerEnter", b, a);
                        Both(a, b, "OnTriggerStay", b, a);
                    }
                    else if (first)
                    {
                        Vector3 velocity = (bodyA?.velocity ?? Vector3.zero) - (bodyB?.velocity ?? Vector3.zero);
                        var contact = new[] { new ContactPoint { point = (Vector3.Max(a.min, b.min) + Vector3.Min(a.max, b.max)) / 2 } };
                        Both(a, b, "OnCollisionEnter", new Collision { collider = b, relativeVelocity = velocity, contacts = contact },
                            new Collision { collider = a, relativeVelocity = -velocity, contacts = contact });
                    }
                }
            // No OnTriggerExit, OnCollisionStay or OnCollisionExit is ever sent in this stub,
            // unlike Unity, which sends them while contacts last and when they end.
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Both(Collider a, Collider b, string message, object toA, object toB)
        {
            a.SendMessage(message, toA);
            b.SendMessage(message, toB);
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            return aMin.x < bMax.x && bMin.x < aMax.x && aMin.y < bMax.y && bMin.y < aMax.y && aMin.z < bMax.z && bMin.z < aMax.z;
        }
    }
}
