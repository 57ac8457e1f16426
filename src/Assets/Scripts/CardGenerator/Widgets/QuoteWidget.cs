/*
 * Editor panel for the card's quote block, which holds two Text elements, the quote and its
 * author, each with its own font button, alignment dropdown, move and scale buttons, text edit
 * button and color tint control. The controls feed one TextDetails record per element through the
 * callbacks below, which QuoteDetails and AuthorDetails expose, and SetValues goes the other way,
 * applying saved records. Ctor must come first, because Setup reads the fonts, alignments and
 * QuoteObject it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuoteWidget : BaseWidget
{
    [Header("Author Layout")]
    [SerializeField] HorizontalLayoutGroup _horizontalAuthorLayout;
    [SerializeField] Text _headerAuthorText;

    [Header("Quote")]
    [SerializeField] Button _btnQuoteFont;
    [SerializeField] Dropdown _dropdownQuoteAlignment;
    [SerializeField] MoveLayoutButton _moverQuoteButton;
    [SerializeField] ScaleLayoutButton _scalerQuoteButton;
    [SerializeField] Button _btnQuoteEditText;
    [SerializeField] ColorTintAlphaButton _colorTintAlphaQuote;

    [Header("Author")]
    [SerializeField] Button _btnAuthorFont;
    [SerializeField] Dropdown _dropdownAuthorAlignment;
    [SerializeField] MoveLayoutButton _moverAuthorButton;
    [SerializeField] ScaleLayoutButton _scalerAuthorButton;
    [SerializeField] Button _btnAuthorEditText;
    [SerializeField] ColorTintAlphaButton _colorTintAlphaAuthor;

    QuoteObject _quoteObject;
    string[] _alignments;
    string[] _fonts;

    TextDetails _quoteDetails;
    TextDetails _authorDetails;

    public void Ctor(CardGeneratorManager cardGen, QuoteObject quoteObject, string[] fonts, string[] alignment, Color[] colors)
    {
        _quoteObject = quoteObject;
        _fonts = fonts;
        _alignments = alignment;

        _colorTintAlphaQuote.SetColors(colors);
        _colorTintAlphaAuthor.SetColors(colors);

        // Starting size and position are read from the two RectTransforms as they are laid out in
        // the scene.
        _quoteDetails = new TextDetails(_quoteObject.QuoteRTransform.sizeDelta, _quoteObject.QuoteRTransform.anchoredPosition);
        _authorDetails = new TextDetails(_quoteObject.AuthorRTransform.sizeDelta, _quoteObject.AuthorRTransform.anchoredPosition);

        Ctor(cardGen);
    }

    public override void Remove()
    {
        GameObject.Destroy(_quoteObject.gameObject);
        base.Remove();
    }

    public void SetText(string quoteText, string authorText)
    {
        // Text is written to both the displayed component and the record, so the saved details
        // match the screen.
        _quoteObject.Quote.text = quoteText;
        _quoteDetails.Text = quoteText;

        _quoteObject.Author.text = authorText;
        _authorDetails.Text = authorText;
    }

    public override void SetColors(Color[] colors)
    {
        _colorTintAlphaQuote.UpdateColorList(colors);
        _colorTintAlphaAuthor.UpdateColorList(colors);
    }

    public override void Randomize()
    {
        // Quote and author draw separately, so they can end up with different fonts, alignments
        // and colors; integer ranges exclude the upper bound, and alignment goes through the
        // dropdown handler so its caption changes too.
        int randIdx = UnityEngine.Random.Range(0, _fonts.Length);
        int randAlign = UnityEngine.Random.Range(0, _alignments.Length);
        int colorIdx = UnityEngine.Random.Range(0, _colorTintAlphaQuote.TotalColors);
        float tintAlph = UnityEngine.Random.Range(0f, 1f);

        SetFont(_quoteDetails, _quoteObject.Quote, _fonts[randIdx]);
        onDropdownQuoteAlignmentValueChange(randAlign);
        _colorTintAlphaQuote.SetColor(colorIdx, tintAlph);

        randIdx = UnityEngine.Random.Range(0, _fonts.Length);
        randAlign = UnityEngine.Random.Range(0, _alignments.Length);
        colorIdx = UnityEngine.Random.Range(0, _colorTintAlphaAuthor.TotalColors);
        tintAlph = UnityEngine.Random.Range(0f, 1f);

        SetFont(_authorDetails, _quoteObject.Author, _fonts[randIdx]);
        onDropdownAuthorAlignmentValueChange(randAlign);
        _colorTintAlphaAuthor.SetColor(colorIdx, tintAlph);

    }

    public override void OnHandleMoveWidgetUp()
    {
        // Moves the panel and the quote object one sibling step each, keeping the panel order in
        // step with the drawing order.
        int currIdx = gameObject.transform.GetSiblingIndex();
        currIdx--;
        gameObject.transform.SetSiblingIndex(currIdx);

        currIdx = _quoteObject.transform.GetSiblingIndex();
        currIdx--;
        _quoteObject.transform.SetSiblingIndex(currIdx);
    }

    public override void OnHandleMoveWidgetDown()
    {
        int currIdx = gameObject.transform.GetSiblingIndex();
        currIdx++;
        gameObject.transform.SetSiblingIndex(currIdx);

        currIdx = _quoteObject.transform.GetSiblingIndex();
        currIdx++;
        _quoteObject.transform.SetSiblingIndex(currIdx);
    }

    public TextDetails QuoteDetails
    {
        get { return _quoteDetails; }
    }

    public TextDetails AuthorDetails
    {
        get { return _authorDetails; }
    }

    public void SetValues(TextDetails quote, TextDetails author)
    {
        _quoteObject.Quote.text = quote.Text;
        _quoteDetails.Text = quote.Text;
        _scalerQuoteButton.SetValue(quote.Size);
        _moverQuoteButton.SetValue(quote.AnchoredPosition);
        _colorTintAlphaQuote.SetColor(quote.Color);
        // Saved font names go through GetFont like any picked name, so a name with or without an
        // extension loads the same asset.
        SetFont(_quoteDetails, _quoteObject.Quote, quote.Font.name);
        // The stored TextAnchor is turned back into a dropdown index, so the caption, the Text
        // alignment and the record are all updated by one handler.
        SetAnchor(quote.Anchor, onDropdownQuoteAlignmentValueChange);

        _quoteObject.Author.text = author.Text;
        _authorDetails.Text = author.Text;
        _scalerAuthorButton.SetValue(author.Size);
        _moverAuthorButton.SetValue(author.AnchoredPosition);
        _colorTintAlphaAuthor.SetColor(author.Color);
        SetFont(_authorDetails, _quoteObject.Author, author.Font.name);
        SetAnchor(author.Anchor, onDropdownAuthorAlignmentValueChange);

    }

    protected override void Setup()
    {
        base.Setup();

        _btnQuoteFont.onClick.AddListener(OnClickQuoteFont);
        SetupDropdown(_alignments, _dropdownQuoteAlignment, onDropdownQuoteAlignmentValueChange);

        // The quote mover and scaler act on the QuoteObject's RTransform and the author's on
        // AuthorRTransform; each reports back through its own callback into the matching record.
        RectTransform rt = _quoteObject.RTransform;
        _moverQuoteButton.Ctor(rt, QuoteMoveCallback);
        _moverQuoteButton.OffsetStep = 10;

        _scalerQuoteButton.Ctor(rt, QuoteScaleCallback);
        _scalerQuoteButton.ScaleStep = 10;
        
        _btnQuoteEditText.onClick.AddListener(OnClickEditQuoteText);
        _colorTintAlphaQuote.Setup(_quoteObject.Quote, QuoteColorChangeCallback);


        _btnAuthorFont.onClick.AddListener(OnClickAuthorFont);
        SetupDropdown(_alignments, _dropdownAuthorAlignment, onDropdownAuthorAlignmentValueChange);

        rt = _quoteObject.AuthorRTransform;
        _moverAuthorButton.Ctor(rt, AuthorMoveCallback);
        _moverAuthorButton.OffsetStep = 10;
        
        _scalerAuthorButton.Ctor(rt, AuthorScaleCallback);
        _scalerAuthorButton.ScaleStep = 10;
        
        _btnAuthorEditText.onClick.AddListener(OnClickEditAuthorText);
        _colorTintAlphaAuthor.Setup(_quoteObject.Author, AuthorColorChangeCallback);

        // Both elements start with the first font in the list, so the font array needs at least
        // one entry.
        SetFont(_quoteDetails, _quoteObject.Quote, _fonts[0]);
        SetFont(_authorDetails, _quoteObject.Author, _fonts[0]);
    }

    Font GetFont(string fontName)
    {
        // Only the part before the first dot is used, so "Serif.ttf" and "Serif" both load
        // "Fonts/Serif" from Resources; empty pieces are dropped, so a leading dot is skipped.
        string[] split = fontName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

        Font f = Resources.Load<Font>("Fonts/" + split[0]);
        // A missing font is logged and null is returned; SetFont then stores that null in both the
        // record and the Text.
        if (f == null)
        {
            Debug.LogWarning("[RefreshAuthorFont]: Font: " + fontName + " returned null");
            return (null);
        }

        return f;
    }

    void SetFont(TextDetails details, Text text, string fontName)
    {
        Font f = GetFont(fontName);
        details.Font = f;
        text.font = f;
    }

    void SetAnchor(UnityEngine.TextAnchor anchor, Action<int> func)
    {
        // TextAnchor runs from UpperLeft at 0 to LowerRight, so the loop turns an anchor into its
        // index, such as MiddleCenter into 4; the alignment handlers read that index back as a
        // TextAnchor, so the alignment names must be listed in the same order.
        for (int i = 0; i <= (int)TextAnchor.LowerRight; i++)
        {
            if(anchor == (TextAnchor)i)
            {
                func( i );
                return;
            }
        }
    }

    void QuoteTextChangeCallback(string text)
    {
        // Keeps the record's text in step with edits made through EditRichText, which is handed
        // the Text component itself.
        _quoteDetails.Text = text;
    }

    void AuthorTextChangeCallback(string text)
    {
        _authorDetails.Text = text;
    }

    void QuoteColorChangeCallback(Color color)
    {
        // The color, position and size callbacks touch only the record, which is what
        // QuoteDetails, AuthorDetails and saving work from.
        _quoteDetails.Color = color;
    }

    void AuthorColorChangeCallback(Color color)
    {
        _authorDetails.Color = color;
    }

    void QuoteMoveCallback(Vector2 pos)
    {
        _quoteDetails.AnchoredPosition = pos;
    }

    void AuthorMoveCallback(Vector2 pos)
    {
        _authorDetails.AnchoredPosition = pos;
    }

    void QuoteScaleCallback(Vector2 scale)
    {
        _quoteDetails.Size = scale;
    }

    void AuthorScaleCallback(Vector2 scale)
    {
        _authorDetails.Size = scale;
    }

    void OnHandleQuoteFont(string fontName)
    {
        _cardGenerator.CloseSelectionWidget();
        // The selection widget is closed before the font is applied; the author handler does the
        // same for the author Text.
        SetFont(_quoteDetails, _quoteObject.Quote, fontName);
    }
    void OnHandleAuthorFont(string fontName)
    {
        _cardGenerator.CloseSelectionWidget();
        SetFont(_authorDetails, _quoteObject.Author, fontName);
    }

    void OnClickQuoteFont()
    {
        // The picker is given the handler for this element, so one shared SelectFont call serves
        // both quote and author.
        _cardGenerator.SelectFont( OnHandleQuoteFont );
    }

    void OnClickAuthorFont()
    {
        _cardGenerator.SelectFont( OnHandleAuthorFont );
    }

    void OnClickEditQuoteText()
    {
        _cardGenerator.EditRichText(_quoteObject.Quote, "Quote", QuoteTextChangeCallback);
    }

    void OnClickEditAuthorText()
    {
        _cardGenerator.EditRichText(_quoteObject.Author, "Author", AuthorTextChangeCallback);
    }

    void onDropdownQuoteAlignmentValueChange(int value)
    {
        // With no alignment names the caption shows None and neither the alignment nor the record
        // changes; otherwise value is used both as a name index and as a TextAnchor.
        if (_alignments == null || _alignments.Length == 0)
        {
            _dropdownQuoteAlignment.captionText.text = "None";
            return;
        }

        _dropdownQuoteAlignment.captionText.text = _alignments[value];
        _quoteObject.Quote.alignment = (TextAnchor)value;
        _quoteDetails.Anchor = (TextAnchor)value;
    }

    void onDropdownAuthorAlignmentValueChange(int value)
    {
        if (_alignments == null || _alignments.Length == 0)
        {
            _dropdownAuthorAlignment.captionText.text = "None";
            return;
        }

        _dropdownAuthorAlignment.captionText.text = _alignments[value];
        _quoteObject.Author.alignment = (TextAnchor)value;
        _authorDetails.Anchor = (TextAnchor)value;
    }
}
