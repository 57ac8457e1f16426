using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no state or behaviour of its own.
/// </summary>
public class WheelLights : MonoBehaviour 
{
	public WheelLights()
	{
		
	}
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
