/*
 * Loops a vine tutorial. Two vine skeletons play "appear" and MovingTile slides left. The vines
 * then play "disappear" while MovingTile shrinks and TopTile drops, and the TopTile sequence hands
 * control back to Play. The vines are created once, on the first Play, together with the recorded
 * tile positions and scales that each Play restores. mCurrentComp holds only the current stage, so
 * Stop halts that stage and leaves the skeleton animations as they are.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TIA_VineTutorialController : TutorialImageModuleController
{
	public GameObject MovingTile;
	public GameObject TopTile;
	public GameObject BottomTile;
	
	public Transform VineSocketTop;
	public Transform VineSocketBottom;

	private GameObject mVineTop;
	private GameObject mVineBottom;
	private SkeletonAnimation mVineSkelTop;
	private SkeletonAnimation mVineSkelBot;
	
	private bool mSetScales = false;
	private TweenComp mCurrentComp;
				
	private Dictionary<RectTransform, Vector2> mPositions = new Dictionary<RectTransform, Vector2>();
	private Dictionary<RectTransform, Vector2> mScales = new Dictionary<RectTransform, Vector2>();

	public void SetInitialValues()
	{
		mSetScales = true;
		
		List<RectTransform> rects = new List<RectTransform>();
		rects.Add(MovingTile.GetComponent<RectTransform>());
		rects.Add(TopTile.GetComponent<RectTransform>());
		rects.Add(BottomTile.GetComponent<RectTransform>());

		// Both vines come from one prefab loaded from Resources; SetInitialValues runs only once,
		// guarded by mSetScales, so they are not created again.
		GameObject prefab = Resources.Load<GameObject>("spine/prefabs/Vines_Spine");
		mVineTop = Instantiate(prefab);
		// Passing false keeps the prefab's local position, rotation and scale relative to the
		// socket rather than its world placement.
		mVineTop.transform.SetParent(VineSocketTop.transform, false);
		mVineTop.layer = 12;
		mVineSkelTop = mVineTop.GetComponentInChildren<SkeletonAnimation>();
		mVineSkelTop.gameObject.layer = 12;
		// Vines stay hidden until Play activates them.
		mVineTop.SetActive(false);

		mVineBottom = Instantiate(prefab);
		mVineBottom.transform.SetParent(VineSocketBottom.transform, false);
		mVineBottom.layer = 12;
		mVineSkelBot = mVineBottom.GetComponentInChildren<SkeletonAnimation>();
		mVineSkelBot.gameObject.layer = 12;
		mVineBottom.SetActive(false);
		
		for (int i = 0; i < rects.Count; i++)
		{
			mPositions.Add(rects[i], rects[i].anchoredPosition);
			mScales.Add(rects[i], rects[i].localScale);
		}
	}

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
		
		mVineTop.SetActive(true);
		// Clearing the tracks and resetting the skeleton before setting "appear" on track 0,
		// without looping, makes each cycle start the animation from its beginning.
		mVineSkelTop.state.ClearTracks();
		mVineSkelTop.Reset();
		mVineSkelTop.state.SetAnimation(0, "appear", false);
		
		mVineBottom.SetActive(true);
		mVineSkelBot.state.ClearTracks();
		mVineSkelBot.Reset();
		mVineSkelBot.state.SetAnimation(0, "appear", false);
		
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

	public void AniMoveTile()
	{
		mCurrentComp = Tween.CreateComp("MoveTile");
		TweenSequence ts = mCurrentComp.AddSequence(MovingTile, AniShrinkTiles, 1.2f);
		// The slide is horizontal, unlike the other tile tutorials; with mScale 1.5 the target is
		// (-112.5, 0, 0).
		ts.AddClip(Tween.MoveTo(new Vector3(-75.0f * mScale, 0.0f, 0.0f), 0.6f, EaseType.EaseInOutQuad, 0));
		mCurrentComp.Play();
	}

	public void AniShrinkTiles()
	{
		mVineSkelTop.state.ClearTracks();
		mVineSkelTop.state.SetAnimation(0, "disappear", false);
		
		mVineSkelBot.state.ClearTracks();
		mVineSkelBot.state.SetAnimation(0, "disappear", false);

		mCurrentComp = Tween.CreateComp("ShrinkTiles");

		mCurrentComp.AddSequence(MovingTile, null, 0.0f).AddClip(Tween.ScaleTo(Vector3.zero, 0.4f, EaseType.EaseInBack));

		TweenSequence ts1 = mCurrentComp.AddSequence(TopTile, Play, 0.20f);
		ts1.AddClip(Tween.MoveTo(new Vector3(0.0f, -75.0f * mScale, 0.0f), 0.4f, EaseType.EaseInQuad));
		// The zero-length scale follows the drop, so Play, which restores TopTile's position, runs
		// only after this clip.
		ts1.AddClip(Tween.ScaleTo(Vector3.one, 0.0f, EaseType.Linear, 1.5f));

		mCurrentComp.Play();
	}
}
