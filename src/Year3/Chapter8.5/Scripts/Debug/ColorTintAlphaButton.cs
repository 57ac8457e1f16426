/*
 * Binds a palette dropdown and an alpha slider to one Image or Text, keeping RGB and alpha apart.
 * The dropdown picks RGB from _colors while keeping the current alpha, and the slider changes
 * alpha only. Each change is written to the bound graphic and passed to the optional callback.
 * SetColors is the only path that configures the slider and adds its listener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ColorTintAlphaButton : MonoBehaviour
{
    [SerializeField] private Color[] _colors = null;
    [SerializeField] private Dropdown _dropdownColor = null;
    [SerializeField] private Slider _sliderAlpha = null;

    private Action<Color> _colorChangeCallback = null;
    private Image _image = null;
    private Text _text = null;
    private Color _color;

    public int TotalColors { get { return _colors.Length; } }

    public void Setup(Image image, Action<Color> callback = null)
    {
        _image = image;
        _color = _image.color;
        _colorChangeCallback = callback;
        SetColor(_color);
    }

    public void Setup(Text text, Action<Color> callback = null)
    {
        _text = text;
        _color = _text.color;
        _colorChangeCallback = callback;
        SetColor(_color);
    }

    public void SetColors(Color[] colors)
    {
        _colors = colors;
        SetupDropDown();
        OnDropdownColorChange(0);
        SetupSlider();
        _sliderAlpha.value = _color.a;
    }

    public void UpdateColorList(Color[] colors)
    {
        _colors = colors;
        SetupDropDown();
        SetColor(_color);
    }

    public void SetColor(int colorIndex, float alpha = 1f)
    {
        OnDropdownColorChange(colorIndex);
        _sliderAlpha.value = alpha;
    }

    /// <summary>
    /// Matches by RGB hex and ignores alpha, so (1,0,0,0.5) selects a palette #FF0000 entry and
    /// then sets the slider to 0.5. Unmatched colors are appended to the palette.
    /// </summary>
    public void SetColor(Color color)
    {
        for (int i = 0; i < _colors.Length; ++i)
        {
            if (HexColor(color) == HexColor(_colors[i]))
            {
                OnDropdownColorChange(i);
                _sliderAlpha.value = color.a;
                return;
            }
        }

        SetColorNotFromList(color);
    }

    /// <summary>
    /// Stores the color as opaque in a new last palette entry and dropdown option, selects it, then
    /// applies the original alpha through the slider.
    /// </summary>
    private void SetColorNotFromList(Color color)
    {
        float colorAlpha = color.a;
        color.a = 1f;
        _dropdownColor.options.Add(new Dropdown.OptionData("<color=" + HexColor(color) + ">" + HexColor(color) + "</color>"));
        Color[] newList = new Color[_colors.Length + 1];
        _colors.CopyTo(newList, 0);
        newList[_colors.Length] = color;
        _colors = newList;
        OnDropdownColorChange(_colors.Length - 1);
        _sliderAlpha.value = colorAlpha;
    }

    private void SetupDropDown()
    {
        _dropdownColor.ClearOptions();

        for (int i = 0; i < _colors.Length; ++i)
        {
            _dropdownColor.options.Add(new Dropdown.OptionData("<color=" + HexColor(_colors[i]) + ">" + HexColor(_colors[i]) + "</color>"));
        }

        _dropdownColor.onValueChanged.AddListener(OnDropdownColorChange);
    }

    private void SetupSlider()
    {
        _sliderAlpha.direction = Slider.Direction.LeftToRight;
        _sliderAlpha.minValue = 0f;
        _sliderAlpha.maxValue = 1f;
        _sliderAlpha.onValueChanged.AddListener(OnSliderAlphaChange);
    }

    /// <summary>
    /// Alpha is dropped, so pure red gives #FF0000; the result also serves as the rich-text color
    /// tag.
    /// </summary>
    private string HexColor(Color color)
    {
        return "#" + ColorUtility.ToHtmlStringRGB(color);
    }

    /// <summary>
    /// Alpha is saved before the palette color replaces _color and restored afterwards, so picking
    /// a color never changes transparency.
    /// </summary>
    private void OnDropdownColorChange(int value)
    {
        float alpha = _color.a;
        _color = _colors[value];
        _dropdownColor.captionText.text = "<color=" + HexColor(_color) + ">" + HexColor(_color) + "</color>";
        _color.a = alpha;

        if (_image != null)
        {
            _image.color = _color;
        }

        if (_text != null)
        {
            _text.color = _color;
        }

        if(_colorChangeCallback != null)
        {
            _colorChangeCallback(_color);
        }
    }

    private void OnSliderAlphaChange(float value)
    {
        _color.a = value;

        if (_image != null)
        {
            _image.color = _color;
        }

        if (_text != null)
        {
            _text.color = _color;
        }

        if(_colorChangeCallback != null)
        {
            _colorChangeCallback(_color);
        }
    }
}
