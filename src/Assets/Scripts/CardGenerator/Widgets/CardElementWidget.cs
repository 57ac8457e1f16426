/*
 * Builds one card element as either a positioned image or a styled text, and records the same
 * values in a ServerCard.Element that the Element property exposes. Each Ctor overload starts with
 * NewElement, which sets the type and position and moves the widget. It then fills in its own
 * fields and hides the child it does not use. SetLayout can later pin the widget's anchors to one
 * point and store that point on the element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// One element of a card loaded from the server (CardGeneratorManager.BuildWidgets): an image or a text, placed as the card says.
public class CardElementWidget : BaseWidget
{
    [SerializeField] RawImage _image;
    [SerializeField] Text _text;

    ServerCard.Element _element;

    public bool IsScenery { get; set; }
    public ServerCard.Element Element { get { return _element; } }

    public void Ctor(string imageUrl, Vector3 position, Action onChange)
    {
        _element = NewElement("image", position);
        _element.image_url = imageUrl;
        _text.gameObject.SetActive(false);
        // The card's own copy of the image (its folder holds what SaveCard wrote), else the generator's image library.
        string imageName = imageUrl.Substring(imageUrl.LastIndexOf('/') + 1);
        // Only the part after the last slash becomes the file name. A URL with no slash gives
        // LastIndexOf -1, so the whole string is kept.
        StartCoroutine(GetTexture(_image, imageName, System.IO.File.Exists(_cardGenerator.CardPath + imageName) ? _cardGenerator.CardPath : _cardGenerator.ImagesPath));
    }

    public void Ctor(string text, string font, float width, float height, string color, Vector3 position, Action onChange)
    {
        _element = NewElement("text", position);
        _element.text_data = new Dictionary<string, string>();
        // The text is keyed by the generator's current language, so a new element starts with a
        // single translation.
        _element.text_data[_cardGenerator.Language] = text;
        _element.text_font = font;
        _element.text_size = new ServerCard.Vec(new Vector2(width, height));
        _element.text_color = color;

        _image.gameObject.SetActive(false);
        _text.text = text;
        // Resources.Load gives null when no font of that name is under Fonts.
        _text.font = Resources.Load<Font>("Fonts/" + font);
        _text.rectTransform.sizeDelta = new Vector2(width, height);
        Color c;
        // An unparsable colour string leaves the Text's current colour as it is, but the element
        // still records the raw string.
        if (ColorUtility.TryParseHtmlString(color, out c))
        {
            _text.color = c;
        }
    }

    public void SetLayout(ServerCard.Vec anchor)
    {
        // A null anchor leaves both the element and the RectTransform unchanged.
        if (anchor == null)
        {
            return;
        }
        _element.anchor_pos = anchor;
        RectTransform rt = GetComponent<RectTransform>();
        // Setting min and max to the same point pins the widget to one spot instead of stretching
        // it between two.
        rt.anchorMin = new Vector2(anchor.x, anchor.y);
        rt.anchorMax = new Vector2(anchor.x, anchor.y);
    }

    ServerCard.Element NewElement(string type, Vector3 position)
    {
        ServerCard.Element e = new ServerCard.Element();
        e.type = type;
        e.position = new ServerCard.Vec(position);
        // The widget is moved here too, so its on-screen position and the recorded one start out
        // equal.
        transform.localPosition = position;
        return e;
    }
}
