/*
 * A toggle row for one bundle: Start subscribes to the Toggle's change event and forwards each new
 * value, together with the row itself, to the OnPress callback, which OnDestroy clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssetBundleSelection : MonoBehaviour {
    public Toggle Toggle;
    public Text Text;

    public string BundleName;
    public string Folder;

    public System.Action<AssetBundleSelection, bool> OnPress;

    // Use this for initialization
    void Start() {
        Toggle.onValueChanged.AddListener(OnToggle);
    }

    void OnDestroy() {
        if (OnPress != null) {
            OnPress = null;
        }
    }

    private void OnToggle(bool value) {
        if (OnPress != null) {
            OnPress(this, value);
        }
    }
}
