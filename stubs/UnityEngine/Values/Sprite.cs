// Stand-in for UnityEngine.Sprite and UnityEngine.Font (art assets: names, sizes and references, no pixels of their own).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        internal Sprite() { pixelsPerUnit = 100f; }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // World-space extents of the sprite at scale 1 (pivot-relative), as a SpriteRenderer would draw it.
        public Vector2 size { get { return new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        // pivot is normalised (0..1) as callers pass it; stored in pixels like Unity's Sprite.pivot.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) { Debug.LogError("Sprite.Create: texture is null"); return null; }
            if (rect.x < 0f || rect.y < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
                return null;
            }
            Sprite s = new Sprite();
            s.name = texture.name;
            s.texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.pixelsPerUnit = pixelsPerUnit;
            return s;
        }
    }

    public sealed class Font : Object
    {
        Material mMaterial;

        public Font() { }
        public Font(string name) { this.name = name; }

        public int fontSize { get; set; }
        public bool dynamic { get { return true; } }

        // The font's glyph atlas material (a placeholder named after the font).
        public Material material
        {
            get { if (mMaterial == null) { mMaterial = new Material((Shader)null); mMaterial.name = "Font Material"; mMaterial.mainTexture = new Texture2D(1, 1); } return mMaterial; }
            set { mMaterial = value; }
        }
    }
}
