/*
 * Loops a five-tile drag tutorial as a chain of tween stages. Play resets the tiles and hides the
 * hand, then hands off to Press, which shows the hand and lights the first tile. StartDrag then
 * moves the hand along a three-leg path while lighting tiles 1 to 4, and Release shrinks every
 * tile and calls Play again. Each stage builds a new TweenComp, stores it in mCurrentComp and
 * passes the next stage as a sequence callback. SetInitialValues runs once, on the first Play, and
 * records the layout that every later loop is restored to.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class TIA_DragTutorialController : TutorialImageModuleController
{
	public List<GameObject> Tiles;
	public GameObject LetterCollected;

	public GameObject Hand;
	private SkeletonAnimation mHandAnim;
	/// <summary>
	/// Guards SetInitialValues so its Dictionary.Add calls run only once; a second run would throw
	/// on keys already present.
	/// </summary>
	private bool mSetScales = false;
	/// <summary>
	/// Holds only the latest stage's comp, since each stage replaces it, so Play and Stop halt
	/// whichever stage is running now.
	/// </summary>
	private TweenComp mCurrentComp;

    /// <summary>
    /// World position of the hand, captured before its first move, so each loop starts the hand
    /// from the same spot.
    /// </summary>
    private Vector3 mHandStart;

    Dictionary<RectTransform, Vector2> mPositions = new Dictionary<RectTransform, Vector2>();
	Dictionary<RectTransform, Vector2> mScales = new Dictionary<RectTransform, Vector2>();

	/// <summary>
	/// Image of each tile, in the same order as Tiles; the Light methods address it by fixed
	/// indexes 0 to 4.
	/// </summary>
	private List<Image> mTileSR = new List<Image>();

	public override void Play()
	{
		if (!mSetScales)
		{
			// Must run before the reset loop below, which otherwise has no recorded values to
			// restore on the first call.
			SetInitialValues();
		}

		if (mCurrentComp != null)
		{
			mCurrentComp.Stop();
		}

		//RESET VALUES
		foreach (var r in mPositions.Keys)
		{
			// Restores what Release shrank to zero and anything that moved, using the values saved
			// by SetInitialValues.
			r.localScale = mScales[r];
			r.anchoredPosition = mPositions[r];
		}

        for (int i = 0; i < mTileSR.Count; i++)
        {
            // Dims every tile to 0.8 grey, the value each Light callback starts from at f = 0.
            mTileSR[i].color = new Color(0.8f, 0.8f, 0.8f);
        }

        //SET THE HAND INVISIBLE AT THE BEGINNING
        Hand.SetActive(false);
        Hand.transform.position = mHandStart;
		mCurrentComp = Tween.CreateComp("PlayHand");
		// A zero-duration scale to one, so this sequence mostly serves to call Press.
		mCurrentComp.AddSequence(gameObject, Press, 0.5f).AddClip(Tween.ScaleTo(Vector3.one, 0, EaseType.Linear, 0.0f));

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

	/// <summary>
	/// Reads the hand's start position, its Spine animation, and each tile's RectTransform and
	/// Image, so every entry in Tiles must carry both components.
	/// </summary>
	public void SetInitialValues()
	{
        mHandStart = Hand.transform.position;
        mHandAnim = Hand.GetComponentInChildren<SkeletonAnimation>();

		//Get Default Positions of All Tile GameObjects
		mSetScales = true;
		List<RectTransform> trans = new List<RectTransform>();
		for ( int i = 0; i < Tiles.Count; i++ )
		{
			trans.Add(Tiles[i].GetComponent<RectTransform>());

			mTileSR.Add(Tiles[i].GetComponent<Image>());
		}
		
		for ( int i = 0; i < trans.Count; i++ )
		{
			mPositions.Add(trans[i], trans[i].anchoredPosition);
			mScales.Add(trans[i], trans[i].localScale);
		}
    }

	public void Press()
	{
		mCurrentComp = Tween.CreateComp("HandPress");
		Hand.SetActive(true);
	

        // Switches the hand's Spine animation to press when this first sequence fires.
        mCurrentComp.AddSequence(gameObject, () =>
        {
            mHandAnim.AnimationName = "press";
        }, 0.5f).AddClip(Tween.ScaleTo(Vector3.one, 0, EaseType.Linear, 0.0f));

		mCurrentComp.AddSequence(gameObject, StartDrag, 1.0f).AddClip(Tween.ScaleTo(Vector3.one, 0, EaseType.Linear, 0.0f));
        
        // Tiles[0] is scaled to one and lit from 0.8 to full white over 0.2 s; Tiles needs at
        // least five entries because later stages index up to 4.
        mCurrentComp.AddSequence(Tiles[0], null, 0.0f).AddClip(Tween.ScaleTo(Vector3.one, 0.2f, EaseType.EaseInOutQuad, 0.5f));
        mCurrentComp.AddSequence(Tiles[0], null, 0.0f).AddClip(Tween.OnUpdate(Light1, 0.2f, EaseType.Linear, 0.5f));
		
		mCurrentComp.Play();
	}

    public void StartDrag()
    {
        mCurrentComp = Tween.CreateComp("MoveHand");
        var seq = mCurrentComp.AddSequence(Hand, Release, 0.0f);
		// The hand makes three moves of (160,0), (0,-80) and (80,0), each multiplied by the
		// inherited mScale; Release is this sequence's callback.
		seq.AddClip(Tween.MoveTo(new Vector3(160, 0, 0) * mScale, 0.75f, EaseType.EaseInOutQuad, 0.0f, true));
		seq.AddClip(Tween.MoveTo(new Vector3(0, -80, 0) * mScale, 0.75f, EaseType.EaseInOutQuad, 0.0f, true));
		seq.AddClip(Tween.MoveTo(new Vector3(80, 0, 0) * mScale, 0.75f, EaseType.EaseInOutQuad, 0.0f, true));

        // The remaining tiles light with delays of 0.3, 0.55, 1.2 and 2.0 s, counted from the
        // start of this stage.
        mCurrentComp.AddSequence(Tiles[1], null, 0.0f).AddClip(Tween.ScaleTo(Vector3.one, 0.2f, EaseType.EaseInOutQuad, 0.3f));
        mCurrentComp.AddSequence(Tiles[1], null, 0.0f).AddClip(Tween.OnUpdate(Light2, 0.2f, EaseType.Linear, 0.3f));

        mCurrentComp.AddSequence(Tiles[2], null, 0.0f).AddClip(Tween.ScaleTo(Vector3.one, 0.2f, EaseType.EaseInOutQuad, 0.55f));
        mCurrentComp.AddSequence(Tiles[2], null, 0.0f).AddClip(Tween.OnUpdate(Light3, 0.2f, EaseType.Linear, 0.55f));

        mCurrentComp.AddSequence(Tiles[3], null, 0.0f).AddClip(Tween.ScaleTo(Vector3.one, 0.2f, EaseType.EaseInOutQuad, 1.2f));
        mCurrentComp.AddSequence(Tiles[3], null, 0.0f).AddClip(Tween.OnUpdate(Light4, 0.2f, EaseType.Linear, 1.2f));

        mCurrentComp.AddSequence(Tiles[4], null, 0.0f).AddClip(Tween.ScaleTo(Vector3.one, 0.2f, EaseType.EaseInOutQuad, 2.0f));
        mCurrentComp.AddSequence(Tiles[4], null, 0.0f).AddClip(Tween.OnUpdate(Light5, 0.2f, EaseType.Linear, 2.0f));

        mCurrentComp.Play();
    }

	/// <summary>
	/// Sets the release animation, shrinks every tile with a back ease, then after 1.5 s hides the
	/// hand and restarts the loop through Play.
	/// </summary>
	public void Release()
	{
        mHandAnim.AnimationName = "release";
        mCurrentComp = Tween.CreateComp("HandRelease");

		for (int i = 0; i < Tiles.Count; i++ )
		{
			mCurrentComp.AddSequence(Tiles[i], null, 0.0f).AddClip(Tween.ScaleTo(Vector3.zero, 0.5f, EaseType.EaseInBack, 0.1f));
		}

		// This callback and the Play restart below use the same 1.5 s delay.
		mCurrentComp.AddSequence(gameObject, () =>
        {
            Hand.SetActive(false);
        }, 1.5f).AddClip(Tween.ScaleTo(Vector3.one, 0, EaseType.Linear, 0.0f));
        
		mCurrentComp.AddSequence(gameObject, Play, 1.5f).AddClip(Tween.ScaleTo(Vector3.one, 0, EaseType.Linear, 0.0f));

        mCurrentComp.Play();
    }

    public void Light1(float f)
    {
        // Maps f to a grey level: f = 0 gives (4 + 0) * 0.2 = 0.8, matching the dimmed start, and
        // f = 1 gives 1.0, full white.
        float newVal = (4.0f + f) * 0.2f;
        mTileSR[0].color = new Color(newVal, newVal, newVal);
    }

   	public void Light2(float f)
    {
        float newVal = (4.0f + f) * 0.2f;
        mTileSR[1].color = new Color(newVal, newVal, newVal);
    }

   	public void Light3(float f)
    {
        float newVal = (4.0f + f) * 0.2f;
        mTileSR[2].color = new Color(newVal, newVal, newVal);
    }

   	public void Light4(float f)
    {
        float newVal = (4.0f + f) * 0.2f;
        mTileSR[3].color = new Color(newVal, newVal, newVal);
    }

   	public void Light5(float f)
    {
        float newVal = (4.0f + f) * 0.2f;
        mTileSR[4].color = new Color(newVal, newVal, newVal);
    }
}
