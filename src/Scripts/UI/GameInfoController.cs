/*
 * Runs the in-level info HUD: an animated score bar with star markers, a rolling score counter, a
 * guess meter, a countdown for speed levels and a low-moves flash. Initialize places two star
 * markers along the bar, hides the stars, and subscribes to signals that Terminate unsubscribes in
 * matching pairs. Each frame, Update eases CurrentScorePercent toward PercentScoreTarget and
 * CurrentDisplayedScore toward the level's score. The percent setter fires each star's pop-in
 * animation once, guarded by three flags that ClearStars resets on StartLevel. Enter and Exit
 * slide only the top panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Airtime.Localization;

public class GameInfoController : DialogController
{
	public GameObject TopPanel;
	public GameObject ScorePanel;
	public GameObject BotPanel;
	public Image GuessFill;
	public Image GuessBkgFill;
	public Image GuessTile;
	public GameObject GuessComplete;
	public GameObject EditorButton;
	/// <summary>
	/// Initialize places indexes 0 and 1 on the bar, while the Marker scale callbacks use indexes 0
	/// to 2.
	/// </summary>
	public List<RectTransform> UnfilledMarkers;
	public List<RectTransform> FilledMarkers;
	public List<RectTransform> Stars;
	public Image ScoreFill;
	public Text ScoreDisplay;
	public GameObject MovesContainer;
	public GameObject LowMovesIndicator;
	private int mSecondsLeft = 0;
	private float mTimerThreshold;


	private bool mStar1Reached = false;
	private bool mStar2Reached = false;
	private bool mStar3Reached = false;
	
	// Positioning
	private const float mTopPanelYPosition = 150.00f;
	/// <summary>
	/// Downward shift applied to the score panel on iPhone X.
	/// </summary>
	private const float mScorePanelOffset = 45.00f;
	
	//-----------------------------------------------------------------------------
	// Properties
	//-----------------------------------------------------------------------------
	public Vector3 AttractorTarget
	{
		get { return GuessTile.transform.position; }
	}
	
	
	private bool mCanGuess = false;
	
	private float mFillCurrent = 0f;
	/// <summary>
	/// Keeps the guess meter's foreground and background fills at one shared value, from 0 (empty)
	/// to 1 (full).
	/// </summary>
	public float FillCurrent
	{
		set
		{
			mFillCurrent = value;
			GuessFill.fillAmount = mFillCurrent;
			GuessBkgFill.fillAmount = mFillCurrent;	}
		
		get { return mFillCurrent; }
	}
	
	private float mScorePercent = 0f;
	/// <summary>
	/// Setting the bar percent also checks the star thresholds, each being that star's goal over
	/// the star-3 goal. With goals 1000/2000/4000, passing 0.25 and then 0.5 (strictly greater)
	/// pops stars 1 and 2, and reaching 1.0 pops star 3. The reached flags let each animation play
	/// at most once until ClearStars.
	/// </summary>
	public float CurrentScorePercent
	{
		set
		{
			mScorePercent = value;
			ScoreFill.fillAmount = mScorePercent;
			
			float levelScore = Game.Instance.CurrentLevel.Goals.GetStarGoal(3);
			
			if (!mStar1Reached && mScorePercent > (Globals.Level.Goals.GetStarGoal(1)/levelScore))
			{
				mStar1Reached = true;
				AnimateStarReached(1);
			}
			
			if (!mStar2Reached && mScorePercent > (Globals.Level.Goals.GetStarGoal(2)/levelScore))
			{
				mStar2Reached = true;
				AnimateStarReached(2);
			}
			
			if (!mStar3Reached && mScorePercent >= 1.00f)
			{
				mStar3Reached = true;
				AnimateStarReached(3);
			}
		}
		get { return mScorePercent; }
	}

	/// <summary>
	/// Target bar fill is the score over the star-3 goal, clamped to 1: e.g. 3000/4000 = 0.75, and
	/// 5000/4000 becomes 1. It is 0 with no level.
	/// </summary>
	public float PercentScoreTarget
	{
		get
		{
			if (Game.Instance.CurrentLevel == null)
				return 0f;

			float t = (float)Game.Instance.CurrentLevel.CurrentScore / (float)Game.Instance.CurrentLevel.Goals.GetStarGoal(3);

			if (t > 1)
				return 1f;

			return t;
		}
	}

	private int mCurrentDisplayedScore;
	/// <summary>
	/// Setting the value also writes it to the text with group separators, e.g. 12345 shows as
	/// "12,345" in an English-style culture.
	/// </summary>
	public int CurrentDisplayedScore
	{
		set
		{
			mCurrentDisplayedScore = value;
			ScoreDisplay.text = string.Format ("{0:n0}", mCurrentDisplayedScore);
		}
		get { return mCurrentDisplayedScore; }
	}

	private float mScoreFillTicker = 0.00f;
	private float mScoreTextTicker = 0.00f;

	private void Update()
	{
		if (IsExiting)
			return;

		// Speed levels re-read the seconds left and refresh the SecondsLeft binding once more than
		// 0.1 s has built up.
		if (ShowTime)
		{
			mTimerThreshold += Time.deltaTime;
			if(mTimerThreshold > 0.1f)
			{
				mSecondsLeft = Game.Instance.CurrentLevel.Goals.SecondsLeft;
				UIBindings.Instance.Refresh("SecondsLeft");

			}
		}

		// A new fill starts its ticker at zero. After 0.05 s, FillScore runs every frame until the
		// bar equals the target, because the ticker is reset only when the next fill begins.
		if (PercentScoreTarget != CurrentScorePercent)
		{
			if (!mScoreFillInProgress)
			{
				mScoreFillTicker = -0.00f;
				mScoreFillInProgress = true;
			}

			mScoreFillTicker += Time.deltaTime;
			if (mScoreFillTicker > 0.05f)
				FillScore();
		}
		else
		{
			mScoreFillInProgress = false;
		}

		// The counter uses the same scheme, with a 0.02 s lead-in before UpdateScoreText runs each
		// frame.
		if (CurrentDisplayedScore != Globals.Level.CurrentScore)
		{
			if (!mScoreTextUpdateInProgress)
			{
				mScoreTextTicker = -0.00f;
				mScoreTextUpdateInProgress = true;
			}

			mScoreTextTicker += Time.deltaTime;
			if (mScoreTextTicker > 0.02f)
				UpdateScoreText();
		}
		else
		{
			mScoreTextUpdateInProgress = false;
		}
	}

	public void ClearStars(long toSatisfy)
	{
		mStar1Reached = false;
		mStar2Reached = false;
		mStar3Reached = false;
	}

	private Image EmptyImage = null;
	private const float kGuessColorTweenSpeed = 0.5f;
	private bool mActive = false;
	private const float kFillDelay = 0f;
	private bool mEditorActive = false;

	//Swells the guess tile when it receives a guess
	public void HitTileUI()
	{
		if(GuessTile.gameObject == null)
			return;

		// percentDone is how far the tile already is between its initial and 1.5× scale, measured
		// by vector magnitude. The grow phase is shortened by that fraction, so a tile halfway up
		// grows in 0.04 s instead of 0.08 s, then shrinks back over 0.10 s.
		GameObject tile = GuessTile.gameObject;


		//Gets the "Percent this box grew the current swell time"
		//The percent the tile is at
		float percentDone = (tile.transform.localScale.magnitude - mInitialTileScale.magnitude)/(mMaxTileScale.magnitude - mInitialTileScale.magnitude);
		// Killing the running swell lets a new hit restart from the current scale instead of
		// stacking sequences.
		if(mTileSwell != null)
		{
			mTileSwell.ForceKill();
		}

		mTileSwell = Tween.CreateComp("test").AddSequence(tile);
		mTileSwell.AddClip(Tween.ScaleTo(mMaxTileScale, 0.08f*(1-percentDone), EaseType.Linear));
		mTileSwell.AddClip(Tween.ScaleTo(mInitialTileScale, 0.10f,  EaseType.Linear));
		mTileSwell.Play();
	}

	void FillScore()
	{
		// Moves 20% of the remaining gap per call and snaps once the gap is 0.015 or less. For
		// example, from 0.50 toward 0.75 it steps to 0.55, then 0.59. A negative gap, from a lower
		// target, snaps at once.
		float diff = PercentScoreTarget - CurrentScorePercent;

		if (diff > 0.015f)
		{
			CurrentScorePercent += diff * 0.20f; 
		}
		else
		{
			CurrentScorePercent = PercentScoreTarget;
		}
	}

	void UpdateScoreText()
	{
		// While the gap exceeds 20, adds a fifth of it (integer division): from 0 toward 1000 the
		// counter shows 200, 360, 488 and so on. A gap of 20 or less, or a negative one, snaps to
		// the score.
		int diffScore = Globals.Level.CurrentScore - CurrentDisplayedScore;

		if (diffScore > 20)
		{
			CurrentDisplayedScore += diffScore/5; 
		}
		else
		{
			CurrentDisplayedScore = Globals.Level.CurrentScore;
		}
	}

	/// <summary>
	/// Marks guessing as complete and shows the meter full.
	/// </summary>
	public void NoMoreGuesses()
	{
		GuessComplete.SetActive(true);
		FillCurrent = 1f;
	}

	public void ResetGuessMeter()
	{
		FillCurrent = 0f;
	}

	/// <summary>
	/// Listener for letter guesses: empties the meter only when it is full.
	/// </summary>
	public void ResetGuessMeterIfFull (LetterType varForListener)
	{
		if (FillCurrent >= 1.0f)
		{
			ResetGuessMeter ();
		}
	}

	/// <summary>
	/// Sets the start-level flag for Entered, and if mActive is set, clears it and empties the
	/// guess meter.
	/// </summary>
	public void PlayDeActivate()
	{
		mStartLevelOnEntered = true;

		if (mActive)
		{
			mActive = false;
			FillCurrent = 0f;
		}
	}
	
	
	//-----------------------------------------------------------------------------
	// Local Data
	//-----------------------------------------------------------------------------	
	private bool mScoreFillInProgress = false;
	private bool mScoreTextUpdateInProgress = false;
	private Vector3 mFillBackgroundLeftSide = Vector3.zero;
	private Vector3 mFillBackgroundRightSide = Vector3.zero;
	private bool mStartLevelOnEntered = false;

	private Vector3 mInitialTileScale;
	private Vector3 mMaxTileScale;
	private TweenSequence mTileSwell;
	private bool mPartiallyHidden = false;
	
	//-----------------------------------------------------------------------------
	//	Dialog Call Defaults
	//-----------------------------------------------------------------------------
	public override bool Initialize(string name)
	{
		//Check to see if we're playing on an iphone X. If we are, shift the UI down
		if(Globals.IsiPhoneX)
		{
			Vector3 pos = ScorePanel.transform.localPosition;
			pos.y -= mScorePanelOffset;
			ScorePanel.transform.localPosition = pos;
		}

		ShowTime = (Game.Instance.CurrentLevel.Data.Mode == LevelModeType.Speed);
		base.Initialize(name);
		
		// Add event handlers
		Signal.AddListener<int>(SigType.StarReached, HandleStarReached);
		Signal.AddListener<LetterType> (SigType.LetterGuess, ResetGuessMeterIfFull);
		Signal.AddListener(SigType.FiveFingerTouch, HandleFiveFingerTouch);
		
		// Moves are shown in every mode except speed.
		if(ShowMoves)
			MovesContainer.SetActive(true);

		// Hide elements
		EditorButton.SetActive(false);
		GuessComplete.SetActive(false);
		
		//Set unactive position
		TopPanel.transform.Translate(new Vector3(0, mTopPanelYPosition, 0) * DialogManager.Instance.UIScale);
		
		// Reset state variables
		mCanGuess = false;
		mStartLevelOnEntered = false;

		// Baseline and 1.5× target scales used by HitTileUI.
		mInitialTileScale = GuessTile.transform.localScale;
		mMaxTileScale = mInitialTileScale*1.5f;
		
		//Set the position of the Markers
		for (int i = 0; i < 2; i++)
		{
			// Markers for stars 1 and 2 are anchored at their goal's fraction of the star-3 goal
			// along x, at mid-height. For example, 1000/4000 puts marker 1 at x 0.25.
			Vector2 scale = new Vector2((float)Game.Instance.CurrentLevel.Goals.GetStarGoal(i + 1) / (float)Game.Instance.CurrentLevel.Goals.GetStarGoal(3), 0.5f);
			FilledMarkers[i].anchorMin = scale;
			FilledMarkers[i].anchorMax = scale;
			
			UnfilledMarkers[i].anchorMin = scale;
			UnfilledMarkers[i].anchorMax = scale;
		}
		// Stars and filled markers start at zero scale; AnimateStarReached scales them up later.
		ResetScoreBar();
		Signal.AddListener<long>(SigType.StartLevel, ClearStars);
		Signal.AddListener<int>(SigType.LowMoves, HandleLowMoves);
		Signal.AddListener<int>(SigType.LowTime, HandleLowTime);
		return true;
	}

	public void ResetScoreBar()
	{
		// The loop runs to Stars.Count but also indexes FilledMarkers, so FilledMarkers must hold
		// at least as many entries as Stars.
		for (int i = 0; i < Stars.Count; i++)
		{
			Stars[i].localScale = Vector3.zero;
			FilledMarkers[i].localScale = Vector3.zero;
		}
	}
	
	public override void Terminate()
	{
		base.Terminate();
		
		// Removes every listener Initialize added, so no handler outlives the dialog.
		Signal.RemoveListener<int>(SigType.StarReached, HandleStarReached);
		Signal.RemoveListener<LetterType> (SigType.LetterGuess, ResetGuessMeterIfFull);
		Signal.RemoveListener(SigType.FiveFingerTouch, HandleFiveFingerTouch);
		Signal.RemoveListener<long>(SigType.StartLevel, ClearStars);
		Signal.RemoveListener<int>(SigType.LowMoves, HandleLowMoves);
		Signal.RemoveListener<int>(SigType.LowTime, HandleLowTime);

	}
	
	public override void Enter()
	{
		if (IsEntered)
			return;
		
		base.Enter();

		// Set the destination to its current position, if its animating
		float TopDestination = mTopPanelYPosition;
		if (IsExiting)
		{
			TopDestination = TopPanel.GetComponent<RectTransform>().anchoredPosition.y;
			IsExiting	 = false;
		}
		
		// Come on screen
		SlideDown(TopPanel, TopDestination, 0.5f, Entered, 0.5f, EaseType.EaseOutQuint);
	}

	public override void Entered ()
	{
		if (mStartLevelOnEntered)
		{
			mStartLevelOnEntered = false;
		}

		// Runs as the top panel slide's callback, so the guess tile's world position is stored as
		// the level's GuessTarget after the panel has settled.
		Game.Instance.CurrentLevel.GuessTarget = GuessTile.gameObject.transform.position;

		base.Entered ();
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		
		// Set the destination to its current position, if its animating
		float TopDestination = mTopPanelYPosition;
		if (IsEntering)
		{
			// If the entry slide is part way, e.g. with the panel at anchored y 60, the exit uses
			// 150 - 60 = 90.
			TopDestination = mTopPanelYPosition - TopPanel.GetComponent<RectTransform>().anchoredPosition.y;
			IsEntering = false;
		}
		
		// Go back off screen
		SlideUp(TopPanel, TopDestination , 0.35f, Exited, 0.00f, EaseType.EaseInQuart);
	}

	public override void Exited ()
	{
		base.Exited ();
	}
	//-----------------------------------------------------------------------------
	//	Dialog Instance Updates
	//-----------------------------------------------------------------------------
	public void HandleStarReached(int star)
	{
	}
	
	public void HandleFiveFingerTouch()
	{
		EditorButton.SetActive(true);
	}
	
	public void AnimateStarReached(int star)
	{
		// Each star pairs a marker pop with a star pop, and the star's sequence gets 0.2f as its
		// third argument. Tween.OnUpdate feeds the eased value to the matching Scale callback.
		// Star values other than 1 to 3 play an empty comp.
		TweenComp tween1 = Tween.CreateComp("StarComp");

		switch (star)
		{
		case 1:
			tween1.AddSequence(gameObject).AddClip(Tween.OnUpdate(Marker1Scale, 0.5f, EaseType.EaseOutBack));
			tween1.AddSequence(gameObject, null, 0.2f).AddClip(Tween.OnUpdate(Star1Scale, 0.4f, EaseType.EaseOutBack));
			break;
		case 2:
			tween1.AddSequence(gameObject).AddClip(Tween.OnUpdate(Marker2Scale, 0.5f, EaseType.EaseOutBack));
			tween1.AddSequence(gameObject, null, 0.2f).AddClip(Tween.OnUpdate(Star2Scale, 0.4f, EaseType.EaseOutBack));
			break;
		case 3:
			tween1.AddSequence(gameObject).AddClip(Tween.OnUpdate(Marker3Scale, 0.5f, EaseType.EaseOutBack));
			tween1.AddSequence(gameObject, null, 0.2f).AddClip(Tween.OnUpdate(Star3Scale, 0.4f, EaseType.EaseOutBack));
			break;
		default:
			break;
		}

		tween1.Play();
	}

	/// <summary>
	/// The Scale callbacks set a uniform scale, and EaseOutBack briefly overshoots 1 before
	/// settling.
	/// </summary>
	public void Star1Scale(float f)
	{
		Stars[0].localScale = Vector3.one * f;
	}

	public void Star2Scale(float f)
	{
		Stars[1].localScale = Vector3.one * f;
	}

	public void Star3Scale(float f)
	{
		Stars[2].localScale = Vector3.one * f;
	}

	public void Marker1Scale(float f)
	{
		FilledMarkers[0].localScale = Vector3.one * f;
	}

	public void Marker2Scale(float f)
	{
		FilledMarkers[1].localScale = Vector3.one * f;
	}

	public void Marker3Scale(float f)
	{
		FilledMarkers[2].localScale = Vector3.one * f;
	}
	
	public void InGameTileEditor()
	{
		Logger.Log("In Game Tile Editor");
		if (mEditorActive)
		{
			DialogManager.Instance.Remove("InGameTileEditorDialog");
		}
		else
		{
			DialogManager.Instance.Show("InGameTileEditorDialog", null);
		}
		mEditorActive = !mEditorActive;
	}
	
	public void HandleExit()
	{
		DialogManager.Instance.Show("PauseDialog", null);
	}

	public string LevelName
	{
		// Returns "Unknown" when no level is loaded.
		get { return GameOn ? Game.Instance.CurrentLevel.Data.Name : "Unknown"; }
	}

	public string LevelID
	{
		// ShowEditor returns false here, so LevelID, LevelVersion and LevelState all return empty
		// strings.
		get { return ShowEditor ? "ID:" + Game.Instance.CurrentLevel.Data.ID.ToString() : string.Empty; }
	}

	public string LevelVersion
	{
		get { return ShowEditor ? "v" + Game.Instance.CurrentLevel.Data.Version.ToString() : string.Empty; }
	}

	public string LevelState
	{
		get { return ShowEditor ? Game.Instance.CurrentLevel.States.CurrentState.ToString() : string.Empty; }
	}

	public bool ShowTime { get; set; }
	public bool ShowMoves { get{ return Game.Instance.CurrentLevel.Data.Mode != LevelModeType.Speed; } }
	public string SecondsLeft { get { return mSecondsLeft.ToString(); } }



	public bool ShowEditor
	{
		get { return false; }
	}

	//-----------------------------------------------------------------------------
	// Properties
	//-----------------------------------------------------------------------------
	public Color FontColor
	{
		get { return Utils.PSDColor(255, 255, 255, 255); }
	}
	
	public Color EmptyColor
	{
		get { return Utils.PSDColor(105, 100, 80, 255); }
	}
	
	public string MovesRemaining
	{
		get 
		{
			if (!GameOn)
				return "0";
			
			return Game.Instance.CurrentLevel.Goals.MovesRemaining.ToString();	
		}
	}
	
	public string GameScore
	{
		get 
		{
			if (!GameOn)
				return "0";

			// Formats the rolling displayed score rather than the level's current score, so it
			// lags with the counter.
			return string.Format ("{0:n0}",  mCurrentDisplayedScore);	
		}	
	}
	
	public bool OneStar
	{
		get { return GameOn ? Game.Instance.CurrentLevel.Goals.Star1Reached : false; }
	}
	
	public bool TwoStar
	{
		get { return GameOn ? Game.Instance.CurrentLevel.Goals.Star2Reached : false; }
	}
	
	public bool ThreeStar
	{
		get { return GameOn ? Game.Instance.CurrentLevel.Goals.Star3Reached : false; }
	}

	public bool CanGuess
	{
			get { return GameOn ? mCanGuess : false; }
	}

	public bool GameOn
	{
		get { return (Game.Instance.CurrentLevel != null); }
	}

	/// <summary>
	/// Shows the indicator for 2 s. The delegate checks for null again because a Unity object
	/// destroyed during the wait compares equal to null.
	/// </summary>
	public void HandleLowMoves(int movesRemaining)
	{
		if (LowMovesIndicator != null)
		{
			LowMovesIndicator.SetActive (true);
			float duration = 2.0f;
			Wait.For (duration, delegate {
				if (LowMovesIndicator != null)
				{
					LowMovesIndicator.SetActive (false);
				}
			});
		}
	}

	/// <summary>
	/// Flashes the same indicator as low moves, for 0.9 s.
	/// </summary>
	public void HandleLowTime(int timeRemaining)
	{
		if(LowMovesIndicator != null)
		{
			LowMovesIndicator.SetActive (true);
			float duration = 0.9f;
			Wait.For(duration, delegate {
				if(LowMovesIndicator != null)
				{
					LowMovesIndicator.SetActive(false);
				}
			});
		}
	}
}
