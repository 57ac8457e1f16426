/*
 * Runs one editor drop-down. SetSelection records which panel to fill and shows the current value.
 * Open rebuilds that panel's buttons from GetOptions. A clicked button hides the panel, shows the
 * choice and hands it to UIBindings for the bound property. When no panel was given, Open falls
 * back to DropDown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// An editor drop-down: its button shows the dialog property named Property; opening it lists Options in the
// dialog's shared drop-down panel, and choosing one writes it back to that property.
public class DropDownListController : MonoBehaviour
{
    public string Property;
    public List<string> Options = new List<string>();
    public Text Label;
    public Button OptionPrefab;
    public GameObject DropDown;

    /// <summary>
    /// The panel Open fills. SetSelection sets it; if it is still unset on the first Open, it
    /// becomes DropDown.
    /// </summary>
    private GameObject mActiveDropDown;

    public void SetSelection(string value, GameObject activeDropDown)
    {
        mActiveDropDown = activeDropDown;
        Label.text = value;
    }

    public void Open()
    {
        if (mActiveDropDown == null)
        {
            mActiveDropDown = DropDown;
        }
        Transform list = mActiveDropDown.transform;
        // Clears the buttons left from any earlier opening before adding new ones.
        for (int i = list.childCount - 1; i >= 0; --i)
        {
            Destroy(list.GetChild(i).gameObject);
        }

        List<string> options = GetOptions();
        for (int i = 0; i < options.Count; ++i)
        {
            string option = options[i];
            Button button = Instantiate(OptionPrefab);
            button.transform.SetParent(list, false);
            button.name = option;
            button.gameObject.SetActive(true);
            // Stacks the buttons 60 units apart going down, so the third option (i = 2) sits at y
            // = -120.
            button.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -60f * i);
            button.GetComponentInChildren<Text>(true).text = option;
            // option is a new local on each pass, so each listener captures its own string.
            button.onClick.AddListener(() => Select(option));
        }
        mActiveDropDown.SetActive(true);
    }

    /// <summary>
    /// Subclasses can override this to work out the options when the list opens, instead of using
    /// the serialized list.
    /// </summary>
    protected virtual List<string> GetOptions()
    {
        return Options;
    }

    private void Select(string value)
    {
        mActiveDropDown.SetActive(false);
        Label.text = value;
        UIBindings.Instance.Store(this, Property, value);
    }
}
