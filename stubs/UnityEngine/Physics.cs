// Stand-in for the Unity engine, which is not rebuilt here: colliders as axis-aligned boxes around
// their objects, the queries against them, plain bodies and the camera's picking ray. Contacts are
// not simulated: the host delivers them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Gives colliders box bounds, supports ray, sphere and overlap queries, and adds simple
    /// falling bodies, a floor-snapping character controller and a camera ray; ForceMode here has
    /// only Force and Impulse, without Unity's Acceleration and VelocityChange.
    /// </summary>
    public enum ForceMode { Force, Impulse }
    /// <summary>
    /// Lacks UseGlobal, which Unity has and uses as the default for its queries.
    /// </summary>
    public enum QueryTriggerInteraction { Ignore, Collide }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 size = Vector3.one;

        internal Vector3 Min => transform.position - Extents;
        internal Vector3 Max => transform.position + Extents;
        private Vector3 Extents => Vector3.Scale(size, transform.lossyScale) * 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public class Collision
    {
        public Collision(Collider other) { collider = other; }

        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = ~0)
            => Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, out hitInfo);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
            => Cast(origin, direction.normalized, radius, maxDistance, ~0, out hitInfo);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Colliders(layerMask).Where(c => queryTriggerInteraction == QueryTriggerInteraction.Collide || !c.isTrigger)
                .Where(c => Vector3.Distance(position, Closest(c.Min, c.Max, position)) <= radius).ToArray();

        internal static IEnumerable<Collider> Colliders(int layerMask)
            => Engine.Find<Collider>(false).Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);

        // A ray, or a sphere of the given radius, swept from the origin; colliders it starts inside are not hit.
        private static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = default;
            bool found = false;
            Vector3 grow = Vector3.one * radius;
            foreach (Collider c in Colliders(layerMask))
            {
                Vector3 min = c.Min - grow, max = c.Max + grow;
                if (Closest(min, max, origin) == origin) continue;
                if (Enter(origin, direction, min, max, out float distance) && distance <= maxDistance)
                {
                    maxDistance = distance;
                    found = true;
                    hitInfo = new RaycastHit { collider = c, point = origin + direction * distance };
                }
            }
            return found;
        }

        private static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float enter)
        {
            float near = 0f, far = float.MaxValue;
            float[] origin = { o.x, o.y, o.z }, dir = { d.x, d.y, d.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i]) { enter = 0f; return false; }
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            enter = near;
            return near <= far;
        }

        private static Vector3 Closest(Vector3 min, Vector3 max, Vector3 p)
            => new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;

        public Vector3 position { get => transform.position; set => transform.position = value; }

        /// <summary>
        /// Sets the position at once, whereas Unity's Rigidbody.MovePosition moves the body during
        /// the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            linearVelocity += mode == ForceMode.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }

        private void FixedUpdate()
        {
            if (isKinematic) return;
            if (useGravity) linearVelocity += Physics.gravity * Time.fixedDeltaTime;
            transform.position += linearVelocity * Time.fixedDeltaTime;
        }
    }

    public class CharacterController : Collider
    {
        private const float SkinWidth = 0.01f;

        public CharacterController() { size = new Vector3(1f, 2f, 1f); }

        public bool isGrounded { get; private set; }

        // Moves freely, except that a move down stops on top of a solid collider under the controller.
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            Vector3 target = transform.position + motion;
            Vector3 half = (Max - Min) * 0.5f;
            float bottom = Min.y, newBottom = target.y - half.y;
            float? floor = null;
            if (motion.y <= 0f)
            {
                foreach (Collider c in Physics.Colliders(~0))
                {
                    if (c == this || c.isTrigger) continue;
                    bool under = c.Max.x >= target.x - half.x && c.Min.x <= target.x + half.x && c.Max.z >= target.z - half.z && c.Min.z <= target.z + half.z;
                    if (under && c.Max.y <= bottom + SkinWidth && c.Max.y >= newBottom && (floor == null || c.Max.y > floor)) floor = c.Max.y;
                }
            }
            isGrounded = floor != null;
            if (floor != null) target.y = floor.Value + half.y;
            transform.position = target;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 whatever the window, whereas Unity reports the current screen or
        /// window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main => Engine.Find<Camera>(false).FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            Vector3 view = new Vector3((2f * pos.x / Screen.width - 1f) * tan * aspect, (2f * pos.y / Screen.height - 1f) * tan, 1f);
            // The ray starts at the camera's position, whereas in Unity it starts on the near
            // clipping plane.
            return new Ray(transform.position, transform.rotation * view);
        }
    }
}
