/*
 * Shows a list of toggles, one per asset name, and when the exit button is pressed it hands the
 * ticked names to a callback and hides itself. Init stores the row prefab, creates the lists and
 * hooks up the exit button, so it must run before Setup. Setup activates the panel, destroys the
 * previous rows and builds new ones, each wired to OnSelection.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class AssetBundleSelectionPanel : MonoBehaviour {
    [SerializeField]
    private Button _exitButton;
    [SerializeField]
    private RectTransform _content;
	[SerializeField]
	private Text _header;

    private Action<string[]> _onExit;
    private AssetBundleSelection _selectionPrefab;
    private List<AssetBundleSelection> _assets;
    /// <summary>
    /// Holds the labels of ticked rows, so rows with the same label share one entry; the order is
    /// the order in which they were ticked.
    /// </summary>
    private List<string> _selections;

	// Use this for initialization
    public void Init(AssetBundleSelection prefab) {
        _selectionPrefab = prefab;
        _assets = new List<AssetBundleSelection>();
        _selections = new List<string>();

        _exitButton.onClick.AddListener(OnExitPress);
    }

    public void Setup(string header, string[] assets, Action<string[]> onExit) {
        gameObject.SetActive(true);

        _header.text = header;
        _onExit = onExit;

        Clear();

        BuildContent(assets);
    }

    private void BuildContent(string[] assets) {
        for (int i = 0; i < assets.Length; i++) {
            AssetBundleSelection toggle = Instantiate<AssetBundleSelection>(_selectionPrefab);
            toggle.transform.SetParent(_content, false);
            toggle.Text.text = assets[i];
            toggle.OnPress = OnSelection;
            _assets.Add(toggle);
        }
    }

    private void Clear() {
        for (int i = 0; i < _assets.Count; i++) {
            Destroy(_assets[i].gameObject);
        }

        _assets.Clear();
        // Selections are reset along with the rows, so names ticked in an earlier Setup are not
        // reported.
        _selections.Clear();
    }

    private void OnSelection(AssetBundleSelection selection, bool value) {
        if (value) {
            if (!_selections.Contains(selection.Text.text)) {
                _selections.Add(selection.Text.text);
            }
        } else {
            if (_selections.Contains(selection.Text.text)) {
                _selections.Remove(selection.Text.text);
            }
        }
    }

    private void OnExitPress() {
        if (_onExit != null) {
            // The callback receives a copy, so later changes to the selection do not affect it.
            _onExit(_selections.ToArray());
        }

        gameObject.SetActive(false);
    }
}
