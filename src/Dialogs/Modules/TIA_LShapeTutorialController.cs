/*
 * Loops a tutorial animation in which one tile slides right, then it and the other tiles shrink
 * away while flash sprites pop and spin and a line-clear effect appears. Play fades the outline in
 * and chains to AniMoveTile, which chains to AniShrinkTiles, which schedules ResetFlower and then
 * Play again, so the loop runs until Stop. Each stage replaces mCurrentComp with its own comp.
 * Once Stop sets mStopped, every later Play call, including the one the loop schedules, returns at
 * once.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class TIA_LShapeTutorialController : TutorialImageModuleController
{
	public GameObject MovingTile;
	public List<GameObject> NormalTiles;
	public List<GameObject> LightFlash;
    public GameObject LineClear;

    private bool mSetScales = false;

    private TweenComp mCurrentComp;

	Dictionary<RectTransform, Vector2> mPositions = new Dictionary<RectTransform, Vector2>();
	Dictionary<RectTransform, Vector2> mScales = new Dictionary<RectTransform, Vector2>();

	public Image Outline;
	/// <summary>
	/// Set by Stop and never cleared here, so a stopped controller does not restart.
	/// </summary>
	bool mStopped = false;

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

		//RESET VALUES
		foreach (var r in mPositions.Keys)
		{
			r.localScale = mScales[r];
			r.anchoredPosition = mPositions[r];
		}

        // LineClear is not among the recorded transforms, so its scale is hidden here directly.
        LineClear.transform.localScale = Vector3.zero;

        mCurrentComp = Tween.CreateComp("FadeOutline");
        // The outline alpha rises over 0.3 s through FadeInOutline before AniMoveTile runs.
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
		//Get Default Positions of All Tile GameObjects
		mSetScales = true;
		List<RectTransform> trans = new List<RectTransform>();
		// MovingTile, NormalTiles and LightFlash are recorded; Play restores their scale and
		// anchored position, but not their rotation.
		trans.Add(MovingTile.GetComponent<RectTransform>());
		for ( int i = 0; i < NormalTiles.Count; i++ )
		{
			trans.Add(NormalTiles[i].GetComponent<RectTransform>());
		}
        for (int i = 0; i < LightFlash.Count; i++)
        {
            trans.Add(LightFlash[i].GetComponent<RectTransform>());
        }

		for ( int i = 0; i < trans.Count; i++ )
		{
			mPositions.Add(trans[i], trans[i].anchoredPosition);
			mScales.Add(trans[i], trans[i].localScale);
		}

		// Starts the outline fully transparent, since FadeInOutline(0) sets alpha 0.
		FadeInOutline(0);
    }

    public void AniMoveTile()
    {
        mCurrentComp = Tween.CreateComp("MoveTile");
        var seq = mCurrentComp.AddSequence(MovingTile, AniShrinkTiles, 0.75f);
        // Moves the tile 75 units right, times the inherited mScale, and then AniShrinkTiles runs
        // as the callback.
        seq.AddClip(Tween.MoveTo(new Vector3(75, 0, 0) * mScale, 0.6f, EaseType.EaseInOutQuad, 0.0f, true));
		
        mCurrentComp.Play();
    }

    public void AniShrinkTiles()
    {
        mCurrentComp = Tween.CreateComp("ShrinkTiles");
        
        for (int i = 0; i < NormalTiles.Count; i++)
        {
            mCurrentComp.AddSequence(NormalTiles[i], null, 0.0f).AddClip(Tween.ScaleTo(Vector3.zero, 0.4f, EaseType.EaseInBack, 0.0f));
        }
        mCurrentComp.AddSequence(MovingTile, null, 0.0f).AddClip(Tween.ScaleTo(Vector3.zero, 0.4f, EaseType.EaseInBack, 0.0f));
        mCurrentComp.AddSequence(gameObject, null, 0.0f).AddClip(Tween.OnUpdate(FadeOutOutline, 0.3f));

         for (int i = 0; i < LightFlash.Count; i++)
        {
            var seq = mCurrentComp.AddSequence(LightFlash[i], null, 0.2f);
            seq.AddClip(Tween.ScaleTo(Vector3.one, 0.1f, EaseType.EaseOutQuad, 0.0f));
            seq.AddClip(Tween.ScaleTo(Vector3.zero, 0.1f, EaseType.EaseInQuad, 0.1f));

            var eu = LightFlash[i].transform.eulerAngles;
            // Flash 0 keeps its angle, flash 1 turns by 180 and every later flash by -90; the
            // target is built from the angle read now, so the turns add up across loops.
            float appendRot = i == 0 ? 0 : i == 1 ? 180 : -90;
            mCurrentComp.AddSequence(LightFlash[i], null, 0.2f).AddClip(Tween.RotateTo(new Vector3(eu.x, eu.y, eu.z + appendRot), 0.3f, EaseType.Linear, 0));
        }
        
        var seq2 =mCurrentComp.AddSequence(LineClear, ResetFlower, 0.3f);
        seq2.AddClip(Tween.ScaleTo(Vector3.one, 0, EaseType.Linear, 0.0f));
        // Play is scheduled 2.3 s in, well after the 0.3 s ResetFlower step, and this sequence
        // sets LineClear's scale back to zero.
        var seq3 = mCurrentComp.AddSequence(LineClear, Play, 2.3f);
        seq3.AddClip(Tween.ScaleTo(Vector3.zero, 0, EaseType.Linear, 0.0f));
        mCurrentComp.Play();
    }

    public void ResetFlower()
    {
        SkeletonAnimation anim = LineClear.GetComponentInChildren<SkeletonAnimation>();
        // Setting idle first makes the next assignment a change of name, so appear starts over on
        // each loop even though the same name was set last time.
        anim.AnimationName = "idle";
        anim.AnimationName = "appear";

    }

	public void FadeInOutline(float f)
	{
        Outline.color = new Color(1, 1, 1, f);
	}

    public void FadeOutOutline(float f)
    {
        // Inverse of FadeInOutline: f = 0 gives alpha 1, and f = 1 gives alpha 0.
        Outline.color = new Color(1, 1, 1, 1 - f);
		
    }
}
