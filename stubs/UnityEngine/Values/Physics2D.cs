// Stand-in for UnityEngine.Collider2D, BoxCollider2D, CircleCollider2D, Physics2D, RaycastHit2D (point and ray tests against collider shapes; no simulation).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        // True when the world point lies inside this collider's shape (active and enabled colliders only).
        public bool OverlapPoint(Vector2 point) { return isActiveAndEnabled && Contains(point); }

        internal virtual bool Contains(Vector2 point) { return false; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override bool Contains(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(local.x - offset.x) <= size.x * 0.5f && Mathf.Abs(local.y - offset.y) <= size.y * 0.5f;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool Contains(Vector2 point)
        {
            Vector3 centre = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
            Vector3 scale = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            float dx = point.x - centre.x, dy = point.y - centre.y;
            return dx * dx + dy * dy <= r * r;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int AllLayers = -1;

        // Nearest collider whose shape contains the point where the ray crosses the collider's z plane.
        public static RaycastHit2D GetRayIntersection(Ray ray) { return GetRayIntersection(ray, Mathf.Infinity, AllLayers); }
        /// <summary>
        /// Unity's default mask for these overloads is Physics2D.DefaultRaycastLayers, which leaves
        /// out the Ignore Raycast layer; this stub defaults to every layer.
        /// </summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance) { return GetRayIntersection(ray, distance, AllLayers); }

        public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider2D)))
            {
                Collider2D c = (Collider2D)o;
                if (!c.isActiveAndEnabled || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                float z = c.transform.position.z, t;
                if (Mathf.Abs(ray.direction.z) < 1e-6f)
                {
                    if (Mathf.Abs(ray.origin.z - z) > 1e-4f) continue;
                    t = 0f;
                }
                else t = (z - ray.origin.z) / ray.direction.z;
                if (t < 0f || t > distance || (best.collider != null && t >= best.distance)) continue;
                Vector3 p = ray.GetPoint(t);
                if (!c.Contains(new Vector2(p.x, p.y))) continue;
                best.collider = c; best.point = new Vector2(p.x, p.y); best.distance = t;
            }
            return best;
        }

    }
}
