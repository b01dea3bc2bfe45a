// Stand-in for the engine's textures: Texture, Texture2D, RenderTexture. Blank placeholders that keep
// their size and settings; no pixels are drawn.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public Vector2 texelSize => new Vector2(width == 0 ? 0f : 1f / width, height == 0 ? 0f : 1f / height);
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public TextureFormat format { get; private set; }

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        /// <summary>
        /// Any non-empty data succeeds here and the size is kept; Unity decodes PNG or JPG data,
        /// resizes the texture to the image and returns false for bad data.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable) => data != null && data.Length > 0;
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool antiAliasing { get; set; }

        public bool Create() => true;
        public void Release() { }
        public bool IsCreated() => true;
    }

    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7, RGB565 = 4, ARGB4444 = 5, DefaultHDR = 9 }
}
