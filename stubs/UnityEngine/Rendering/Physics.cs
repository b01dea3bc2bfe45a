// Stand-in for the engine's 3D physics queries: box and sphere colliders, rays and
// Physics.Raycast. Colliders are axis-aligned in world space (position, scale, centre);
// there is no simulation.

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 rayDirection;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            rayDirection = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get { return rayDirection; }
            set { rayDirection = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return origin + rayDirection * distance;
        }
    }

    /// <summary>
    /// Unlike the engine's RaycastHit, this one has no surface normal, rigidbody or triangle data.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public abstract Bounds bounds { get; }

        // Distance along the ray to the collider's surface, or null if the ray misses it.
        internal abstract float? Intersect(Ray ray);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center),
                    new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)));
            }
        }

        // Slab test against the axis-aligned box.
        internal override float? Intersect(Ray ray)
        {
            // Rotation is ignored, so a rotated box is tested by its unrotated extent, and a ray
            // that starts inside the box gives 0, while the engine's raycast misses a collider
            // that contains its origin.
            var b = bounds;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (var axis = 0; axis < 3; axis++)
            {
                var o = ray.origin[axis];
                var d = ray.direction[axis];
                var min = b.min[axis];
                var max = b.max[axis];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < min || o > max) return null;
                    continue;
                }
                var t1 = (min - o) / d;
                var t2 = (max - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || far < 0f) return null;
            return Mathf.Max(near, 0f);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        private float WorldRadius
        {
            get
            {
                var scale = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            }
        }

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius)); }
        }

        internal override float? Intersect(Ray ray)
        {
            var r = WorldRadius;
            var toCenter = transform.TransformPoint(center) - ray.origin;
            var along = Vector3.Dot(toCenter, ray.direction);
            var missSquared = toCenter.sqrMagnitude - along * along;
            if (missSquared > r * r) return null;
            var half = Mathf.Sqrt(r * r - missSquared);
            // From inside the sphere this gives the far exit point, while the engine's raycast
            // does not hit a collider that contains its origin.
            var t = along - half >= 0f ? along - half : along + half;
            if (t < 0f) return null;
            return t;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            foreach (var collider in Object.FindObjectsOfType<Collider>())
            {
                // Triggers are always skipped here, while the engine hits them by default because
                // Physics.queriesHitTriggers starts true.
                if (!collider.enabled || collider.isTrigger || !collider.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                var distance = collider.Intersect(ray);
                if (distance == null || distance.Value > best) continue;
                best = distance.Value;
                hitInfo = new RaycastHit { collider = collider, distance = best, point = ray.GetPoint(best) };
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
    }
}
