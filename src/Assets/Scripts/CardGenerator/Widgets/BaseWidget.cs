/*
 * Base for the card generator's editable widgets. Ctor stores the manager and runs Setup, which
 * wires whichever remove and move buttons are assigned; Remove tells the manager and destroys the
 * widget, and Cleanup drops those buttons' listeners. Subclasses override the colour, image and
 * random hooks and use the helpers to fill dropdowns and load images from disk.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class BaseWidget : MonoBehaviour
{
    [Header("Widget")]
    [SerializeField] Button _btnRemove;
    [SerializeField] Button _btnMoveUp;
    [SerializeField] Button _btnMoveDown;

    protected CardGeneratorManager _cardGenerator;

    /// <summary>
    /// Must run before Remove, which uses the stored manager.
    /// </summary>
    public void Ctor(CardGeneratorManager cardGen)
    {
        _cardGenerator = cardGen;
        Setup();
    }

    protected virtual void Setup()
    {
        if (_btnRemove != null)
        {
            _btnRemove.onClick.AddListener(Remove);
        }
        if (_btnMoveUp != null)
        {
            _btnMoveUp.onClick.AddListener(OnHandleMoveWidgetUp);
        }
        if (_btnMoveDown != null)
        {
            _btnMoveDown.onClick.AddListener(OnHandleMoveWidgetDown);
        }
    }

    public virtual void Remove()
    {
        _cardGenerator.RemoveWidget(this);
        Destroy(gameObject);
    }

    /// <summary>
    /// Clears every runtime listener on these three buttons, not only the ones Setup added.
    /// </summary>
    public virtual void Cleanup()
    {
        if (_btnRemove != null)
        {
            _btnRemove.onClick.RemoveAllListeners();
        }
        if (_btnMoveUp != null)
        {
            _btnMoveUp.onClick.RemoveAllListeners();
        }
        if (_btnMoveDown != null)
        {
            _btnMoveDown.onClick.RemoveAllListeners();
        }
    }

    // Widgets without colours, images or random choices keep these no-ops.
    public virtual void SetColors(Color[] colors) { }
    public virtual void SetImages(string[] images) { }
    public virtual void Randomize() { }

    public virtual void OnHandleMoveWidgetUp()
    {
        // Moving up lowers the sibling index by one, down raises it, changing the order among
        // siblings.
        transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);
    }

    public virtual void OnHandleMoveWidgetDown()
    {
        transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
    }

    protected void SetupDropdown(string[] values, Dropdown dropdown, UnityAction<int> onValueChange)
    {
        dropdown.ClearOptions();
        // With no values the dropdown gets a single "None" entry, and no callback is hooked or
        // called.
        if (values == null || values.Length == 0)
        {
            dropdown.options.Add(new Dropdown.OptionData("None"));
            dropdown.captionText.text = "None";
            return;
        }

        for (int i = 0; i < values.Length; i++)
        {
            dropdown.options.Add(new Dropdown.OptionData(values[i]));
        }
        // The caption shows the first value, and the callback is called with 0 right away so the
        // widget applies that choice without a user pick.
        dropdown.captionText.text = values[0];

        if (onValueChange != null)
        {
            dropdown.onValueChanged.AddListener(onValueChange);
            onValueChange(0);
        }
    }

    protected IEnumerator GetTexture(RawImage target, string imageName, string folder)
    {
        WWW www = new WWW("file://" + folder + imageName);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning("[CardGen]: Unable to load image " + folder + imageName + ": " + www.error);
            yield break;
        }

        // If the target is gone by the time loading ends, the texture is not used.
        if (target != null)
        {
            target.texture = www.texture;
        }
    }
}
