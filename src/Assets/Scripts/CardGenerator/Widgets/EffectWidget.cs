/*
 * Provides one overlay effect on a card. A dropdown picks a PNG from the device's
 * CardGenerator/Effects folder, and a slider sets the overlay's alpha. Start lists the file names
 * first and then calls Ctor with the parent CardGeneratorManager. Setup wires the slider and the
 * dropdown to that list. An empty list makes selection and Randomize do nothing.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class EffectWidget : BaseWidget
{
    [Header("Effect")]
    [SerializeField] Dropdown _dropdownEffect;
    [SerializeField] Slider _sliderAlpha;
    [SerializeField] RawImage _effectImage;

    string[] _effects;
    string _effectsPath;

    // Added by CardGeneratorManager.AddEffect under its effect layer: sets itself up from the effect images on disk.
    void Start()
    {
        _effectsPath = Application.persistentDataPath + "/CardGenerator/Effects/";
        // A missing folder gives an empty list instead of an exception.
        string[] files = Directory.Exists(_effectsPath) ? Directory.GetFiles(_effectsPath, "*.png") : new string[0];
        _effects = new string[files.Length];
        for (int i = 0; i < files.Length; i++)
        {
            // Only file names are kept, because GetTexture is given the folder separately.
            _effects[i] = Path.GetFileName(files[i]);
        }
        Ctor(GetComponentInParent<CardGeneratorManager>());
    }

    protected override void Setup()
    {
        base.Setup();

        _sliderAlpha.minValue = 0f;
        _sliderAlpha.maxValue = 1f;
        // The slider starts at the image's current alpha, so opening the widget does not change
        // the overlay.
        _sliderAlpha.value = _effectImage.color.a;
        _sliderAlpha.onValueChanged.AddListener(OnSliderAlphaChange);

        SetupDropdown(_effects, _dropdownEffect, OnDropdownEffectChange);
    }

    public override void Remove()
    {
        Destroy(_effectImage.gameObject);
        base.Remove();
    }

    public override void Randomize()
    {
        if (_effects == null || _effects.Length == 0)
        {
            return;
        }
        // Random.Range with int arguments excludes the upper bound. For example, three effects
        // give index 0, 1 or 2.
        OnDropdownEffectChange(Random.Range(0, _effects.Length));
        // Setting value fires onValueChanged when the value differs, so OnSliderAlphaChange
        // applies the new alpha.
        _sliderAlpha.value = Random.Range(0f, 1f);
    }

    void OnDropdownEffectChange(int value)
    {
        if (_effects == null || _effects.Length == 0)
        {
            return;
        }
        _dropdownEffect.captionText.text = _effects[value];
        StartCoroutine(GetTexture(_effectImage, _effects[value], _effectsPath));
    }

    void OnSliderAlphaChange(float value)
    {
        Color c = _effectImage.color;
        c.a = value;
        _effectImage.color = c;
    }
}
