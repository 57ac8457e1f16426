// Stand-in for Unity UI's graphics (UnityEngine.UI.Graphic, MaskableGraphic, Image, RawImage, Text): they hold what they would draw.
using System;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material sDefaultMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (sDefaultMaterial == null) { sDefaultMaterial = new Material(Shader.Find("UI/Default")); sDefaultMaterial.name = "Default UI Material"; }
                return sDefaultMaterial;
            }
        }

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultGraphicMaterial; } set { m_Material = value; } }
        public virtual Material materialForRendering { get { return material; } }
        /// <summary>
        /// Unity's base Graphic returns its shared white texture here. This stub returns null, so a
        /// Graphic without its own texture reports none.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform
        {
            get { RectTransform rt = transform as RectTransform; return rt != null ? rt : (RectTransform)gameObject.AddComponent(typeof(RectTransform)); }
        }

        /// <summary>The nearest enabled Canvas above (or on) this object.</summary>
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get { CanvasRenderer r = GetComponent<CanvasRenderer>(); return r != null ? r : gameObject.AddComponent<CanvasRenderer>(); }
        }

        /// <summary>Fades the drawn alpha (the CanvasRenderer's); the stand-in reaches the target at once.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
        /// <summary>
        /// The color is set at once and in full, alpha included. Unity tweens over the duration
        /// and, when useAlpha is false, keeps the current alpha.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { canvasRenderer.SetColor(targetColor); }

        public virtual void SetNativeSize() { }
        /// <summary>
        /// These dirty markers do nothing in this stub. In Unity they queue a layout, vertex or
        /// material rebuild for the next canvas update.
        /// </summary>
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        protected virtual void Awake() { if (!(transform is RectTransform)) gameObject.AddComponent(typeof(RectTransform)); }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;
        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        public enum OriginHorizontal { Left = 0, Right = 1 }
        public enum OriginVertical { Bottom = 0, Top = 1 }

        [SerializeField] private Sprite m_Sprite;
        [NonSerialized] private Sprite m_OverrideSprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private bool m_FillCenter = true;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;
        [SerializeField] private int m_FillOrigin;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
        public bool fillCenter { get { return m_FillCenter; } set { m_FillCenter = value; } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
        /// <summary>
        /// Always false in this stub; Unity's Image reports true when its active sprite has a
        /// non-zero border.
        /// </summary>
        public bool hasBorder { get { return false; } }

        public override Texture mainTexture { get { Sprite s = overrideSprite; return s != null ? s.texture : null; } }

        /// <summary>Sizes the rect to the sprite's pixel size (at Unity's 100 reference pixels per unit).</summary>
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s == null) return;
            float scale = 100f / s.pixelsPerUnit;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width * scale, s.rect.height * scale);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
        public override Texture mainTexture { get { return m_Texture; } }

        public override void SetNativeSize()
        {
            if (m_Texture == null) return;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            // Unity rounds each side to whole pixels. Here a 100-pixel-wide texture with a uvRect
            // width of 0.333 gives 33.3 rather than 33.
            rt.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
        }
    }

    /// <summary>A UI label. Sizes are measured with an average glyph width of half the font size and a line height of 1.15 x size.</summary>
    public class Text : MaskableGraphic
    {
        private const float kGlyphWidth = 0.5f, kLineHeight = 1.15f;
        private static readonly Regex sTags = new Regex("</?(b|i|color|size|material|quad)(=[^>]*)?>");

        [SerializeField] protected string m_Text = "";
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
        public int resizeTextMinSize { get { return m_MinSize; } set { m_MinSize = value; } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; } }
        public override Texture mainTexture { get { return m_Font != null && m_Font.material != null ? m_Font.material.mainTexture : null; } }

        /// <summary>The text as shown: rich-text tags removed when rich text is on.</summary>
        public string shownText { get { return m_RichText ? sTags.Replace(m_Text, "") : m_Text; } }

        /// <summary>Width of the longest line, unwrapped.</summary>
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in shownText.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * m_FontSize * kGlyphWidth;
            }
        }

        /// <summary>Height of all lines, wrapped to the rect's width when horizontal overflow wraps.</summary>
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform.rect.width;
                int perLine = m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0f ? Math.Max(1, (int)(width / (m_FontSize * kGlyphWidth))) : int.MaxValue;
                int lines = 0;
                foreach (string line in shownText.Split('\n')) lines += Math.Max(1, (int)Math.Ceiling(line.Length / (double)perLine));
                return lines * m_FontSize * kLineHeight * m_LineSpacing;
            }
        }
    }
}
