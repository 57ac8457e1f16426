/*
 * At start, centres this object on the Game camera's x and y and puts it at z 0.
 */
using UnityEngine;

public class BackgroundFitter : MonoBehaviour
{
    private void Start()
    {
        Vector3 pos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        gameObject.transform.position = new Vector3(pos.x, pos.y, 0.0f);
    }

    private void Update()
    {
    }
}
