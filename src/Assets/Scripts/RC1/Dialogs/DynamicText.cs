using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A prefab holding one Text line that dialogs instantiate and place into their layouts.
/// </summary>
public class DynamicText : MonoBehaviour
{
	public Text MainText;

	public RectTransform RTransform
	{
		get { return GetComponent<RectTransform>(); }
	}
}
