/*
 * Loops a T-shape tutorial. The outline fades in and MovingTile drops. The tiles then shrink as
 * the outline fades, light flashes pop and spin, and LineClear is enlarged and reset before Play
 * starts the cycle again. Each stage creates a new TweenComp and passes the next stage to its
 * sequence, so control runs Play, then AniMoveTile, then AniShrinkTiles, then Play. Saved
 * positions and scales, plus LineClear's starting scale, are restored at the start of every cycle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TIA_TShapeTutorialController : TutorialImageModuleController
{
	public GameObject MovingTile;
	public List<GameObject> NormalTiles;
	public List<GameObject> LightFlash;
	public GameObject LineClear;
	
	private bool mSetScales = false;
	private TweenComp mCurrentComp;

	private Vector3 mFlowerScale;

	private Dictionary<RectTransform, Vector2> mPositions = new Dictionary<RectTransform, Vector2>();
	private Dictionary<RectTransform, Vector2> mScales = new Dictionary<RectTransform, Vector2>();

	public Image Outline;

	/// <summary>
	/// Set by Stop and never cleared here, so once stopped this controller ignores every later
	/// Play, including the one the running chain would call.
	/// </summary>
	private bool mStopped;

	public override void Play()
	{
		if (mStopped)
		{
			return;
		}
		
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
		
		// LineClear is scaled to 60 and 80 during a cycle, so its recorded scale is put back here.
		LineClear.transform.localScale = mFlowerScale;

		mCurrentComp = Tween.CreateComp("FadeOutline");
		mCurrentComp.AddSequence(gameObject, AniMoveTile, 0.4f).AddClip(Tween.OnUpdate(FadeInOutline, 0.3f));
		mCurrentComp.Play();
	}
	
	public override void Stop()
	{
		Logger.Log("Stop Template Animation...");		
		mStopped = true;
		if (mCurrentComp != null)
		{
			mCurrentComp.Stop();
		}
	}
	
	public void SetInitialValues()
	{
		mSetScales = true;

		mFlowerScale = LineClear.transform.localScale;
		
		List<RectTransform> rects = new List<RectTransform>();
		rects.Add(MovingTile.GetComponent<RectTransform>());
		for (int i = 0; i < NormalTiles.Count; i++)
		{
			rects.Add(NormalTiles[i].GetComponent<RectTransform>());
		}
		for (int i = 0; i < LightFlash.Count; i++)
		{
			rects.Add(LightFlash[i].GetComponent<RectTransform>());
		}
		
		for (int i = 0; i < rects.Count; i++)
		{
			mPositions.Add(rects[i], rects[i].anchoredPosition);
			mScales.Add(rects[i], rects[i].localScale);
		}

		// Starts the outline fully transparent so the first fade-in begins from alpha 0.
		FadeInOutline(0.0f);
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
		for (int i = 0; i < NormalTiles.Count; i++)
		{
			mCurrentComp.AddSequence(NormalTiles[i], null, 0.0f).AddClip(Tween.ScaleTo(Vector3.zero, 0.4f, EaseType.EaseInBack));
		}
		mCurrentComp.AddSequence(MovingTile, null, 0.0f).AddClip(Tween.ScaleTo(Vector3.zero, 0.4f, EaseType.EaseInBack));

		mCurrentComp.AddSequence(gameObject, null, 0).AddClip(Tween.OnUpdate(FadeOutOutline, 0.3f));

		for (int i = 0; i < LightFlash.Count; i++)
		{
			TweenSequence ts = mCurrentComp.AddSequence(LightFlash[i], null, 0.2f);
			ts.AddClip(Tween.ScaleTo(Vector3.one, 0.1f, EaseType.EaseOutQuad));
			ts.AddClip(Tween.ScaleTo(Vector3.zero, 0.1f, EaseType.EaseInQuad, 0.1f));

			Vector3 ev = LightFlash[i].transform.eulerAngles;
			// Index 0 keeps its angle, index 1 turns 180 degrees and later flashes turn -90; a
			// flash at z 30 with index 1 ends at 210.
			float rotation = i == 0 ? 0.0f : i == 1 ? 180.0f : -90.0f;
			mCurrentComp.AddSequence(LightFlash[i], null, 0.2f).AddClip(Tween.RotateTo(new Vector3(ev.x, ev.y, ev.z + rotation), 0.3f));
		}

		mCurrentComp.AddSequence(LineClear, ResetFlower, 0.3f).AddClip(Tween.ScaleTo(Vector3.one * 60.0f, 0.0f));

		// This sequence, given the 2.30 value, is the one that hands control back to Play and so
		// closes the loop.
		TweenSequence ts1 = mCurrentComp.AddSequence(LineClear, Play, 2.30f);
		ts1.AddClip(Tween.ScaleTo(Vector3.one * 80.0f, 0.0f));
		mCurrentComp.Play();
	}

	public void ResetFlower()
	{
		SkeletonAnimation anim = LineClear.GetComponentInChildren<SkeletonAnimation>();
		// Setting "disappear" first makes the "appear" assignment always a change of name.
		anim.AnimationName = "disappear";
		anim.AnimationName = "appear";
	}

	public void FadeInOutline(float f)
	{
		Outline.color = new Color(1.0f, 1.0f, 1.0f, f);
	}

	public void FadeOutOutline(float f)
	{
		// With f at 0.25 the outline alpha is 0.75.
		Outline.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - f);
	}
}
