using UnityEngine;

/// <summary>
/// The contact-support page of the instructions dialog; hidden until asked for.
/// </summary>
public class ContactSupportPage : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
		transform.SetAsLastSibling();
	}
}
