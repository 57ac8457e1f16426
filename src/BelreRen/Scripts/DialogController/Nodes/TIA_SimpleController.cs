/*
 * Image-only tutorial module; Play and Stop are empty, so nothing animates.
 */
using UnityEngine;
using UnityEngine.UI;

public class TIA_SimpleController : TutorialImageModuleController
{
	public Image TutorialPicture;
	
	public override void Play()
	{

	}
	
	public override void Stop()
	{

	}
}
