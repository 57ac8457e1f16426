// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, TextureFormat (CPU pixel buffers; PNG/JPG via ImageCodec).
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14 }

    public class Texture : Object
    {
        internal int mWidth, mHeight;
        // Row-major, row 0 at the bottom, as Unity addresses pixels.
        internal Color32[] mPixels = new Color32[0];

        public virtual int width { get { return mWidth; } set { mWidth = value; } }
        public virtual int height { get { return mHeight; } set { mHeight = value; } }

        internal void Allocate(int w, int h, Color32 fill)
        {
            mWidth = w; mHeight = h;
            mPixels = new Color32[w * h];
            for (int i = 0; i < mPixels.Length; i++) mPixels[i] = fill;
        }
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored, and no mip levels are ever kept, unlike Unity, which builds them
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.format = format;
            // A fresh Unity texture reads as opaque-ish grey-white; keep it white and opaque.
            Allocate(width, height, new Color32(255, 255, 255, 255));
        }

        public TextureFormat format { get; private set; }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates always clamp to the edge here, whereas Unity wraps them
            // according to the texture's wrapMode, which defaults to Repeat.
            x = Mathf.Clamp(x, 0, mWidth - 1); y = Mathf.Clamp(y, 0, mHeight - 1);
            return mPixels[y * mWidth + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= mWidth || y >= mHeight) return;
            mPixels[y * mWidth + x] = Store(color);
        }

        Color32 Store(Color c)
        {
            Color32 p = c;
            if (format == TextureFormat.RGB24 || format == TextureFormat.RGB565) p.a = 255;
            return p;
        }

        // Pixels live on the CPU already; nothing to upload.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        // Copies a rectangle of the active render target (RenderTexture.active) into this texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int sw = rt != null ? rt.width : Screen.width, sh = rt != null ? rt.height : Screen.height;
            int x0 = (int)source.x, y0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int sx = x0 + x, sy = y0 + y, dx = destX + x, dy = destY + y;
                    if (sx < 0 || sy < 0 || sx >= sw || sy >= sh || dx < 0 || dy < 0 || dx >= mWidth || dy >= mHeight) continue;
                    // With no active RenderTexture this writes black, whereas Unity reads the
                    // screen's back buffer.
                    mPixels[dy * mWidth + dx] = Store(rt != null ? (Color)rt.mPixels[sy * sw + sx] : Color.black);
                }
        }

        public byte[] EncodeToPNG() { return ImageCodec.EncodePng(mWidth, mHeight, mPixels, format != TextureFormat.RGB24); }
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality) { return ImageCodec.EncodeJpg(mWidth, mHeight, mPixels, quality); }

        // Replaces size and pixels with the decoded PNG or JPG; false (texture untouched) when the data is neither.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            Color32[] px = ImageCodec.Decode(data, out w, out h);
            if (px == null) return false;
            mWidth = w; mHeight = h; mPixels = px;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.depth = depth;
            Allocate(width, height, new Color32(0, 0, 0, 0));
        }

        public int depth { get; set; }

        internal void Clear(Color c)
        {
            Color32 p = c;
            for (int i = 0; i < mPixels.Length; i++) mPixels[i] = p;
        }
    }
}
