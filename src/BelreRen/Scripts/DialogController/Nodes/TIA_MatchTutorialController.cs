/*
 * Loops a match tutorial: MovingTile drops, then it and the two other tiles shrink away while
 * LetterCollected pops in and out, and the last sequence hands control back to Play. Play restores
 * the positions and scales recorded on its first call before each cycle. mCurrentComp is replaced
 * at each stage, so Stop halts only the stage in progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class TIA_MatchTutorialController : TutorialImageModuleController
{
	public GameObject MovingTile;
	public GameObject NormalTile;
	public GameObject LetterTile;
	public GameObject LetterCollected;
	
	private bool mSetScales = false;
	private TweenComp mCurrentComp;
				
	private Dictionary<RectTransform, Vector2> mPositions = new Dictionary<RectTransform, Vector2>();
	private Dictionary<RectTransform, Vector2> mScales = new Dictionary<RectTransform, Vector2>();

	public override void Play()
	{
		if (!mSetScales)
		{
			SetInitialValues();
		}
		
		if (mCurrentComp != null)
		{
			mCurrentComp.Stop();
		}
		
		foreach (RectTransform rt in mPositions.Keys)
		{
			rt.localScale = mScales[rt];
			rt.anchoredPosition = mPositions[rt];
		}
		
		AniMoveTile();
	}
	
	public override void Stop()
	{
		Logger.Log("Stop Template Animation...");
		if (mCurrentComp != null)
		{
			mCurrentComp.Stop();
		}
	}

	public void SetInitialValues()
	{
		mSetScales = true;
		
		List<RectTransform> rects = new List<RectTransform>();
		rects.Add(MovingTile.GetComponent<RectTransform>());
		rects.Add(NormalTile.GetComponent<RectTransform>());
		rects.Add(LetterTile.GetComponent<RectTransform>());
		rects.Add(LetterCollected.GetComponent<RectTransform>());
		
		for (int i = 0; i < rects.Count; i++)
		{
			// Add throws on a repeated RectTransform, so the four tiles must be distinct objects.
			mPositions.Add(rects[i], rects[i].anchoredPosition);
			mScales.Add(rects[i], rects[i].localScale);
		}
	}

	public void AniMoveTile()
	{
		mCurrentComp = Tween.CreateComp("MoveTile");
		TweenSequence ts = mCurrentComp.AddSequence(MovingTile, AniShrinkTiles, 0.75f);
		ts.AddClip(Tween.MoveTo(new Vector3(0.0f, -75.0f * mScale, 0.0f), 0.6f, EaseType.EaseInOutQuad, 0.0f));
		mCurrentComp.Play();
	}

	public void AniShrinkTiles()
	{
		mCurrentComp = Tween.CreateComp("ShrinkTiles");	

		TweenSequence ts = mCurrentComp.AddSequence(MovingTile, null, 0.0f);
		TweenSequence ts1 = mCurrentComp.AddSequence(NormalTile, null, 0.0f);
		TweenSequence ts2 = mCurrentComp.AddSequence(LetterTile, null, 0.0f);
		// Play is passed only to LetterCollected's sequence, so the loop restarts from this
		// sequence and not from the tile shrinks.
		TweenSequence ts3 = mCurrentComp.AddSequence(LetterCollected, Play, 0.4f);

		ts.AddClip(Tween.ScaleTo(Vector3.zero, 0.5f, EaseType.EaseInBack));
		ts1.AddClip(Tween.ScaleTo(Vector3.zero, 0.5f, EaseType.EaseInBack));
		ts2.AddClip(Tween.ScaleTo(Vector3.zero, 0.5f, EaseType.EaseInBack));

		ts3.AddClip(Tween.ScaleTo(Vector3.one, 0.75f, EaseType.EaseOutElastic));
		ts3.AddClip(Tween.ScaleTo(Vector3.zero, 0.55f, EaseType.EaseInBack, 0.25f));
		// Scaling from zero to zero changes nothing visible; it holds LetterCollected hidden for a
		// second before Play restarts the cycle.
		ts3.AddClip(Tween.ScaleTo(Vector3.zero, 1.0f, EaseType.Linear));

		mCurrentComp.Play();
	}
}
