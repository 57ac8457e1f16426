/*
 * Shows one asset key with an integer version; the + and - buttons change it by one and pass the
 * key and new version to the callback given in Setup. Button listeners are added in Start, so
 * Setup may run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AssetBundleWidget : MonoBehaviour
{
    [SerializeField] private Text _assetName = null;
    [SerializeField] private Text _assetVersion = null;
    [SerializeField] private Button _addBtn = null;
    [SerializeField] private Button _removeBtn = null;

    private Action<string, int> _onValueChange = null;
    private string _key = null;
    private int _version;

    private void Start()
    {
        _addBtn.onClick.AddListener(OnAddPress);
        _removeBtn.onClick.AddListener(OnRemovePress);
    }

    public void Setup(string name, int version, Action<string, int> onValueChange)
    {
        _key = name;
        _version = version;
        _assetName.text = name;
        _assetVersion.text = _version.ToString();
        _onValueChange = onValueChange;
    }

    private void OnAddPress()
    {
        _version += 1;
        _assetVersion.text = _version.ToString();

        if (_onValueChange != null)
        {
            _onValueChange(_key, _version);
        }
    }

    /// <summary>
    /// No lower bound: pressing at 0 gives -1, which is also reported.
    /// </summary>
    private void OnRemovePress()
    {
        _version -= 1;
        _assetVersion.text = _version.ToString();

        if (_onValueChange != null)
        {
            _onValueChange(_key, _version);
        }
    }
}
