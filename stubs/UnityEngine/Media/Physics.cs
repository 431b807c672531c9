// Engine stand-in: physics (no bodies are simulated; raycasts hit the box colliders on the layers of their mask).
namespace UnityEngine
{
    public enum ForceMode { Force = 0 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
    }

    public class Collider : Component
    {
        // The distance along the ray to where it enters the collider, or a negative value where it misses.
        internal virtual float Enter(Ray ray) { return -1f; }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        // The slab test in the box's own space (its transform's position, rotation and scale).
        internal override float Enter(Ray ray)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - m_Center;
            Vector3 d = Quaternion.Inverse(transform.rotation) * ray.direction;
            Vector3 s = transform.lossyScale;
            d = new Vector3(s.x != 0f ? d.x / s.x : d.x, s.y != 0f ? d.y / s.y : d.y, s.z != 0f ? d.z / s.z : d.z);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float half = m_Size[i] * 0.5f;
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -half || o[i] > half) return -1f;
                    continue;
                }
                float a = (-half - o[i]) / d[i], b = (half - o[i]) / d[i];
                if (a > b) { float x = a; a = b; b = x; }
                near = Mathf.Max(near, a);
                far = Mathf.Min(far, b);
                if (near > far) return -1f;
            }
            if (far < 0f) return -1f;
            // The local parameter is the world one: the direction was mapped, not normalised again.
            return Mathf.Max(near, 0f);
        }
    }

    public class MeshCollider : Collider { }

    public class Rigidbody : Component
    {
        public void AddForce(Vector3 force, ForceMode mode) { }
    }

    public static class Physics
    {
        // The nearest collider the ray enters within the distance, among the active ones on the layers of the mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            Ray unit = new Ray(ray.origin, ray.direction.normalized);
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c.Enter(unit);
                if (t < 0f || t > maxDistance || t >= best) continue;
                best = t;
                hitInfo = new RaycastHit { point = unit.origin + unit.direction * t };
            }
            return best < float.PositiveInfinity;
        }
    }
}
