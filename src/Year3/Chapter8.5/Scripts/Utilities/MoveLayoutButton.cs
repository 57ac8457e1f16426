/*
 * Nudges a RectTransform's anchoredPosition by OffsetStep units using four arrow buttons, and
 * reports each new position to an optional callback. Ctor must run first, because it binds the
 * target, caches its position and adds the button listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MoveLayoutButton : MonoBehaviour
{
    [SerializeField] private Button _buttonUp = null;
    [SerializeField] private Button _buttonDown = null;
    [SerializeField] private Button _buttonLeft = null;
    [SerializeField] private Button _buttonRight = null;

    private Action<Vector2> _callback = null;
    private RectTransform _moveObject = null;
    /// <summary>
    /// Clicks move from this cached value rather than the live anchoredPosition, so moves made
    /// elsewhere are overwritten unless they go through SetValue.
    /// </summary>
    private Vector2 _anchorPosition = Vector2.zero;
    /// <summary>
    /// Zero until OffsetStep is set, so clicks before then do not move the object. With a step of
    /// 5, pressing up at (10,20) gives (10,25).
    /// </summary>
    private float _offset = 0f;

    public void Ctor(RectTransform moveObject, Action<Vector2> callback = null)
    {
        _moveObject = moveObject;
        _anchorPosition = _moveObject.anchoredPosition;
        _callback = callback;
        SetupButtons();
        SendCallback();
    }

    public void SetValue(Vector2 anchorPos)
    {
        _anchorPosition = anchorPos;
        _moveObject.anchoredPosition = _anchorPosition;
        SendCallback();
    }

    public float OffsetStep { set { _offset = value; } }

    private void SetupButtons()
    {
        _buttonUp.onClick.AddListener(OnClickUp);
        _buttonDown.onClick.AddListener(OnClickDown);
        _buttonLeft.onClick.AddListener(OnClickLeft);
        _buttonRight.onClick.AddListener(OnClickRight);
    }

    private void OnClickUp()
    {
        _anchorPosition.y += _offset;
        _moveObject.anchoredPosition = _anchorPosition;
        SendCallback();
    }

    private void OnClickDown()
    {
        _anchorPosition.y -= _offset;
        _moveObject.anchoredPosition = _anchorPosition;
        SendCallback();
    }

    private void OnClickLeft()
    {
        _anchorPosition.x -= _offset;
        _moveObject.anchoredPosition = _anchorPosition;
        SendCallback();
    }

    private void OnClickRight()
    {
        _anchorPosition.x += _offset;
        _moveObject.anchoredPosition = _anchorPosition;
        SendCallback();
    }

    private void SendCallback()
    {
        if(_callback != null)
        {
            _callback(_moveObject.anchoredPosition);
        }
    }
}
