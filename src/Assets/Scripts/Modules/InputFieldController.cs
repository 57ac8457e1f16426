using UnityEngine;
using UnityEngine.UI;

// An editor text field: its InputField shows the value its dialog sends for Property (SigType.SetInputField), and
// an edit that ends writes the text back to the dialog property named Property.
public class InputFieldController : MonoBehaviour
{
    public string Property;

    private InputField mField;

    void Awake()
    {
        mField = GetComponent<InputField>();
        mField.onEndEdit.AddListener(Store);
        Signal.AddListener<string, string>(SigType.SetInputField, SetField);
    }

    void OnDestroy()
    {
        Signal.RemoveListener<string, string>(SigType.SetInputField, SetField);
    }

    private void SetField(string property, string value)
    {
        if (property == Property)
        {
            mField.text = value;
        }
    }

    private void Store(string value)
    {
        UIBindings.Instance.Store(this, Property, value);
    }
}
