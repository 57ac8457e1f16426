/*
 * Initialize finds the boot scene's cameras, makes them orthographic with one shared view size and
 * caches them by name. Later lookups fall back to a scene search and cache what they find. The
 * conversion helpers go through a camera's viewport, so a position moved between the board camera
 * and the UI or alert camera keeps its place on screen.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The three orthographic cameras of the boot scene: "Game" (board, map), "UI" (the dialog canvas) and
/// "Alert" (effects drawn over the UI). Each is the Camera on the root object named &lt;name&gt;Camera
/// (GameCamera, UICamera, AlertCamera). Their view is sized so that DesiredWorldWidth fits the screen width.
/// </summary>
public class CameraManager
{
	private static readonly string[] kCameraNames = { Layers.Game, Layers.UI, "Alert" };

	private static CameraManager _instance;

	private Dictionary<string, Camera> mCameras = new Dictionary<string, Camera>();
	private float mDesiredWorldWidth = 9f;
	private float mOrthographicViewSize = 8f;

	public static CameraManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new CameraManager();
			}
			return _instance;
		}
	}

	public float DesiredWorldWidth
	{
		get { return mDesiredWorldWidth; }
	}

	public float OrthographicViewSize
	{
		get { return mOrthographicViewSize; }
	}

	public bool Initialize()
	{
		mCameras.Clear();
		float aspect = (float)Screen.width / (float)Screen.height;
		// This is half the visible height for the wanted width. On a 1080x1920 screen the aspect
		// is 0.5625, so the size is 9 / 0.5625 * 0.5 = 8, giving a view 16 units high and 9 wide.
		mOrthographicViewSize = mDesiredWorldWidth / aspect * 0.5f;

		for (int i = 0; i < kCameraNames.Length; ++i)
		{
			GameObject obj = GameObject.Find(kCameraNames[i] + "Camera");
			Camera cam = obj != null ? obj.GetComponent<Camera>() : null;
			if (cam == null)
			{
				Logger.Log("Camera Manager: no camera object " + kCameraNames[i] + "Camera", 3, LogTag.Init);
				// Stops at the first missing camera, so cameras found before it stay cached and
				// cameras after it are not set up.
				return false;
			}
			cam.orthographic = true;
			cam.orthographicSize = mOrthographicViewSize;
			mCameras[kCameraNames[i]] = cam;
		}
		return true;
	}

	public Camera GetCamera(string name)
	{
		Camera cam;
		// The null test also catches a cached camera whose object has been destroyed, and that
		// camera is then searched for again.
		if (mCameras.TryGetValue(name, out cam) && cam != null)
		{
			return cam;
		}

		GameObject obj = GameObject.Find(name + "Camera");
		cam = obj != null ? obj.GetComponent<Camera>() : null;
		if (cam != null)
		{
			mCameras[name] = cam;
		}
		return cam;
	}

	public GameObject GetCameraObject(string name)
	{
		Camera cam = GetCamera(name);
		return cam != null ? cam.gameObject : null;
	}

	public Vector3 ViewToWorldPos(Vector2 viewPos, string camera)
	{
		Camera cam = GetCamera(camera);
		// The depth passed is the camera's distance to world z 0, so for a camera looking along +z
		// the point lands on that plane.
		return cam.ViewportToWorldPoint(new Vector3(viewPos.x, viewPos.y, -cam.transform.position.z));
	}

	public Vector3 ScreenToWorldPos(Vector3 screenPos, string camera)
	{
		Camera cam = GetCamera(camera);
		return cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, -cam.transform.position.z));
	}

	public Vector3 FromCameraToCamera(Vector3 pos, string from, string to)
	{
		return FromCameraToCamera(pos, GetCamera(from), GetCamera(to));
	}

	public Vector3 FromCameraToCamera(Vector3 pos, Camera from, Camera to)
	{
		// Goes through viewport coordinates, so the point keeps its place on screen across cameras
		// with different positions or sizes.
		Vector3 viewPos = from.WorldToViewportPoint(pos);
		viewPos.z = -to.transform.position.z;
		return to.ViewportToWorldPoint(viewPos);
	}

	public void MoveCameraTo(string camera, Vector2 pos)
	{
		GameObject obj = GetCameraObject(camera);
		if (obj == null)
		{
			return;
		}
		// Keeps the camera's depth and moves only x and y.
		obj.transform.position = new Vector3(pos.x, pos.y, obj.transform.position.z);
	}
}
