/*
 * Loops a tutorial animation. The outline fades in and MovingTile drops. The tiles then shrink
 * while light flashes pop and spin, the outline fades out and the butterfly is enlarged and reset.
 * Each stage builds a new TweenComp and passes the next stage's method to its sequence, so control
 * runs Play, then AniMoveTile, then AniShrinkTiles, then Play again. Positions and scales recorded
 * on the first Play are restored at the start of every cycle, and mCurrentComp holds only the
 * latest stage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TIA_Match5TutorialController : TutorialImageModuleController
{
	public GameObject MovingTile;
	public List<GameObject> NormalTiles;
	public List<GameObject> LightFlash;
	public GameObject Butterfly;
	
	private bool mSetScales = false;
	private TweenComp mCurrentComp;

	private Vector3 mButterflyScale;

	private Dictionary<RectTransform, Vector2> mPositions = new Dictionary<RectTransform, Vector2>();
	private Dictionary<RectTransform, Vector2> mScales = new Dictionary<RectTransform, Vector2>();

	public Image Outline;

	public override void Play()
	{
		if (!mSetScales)
		{
			SetInitialValues();
		}
		
		// Any stage still running is stopped before the layout is reset underneath it.
		if (mCurrentComp != null)
		{
			mCurrentComp.Stop();
		}
		
		// Only x and y of each saved scale are kept, so restoring writes z as 0.
		foreach (RectTransform rt in mPositions.Keys)
		{
			rt.localScale = mScales[rt];
			rt.anchoredPosition = mPositions[rt];
		}
		
		Butterfly.transform.localScale = mButterflyScale;
		
		mCurrentComp = Tween.CreateComp("FadeOutline");
		mCurrentComp.AddSequence(gameObject, AniMoveTile, 0.4f).AddClip(Tween.OnUpdate(FadeIn, 0.3f, EaseType.EaseInOutQuad, 0.0f));
		mCurrentComp.Play();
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

		mButterflyScale = Butterfly.transform.localScale;
		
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
			// Add throws if the same RectTransform appears twice across MovingTile, NormalTiles
			// and LightFlash.
			mPositions.Add(rects[i], rects[i].anchoredPosition);
			mScales.Add(rects[i], rects[i].localScale);
		}

		Outline.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	}

	public void AniMoveTile()
	{
		mCurrentComp = Tween.CreateComp("MoveTile");
		TweenSequence ts = mCurrentComp.AddSequence(MovingTile, AniShrinkTiles, 0.3f);
		// The move target scales with the UI scale from the base class; with mScale 2 it is (0,
		// -150, 0).
		ts.AddClip(Tween.MoveTo(new Vector3(0.0f, -75.0f * mScale, 0.0f), 0.6f, EaseType.EaseInOutQuad, 0.0f));
		mCurrentComp.Play();
	}

	public void FadeIn(float f)
	{
		Outline.color = new Color(1.0f, 1.0f, 1.0f, f);
	}

	public void FadeOut(float f)
	{
		Outline.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - f);
	}

	public void AniShrinkTiles()
	{
		mCurrentComp = Tween.CreateComp("ShrinkTiles");

		for (int i = 0; i < NormalTiles.Count; i++)
		{
			mCurrentComp.AddSequence(NormalTiles[i], null, 0.0f).AddClip(Tween.ScaleTo(Vector3.zero, 0.4f, EaseType.EaseInBack));
		}

		mCurrentComp.AddSequence(MovingTile, null, 0.0f).AddClip(Tween.ScaleTo(Vector3.zero, 0.4f, EaseType.EaseInBack));

		for (int i = 0; i < LightFlash.Count; i++)
		{
			TweenSequence ts = mCurrentComp.AddSequence(LightFlash[i], null, 0.2f);
			ts.AddClip(Tween.ScaleTo(Vector3.one, 0.1f, EaseType.EaseOutQuad));
			ts.AddClip(Tween.ScaleTo(Vector3.zero, 0.1f, EaseType.EaseInQuad, 0.1f));

			Vector3 ev = LightFlash[i].transform.eulerAngles;
			// Index 0 keeps its angle, index 1 turns 180 degrees and every later flash turns -90;
			// a flash at z 30 with index 2 ends at -60.
			float rotation = i == 0 ? 0.0f : i == 1 ? 180.0f : -90.0f;
			mCurrentComp.AddSequence(LightFlash[i], null, 0.2f).AddClip(Tween.RotateTo(new Vector3(ev.x, ev.y, ev.z + rotation), 0.3f));
		}

		mCurrentComp.AddSequence(gameObject, null, 0).AddClip(Tween.OnUpdate(FadeOut, 0.3f, EaseType.EaseInOutQuad, 0.0f));

		TweenSequence ts1 = mCurrentComp.AddSequence(Butterfly, ResetButterfly, 0.3f);
		ts1.AddClip(Tween.ScaleTo(Vector3.one * 60.0f, 0.0f));

		// This zero-length scale on the controller itself makes no visible change; its sequence
		// exists to pass Play as the next step, which loops the tutorial.
		TweenSequence ts2 = mCurrentComp.AddSequence(gameObject, Play, 2.30f);
		ts2.AddClip(Tween.ScaleTo(Vector3.one, 0.0f));
		mCurrentComp.Play();
	}

	public void ResetButterfly()
	{
		SkeletonAnimation anim = Butterfly.GetComponentInChildren<SkeletonAnimation>();
		// Switching to "fly" first makes the "idle" assignment always a change of name.
		anim.AnimationName = "fly";
		anim.AnimationName = "idle";
	}
}
