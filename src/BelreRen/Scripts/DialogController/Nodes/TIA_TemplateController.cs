/*
 * Plays a single tween on Sprite: a 0.6 s ease-out move of 4 units up, then a 1.0 s bouncing move
 * of 4 down. Stop force-kills the latest sequence.
 */
using UnityEngine;

public class TIA_TemplateController : TutorialImageModuleController
{
	public GameObject Sprite;
	
	TweenSequence Seq;
	
	public override void Play()
	{
		Logger.Log("Play Template Animation...");

		Seq = Tween.CreateSequence("test", Sprite, null, 1.0f);
		Seq.AddClip(Tween.MoveTo(new Vector3(0.0f, 4.0f, 0.0f), 0.6f, EaseType.EaseOutCubic, 0, true));
		Seq.AddClip(Tween.MoveTo(new Vector3(0.0f, -4.0f, 0.0f), 1.0f, EaseType.EaseOutBounce, 0, true));
		
		Seq.Play();
	}
	
	public override void Stop()
	{
		Logger.Log("Stop Template Animation...");
		if (Seq != null)
		{
			Seq.ForceKill();
		}
	}
}
