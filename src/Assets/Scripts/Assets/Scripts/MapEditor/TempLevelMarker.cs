/*
 * An editor level marker that listens for Click signals. On each click it casts a ray from the
 * mouse through the main camera into 2D physics, and previews this marker's level if its own
 * collider is hit.
 */
using UnityEngine;

public class TempLevelMarker : MonoBehaviour
{
	public int Level;
	public int LevelGUID;

	private void Start()
	{
		Signal.AddListener<Vector2>(SigType.Click, HandleClick, true);
	}

	private void OnDestroy()
	{
		// Unregisters so clicks after destruction don't reach this handler.
		Signal.RemoveListener<Vector2>(SigType.Click, HandleClick);
	}

	public void HandleClick(Vector2 click)
    {
		if (Camera.main == null)
        {
			return;
        }

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit2D hit = Physics2D.GetRayIntersection(ray, Mathf.Infinity);
		if (hit.collider != null && hit.collider.transform == gameObject.transform)
        {
			Logger.Log("Level " + Level + " clicked.", 1, LogTag.Default);
			// Level is one-based, while PreviewLevel takes a zero-based index: Level 5 previews
			// index 4.
			Game.Instance.PreviewLevel(Level - 1);
		}
    }
}
