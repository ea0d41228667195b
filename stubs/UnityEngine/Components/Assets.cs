// Stand-in for the Unity engine (UnityEngine): asset types (sprite, material, font, textures, audio clip). They hold
// their values; nothing is drawn or heard. Their public parameterless constructors let a host or test make the assets a
// scene would reference.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class Font : Object
    {
        public Material material { get; set; }
    }

    public class AudioClip : Object
    {
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        // Nothing is drawn, so there are no pixels to copy: the texture stays blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }
}
