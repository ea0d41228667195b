// Stand-in for the Unity engine (UnityEngine): the camera. Nothing is drawn; it does the projection math of a camera
// that looks along +z without rotation (the game is 2D), from its position, size and the screen or target texture.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (!c.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                    // Unity's Camera.main gives null when no enabled camera is tagged MainCamera;
                    // this stub instead falls back to the first active camera it finds.
                    if (first == null)
                    {
                        first = c;
                    }
                }
                return first;
            }
        }

        public float aspect
        {
            get { return PixelWidth() / (float)PixelHeight(); }
        }

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, where Render draws the camera's view into its
        /// target.
        /// </summary>
        public void Render()
        {
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x / PixelWidth() - 0.5f) * 2f * halfHeight * aspect,
                p.y + (position.y / PixelHeight() - 0.5f) * 2f * halfHeight, p.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float depth = position.z - p.z;
            float halfHeight = HalfHeightAt(depth);
            return new Vector3((position.x - p.x) / (2f * halfHeight * aspect) + 0.5f,
                (position.y - p.y) / (2f * halfHeight) + 0.5f, depth);
        }

        private float HalfHeightAt(float depth)
        {
            return orthographic ? orthographicSize : depth * System.MathF.Tan(fieldOfView * 0.5f * System.MathF.PI / 180f);
        }

        private int PixelWidth()
        {
            return targetTexture != null ? targetTexture.width : Screen.width;
        }

        private int PixelHeight()
        {
            return targetTexture != null ? targetTexture.height : Screen.height;
        }
    }
}
