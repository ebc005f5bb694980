// Stand-in for Unity's engine (Camera, Ray, Canvas): nothing renders. Camera.main is the
// first enabled camera tagged "MainCamera"; when there is none (the scenes are not loaded), a
// default one is made, an orthographic camera at (0, 0, -10) kept across scene loads.
namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;

        /// The viewport rect, normalized to the screen.
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        public float aspect => pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.CompareTag("MainCamera")) return c;
                GameObject go = new GameObject("Main Camera");
                go.tag = "MainCamera";
                go.transform.position = new Vector3(0f, 0f, -10f);
                DontDestroyOnLoad(go);
                return go.AddComponent<Camera>();
            }
        }

        /// Copies the other camera's settings and its transform's placement.
        public void CopyFrom(Camera other)
        {
            orthographicSize = other.orthographicSize;
            depth = other.depth;
            cullingMask = other.cullingMask;
            rect = other.rect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        /// A ray from the screen point straight into the view (along the camera's forward axis).
        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(new Vector3(position.x, position.y, transform.position.z), transform.rotation * Vector3.forward);
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Camera worldCamera { get; set; }
    }
}
