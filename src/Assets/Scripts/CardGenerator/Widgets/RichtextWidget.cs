/*
 * Modal text editor: Setup copies a Text's content into an input field and shows the panel, OK
 * writes the edit back and reports it to the optional callback, and Cancel just hides it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class RichtextWidget : MonoBehaviour
{
    [SerializeField] Button _btnOK;
    [SerializeField] Button _btnCancel;
    [SerializeField] InputField _editText;
    [SerializeField] Text _headerText;
    Action<string> _callback;

    Text _text;

    string _currentText;

    void Start()
    {
        _btnOK.onClick.AddListener(OnClickOK);
        _btnCancel.onClick.AddListener(OnClickCancel);
    }

    public void Setup(Text text, string header, Action<string> callback = null)
    {
        _headerText.text = header;
        _text = text;
        _editText.text = _text.text;
        _callback = callback;
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
    }

    public void Close()
    {
        _text = null;
        _editText.text = string.Empty;
        _headerText.text = string.Empty;
        gameObject.SetActive(false);
    }

    void OnClickOK()
    {
        // The edit is applied and reported before Close, since Close drops the target Text and
        // empties the field.
        _text.text = _editText.text;
        if(_callback != null)
        {
            _callback(_editText.text);
        }
        Close();
    }

    void OnClickCancel()
    {
        Close();
    }
}
