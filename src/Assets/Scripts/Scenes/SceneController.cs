using UnityEngine;

/// <summary>
/// Sits on the root object of an environment (level background) scene: the board colours that suit it,
/// and keeping it centred on the game camera.
/// </summary>
public class SceneController : MonoBehaviour
{
	public Color BoardBaseColor = new Color(42f / 255f, 44f / 255f, 49f / 255f, 1f);
	public Color BoardAltColor = new Color(53f / 255f, 54f / 255f, 58f / 255f, 1f);
	public Color BoardHighlightColor = new Color(100f / 255f, 105f / 255f, 125f / 255f, 1f);

	public GameObject GetObject()
	{
		return gameObject;
	}

	public void ReCenterNonMapScene()
	{
		GameObject cam = CameraManager.Instance.GetCameraObject("Game");
		if (cam == null)
		{
			return;
		}
		Vector3 camPos = cam.transform.position;
		transform.position = new Vector3(camPos.x, camPos.y, transform.position.z);
	}
}
