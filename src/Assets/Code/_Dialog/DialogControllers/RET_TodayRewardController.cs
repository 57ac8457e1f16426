/*
 * Plays the reveal for today's daily-login reward. Setup reads today's reward and present name,
 * loads that present's spine animation (falling back to a static image), offsets the container per
 * present, and parents three particle effects under it. CreateRewards builds the reward modules
 * once and stacks them small at the present. PlayDisplayReward bursts the present, and MoveRewards
 * tweens each module out to its FinalDestination. The Skip and Quick methods kill whatever tween
 * comp is running and snap to the end state. If a reward video is available and uncapped, an
 * extra-reward ad dialog is shown three seconds after playback starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class RET_TodayRewardController : DialogController 
{
	public Text DayNumber;

	public GameObject SpineContainer;
	public Image PresentImage;
	public Image PresentGlow;

	public GameObject ExplosionEffect;

	public Button WatchVideo;

	/// <summary>
	/// Filled by Setup. CreateRewards calls Setup again if this is still null.
	/// </summary>
	private RetentionReward mReward;
	/// <summary>
	/// Holds whichever tween comp is running (gift appearance or reward flight), so the Skip and
	/// Quick methods can kill it before snapping to the end state.
	/// </summary>
	private TweenComp mOpenComp;

	private SpineAnim mSpineAnim;
	/// <summary>
	/// Vertical offset looked up per present name. It places SpineContainer and is also the start
	/// height of every reward module.
	/// </summary>
	private float mPresentOffset;

	private ParticleSystem mBuildUp;
	private ParticleSystem mExplode;
	private ParticleSystem mPresentShrapnel;

	/// <summary>
	/// Reward modules for the current reward. A non-empty list is what stops CreateRewards from
	/// building them twice.
	/// </summary>
	private List<RCRUIController> mRCRUIs = new List<RCRUIController> ();

	private string mPresentName;

	/// <summary>
	/// Cue handle from the first sound in PlayDisplayReward, kept so SkipToDisplayRewardWithBurst
	/// can stop it.
	/// </summary>
	private int mSwellSFX;
	private int mPopSFX;


	public override bool Initialize(string name) 
	{
		base.Initialize (name);
		Setup ();
		return true;
	}

	public void Setup()
	{		
		mReward = DailyLoginManager.Instance.GetTodaysReward ();
		// The day shown is TotalDays + 1, so with TotalDays of 4 the label reads the localized day
		// word followed by " 5".
		DayNumber.text = CSVManager.Get("GameText","ui_day",CSVManager.Language).ToUpper()+" "+(DailyLoginManager.Instance.Details.TotalDays + 1);

		mPresentName = DailyLoginManager.Instance.GetTodaysRewardName ();

		if (string.IsNullOrEmpty (mPresentName)) 
		{
			//Something might have happened to the retention CSV. In that case... At least give them something...
			Logger.Log ("Correct Present name could not be found. Using 'Tiny' present.", Logger.Level.WARNING);
			mPresentName = DailyLoginManager.Instance.GetDefaultRewardName ();
		}

		//image is for sure not null at this point. If the spine doesnt exist we need to use image instead. 
		mSpineAnim = SpineAnimManager.Instance.GetSpineAnim("PresentSpine_"+ mPresentName , SpineContainer.transform, false);

		if (mSpineAnim != null) 
		{
			//Start with this bad boy turned off.
			mSpineAnim.GameObj.SetActive (false);
		} 
		else 
		{
			Logger.Log ("Warning! Spine Animation for " + mPresentName + " is null!!", Logger.Level.WARNING, LogTag.AssetBundles);
		}

		//Image doesn't have to worry about none existing. There is a fallback sprite.
		PresentImage.sprite = ResourceManager.GetSprite ("Present_" + mPresentName);
		mPresentOffset = DailyLoginManager.Instance.GetRewardOffset (mPresentName);

		SpineContainer.transform.localPosition = new Vector3 (0, mPresentOffset, 0);

		List<GameObject> wings = new List<GameObject>();

		wings.Add (ResourceManager.Create ("RetEffect_BuildUp"));
		wings.Add (ResourceManager.Create ("RetEffect_Explode"));
		// The order matters, because indexes 0, 1 and 2 are read back below as build-up, explode
		// and shrapnel. The third prefab is chosen by present name.
		wings.Add (ResourceManager.Create ("RetEffect_" + mPresentName));
		for (int i = 0; i < wings.Count; i++) 
		{
			wings [i].transform.SetParent (SpineContainer.transform);
			wings [i].transform.localPosition = Vector3.zero;

			// Explode and shrapnel keep unit scale, while only the build-up effect is multiplied
			// by the dialog UI scale.
			if (i == 1 || i == 2) { 
				wings [i].transform.localScale = Vector3.one;
			} else {
				wings [i].transform.localScale = Vector3.one * DialogManager.Instance.UIScale;
			}
		}

		mBuildUp = wings[0].GetComponent<ParticleSystem>();
		mExplode = wings[1].GetComponent<ParticleSystem>();
		mPresentShrapnel = wings[2].GetComponent<ParticleSystem>();
	}

	public override void Terminate()
	{
		base.Terminate ();
	}

	public override void Enter()
	{
		base.Enter ();
		Entered ();
	}

	public override void Exit(bool terminate)
	{
		base.Exit (terminate);
		Exited ();
	}

	public void SetData(RetentionReward reward)
	{

	}


	public void CreateRewards()
	{
		if (mRCRUIs.Count > 0)
			return;

		if (mReward == null) 
		{
			Setup ();
		}

		//goodies
		float height = gameObject.GetComponent<RectTransform> ().sizeDelta.y;

		switch (mReward.Goodies.Count)
		{
		// FinalDestination is only stored here. Modules are not moved to it until MoveRewards or
		// SkipToDisplayReward runs.
		case 1:
			RCRUIController rcru0 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, gameObject);
			rcru0.SetData(mReward.Goodies[0], true);
			rcru0.FinalDestination = new UnityEngine.Vector2(0, -30.0f);
			mRCRUIs.Add (rcru0);
			break;
		case 2:
			RCRUIController rcru1 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, gameObject);
			rcru1.SetData(mReward.Goodies[0], true);
			rcru1.FinalDestination = new UnityEngine.Vector2(-90.0f, -30.0f);
			mRCRUIs.Add (rcru1);
			RCRUIController rcru2 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, gameObject);
			rcru2.SetData(mReward.Goodies[1], true);
			rcru2.FinalDestination = new UnityEngine.Vector2(90.0f, -30.0f);
			mRCRUIs.Add (rcru2);
			break;
		case 3:			
			RCRUIController rcru3 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, gameObject);
			rcru3.SetData(mReward.Goodies[0], true);
			rcru3.FinalDestination = new UnityEngine.Vector2(-160.0f, -60.0f);
			mRCRUIs.Add (rcru3);
			RCRUIController rcru4 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, gameObject);
			rcru4.SetData(mReward.Goodies[1], true);
			rcru4.FinalDestination = new UnityEngine.Vector2(160.0f, -60.0f);
			mRCRUIs.Add (rcru4);
			RCRUIController rcru5 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, gameObject);
			rcru5.SetData(mReward.Goodies[2], true);
			rcru5.FinalDestination = new UnityEngine.Vector2(0.0f, 0.0f);
			mRCRUIs.Add (rcru5);
			break;
		default:
			Logger.Log("Warning! Unexpected number of Goodies in RetentionReward!", Logger.Level.WARNING, LogTag.Data);
			break;
		}

		// All modules start stacked at one point at half scale, and are moved to first sibling so
		// they draw behind the present.
		for (int i = 0; i < mRCRUIs.Count; ++i) {
			mRCRUIs [i].gameObject.transform.SetAsFirstSibling ();
			mRCRUIs [i].SetPosition (new Vector2 (0.0f, mPresentOffset - (height / 2.0f)));
			mRCRUIs [i].gameObject.transform.localScale = Vector3.one * (0.5f);
		}
	}

	/// <summary>
	/// Fires the burst effects and the pop sound, stopping the swell cue started by
	/// PlayDisplayReward, then snaps to the final layout.
	/// </summary>
	public void SkipToDisplayRewardWithBurst()
	{
		if (mExplode != null)
			mExplode.Play ();
		if (mPresentShrapnel != null)
			mPresentShrapnel.Play ();

		AudioManager.Instance.StopCue (mSwellSFX);
		AudioManager.Instance.PlayCue ("Audio/Cues/" + GameUtils.SecondRetSFXName (mPresentName));

		SkipToDisplayReward ();
	}

	public void SkipToDisplayReward()
	{
		if (mOpenComp != null)
			mOpenComp.Kill ();

		mBuildUp.gameObject.SetActive (false);

		if (mRCRUIs.Count == 0) 
		{
			CreateRewards ();
		}

		if (mSpineAnim != null)
			mSpineAnim.GameObj.SetActive (false);
		PresentImage.gameObject.SetActive (false);
		// FadeGlow(1) sets the glow alpha to 0, which matches where the glow tween in MoveRewards
		// ends.
		FadeGlow (1.0f);

		for (int i = 0; i < mRCRUIs.Count; ++i) {
			mRCRUIs [i].ShowGlory ();
			mRCRUIs [i].SetPosition(new Vector2(mRCRUIs[i].FinalDestination.x, mRCRUIs[i].FinalDestination.y));
			// 1.5 is the same resting scale that MoveRewards tweens each module down to.
			mRCRUIs [i].gameObject.transform.localScale = Vector3.one * (1.5f);
		}
	}

	/// <summary>
	/// MoveRewards animates only modules already in mRCRUIs, so CreateRewards should have run
	/// first. GiftAppear and GiftAppearQuick both do this.
	/// </summary>
	public void PlayDisplayReward(Action onComplete = null)
	{
		Analytics.Report.LogEvent ("daily_reward_impression");

		if (mSpineAnim != null) 
		{
			// The static image is hidden 0.1 s after the spine is switched on, not at the same
			// moment.
			Wait.For (0.1f, () => {
				PresentImage.gameObject.SetActive (false);
			});
			mSpineAnim.GameObj.SetActive (true);
		} 
		else 
		{
			mBuildUp.gameObject.transform.GetChild (0).gameObject.SetActive (false);
		}

		mBuildUp.Play ();
		mSwellSFX = AudioManager.Instance.PlayCue ("Audio/Cues/" + GameUtils.FirstRetSFXName (mPresentName));

		if (mSpineAnim != null) {
			mSpineAnim.PlayAnimation ("open", false, () => {
				mSpineAnim.GameObj.SetActive (false);
			});
			// With a spine, the burst is timed by the animation's "pop" event. Without one, it is
			// timed by a fixed 1.5 s wait.
			mSpineAnim.ActionOnEvent ("pop", () => {
				AudioManager.Instance.PlayCue ("Audio/Cues/" + GameUtils.SecondRetSFXName (mPresentName));
				mExplode.Play ();
				mPresentShrapnel.Play ();
				MoveRewards (onComplete);
			});
		} else {
			Wait.For (1.5f, () => {
				PresentImage.gameObject.SetActive (false);
				AudioManager.Instance.PlayCue ("Audio/Cues/" + GameUtils.SecondRetSFXName (mPresentName));
				mExplode.Play();
				mPresentShrapnel.Play();
				MoveRewards(onComplete);
			});
		}

		// Ad availability is checked once, at start, and the dialog is shown 3 s later whether or
		// not the burst has finished. Only the first goodie's ID is passed to it.
		if (AdPossible ()) 
		{		
			Wait.For (3.0f, () => {
				var dialog = DialogManager.Instance.Show<AnotherDailyRewardController>("AnotherDailyRewardVideoDialog");				
				if (dialog != null) {
					dialog.SetData (mPresentName, mReward.Goodies [0].ID);
				} else {
					Debug.LogError ("[TodayReward]: Unable to watch ad, dialog return null for AnotherDailyRewardVideo");
				}
			});
		}
	}

	private void MoveRewards(Action onComplete)
	{
		float duration = 1.0f;
		float rewardDelay = 0.0f;

		mOpenComp = Tween.CreateComp ("RetentionOpenGift");

		//We also need the container ot go back to normal color.
		mOpenComp.AddSequence (gameObject, delay:0.0f).AddClip (Tween.OnUpdate (FadeGlow, duration / 2, EaseType.EaseInOutQuad));

		//now give them their rewards!
		for (int i = 0; i < mRCRUIs.Count; i++) 
		{
			mRCRUIs [i].ShowGlory ();

			RectTransform rct = mRCRUIs [i].gameObject.GetComponent<RectTransform> ();
			Vector3 fin = mRCRUIs [i].FinalDestination;

			//scale to 2.f then back
			TweenSequence ts1 = mOpenComp.AddSequence (mRCRUIs [i].gameObject, i == 0 ? onComplete : null, rewardDelay);
			ts1.AddClip (Tween.ScaleTo (Vector3.one * 2.0f, 0.6f, EaseType.EaseOutQuad)); //scale up quad
			ts1.AddClip (Tween.ScaleTo (Vector3.one * (1.5f), 0.4f, EaseType.EaseInQuad)); //scale down quad

			//move up, then down to final destination
			TweenSequence ts2 = mOpenComp.AddSequence (mRCRUIs [i].gameObject, delay: rewardDelay);
			ts2.AddClip (Tween.UIMoveBy (rct, new Vector3 (0, 80, 0), 0.3f, EaseType.EaseOutQuad)); //moveby up quad
			// The start y is read now, before anything moves, so the two legs sum to fin.y minus
			// the start y. For example, from -260 to -60 the module rises 80, then moves -80 +
			// (-60) - (-260) = +120.
			ts2.AddClip (Tween.UIMoveBy (rct, new Vector3 (0, -80 + fin.y - rct.anchoredPosition.y) , 0.7f, EaseType.EaseInOutQuad)); //moveby back down, add extra offset for different target

			//move towards the middle.
			TweenSequence ts3 = mOpenComp.AddSequence (mRCRUIs [i].gameObject, delay: rewardDelay);
			// All modules start at x 0, so two moves of half fin.x each land on the final x. For
			// example, -160 goes -80 linearly, then -80 with a cubic ease-out.
			ts3.AddClip (Tween.UIMoveBy (rct, new Vector3 (0.5f * fin.x, 0, 0), 0.3f, EaseType.Linear)); //moveby linear
			ts3.AddClip (Tween.UIMoveBy (rct, new Vector3 (0.5f * fin.x, 0, 0), 0.7f, EaseType.EaseOutCubic)); //moveby cubic out
		}

		mOpenComp.Play ();
	}

	/// <summary>
	/// Scales the present image to unit size over 0.5 s. Rewards are created and onEnd is run only
	/// when that tween completes.
	/// </summary>
	public void GiftAppear(Action onEnd = null)
	{
		mOpenComp = Tween.CreateComp ("OpenPresentComp");
		mOpenComp.AddSequence (PresentImage.gameObject, ()=>{
			//We want to show the rewards too!
			CreateRewards();
			if(onEnd != null)
				onEnd();
		}).AddClip (Tween.ScaleTo (Vector3.one, 0.5f, EaseType.EaseOutBack)).Play();
	}

	public void GiftAppearQuick()
	{
		if (mOpenComp != null)
			mOpenComp.Kill ();

		
		// Snaps the present to the scale GiftAppear would have reached, and builds the rewards if
		// GiftAppear's completion never ran.
		PresentImage.gameObject.GetComponent<RectTransform> ().localScale = Vector3.one;
		if (mRCRUIs.Count == 0)
			CreateRewards();
	}

	/// <summary>
	/// f is 0..1 progress, and the alpha becomes 1 - f. So 0 leaves the glow fully opaque and 1
	/// hides it.
	/// </summary>
	public void FadeGlow(float f)
	{
		float val = (1 - f);

		Color c = PresentGlow.color; //The image goes from transparent to white. We must animate the alpha

		PresentGlow.color = new Color (c.r, c.g, c.b, val);
	}

	/// <summary>
	/// Returns false when no reward video is ready or the "DailyReward" placement is capped. Either
	/// case logs both flags.
	/// </summary>
	private bool AdPossible()
	{
		if (!AdIntegration.RewardVideoAvailable() || AdIntegration.IsRewardVideoCapped("DailyReward")) {
			Debug.LogWarning ("[TodayReward]: Cannnot watch add Available: " + AdIntegration.RewardVideoAvailable () + " Capped: " + AdIntegration.IsRewardVideoCapped ("DailyReward"));
			return false;
		}

		return true;
	}
}
