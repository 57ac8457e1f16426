/*
 * Holds the tutorial camera and UI canvas, and switches each on or off.
 */
using UnityEngine;

public class TutorialsContainer : MonoBehaviour
{
    public GameObject Camera;
    public GameObject UICanvas;

    /// <summary>
    /// Both start inactive, and the canvas renders through the Alert camera.
    /// </summary>
    public void Initialize()
    {
        Camera.SetActive(false);
        UICanvas.SetActive(false);

        Canvas c = UICanvas.GetComponent<Canvas>();
        c.worldCamera = CameraManager.Instance.GetCamera("Alert");
    }

    public void UISwitch(bool on)
    {
        UICanvas.SetActive(on);
    }

    /// <summary>
    /// Each switch copies the Game camera's position and the shared orthographic size, so tutorial
    /// visuals line up with the board.
    /// </summary>
    public void CameraSwitch(bool on)
    {
        Camera.SetActive(on);
        Camera.transform.position = CameraManager.Instance.GetCameraObject("Game").transform.position;
        Camera.GetComponent<UnityEngine.Camera>().orthographicSize = CameraManager.Instance.OrthographicViewSize;
    }
}
