// Engine stand-in: physics (no bodies are simulated and no collider is ever hit).
namespace UnityEngine
{
    public enum ForceMode { Force = 0 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
    }

    public class Collider : Component { }

    public class MeshCollider : Collider { }

    public class Rigidbody : Component
    {
        public void AddForce(Vector3 force, ForceMode mode) { }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }
}
