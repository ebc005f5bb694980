// Stand-in for Unity's engine (Input, Physics, RaycastHit, Collider, RectTransformUtility,
// ICanvasRaycastFilter): keys come from what the host pressed for this frame
// (StandIn.Engine.PressKey); there is no pointer, and nothing has a physics shape to hit.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.IsKeyDown(key);

        public static bool GetMouseButtonDown(int button) => false;

        public static Vector3 mousePosition => Vector3.zero;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public struct RaycastHit
    {
        public Collider collider => null;
        public Transform transform => null;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        /// The screen point taken as a world point (no projection), brought into the rect's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
