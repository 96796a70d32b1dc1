// Stand-in for UnityEngine.Camera, Ray, RaycastHit, Collider, BoxCollider and Physics.Raycast: an orthographic
// camera whose screen centre is its position, one screen unit to one world unit; a ray looks along +z and hits
// the nearest active, enabled box collider.
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public class Camera : Behaviour
    {
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 offset = new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, 0f);
            return new Ray(transform.position + offset, new Vector3(0f, 0f, 1f));
        }

        /// <summary>The screen point a world point shows at, the inverse of ScreenPointToRay.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(offset.x + Screen.width / 2f, offset.y + Screen.height / 2f, offset.z);
        }
    }

    public class Collider : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (GameObject go in Player.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (BoxCollider box in go.GetComponents<BoxCollider>())
                {
                    if (!box.enabled) continue;
                    Vector3 centre = box.transform.TransformPoint(box.center);
                    Vector3 half = Vector3.Scale(box.transform.lossyScale, box.size) * 0.5f;
                    float distance = centre.z - half.z - ray.origin.z;
                    // The box is treated as axis-aligned and the ray's direction is never read;
                    // Unity uses the box's rotation and the ray's own direction.
                    if (Mathf.Abs(ray.origin.x - centre.x) > Mathf.Abs(half.x) || Mathf.Abs(ray.origin.y - centre.y) > Mathf.Abs(half.y)) continue;
                    if (distance < 0f || distance >= nearest) continue;
                    nearest = distance;
                    hitInfo.collider = box;
                    hitInfo.distance = distance;
                    hitInfo.point = ray.origin + ray.direction * distance;
                }
            }
            return hitInfo.collider != null;
        }
    }
}
