using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Localises the Text it sits on: when it starts, the text (or Key when set) is looked up in the CSV
/// (GameText) for the current language. Dialogs that write their own text remove this component first.
/// </summary>
[RequireComponent(typeof(Text))]
public class TextTranslator : MonoBehaviour
{
	public string CSV = "GameText";
	public string Key;

	private void Start()
	{
		Text text = GetComponent<Text>();
		if (text == null)
		{
			return;
		}

		string key = string.IsNullOrEmpty(Key) ? text.text : Key;
		if (string.IsNullOrEmpty(key) || !CSVManager.HasCSVFile(CSV))
		{
			return;
		}

		string value = CSVManager.Get(CSV, key, CSVManager.Language);
		if (!string.IsNullOrEmpty(value) && !value.StartsWith("#Missing"))
		{
			text.text = value;
		}
	}
}
