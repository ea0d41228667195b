// Stand-in for the Unity engine (UnityEngine): renderers, 2D colliders, the canvas group, the 3D text mesh and the
// particle system. They hold their values; nothing is drawn, simulated or emitted.
namespace UnityEngine
{
    public class Renderer : Component
    {
        /// <summary>
        /// Here material and sharedMaterial are two unrelated values; in Unity, reading material
        /// makes the renderer its own copy of sharedMaterial.
        /// </summary>
        public Material material { get; set; }
        public Material sharedMaterial { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool blocksRaycasts { get; set; } = true;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    public class ParticleSystem : Component
    {
        private float mainDuration = 5f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public struct MainModule
        {
            private ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.mainDuration; }
                set { system.mainDuration = value; }
            }
        }
    }
}
