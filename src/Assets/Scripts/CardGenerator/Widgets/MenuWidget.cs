/*
 * Top menu of the card generator: it fills the quote, language and theme dropdowns from the arrays
 * given to Ctor and forwards selections and button clicks to CardGeneratorManager. The quote
 * dropdown gets a leading "None" entry, so its indices are shifted by one against the quote array,
 * while language and theme indices go to the manager unchanged.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuWidget : BaseWidget
{
    [Header("Menu")]
    [SerializeField] Button _btnAddImage;
    [SerializeField] Button _btnAddEffect;
    [SerializeField] Dropdown _dropdownQuote;
    [SerializeField] Dropdown _dropdownLanguage;
    [SerializeField] Dropdown _dropdownTheme;
    [SerializeField] Button _btnCompletedCards;

    string[] _quotes;
    string[] _languages;
    string[] _themes;

    int _quoteValue;
    int _languageValue;
    int _themeValue;

    public void Ctor(CardGeneratorManager cardgen, string[] quotes, string[] languages, string[] themes)
    {
        _quotes = quotes;
        _languages = languages;
        _themes = themes;
        Ctor(cardgen);
    }

    public void RefreshQuotes(string[] quotes)
    {
        _quotes = quotes;
        // A null callback adds no second listener; the one added in Setup stays, and the handler
        // is called directly with 0 to reset the selection to None.
        SetupQuoteDropdown(_quotes, _dropdownQuote, null);
        OnDropDownValueChangeQuote(0);
    }

    protected override void Setup()
    {
        base.Setup();

        SetupQuoteDropdown(_quotes, _dropdownQuote, OnDropDownValueChangeQuote);
        SetupDropdown(_languages, _dropdownLanguage, OnDropDownValueChangeLanguage);
        SetupDropdown(_themes, _dropdownTheme, OnDropDownValueChangeTheme);

        _btnAddImage.onClick.AddListener(OnClickAddImage);
        _btnAddEffect.onClick.AddListener(OnClickAddEffect);
        _btnCompletedCards.onClick.AddListener(OnClickBrowseCards);
    }

    void SetupQuoteDropdown(string[] values, Dropdown dropdown, UnityAction<int> onValueChange)
    {
        dropdown.ClearOptions();
        // With no quotes only the None option exists, and no listener is attached or fired, so the
        // manager hears no quote change from here.
        if (values == null || values.Length == 0)
        {
            dropdown.options.Add(new Dropdown.OptionData("None"));
            dropdown.captionText.text = "None";
            return;
        }
        dropdown.options.Add(new Dropdown.OptionData("None"));
        for (int i = 0; i < values.Length; i++)
        {
            dropdown.options.Add(new Dropdown.OptionData(values[i]));
        }

        if (onValueChange != null)
        {
            dropdown.onValueChanged.AddListener(onValueChange);
            // Fires once at setup so the caption and the manager start on None.
            onValueChange(0);
        }
    }

    void OnDropDownValueChangeQuote(int value)
    {
        // Undoes the None offset: dropdown index 0 gives -1, meaning no quote, and dropdown index
        // 3 gives quote index 2; the manager receives the shifted value, -1 included.
        _quoteValue = value - 1;
        if (_quoteValue >= 0)
        {
            _dropdownQuote.captionText.text = _quotes[_quoteValue];
        }
        else
        {
            _dropdownQuote.captionText.text = "None";
        }

        _cardGenerator.QuoteChange(_quoteValue);
    }

    void OnDropDownValueChangeLanguage(int value)
    {
        _languageValue = value;
        _dropdownLanguage.captionText.text = _languages[_languageValue];

        _cardGenerator.LanguageChange(_languageValue);
    }

    void OnDropDownValueChangeTheme(int value)
    {
        _themeValue = value;
        _dropdownTheme.captionText.text = _themes[_themeValue];

        _cardGenerator.FilterChange(_themeValue);
    }

    void OnClickAddImage()
    {
        _cardGenerator.AddImage();
    }
    void OnClickAddEffect()
    {
        _cardGenerator.AddEffect();
    }
    void OnClickBrowseCards()
    {
        _cardGenerator.BrowseImages();
    }
}
