/*
 * The card generator's setup code: Start points the tool at its card folder under the persistent
 * data path, indexes existing cards into _generatedFiles, boots the data manager, fills the
 * dropdowns with phrase IDs, languages and LifeFocusType names, then constructs the widgets.
 * _generatedFiles is filled by ScanGeneratedFiles, extended by CreateCardFile and read by
 * BrowseImages and MissingCards. All pick lists share one selection panel that ShowSelection
 * empties before adding buttons. FetchQuote rebuilds a saved card for the current language, or
 * falls back to the phrase text. Elements made through AddElement join _widgets, which DestroyCard
 * empties except for the quote widget.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// The card generator's scene setup, layers, selection lists and card files (the other parts hold saving and the server format).
public partial class CardGeneratorManager
{
    [Header("Prefabs")]
    [SerializeField] ImageWidget _imageWidgetPrefab;
    [SerializeField] EffectWidget _effectWidgetPrefab;
    [SerializeField] CardElementWidget _elementWidgetPrefab;
    [SerializeField] ImageObject _imageObjectPrefab;
    [SerializeField] Button _selectionButtonPrefab;

    [Header("Card")]
    [SerializeField] CardThemeImage _backgroundImage;
    [SerializeField] CardThemeImage _logoImage;
    [SerializeField] RawImage _cardImage;
    [SerializeField] Transform _effectLayer;
    [SerializeField] Transform _overlayLayer;
    [SerializeField] Transform _hierarchyBar;

    [Header("Widgets")]
    [SerializeField] MenuWidget _menuWidget;
    [SerializeField] OptionWidget _optionWidget;
    [SerializeField] QuoteWidget _quoteWidget;
    [SerializeField] QuoteObject _quoteObject;
    [SerializeField] ProductionPanel _productionPanel;

    [Header("Lists")]
    [SerializeField] Dropdown _quoteDropdown;
    [SerializeField] Dropdown _languageDropdown;
    [SerializeField] Dropdown _filterDropdown;
    [SerializeField] GameObject _selectionPanel;
    [SerializeField] Transform _selectionContent;

    [Header("Rich Text")]
    [SerializeField] GameObject _richTextPanel;
    [SerializeField] Text _richhTextHeader;
    [SerializeField] InputField _richTextEditor;
    [SerializeField] Button _richTextOK;
    [SerializeField] Text _errorPath;

    [Header("Settings")]
    [SerializeField] bool _saveToServer;
    [SerializeField] string[] _languages = { "English" };
    [SerializeField] string[] _fonts = { "GOTHMBOL" };
    [SerializeField] Color[] _colors = { Color.white, Color.black };

    /// <summary>
    /// Every widget on the card: the quote widget added in Start, plus each element widget
    /// AddElement creates.
    /// </summary>
    List<BaseWidget> _widgets = new List<BaseWidget>();
    /// <summary>
    /// Card folder name to the file names inside it, for example "12" to {"English.json",
    /// "background.png"}; folder names are compared with the quote IDs in _quotes.
    /// </summary>
    Dictionary<string, HashSet<string>> _generatedFiles = new Dictionary<string, HashSet<string>>();
    List<string> _failedFiles = new List<string>();
    /// <summary>
    /// Phrase IDs as strings in phrase order; the quote dropdown gets this same array, so a
    /// dropdown index is an index into it.
    /// </summary>
    string[] _quotes;
    string _currentDirectory;
    string _currentCardPath;
    string _currentQuoteID;
    string _currentLanguage;
    Text _currentSelectedRichText;
    Action<string> _currentTextCallback;

    public List<BaseWidget> Widgets { get { return _widgets; } }
    public string BackgroundImageName { get { return _backgroundImage.ImageName; } }
    public string ImagesPath { get { return Application.persistentDataPath + "/CardGenerator/Images/"; } }
    public Color[] Colors { get { return _colors; } }

    /// <summary>
    /// A recursive search returns file names only, so the same name in two subfolders is listed
    /// twice. With no folder or no PNG, the result is a one-element array holding an empty string
    /// rather than an empty array.
    /// </summary>
    public string[] ImageNames
    {
        get
        {
            if (!Directory.Exists(ImagesPath))
            {
                return new string[] { string.Empty };
            }
            string[] files = Directory.GetFiles(ImagesPath, "*.png", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; ++i)
            {
                files[i] = Path.GetFileName(files[i]);
            }
            return files.Length > 0 ? files : new string[] { string.Empty };
        }
    }

    void Start()
    {
        _currentDirectory = Application.persistentDataPath + "/CardGenerator/Cards/";
        // _languages must hold at least one entry; the first is the starting language.
        _currentLanguage = _languages[0];
        // Must run after _currentDirectory is set, since the scan reads it.
        ScanGeneratedFiles();
        HierarchyBar.Setup(this, _hierarchyBar);
        _richTextOK.onClick.AddListener(OnClickRichTextOK);

        // A tool scene starts without the game's boot: the data manager starts as the editor tools start it.
        DataManager.Instance.InitializeForUnityEditor();
        PhrasesData phrases = DataManager.Instance.GetData<PhrasesData>(DataType.Phrases, AccessLevel.StartAtResources);
        // With no phrase data the count is zero and the quote list is empty.
        int count = (phrases != null && phrases.Phrases != null) ? phrases.Phrases.Count : 0;
        _quotes = new string[count];
        for (int i = 0; i < count; ++i)
        {
            _quotes[i] = phrases.Phrases[i].ID.ToString();
        }

        // Enum member names serve as the theme and alignment options handed to the widgets.
        string[] themes = Enum.GetNames(typeof(LifeFocusType));
        string[] alignments = Enum.GetNames(typeof(TextAnchor));
        FillDropdown(_quoteDropdown, _quotes);
        FillDropdown(_languageDropdown, _languages);
        FillDropdown(_filterDropdown, themes);

        _backgroundImage.Randomize();
        _logoImage.Randomize();

        // The quote widget goes into _widgets first and is the one widget DestroyCard keeps.
        _quoteWidget.Ctor(this, _quoteObject, _fonts, alignments, _colors);
        _widgets.Add(_quoteWidget);
        _optionWidget.Ctor(this);
        _menuWidget.Ctor(this, _quotes, _languages, themes);
    }

    public void OpenEditText()
    {
        _richTextPanel.SetActive(true);
    }

    public void CloseSelectionWidget()
    {
        // Clears the buttons of any earlier selection before the panel is hidden.
        for (int i = _selectionContent.childCount - 1; i >= 0; --i)
        {
            Destroy(_selectionContent.GetChild(i).gameObject);
        }
        _selectionPanel.SetActive(false);
    }

    public void SelectImage(Action<string> onSelect)
    {
        ShowSelection(ImageNames, onSelect);
    }

    public void SelectFont(Action<string> onSelect)
    {
        ShowSelection(_fonts, onSelect);
    }

    public void BrowseImages()
    {
        // The choices are card folder names; picking one that is not a known quote ID only closes
        // the panel.
        var cards = new List<string>(_generatedFiles.Keys);
        ShowSelection(cards.ToArray(), (string id) =>
        {
            CloseSelectionWidget();
            int index = Array.IndexOf(_quotes, id);
            if (index >= 0)
            {
                QuoteChange(index);
            }
        });
    }

    public void MissingCards()
    {
        _errorPath.text = "Cards missing in " + _currentLanguage + ":";
        for (int i = 0; i < _quotes.Length; ++i)
        {
            HashSet<string> files;
            // A quote counts as missing when it has no folder, or its folder lacks
            // "<language>.json"; with English current, a folder holding only French.json is
            // listed.
            if (!_generatedFiles.TryGetValue(_quotes[i], out files) || !files.Contains(_currentLanguage + ".json"))
            {
                _errorPath.text += "\n" + _quotes[i];
            }
        }
    }

    public void DestroyCard()
    {
        // Calls Remove on every widget but the quote widget.
        for (int i = _widgets.Count - 1; i >= 0; --i)
        {
            if (_widgets[i] != _quoteWidget)
            {
                _widgets[i].Remove();
            }
        }
    }

    public void FetchQuote(string id)
    {
        _currentCardPath = _currentDirectory + id + "/";
        // IndexOf gives -1 when the id is not among the quotes.
        _quoteDropdown.value = Array.IndexOf(_quotes, id);

        // A card saved for the current language wins over the phrase data.
        string cardFile = _currentCardPath + _currentLanguage + ".json";
        if (File.Exists(cardFile))
        {
            ServerCard card = JsonFx.Json.JsonReader.Deserialize<ServerCard>(File.ReadAllText(cardFile));
            if (card.type == "quote")
            {
                // ServerCard writes the background first and the quote widget's quote and author first over it: the quote
                // widget shows them again, and widgets are built for the card's other elements only.
                _quoteWidget.SetText(card.overlay_elements[0].text_data[_currentLanguage], card.overlay_elements[1].text_data[_currentLanguage]);
                card.scenery_elements = ElementsAfter(card.scenery_elements, 1);
                card.overlay_elements = ElementsAfter(card.overlay_elements, 2);
            }
            BuildWidgets(card);
            return;
        }

        // No saved card: only the quote text and source are filled, from the phrase whose numeric
        // ID is parsed from the id string.
        PhrasesData phrases = DataManager.Instance.GetData<PhrasesData>(DataType.Phrases, AccessLevel.StartAtResources);
        PhraseData phrase = phrases != null ? phrases.GetPhraseFromID(Utils.StringToInt(id)) : null;
        if (phrase != null)
        {
            _quoteWidget.SetText(phrase.Full, phrase.Source);
        }
    }

    /// <summary>
    /// Keeps the elements after the first count: with 5 elements and count 2, rest has length 3 and
    /// is copied from index 2. With fewer elements than count, the result is an empty array.
    /// </summary>
    static ServerCard.Element[] ElementsAfter(ServerCard.Element[] elements, int count)
    {
        ServerCard.Element[] rest = new ServerCard.Element[Math.Max(0, elements.Length - count)];
        Array.Copy(elements, elements.Length - rest.Length, rest, 0, rest.Length);
        return rest;
    }

    public ImageObject CreateImageObject()
    {
        ImageObject image = Instantiate(_imageObjectPrefab);
        image.transform.SetParent(_backgroundImage.transform, false);
        return image;
    }

    /// <summary>
    /// Creates the card folder if needed and records "&lt;language&gt;&lt;ext&gt;" in
    /// _generatedFiles; the card JSON itself is not written here. The background and image layers
    /// are copied in, overwriting any earlier copies.
    /// </summary>
    void CreateCardFile(string name, string ext)
    {
        _currentCardPath = _currentDirectory + name + "/";
        Directory.CreateDirectory(_currentCardPath);

        HashSet<string> files;
        if (!_generatedFiles.TryGetValue(name, out files))
        {
            files = new HashSet<string>();
            _generatedFiles[name] = files;
        }
        files.Add(_currentLanguage + ext);

        // The background is stored under the fixed name background.png, whatever its source name.
        if (!string.IsNullOrEmpty(_backgroundImage.ImagePath))
        {
            File.Copy(_backgroundImage.ImagePath, _currentCardPath + "background.png", true);
            files.Add("background.png");
        }

        // The card's image layers go with it, where its JSON points (SaveToServerCard) and PushToProduction uploads them.
        for (int i = 0; i < _widgets.Count; ++i)
        {
            ImageWidget image = _widgets[i] as ImageWidget;
            // source is null for widgets that are not ImageWidgets; image files that are not found
            // are skipped.
            string source = image == null ? null : image.FindFolderOfImage(image.Details.ImageName) + image.Details.ImageName;
            if (source != null && File.Exists(source))
            {
                File.Copy(source, _currentCardPath + image.Details.ImageName, true);
                files.Add(image.Details.ImageName);
            }
        }
    }

    /// <summary>
    /// Scenery elements sit under the background image and are flagged IsScenery; overlay images
    /// and text both go to the overlay layer.
    /// </summary>
    CardElementWidget AddSceneryImage()
    {
        CardElementWidget widget = AddElement(_backgroundImage.transform);
        widget.IsScenery = true;
        return widget;
    }

    CardElementWidget AddOverlayImage()
    {
        return AddElement(_overlayLayer);
    }

    CardElementWidget AddText()
    {
        return AddElement(_overlayLayer);
    }

    /// <summary>
    /// Every element is registered in _widgets, so DestroyCard and CreateCardFile see it.
    /// </summary>
    CardElementWidget AddElement(Transform parent)
    {
        CardElementWidget widget = Instantiate(_elementWidgetPrefab);
        widget.transform.SetParent(parent, false);
        widget.Ctor(this);
        _widgets.Add(widget);
        return widget;
    }

    void ScanGeneratedFiles()
    {
        // Clearing first drops folders deleted since the last scan.
        _generatedFiles.Clear();
        if (!Directory.Exists(_currentDirectory))
        {
            return;
        }
        // Each subfolder is one card, keyed by the folder's own name.
        string[] cards = Directory.GetDirectories(_currentDirectory);
        for (int i = 0; i < cards.Length; ++i)
        {
            var files = new HashSet<string>();
            string[] names = Directory.GetFiles(cards[i]);
            for (int j = 0; j < names.Length; ++j)
            {
                files.Add(Path.GetFileName(names[j]));
            }
            _generatedFiles[Path.GetFileName(cards[i])] = files;
        }
    }

    void ShowSelection(string[] names, Action<string> onSelect)
    {
        CloseSelectionWidget();
        _selectionPanel.SetActive(true);
        for (int i = 0; i < names.Length; ++i)
        {
            // A per-iteration copy, so each button's listener passes its own name rather than the
            // loop's last one.
            string selected = names[i];
            Button button = Instantiate(_selectionButtonPrefab);
            button.transform.SetParent(_selectionContent, false);
            button.GetComponentInChildren<Text>().text = selected;
            button.onClick.AddListener(() => onSelect(selected));
        }
    }

    void FillDropdown(Dropdown dropdown, string[] values)
    {
        dropdown.ClearOptions();
        dropdown.AddOptions(new List<string>(values));
    }

    void OnClickRichTextOK()
    {
        // Expects _currentSelectedRichText to be set before OK is pressed; the callback is
        // optional.
        _currentSelectedRichText.text = _richTextEditor.text;
        if (_currentTextCallback != null)
        {
            _currentTextCallback(_richTextEditor.text);
        }
        _richTextPanel.SetActive(false);
    }
}
