/*
 * Drives the in-level HUD's top and bottom panels: it slides them on and off screen, exposes level
 * and inventory values as read-only properties, and shows or locks the four power-up buttons.
 * Initialize pushes both panels 150 scaled units off screen and fills PowerButtons, which
 * UsePowerUp and CheckPowerAtlevel then index. Enter finds the level's order index, refreshes the
 * power-up lock states, subscribes to the back button and slides the panels in. Exit unsubscribes
 * and slides them out, and each slide starts from the panel's current position if the opposite
 * slide is still running. While mTutorialMode is set, the top panel stays hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Airtime.Localization;

public class GameHudController : DialogController
{
	/// <summary>
	/// Indexed by (int)PowerUpType minus one, so the list must be ordered to match the enum values
	/// of the four power types.
	/// </summary>
	public List<GameObject> LockedIcons = new List<GameObject>();
	public GameObject TopPanel;
	public GameObject BotPanel;
	
	
	public GameObject PowerSwap;
	public GameObject PowerBreak;
	public GameObject PowerStar;
	public GameObject PowerDrag;
	public GameObject TopRight;
	
	
	/// <summary>
	/// Filled once in Initialize with the four power types. Dictionary.Add throws on a duplicate
	/// key, so Initialize must not run twice on the same instance.
	/// </summary>
	private Dictionary<PowerUpType, GameObject> PowerButtons = new Dictionary<PowerUpType, GameObject>();
	
	//-----------------------------------------------------------------------------
	// Properties
	//-----------------------------------------------------------------------------
	public bool GameOn
	{
		get { return (Game.Instance.CurrentLevel != null); }
	}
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
			
			return Game.Instance.CurrentLevel.CurrentScore.ToString(); 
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

	/// <summary>
	/// Fraction of the bar where star 1 sits: the star-1 goal over the star-3 goal, e.g. 1000 /
	/// 4000 = 0.25. This is float division, so a star-3 goal of zero yields infinity or NaN rather
	/// than throwing.
	/// </summary>
	public float Star1Pos
	{
		get
		{
			if (!GameOn)
				return 0;
			return (float)Game.Instance.CurrentLevel.Goals.GetStarGoal (1) / (float)Game.Instance.CurrentLevel.Goals.GetStarGoal (3);
		}
	}

	public float Star2Pos
	{
		get
		{
			// With no level, 0.5 puts the star-2 marker mid-bar; otherwise e.g. 2000 / 4000 = 0.5.
			if (!GameOn)
				return 0.5f;
			return (float)Game.Instance.CurrentLevel.Goals.GetStarGoal (2) / (float)Game.Instance.CurrentLevel.Goals.GetStarGoal (3);
		}
	}

	public string PowerBreakLeft
	{
		get { return Inventory.Instance.CountOf(RCRID.PowerUpBreak).ToString(); }
	}

	public string PowerSwapLeft
	{
		get { return Inventory.Instance.CountOf(RCRID.PowerUpSwap).ToString(); }
	}

	public string PowerGuessLeft
	{
		get { return Inventory.Instance.CountOf(RCRID.PowerUpGuess).ToString(); }
	}

	public string PowerStarLeft
	{
		get { return Inventory.Instance.CountOf(RCRID.PowerUpStar).ToString(); }
	}

	public string PowerDragLeft
	{
		get { return Inventory.Instance.CountOf(RCRID.PowerUpDrag).ToString(); }
	}



	public bool ShowEditor
	{
		get { return false; }
	}

	//-----------------------------------------------------------------------------
	// Private Variables
	//-----------------------------------------------------------------------------
	private bool mEditorActive = false;

	//-----------------------------------------------------------------------------
	// Local Data
	//-----------------------------------------------------------------------------
	private Vector3 mFillBackgroundLeftSide = Vector3.zero;
	private Vector3 mFillBackgroundRightSide = Vector3.zero;
	private bool mStartLevelOnEntered = false;
	private bool mTutorialMode = false;


	//-----------------------------------------------------------------------------
	// Public Functions
	//-----------------------------------------------------------------------------
	public void PlayDeActivate()
	{
		// Only sets the flag; Entered clears it again once the entry slide completes.
		mStartLevelOnEntered = true;
	}

	//-----------------------------------------------------------------------------
	//	Dialog Call Defaults
	//-----------------------------------------------------------------------------
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		
		// Starts the top panel 150 scaled units above the screen and the bottom panel 150 below,
		// so Enter can slide them in.
		TopPanel.transform.Translate (new Vector3 (0f, 150f, 0f) * DialogManager.Instance.UIScale);
		BotPanel.transform.Translate (new Vector3 (0f, -150f, 0f) * DialogManager.Instance.UIScale);

		// Reset state variables
		mStartLevelOnEntered = false;
		PowerButtons.Add (PowerUpType.PowerBreak, PowerBreak);
		PowerButtons.Add (PowerUpType.PowerSwap, PowerSwap);
		PowerButtons.Add (PowerUpType.PowerStar, PowerStar);
		PowerButtons.Add (PowerUpType.PowerDrag, PowerDrag);
		return true;
	}
	
	public override void Terminate()
	{
		base.Terminate();
	}
	
	public override void Enter()
	{
		if (IsEntered)
			return;
		
		base.Enter();

		// Power-ups unlock by a level's position, not its ID: episode levels look the position up
		// through EpisodeManager, and any other source uses the game's ultimate ordering.
		int index = 0;

		if (Game.Instance.CurrentLevel.Source == LevelSource.Episode)
		{
			index = EpisodeManager.Instance.GetLevelIndexFromId (Game.Instance.CurrentLevel.Data.ID);
		}
		else
		{
			index = Game.Instance.GetUltimateLevelOrder (Game.Instance.CurrentLevel.Data.ID);
		}
		CheckPowerupStates(index);

		Signal.AddListener (SigType.BackButton, HandleBackButton);
		
		// If Exit's slide is still running, the slide distance becomes the top panel's current
		// anchored y instead of the full 150.
		float TopDestination = 150.0f;
		if (IsExiting)
		{
			TopDestination = TopPanel.GetComponent<RectTransform>().anchoredPosition.y;
			IsExiting	 = false;
		}

		// In tutorial mode the top panel stays off screen and only the bottom panel slides in.
		if (!mTutorialMode)
		{
			SlideDown(TopPanel, TopDestination, 0.5f, null, 0.5f, EaseType.EaseOutQuint);
		}

		// On iPhone X the bottom panel moves 40 units further. Only the bottom panel's slide is
		// given Entered as its callback, so Entered runs once per entry.
		if(Globals.IsiPhoneX)
		{
			SlideUp (BotPanel, (TopDestination + 40), 0.5f, Entered, 0.5f, EaseType.EaseOutQuint);
		}
		else
		{
			SlideUp (BotPanel, TopDestination, 0.5f, Entered, 0.5f, EaseType.EaseOutQuint);
		}
	}

	public override void Entered ()
	{
		if (mStartLevelOnEntered)
		{
			mStartLevelOnEntered = false;
		}

		base.Entered ();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		
		Signal.RemoveListener (SigType.BackButton, HandleBackButton);

		float TopDestination = 150.0f;
		if (IsEntering)
		{
			// Mirrors Enter: if the entry slide is part way, e.g. with the top panel at anchored y
			// 60, the exit slide uses 150 - 60 = 90.
			TopDestination = 150.0f - TopPanel.GetComponent<RectTransform>().anchoredPosition.y;
			IsEntering = false;
		}

		if (!mTutorialMode)
		{
			SlideUp(TopPanel, TopDestination , 0.35f, null, 0.00f, EaseType.EaseInQuart);
		}

		if(Globals.IsiPhoneX)
		{
			// The bottom panel again carries the completion callback, here Exited, with the same
			// 40-unit iPhone X offset.
			SlideDown (BotPanel, (TopDestination + 40), 0.35f, Exited, 0.00f, EaseType.EaseInQuart);
		}
		else
		{
			SlideDown (BotPanel, TopDestination, 0.35f, Exited, 0.00f, EaseType.EaseInQuart);
		}
	}

	public override void Exited ()
	{
		base.Exited ();
	}

	//-----------------------------------------------------------------------------
	//	Dialog Instance Updates
	//-----------------------------------------------------------------------------
	public void HandleHelpButton()
	{
		InstructionController content = (InstructionController)DialogManager.Instance.Show ("InstructionDialog");

		content.SetData (null);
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
	
	/// <summary>
	/// The back button also routes here. Each guard returns without pausing: a transition is
	/// running, the level isn't initialised, a non-speed level has no moves left, a tutorial is
	/// active, or tile swaps are in flight.
	/// </summary>
	public void HandlePauseButton()
	{
		if (IsExiting || IsEntering)
			return;

		if (!Game.Instance.CurrentLevel.InitComplete)
			return;

		if (Game.Instance.CurrentLevel.Goals.MovesRemaining <= 0 && Game.Instance.CurrentLevel.Data.Mode != LevelModeType.Speed)
			return;

		// In speed mode with 0.25 s or less left, the pause is refused, and a level not in its
		// "Playing" state is resumed instead.
		if (Game.Instance.CurrentLevel.Goals.TimeRemaining <= 0.25f && Game.Instance.CurrentLevel.Data.Mode == LevelModeType.Speed)
		{
			if (Game.Instance.CurrentLevel.States.CurrentState != "Playing")
				Game.Instance.CurrentLevel.Resume (true);
			return;
		}

		if (Game.Instance.Tutorials.IsActive)
			return;

		if (CascadeUtil.SwapsInProgress > 0)
			return;

		// Pausing shows the pause dialog and hides both this HUD and the info HUD.
		DialogManager.Instance.Show("PauseDialog", null);
		DialogManager.Instance.Hide("GameHUD");
		DialogManager.Instance.Hide("GameInfoHUD");		
	}

	public void StartTutorialMode()
	{
		// During Exit only the flag is set, so the next Enter skips sliding the top panel in.
		if (IsExiting)
		{
			mTutorialMode = true;

			return;
		}

		if (mTutorialMode)
			return;
		
		mTutorialMode = true;


		// Snaps the top panel to anchored y 0 before sliding it up 150, so it leaves from its
		// on-screen position even if it was mid-slide.
		RectTransform panelRect = TopPanel.GetComponent<RectTransform>();
		panelRect.anchoredPosition = new  Vector2 (panelRect.anchoredPosition.x, 0f);
		SlideUp(TopPanel, 150.00f , 0.35f, null, 0.00f, EaseType.EaseInQuart);
	}
	
	public void EndTutorialMode()
	{
		if (!mTutorialMode)
			return;
		
		mTutorialMode = false;
		// Puts the panel at anchored y 150 and then slides it back down by 150.
		RectTransform panelRect = TopPanel.GetComponent<RectTransform>();
		panelRect.anchoredPosition = new Vector2 (panelRect.anchoredPosition.x, 150f);
		SlideDown(TopPanel, 150f, 0.5f, null, 0.2f, EaseType.EaseOutQuint);
	}
	
	public void UsePowerUp(string type)
	{
		// Ignored while tile actions are pending.
		if (Game.Instance.TileActions.HasPendingActions())
		{
			return;
		}

		PowerUpType powerType = Utils.ParseEnum<PowerUpType>(type, true);
		// Only the four types registered in PowerButtons can be activated, and any other parsed
		// type is ignored. The matching button object goes to the power-up manager along with the
		// type.
		if (!PowerButtons.ContainsKey(powerType))
			return;
		
		Game.Instance.PowerUps.ActivatePowerUp(powerType, PowerButtons[powerType]);

	}

	private void CheckPowerupStates (int i_levelOrder)
	{
		PowerUpManager powerUpManager = Game.Instance.PowerUps;
		PowerupTuningData unlockData = Game.Instance.Tuning.UnlockPowerUp;

		CheckPowerAtlevel (unlockData, powerUpManager, PowerUpType.PowerBreak, i_levelOrder);
		CheckPowerAtlevel (unlockData, powerUpManager, PowerUpType.PowerSwap, i_levelOrder);
		CheckPowerAtlevel (unlockData, powerUpManager, PowerUpType.PowerStar, i_levelOrder);
		CheckPowerAtlevel (unlockData, powerUpManager, PowerUpType.PowerDrag, i_levelOrder);
	}

	/// <summary>
	/// A power-up is shown if any of three checks passes: its unlock level is at or below the
	/// current level order, the inventory holds at least one, or the manager reports it unlocked. A
	/// type missing from UnlockedAt gets unlock level 0, so it counts as unlocked for any order of
	/// 0 or more. Example: UnlockedAt 5, order 3, none owned and not unlocked by the manager, so
	/// the button is hidden and the locked icon is shown.
	/// </summary>
	private void CheckPowerAtlevel (PowerupTuningData data, PowerUpManager manager, PowerUpType type, int currentLevel)
	{
		bool isUnlocked = false;
		int unlockLevel = 0;

		//Unlocked by Level #
		if (data.UnlockedAt.ContainsKey(type.ToString()))
			unlockLevel = data.UnlockedAt [type.ToString ()];
		if (unlockLevel <= currentLevel)
			isUnlocked = true;

		//If Player has it in Inventory
		RCRID rcrid = GameUtils.GetRCRIDForPowerUpType(type);
		int count = Inventory.Instance.CountOf (rcrid);
		if (count >0) {
			isUnlocked = true;
		}

		//Check if the Power up is unlocked
		if (manager.IsPowerupUnlocked (type))
		{
			isUnlocked = true;
		}

		if (isUnlocked) {
			PowerButtons [type].SetActive (true);
			LockedIcons [(int)type - 1].SetActive (false);
		} else {
			PowerButtons [type].SetActive (false);
			LockedIcons [(int)type - 1].SetActive (true);
		}

	}

	/// <summary>
	/// The back button behaves like the pause button, with the same guards.
	/// </summary>
	private void HandleBackButton()
	{
		HandlePauseButton ();
	}
}
