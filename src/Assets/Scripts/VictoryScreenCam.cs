/*
 * Moves a camera along an iTween path over TravelTime seconds, with the path offset by this
 * object's position.
 */
using UnityEngine;

public class VictoryCamera : MonoBehaviour
{
	public GameObject Cam;
	public iTweenPath Path;
	public float TravelTime;

	public VictoryCamera()
	{
		
	}

	// Use this for initialization
	void Start ()
	{
		// Tweens 0 to 1 with easeOutQuint; iTween calls UpdateCamera by name each update with the
		// current value.
		iTween.ValueTo(this.gameObject,iTween.Hash("from", 0, "to", 1, "time",TravelTime, "easetype", iTween.EaseType.easeOutQuint , "onupdate", "UpdateCamera"));
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public	void 	UpdateCamera(float f)
	{
		// f is the fraction along the path, and the position is then shifted by this object's
		// world position.
		Vector3 camPos = iTween.PointOnPath(Path.GetPath(), f);

		camPos += this.gameObject.transform.position;
		Cam.transform.position = camPos;
	}
}
