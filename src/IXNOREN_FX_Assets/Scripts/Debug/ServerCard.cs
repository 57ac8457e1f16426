/*
 * The generator's state becomes one background image element, then one element for each widget in
 * widget order. Image layers and scenery card elements go behind the card; quote texts and the
 * other card elements go over it. ImageUrl lets a subclass rewrite image paths, and the field
 * names are the keys that JsonFx writes.
 */
using System.Collections.Generic;
using UnityEngine;

// A quote card as the server stores it (serialized with JsonFx): the images behind the card and the texts and images over it.
public class ServerCard
{
    public class Vec
    {
        public float x;
        public float y;
        public float z;

        public Vec() { }

        /// <summary>
        /// Image positions arrive as Vector2 and widen to Vector3, so their z is 0.
        /// </summary>
        public Vec(Vector3 v)
        {
            x = v.x;
            y = v.y;
            z = v.z;
        }
    }

    public class Element
    {
        public string type;
        public string image_url;
        public Vec position;
        public Vec anchor_pos;
        public Dictionary<string, string> text_data;
        public string text_font;
        public Vec text_size;
        public string text_color;
    }

    /// <summary>
    /// This stays "image" unless a quote widget is present, in which case it becomes "quote".
    /// </summary>
    public string type;
    public Element[] scenery_elements;
    public Element[] overlay_elements;

    /// <summary>
    /// Leaves every field null.
    /// </summary>
    public ServerCard() { }

    public ServerCard(CardGeneratorManager cardGen)
    {
        type = "image";
        var scenery = new List<Element>();
        var overlay = new List<Element>();

        // The background is always the first scenery element, placed at position (0,0) with the
        // same centre anchor that every element gets.
        scenery.Add(ImageElement(ImageUrl(cardGen, cardGen.BackgroundImageName, true), Vector2.zero));

        for (int i = 0; i < cardGen.Widgets.Count; ++i)
        {
            BaseWidget widget = cardGen.Widgets[i];
            if (widget is ImageWidget)
            {
                ImageDetails details = ((ImageWidget)widget).Details;
                scenery.Add(ImageElement(ImageUrl(cardGen, details.ImageName, false), details.AnchoredPosition));
            }
            else if (widget is QuoteWidget)
            {
                type = "quote";
                // Quote first, then author, so each quote widget adds two overlay elements in that
                // order.
                overlay.Add(TextElement(cardGen.Language, ((QuoteWidget)widget).QuoteDetails));
                overlay.Add(TextElement(cardGen.Language, ((QuoteWidget)widget).AuthorDetails));
            }
            else if (widget is CardElementWidget)
            {
                CardElementWidget element = (CardElementWidget)widget;
                (element.IsScenery ? scenery : overlay).Add(element.Element);
            }
        }

        scenery_elements = scenery.ToArray();
        overlay_elements = overlay.ToArray();
    }

    protected virtual string ImageUrl(CardGeneratorManager cardGen, string imageName, bool background)
    {
        return imageName;
    }

    static Element ImageElement(string url, Vector2 position)
    {
        Element e = new Element();
        e.type = "image";
        e.image_url = url;
        e.position = new Vec(position);
        e.anchor_pos = new Vec(new Vector2(0.5f, 0.5f));
        return e;
    }

    static Element TextElement(string language, TextDetails details)
    {
        Element e = new Element();
        e.type = "text";
        e.text_data = new Dictionary<string, string>();
        // Only the generator's current language gets an entry; for example, Language "en" gives
        // {"en": text}.
        e.text_data[language] = details.Text;
        // A missing font gives an empty font name.
        e.text_font = details.Font != null ? details.Font.name : string.Empty;
        e.text_size = new Vec(details.Size);
        // The colour is written as # followed by eight hex digits in RGBA order; for example,
        // opaque white gives "#FFFFFFFF".
        e.text_color = "#" + ColorUtility.ToHtmlStringRGBA(details.Color);
        e.position = new Vec(details.AnchoredPosition);
        e.anchor_pos = new Vec(new Vector2(0.5f, 0.5f));
        return e;
    }
}
