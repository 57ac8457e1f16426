using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public partial class CardGeneratorManager : MonoBehaviour
{
    public Dictionary<string, HashSet<string>> GeneratedFiles { get { return _generatedFiles; } }

    public string DirectoryPath { get { return _currentDirectory; } }
    public string CardPath { get { return _currentCardPath; } }
    public string QuoteID { get { return _currentQuoteID; } }
    public string Language { get { return _currentLanguage; } }

    public void RemoveWidget(BaseWidget widget)
    {
        if (_widgets.Contains(widget))
        {
            widget.Cleanup();
            _widgets.Remove(widget);
            HierarchyBar.RemoveWidgetLayer(widget);
        }
    }

    public void EditRichText(Text text, string header, Action<string> callback)
    {
        _currentSelectedRichText = text;
        _currentTextCallback = callback;

        _richhTextHeader.text = header;
        _richTextEditor.text = _currentSelectedRichText.text;

        OpenEditText();
    }

    public void Randomize()
    {
        _backgroundImage.Randomize();

        for (int i = 0; i < _widgets.Count; ++i)
        {
            _widgets[i].Randomize();
        }

        if (_currentTheme == LifeFocusType.None)
        {
            var currentFilter = _filterDropdown.GetComponentInChildren<Text>().text;
            var values = Enum.GetValues(typeof(LifeFocusType));

            if (currentFilter != "None")
            {
                for (int i = 0; i < values.Length; ++i)
                {
                    if (values.GetValue(i).ToString() == currentFilter)
                    {
                        _logoImage.LoadLogo((LifeFocusType)i);
                        break;
                    }
                }
            }
            else
            {
                _logoImage.Randomize();
            }
        }
    }

    private LifeFocusType _currentTheme = LifeFocusType.None;
    public LifeFocusType Theme { get { return _currentTheme; } }
    public void QuoteChange(int value)
    {
        DestroyCard();
        if (value < 0) { return; }
        _currentQuoteID = _quoteDropdown.options[value].text;
        FetchQuote(_currentQuoteID);
    }

    public void LanguageChange(int value)
    {
        _currentLanguage = _languageDropdown.options[value].text;
    }

    public void FilterChange(int value)
    {
        var filterName = _filterDropdown.options[value].text;
        var values = Enum.GetValues(typeof(LifeFocusType));

        if(filterName == "None")
        {
            _currentTheme = LifeFocusType.None;
            _backgroundImage.ReloadLastImage();
            _logoImage.Randomize();
            return;
        }

        for (int i = 0; i < values.Length; ++i)
        {
            if (values.GetValue(i).ToString() == filterName)
            {
                _currentTheme = (LifeFocusType)i;
                _backgroundImage.LoadBackground((LifeFocusType)i);
                _logoImage.LoadLogo((LifeFocusType)i);
                break;
            }
        }
    }

    public ImageWidget AddImage()
    {
        var imageWidget = Instantiate(_imageWidgetPrefab);
        imageWidget.transform.SetParent(_backgroundImage.transform, false);
        _widgets.Add(imageWidget);

        HierarchyBar.BuildHierarchyControl(imageWidget);

        return imageWidget;
    }

    public EffectWidget AddEffect()
    {
        var effectWidget = Instantiate(_effectWidgetPrefab);
        effectWidget.transform.SetParent(_effectLayer, false);
        _widgets.Add(effectWidget);
        _effectLayer.SetAsFirstSibling();

        return effectWidget;
    }

    public void SaveCard(Texture2D image)
    {
        string fileName = _quoteDropdown.options[_quoteDropdown.value].text;

        if (string.IsNullOrEmpty(fileName))
        {
            Logger.LogWarning("[CardGen]: File not saved, Card name is empty");
            return;
        }

        _cardImage.texture = image;
        CreateCardFile(fileName, ".json");

        var serverCard = _saveToServer ? new SaveToServerCard(this) : new ServerCard(this);
        string json = JsonFx.Json.JsonWriter.Serialize(serverCard);
        
        try
        {
            File.WriteAllText(_currentCardPath + _currentLanguage + ".json", json);
            WriteToPNG(fileName, image);
        }
        catch (Exception e)
        {
            Logger.LogError("[CardGen]: Saving Card Failed " + e.Message);
            _failedFiles.Add(_currentCardPath);
        }

        if (_failedFiles.Count > 0)
        {
            _errorPath.text = "Files failed to save:";

            for (int i = 0; i < _failedFiles.Count; ++i)
            {
                _errorPath.text += "\n" + _failedFiles[i];
            }

            _failedFiles.Clear();
        }
        else
        {
            _errorPath.text = _currentCardPath + "\n" + _currentLanguage;
        }
    }

    public void PushToProduction()
    {
#if UNITY_EDITOR
        _productionPanelDebug.CheckWidgets(_widgets, new LogInfo(0, _currentDirectory + _quoteDropdown.options[_quoteDropdown.value].text + ".png"));
#else
        _productionPanel.CheckWidgets(_widgets);
#endif
    }

    private void WriteToPNG(string fileName, Texture2D image)
    {
        if (_saveToServer)
        {
            S3Util.PushFile(_currentCardPath + "background.png", YearConfig.Quotes2018Path + _currentQuoteID + "/background.png", (bool result, string response) => Debug.Log("[CardGen]: Background Save: " + result));
        }

        if (File.Exists(_currentCardPath + "cardImage.png"))
        {
            GameUtils.SaveTextureToPNG((Texture2D)_cardImage.texture, _currentCardPath + "cardImage.png");
            if (_saveToServer)
            {
                S3Util.PushFile(_currentCardPath + "cardImage.png", YearConfig.Quotes2018Path + _currentQuoteID + "/cardImage.png", (bool result, string response) => Debug.Log("[CardGen]: Thumbnail Save: " + result));
            }
        }

        if (_currentLanguage != "English")
        {
            GameUtils.SaveTextureToPNG((Texture2D)_cardImage.texture, _currentCardPath + "cardImage.png");
            if (_saveToServer)
            {
                S3Util.PushFile(_currentCardPath + "cardImage.png", YearConfig.Quotes2018Path + _currentQuoteID + "/cardImage.png", (bool result, string response) => Debug.Log("[CardGen]: Thumbnail Save: " + result));
            }
        }
    }
}
