/*
 * Resizes a RectTransform with four buttons that add or subtract a step on its width or height.
 * Each new size is reported through an optional callback. Ctor must run first, because it captures
 * the starting size, wires the buttons and reports once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScaleLayoutButton : MonoBehaviour
{
    [SerializeField] private Button _buttonWider = null;
    [SerializeField] private Button _buttonNarrower = null;
    [SerializeField] private Button _buttonTaller = null;
    [SerializeField] private Button _buttonShorter = null;

    private Action<Vector2> _callback = null;
    private RectTransform _scaleObject = null;
    private Vector2 _size = Vector2.zero;
    /// <summary>
    /// The step starts at 0, so the buttons change nothing until ScaleStep is set. The listeners
    /// read _step at click time, so it can be set after Ctor.
    /// </summary>
    private int _step = 0;

    public void Ctor(RectTransform scaleObject, Action<Vector2> callback = null)
    {
        _scaleObject = scaleObject;
        _size = _scaleObject.sizeDelta;
        _callback = callback;
        _buttonWider.onClick.AddListener(() => ChangeSize(_step, 0));
        _buttonNarrower.onClick.AddListener(() => ChangeSize(-_step, 0));
        _buttonTaller.onClick.AddListener(() => ChangeSize(0, _step));
        _buttonShorter.onClick.AddListener(() => ChangeSize(0, -_step));
        SendCallback();
    }

    public void SetValue(Vector2 size)
    {
        _size = size;
        _scaleObject.sizeDelta = _size;
        SendCallback();
    }

    public int ScaleStep { set { _step = value; } }

    private void ChangeSize(float x, float y)
    {
        // Sizes are clamped at zero. For example, width 5 made narrower by a step of 10 gives 0,
        // not -5.
        _size.x = Mathf.Max(0f, _size.x + x);
        _size.y = Mathf.Max(0f, _size.y + y);
        _scaleObject.sizeDelta = _size;
        SendCallback();
    }

    private void SendCallback()
    {
        if (_callback != null)
        {
            // Reports the size now on the object, not the cached _size.
            _callback(_scaleObject.sizeDelta);
        }
    }
}
