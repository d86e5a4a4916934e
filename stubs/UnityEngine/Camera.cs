// Stand-in for the Unity engine: Camera (main, orthographic projection between world and screen) and CameraClearFlags.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        // The first enabled camera tagged "MainCamera" on an active object, or else the first such camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in Runtime.cameras)
                {
                    if (c.destroyed || !c.enabled || !c.gameObject.inScene || !c.gameObject.activeInHierarchy) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        // Half the view's height is orthographicSize world units; the view is centred on the camera's position.
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3((position.x - cam.x) / UnitsPerPixel + Screen.width / 2f,
                               (position.y - cam.y) / UnitsPerPixel + Screen.height / 2f, position.z - cam.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3((position.x - Screen.width / 2f) * UnitsPerPixel + cam.x,
                               (position.y - Screen.height / 2f) * UnitsPerPixel + cam.y, position.z + cam.z);
        }

        internal bool Sees(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return s.x >= 0f && s.x <= Screen.width && s.y >= 0f && s.y <= Screen.height;
        }
    }
}
