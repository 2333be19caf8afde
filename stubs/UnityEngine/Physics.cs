// Stands in for the Unity engine: bodies, sphere colliders, contacts and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public float drag;
        Vector3 force;

        /// <summary>
        /// Acts on the next physics step.
        /// </summary>
        public void AddForce(Vector3 force) => this.force += force;

        /// <summary>
        /// Falls under gravity, rests on the ground plane y = 0, and sleeps at exactly zero velocity once slow there.
        /// </summary>
        internal void Step()
        {
            float dt = Time.deltaTime;
            velocity = (velocity + (force / mass + new Vector3(0, -9.81f, 0)) * dt) * Mathf.Max(0, 1 - drag * dt);
            force = Vector3.zero;
            Vector3 p = transform.position + velocity * dt;
            if (p.y <= 0)
            {
                p.y = 0;
                velocity.y = Mathf.Max(0, velocity.y);
                if (velocity.magnitude < 0.01f)
                    velocity = Vector3.zero;
            }
            transform.position = p;
        }
    }

    public class SphereCollider : Component
    {
        public float radius = 0.5f;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        internal static HashSet<(SphereCollider, SphereCollider)> touching = new HashSet<(SphereCollider, SphereCollider)>();

        /// <summary>
        /// Moves the bodies, then sends OnCollisionEnter to both objects of a pair, one of them a
        /// body, when they start touching and OnCollisionExit when they part; contacts reach disabled
        /// behaviours too, as in the engine.
        /// </summary>
        internal static void Step()
        {
            foreach (Rigidbody body in Engine.Live<Rigidbody>().ToList())
                body.Step();
            List<SphereCollider> colliders = Engine.Live<SphereCollider>().ToList();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    SphereCollider a = colliders[i], b = colliders[j];
                    bool touches = (a.GetComponent<Rigidbody>() || b.GetComponent<Rigidbody>())
                        && Vector3.Distance(a.transform.position, b.transform.position) <= a.radius + b.radius;
                    if (touches ? touching.Add((a, b)) : touching.Remove((a, b)))
                    {
                        string message = touches ? "OnCollisionEnter" : "OnCollisionExit";
                        a.gameObject.Tell(message, new Collision { gameObject = b.gameObject });
                        b.gameObject.Tell(message, new Collision { gameObject = a.gameObject });
                    }
                }
        }

        /// <summary>
        /// The nearest collider along the ray, passing through masked-out layers and the collider the ray starts in.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            foreach (SphereCollider c in Engine.Live<SphereCollider>())
            {
                Vector3 m = origin - c.transform.position;
                float b = m.x * d.x + m.y * d.y + m.z * d.z;
                float inside = m.x * m.x + m.y * m.y + m.z * m.z - c.radius * c.radius;
                float t = -b - MathF.Sqrt(b * b - inside);
                if ((layerMask & 1 << c.gameObject.layer) != 0 && inside > 0 && t >= 0 && t <= maxDistance)
                {
                    maxDistance = t;
                    hitInfo.transform = c.transform;
                }
            }
            return hitInfo.transform;
        }
    }
}
