/*
 * Runs one level's goals: it builds Objective entries from level data, counts moves or a countdown
 * timer, awards stars from the score, and decides between opening the solve phase, winning and
 * losing. Collection calls tally an objective and drop it once it is complete. When every
 * remaining win-type objective is met, the level locks and the solve button activates after the
 * board settles. Out-of-moves and out-of-time go through HandlePreFail, where EvaluateAllClear
 * waits through signal listeners until board, pending actions and quote are clear. It then reopens
 * play, forces the solve or shows the continue dialog. Initialize must run before any call that
 * touches the HUD.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ObjectiveManager
{
	/// <summary>
	/// Only objectives still in progress stay here: ObjectiveCollected removes an entry once its
	/// tally reaches the target, and None or CompletePhrase entries are never added.
	/// </summary>
	public Dictionary<ObjectiveType, Objective> mObjectives = new Dictionary<ObjectiveType, Objective>();
	/// <summary>
	/// Indexed by star number; the star logic here compares the score with entries 1 to 3 only and
	/// never with entry 0.
	/// </summary>
	public List<int> mStarGoals = new List<int>();
	public bool Star1Reached;
	public bool Star2Reached;
	public bool Star3Reached;
	
	/// <summary>
	/// Moves used so far; mMovesStart is the allowance, and MovesRemaining is the difference
	/// clamped at zero.
	/// </summary>
	int mMoves;
	int mMovesStart;
	
	int mLowMovesWarning = 5;
	
	int mLowTimeWarning = 10;
		
	bool mGameEnding;
	bool mNoMatches;
	bool mSolveActive;
	FailType mFailCondition;
	bool mLevelWon;
	SolveButtonController mObjectiveHUD;

	/// <summary>
	/// Tile types whose drops stop after their collect objective completes; HandleObjectiveComplete
	/// fills it, and neither ClearObjectives nor Reset empties it.
	/// </summary>
	HashSet<GameTileType> mObjectiveCompleteExcludes = new HashSet<GameTileType>();

	bool mTimed;
	bool mPaused;
	float mTimeRemaining;

	public ObjectiveManager()
	{
	}

	public bool LevelWon
	{
		get { return mLevelWon; }
	}	
	public int MovesRemaining
	{
		get 
		{
			// An allowance of 20 with 22 moves used yields 0 rather than -2.
			int ret = mMovesStart - mMoves;
			if(ret < 0)
			{
				ret = 0;
			}
			return(ret); 
		}
	}

	public bool GameEnding
	{
		get { return(mGameEnding); }
	}

	public FailType FailCondition
	{
		get { return(mFailCondition); }
	}
	
	public bool SolveActive
	{
		get { return(mSolveActive); }
	}
	
	public SolveButtonController ObjectiveControl
	{
		get { return(mObjectiveHUD); }
	}

	public int SecondsLeft
	{
		get { return((int)mTimeRemaining); }
	}

	public float TimeRemaining
	{
		get { return mTimeRemaining; }
	}
	
	public bool Initialize(LevelData level)
	{
		GameObject obj = ResourceManager.Create("SolveButton");
		mObjectiveHUD = obj.GetComponent<SolveButtonController>();

		mNoMatches = false;
		mSolveActive = false;
		mFailCondition = FailType.None;
		LoadLevelObjectives(level);
		// SetData runs after LoadLevelObjectives so the HUD receives the filled dictionary.
		mObjectiveHUD.SetData(mObjectives);
		mObjectiveHUD.Initialize();
		
		// Only Speed levels count down; other modes fail on moves through ProcessMove.
		mTimed = level.Mode == LevelModeType.Speed;

		if(mTimed)
		{
			mTimeRemaining = level.GamePlay.Seconds;
		}

		return(true);
	}

	public void Update()
	{
		if(mTimed && !mPaused)
		{
			if(Game.Instance.CurrentLevel.LevelState == "Playing")
			{
				// While a booster pause is flagged, the timer freezes only in the last five
				// seconds and keeps running above that.
				if(Game.Instance.CurrentLevel.BoosterPauseTimer && SecondsLeft <= 5f)
				{
					return;
				}

				// Whole seconds are compared before and after the tick so LowTime fires once per
				// second crossed: 10.02 to 9.98 goes from 10 to 9 and sends 9, for each second at
				// or below 10.
				int secondsLeft = SecondsLeft;
				mTimeRemaining -= Time.deltaTime;
				int secondsNow = SecondsLeft;

				if( secondsLeft != secondsNow && secondsNow <= mLowTimeWarning )
				{
					Signal.Send<int>( SigType.LowTime, secondsNow );
				}
			}

			// This check sits outside the Playing test, so it repeats each frame while time is at
			// or below zero, the level is timed and unpaused, and the level is not won;
			// HandlePreFail has to tolerate repeats.
			if(mTimeRemaining <= 0 && !LevelWon)
			{
				Logger.Log("Out Of Time PreFail!", 1);
				
				HandlePreFail(FailType.OutOfTime, LetterType.None);
			}
		}
	}
	
	public void Pause()
	{
		mPaused = true;
	}

	public void UnPause()
	{
		mPaused = false;
	}

	public void Terminate()
	{
		if(mObjectiveHUD != null)
		{
			ResourceManager.Destroy(mObjectiveHUD.gameObject);
		}
		
		ClearObjectives();
	}

	public void LoadLevelObjectives(LevelData level)
	{		
		ClearObjectives();

		for(int i = 0; i < level.Objectives.Count; i++)
		{
			if(level.Objectives[i].Type == ObjectiveType.None)
			{
				continue;
			}

			if(level.Objectives[i].Type == ObjectiveType.CompletePhrase)
			{
				continue;
			}
			
			// Two objectives of the same type in the level data make Dictionary.Add throw.
			mObjectives.Add(level.Objectives[i].Type, new Objective(level.Objectives[i]));
		}
		
		if(mObjectives.Count == 0)
		{
			// Reached when the list is empty or every entry is None or CompletePhrase, so play
			// starts in the solve phase.
			HandleStartWithNoObjectives();
		}

		for(int i = 0; i < level.StarGoals.Count; i++)
		{
			mStarGoals.Add(level.StarGoals[i]);
		}
		
		// Move count restarts at zero against the level's allowance.
		mMovesStart = level.GamePlay.Moves;
		mMoves = 0;
	}

	public void LoadHUD(Action onComplete = null)
	{
		mObjectiveHUD.StartHUD(onComplete);
	}

	public void ClearObjectives()
	{

		mObjectives.Clear();
		mStarGoals.Clear();
		mFailCondition = FailType.None;
		mMoves = 0;
	}
	
	public bool InsideButtonBounds(Vector3 pos)
	{
		if(mObjectiveHUD == null)
		{
			return false;
		}
		return(mObjectiveHUD.InsideButtonBounds(pos));
	}
		
	public void Reset()
	{
		// Restores progress only on objectives still held; ones removed on completion are not
		// brought back, and the star flags keep their values.
		mFailCondition = FailType.None;
	
		foreach(Objective obj in mObjectives.Values)
		{
			obj.ResetProgress();
		}
		
		mMoves = 0;
	}
	
	public void ProcessStarAchievments()
	{
		var score = Game.Instance.CurrentLevel.CurrentScore;
		
		// At most one star is awarded per call because each branch returns, so a score that passes
		// several thresholds earns them over successive calls: with goals [0,100,200,300] and
		// score 250, the first call gives star 1 and the next gives star 2. The Count checks skip
		// stars the level does not define.
		if(!Star1Reached && mStarGoals.Count > 1 && score >= mStarGoals[1])
		{
			
			Star1Reached = true;
			Signal.Send<int>(SigType.StarReached, 1);
			Game.Instance.CurrentLevel.LevelScore.SetStars(1);
			
			TallyObjective(ObjectiveType.EarnStars, 1);
			
			return;
		}
		
		if(!Star2Reached && mStarGoals.Count > 2 && score >= mStarGoals[2])
		{
			Star2Reached = true;
			Signal.Send<int>(SigType.StarReached, 2);
			Game.Instance.CurrentLevel.LevelScore.SetStars(2);
			
			TallyObjective(ObjectiveType.EarnStars, 1);
			
			return;
		}
		
		if(!Star3Reached && mStarGoals.Count > 3 && score >= mStarGoals[3])
		{
			
			Star3Reached = true;
			Signal.Send<int>(SigType.StarReached, 3);
			Game.Instance.CurrentLevel.LevelScore.SetStars(3);

			TallyObjective(ObjectiveType.EarnStars, 1);
			
			return;
		}		
	}
	
	public void SolvePhrase()
	{
		if(mObjectiveHUD == null)
		{
			Logger.Log("Error! Could not find the objectiveHUD reference in the objectiveManager!", 3);
		}
		mObjectiveHUD.SolvePhrase();
		
		
	}
	
	public void HandleSolvePress()
	{
		mObjectiveHUD.HandlePress();
	}

	public void HandleSolveRelease(Vector3 pos, bool respectBounds = true)
	{
		mObjectiveHUD.HandleRelease(pos, respectBounds);
	}
	
	public void ProcessMove(bool allowFail = true)
	{
		mMoves++;

		// The move is counted in every mode, but Speed levels return before any fail or warning
		// because they end on time.
		if(Game.Instance.CurrentLevel.Data.Mode == LevelModeType.Speed)
		{
			return;
		}

		if(allowFail)
		{
			if(mMoves >= mMovesStart)
			{
				// Used moves are clamped to the allowance, so 21 of 20 becomes 20 and
				// MovesRemaining shows zero.
				if(mMoves > mMovesStart)
				{
					mMoves = mMovesStart;
				}

				// While the flower manager is still processing, no fail is raised on this call.
				if(Game.Instance.CurrentLevel.FlowerManager.Processing)
				{
					return;
				}
				
				HandlePreFail(FailType.OutOfMoves, LetterType.None);
			}
			else if(MovesRemaining <= mLowMovesWarning)
			{
				// With the threshold of 5 and an allowance of 20, moves 15 to 19 send LowMoves
				// with 5 down to 1; move 20 goes to the fail branch instead.
				Signal.Send<int>( SigType.LowMoves, MovesRemaining );
			}
		}
	}

	public void AdjustMoves(int amount)
	{
		// Positive amounts use up moves and negative ones give moves back; no clamp or fail check
		// runs here.
		mMoves += amount;
	}
	
	public void AdjustTimeLeft(float amount)
	{
		// Clamping before adding drops any overshoot below zero: -0.3 plus 5 gives 5, not 4.7; the
		// second clamp keeps a negative amount from leaving the time below zero.
		if(mTimeRemaining < 0)
		{
			mTimeRemaining = 0;
		}
		mTimeRemaining += amount;
		if(mTimeRemaining < 0)
		{
			mTimeRemaining = 0;
		}
	}

	public void ResumeGame()
	{
		mGameEnding = false;
	}

	public void HandlePreFail(FailType type, LetterType failLetter = LetterType.None)
	{
		//--> things can try to preFail more then once..
		if(LevelWon)
		{
			return;
		}
		
		if (type == FailType.None)
		{
			return;
		}

		mFailCondition = type;
		mGameEnding = true;
		// Dropping pending clear listeners here means a repeated pre-fail starts the wait over
		// instead of stacking handlers; EvaluateAllClear re-registers whichever one it still
		// needs.
		Signal.RemoveListener(SigType.BoardClear, HandleBoardClear);
		Signal.RemoveListener(SigType.QuoteClear, HandleQuoteClear);
		Signal.RemoveListener(SigType.ActionsClear, HandleActionsClear);

		switch(mFailCondition)
		{
			case FailType.NoShufflePossibilities:
				// No shuffle possible ends the level at once through LevelGiveUp rather than
				// waiting for the board.
				Globals.Level.LevelGiveUp(false);
				break;
			case FailType.OutOfTime:		
				// Move and time failures lock input and defer the verdict to EvaluateAllClear, so
				// the state after the board, actions and quote clear decides between solve, resume
				// and loss.
				Game.Instance.CurrentLevel.Lock();
				EvaluateAllClear();
				break;	
			case FailType.OutOfMoves:
				// Show the Continue? screen
				Game.Instance.CurrentLevel.Lock();
				EvaluateAllClear();
				break;
			case FailType.FailedSolve:
				// The first failed solve shows a separate dialog and leaves the level unlocked;
				// later ones show the continue dialog and lock.
				if(!SaveUtils.FailedSolveBefore())
				{
					DialogManager.Instance.Show<FirstSolveFailController>("FirstSolveFailDialog" , CanvasTarget.Main ).SetData(failLetter);
				}
				else
				{
					DialogManager.Instance.Show<LevelContinueController>("LevelContinueDialog" , CanvasTarget.Main).SetData(FailType.FailedSolve, failLetter);	
					Game.Instance.CurrentLevel.Lock();
				}
				
				break;

			case FailType.QuitEarly:
				var qcd = DialogManager.Instance.Show<QuitConfirmController>("QuitConfirmDialog",CanvasTarget.Main);
				if(qcd == null)
				{
					return;
				}

				// QuitEarly passes false and Restart passes true as the first argument; the second
				// tells the dialog whether the level came from an episode.
				qcd.SetCallingFunction(false, Game.Instance.CurrentLevel.Source == LevelSource.Episode);	
				break;

			case FailType.Restart:
				QuitConfirmController restartDialog = DialogManager.Instance.Show<QuitConfirmController>("QuitConfirmDialog",CanvasTarget.Main);
				restartDialog.SetCallingFunction(true, Game.Instance.CurrentLevel.Source == LevelSource.Episode);
				break;

			default:
				Logger.Log("Failtype:"+mFailCondition.ToString()+" is not a currently supported fail type!", 3);
				break;
		}
		
	}

	public void ForceAllClear()
	{
		// Skips EvaluateAllClear's waits: it stops listening for clear signals, opens the solve
		// button whether or not the win conditions hold, and shows the continue dialog at once
		// when a fail is pending.
		mGameEnding = true;
		Signal.RemoveListener(SigType.BoardClear, HandleBoardClear);
		Signal.RemoveListener(SigType.QuoteClear, HandleQuoteClear);
		Signal.RemoveListener(SigType.ActionsClear, HandleActionsClear);
		
		if(!mSolveActive)
		{
			ActivateSolveButton();
		}

		if(mFailCondition != FailType.None)
		{
			Logger.Log("*** The Game is Lost! ***", 2);
			Signal.Send(SigType.LoseConditionMet);
			
			LevelContinueController tmpc = (LevelContinueController)DialogManager.Instance.Show("LevelContinueDialog");
			tmpc.SetData(mFailCondition, LetterType.None);
		}

	}
	
	public void TallyObjective(ObjectiveType type, int qty)
	{
	}

	public void ForceSetObjectiveAmount(ObjectiveType type, int remaining)
	{
		if(!mObjectives.ContainsKey(type))
		{
			return;
		}
		// Target 10 and current 3 leave 7; asking for 2 remaining tallies 5, giving current 8. A
		// remaining above what is left gives a negative tally that lowers progress. Unlike
		// ObjectiveCollected, this keeps a completed objective in the dictionary and skips
		// HandleObjectiveComplete.
		int total = mObjectives[type].Target - mObjectives[type].Current;
		int tallyAmount =  total - remaining;
		
		mObjectives[type].Tally(tallyAmount);
		
		mObjectiveHUD.SetObjectiveQuantity(type, remaining);
	}
	
	public void ChangeClearAllTarget(ObjectiveType type , int amount = 1)
	{
		if(!mObjectives.ContainsKey(type))
		{
			return;
		}
		
		// Only clear-all objectives, whose target came from counting the grid, are adjusted; the
		// HUD then shows target minus current.
		if(mObjectives[type].ClearAll)
		{
			mObjectives[type].ChangeTargetBy(amount);
			mObjectiveHUD.SetObjectiveQuantity(type, mObjectives[type].Target - mObjectives[type].Current);
			
			
		}

			
	}
	
	public void ObjectiveParticleArrived( ObjectiveType type )
	{
		mObjectiveHUD.ObjectiveParticleArrived( type );
	}

	public void ObjectiveCollected(ObjectiveType type, int qty)
	{
		if(!mObjectives.ContainsKey(type))
		{
			return;
		}

		// HandleObjectiveComplete runs before the removal so it receives the finished objective;
		// later collections of this type stop at the ContainsKey check.
		if( mObjectives[type].Tally(qty) )
		{
			HandleObjectiveComplete(mObjectives[type]);
			mObjectives.Remove(type);
		}
		else
		{
			
			mObjectiveHUD.SetObjectiveQuantity(type, mObjectives[type].Target - mObjectives[type].Current);
		}
		
	}

	public void LockComplete(ObjectiveType lockType)
	{
		mObjectiveHUD.LockComplete(lockType);
		
		// Judged only over objectives still held. When it passes, the level locks. An unsettled
		// board is cascaded and the button waits for BoardSettled; an already clear board waits
		// 0.75 seconds instead.
		if(AllWinConditionsMet())
		{
			Game.Instance.CurrentLevel.Lock();
			Game.Instance.CurrentLevel.LetterManager.HandleActivateSolve();

			if(!Globals.Level.BoardAllClear( ))
			{
				Signal.AddListener(SigType.BoardSettled, ActivateSolveButton, true);
				CascadeUtil.CascadeTiles(null);	
			}
			else
			{
				
				Wait.For(.75f, ActivateSolveButton, true);
			}
			
		}
	}
	
	public void ActivateSolveButton()
	{
		// Removing its own BoardSettled listener first keeps it from firing again when it was
		// reached through the delay or directly. Under autoplay only mSolveActive and
		// Match3ObjectivesMet happen; the reveal, cue and letter placement are skipped.
		Signal.RemoveListener(SigType.BoardSettled, ActivateSolveButton);
		mSolveActive = true;
		Signal.Send(SigType.Match3ObjectivesMet);

		if(!Game.Instance.AutoPlayEngaged)
		{
			mObjectiveHUD.InitialSolveReveal(null);
			AudioManager.Instance.PlayCue("Audio/Cues/SolveReady");

			if(Game.Instance.CurrentLevel.BoardAllClear()) 
			{
				Game.Instance.CurrentLevel.Board.PlaceObjectiveCompleteLetters();
			}
			else
			{
				Signal.AddListener(SigType.BoardSettled, Game.Instance.CurrentLevel.Board.PlaceObjectiveCompleteLetters, true);  
			}
		}		
	}
	
	public void PhraseComplete()
	{
		Logger.Log("*** The Game is Won! ***");
		// mLevelWon makes HandlePreFail, EvaluateAllClear and the timer's out-of-time check stand
		// down from here on.
		mLevelWon = true;
		mGameEnding = true;
		mObjectiveHUD.HideSolve();
		Game.Instance.HandleWin();
		Signal.Send(SigType.WinConditionMet);
	}

	public void PendingWin()
	{
		// Marks the game as ending without setting mLevelWon, so the fail paths stay open.
		mGameEnding = true;
	}

	public void UnHideSolve()
	{
		mObjectiveHUD.UnHideSolve();
	}

	public void HandleStartWithNoObjectives()
	{
		mSolveActive = true;
		Game.Instance.CurrentLevel.LetterManager.HandleActivateSolve();
		Game.Instance.CurrentLevel.DropItemManager.HintPhaseActive = true;
	}
	
	public void HandleObjectiveComplete(Objective obj)
	{
		Logger.Log("You Just Completed the Objective: "+obj.ToString());
		
		Signal.Send<Objective>(SigType.ObjectiveComplete, obj);
		
		mObjectiveHUD.ObjectiveComplete(obj.Type);
		
		Game.Instance.CurrentLevel.DropItemManager.ObjectiveMet(obj.Type);
		
		GameTileType gTT = GameUtils.GetGameTileTypeFromObjectiveType(obj.Type);
		
		// Only objectives that map to a tile type, and whose spawn data asks to stop, add that
		// type to the set read by ObjectiveStopDrop; other types stop after notifying the signal,
		// the HUD and the drop manager.
		if(gTT == GameTileType.None)
		{
			return;
		}
		
		SpawnData sD = Game.Instance.CurrentLevel.Data.GetSpawnTileData(gTT);
		
		if(sD == null)
		{
			return;
		}
		
		if(sD.StopWhenObjectiveIsMet == true)
		{
			mObjectiveCompleteExcludes.Add(gTT);
		}
	}
	
	public bool ObjectiveStopDrop(GameTileType type)
	{
		return mObjectiveCompleteExcludes.Contains(type);
	}
	
	public void JustBeatTheFingLevel()
	{
		mObjectiveHUD.JustBeatTheFingLevel();
		ActivateSolveButton();
	}
	
	/// <summary>
	/// Waits in a fixed order, board then pending actions then quote. Each unmet stage registers a
	/// listener whose handler removes itself and calls back in here, so the checks restart from the
	/// top until all three are clear. Only then does the solve button open if every win condition
	/// holds, and a pending fail is resolved.
	/// </summary>
	void EvaluateAllClear()
	{
		if(LevelWon)
		{
			Logger.Log("EvaluateAllClear was called when the game was won!", 3);
			return;
		}

		if(!Globals.Level.BoardAllClear())
		{
			Signal.AddListener(SigType.BoardClear, HandleBoardClear, true);
			return;
		}
		
		if(!Globals.Level.ActionsAllClear()) 
		{
			Signal.AddListener(SigType.ActionsClear, HandleActionsClear, true);
			return;
		}

		if(!Globals.Quote.AllClear())
		{
			Signal.AddListener(SigType.QuoteClear, HandleQuoteClear, true);
			return;
		}
		
		if(!mSolveActive && AllWinConditionsMet())
		{
			ActivateSolveButton();
		}
		
		if(mFailCondition != FailType.None)
		{
			// If moves were restored while waiting (ChangeMovesBy and FillMoves can do this), an
			// out-of-moves fail is cancelled and the loss is not shown.
			if(mFailCondition == FailType.OutOfMoves && MovesRemaining > 0)
			{
				mFailCondition = FailType.None;
				return;
			}
			
			// A fail by time or moves with the solve already unlocked forces the solve attempt
			// instead of losing outright.
			if((mFailCondition == FailType.OutOfTime || mFailCondition == FailType.OutOfMoves) && mObjectiveHUD.SolveUnlocked)
			{
				mObjectiveHUD.ForceSolvePhrase();
				return;
			}

			Logger.Log("*** The Game is Lost! ***", 2);
			Signal.Send(SigType.LoseConditionMet);
			
			LevelContinueController tmpc = (LevelContinueController)DialogManager.Instance.Show("LevelContinueDialog");
			tmpc.SetData(mFailCondition, LetterType.None);
		}
		
	}

	public void HighlightButtonWithFade(bool show)
	{
		if(show)
		{
			mObjectiveHUD.HighlightWithBackground();
		}
		else
		{
			mObjectiveHUD.UnHighlightWithBackgound();
		}
	}

	/// <summary>
	/// Each clear handler unregisters itself before re-running EvaluateAllClear, which may register
	/// the next wait.
	/// </summary>
	public void HandleBoardClear()
	{
		Signal.RemoveListener(SigType.BoardClear, HandleBoardClear);
		EvaluateAllClear();
	}
	
	public void HandleActionsClear()
	{
		Signal.RemoveListener(SigType.ActionsClear, HandleActionsClear);
		EvaluateAllClear();
	}
	
	public void HandleQuoteClear()
	{
		Signal.RemoveListener(SigType.QuoteClear, HandleQuoteClear);
		EvaluateAllClear();
	}
	
	public void NoMatchesLeft()
	{
		// Once set, LoseConditionMet reports true; only Initialize sets it back to false.
		mNoMatches = true;
		Game.Instance.CurrentLevel.Lock();
		HandlePreFail(FailType.NoShufflePossibilities, LetterType.None);
	}

	public void ResetEndState()
	{
		// Reopens play after an end state by clearing the fail and the ending flag and showing the
		// solve control again.
		mGameEnding = false;
		mFailCondition = FailType.None;
		mObjectiveHUD.ResumeShowSolve();
		Signal.RemoveListener(SigType.BoardClear, HandleBoardClear);
		Signal.RemoveListener(SigType.QuoteClear, HandleQuoteClear);
	}
	
	public bool LoseConditionMet()
	{
		// A loss comes from no matches or from any completed objective that is not a win type;
		// objectives that ObjectiveCollected removed on completion are not seen here.
		if(mNoMatches)
		{
			return(true);
		}
		
		foreach(Objective o in mObjectives.Values)
		{
			if(o.IsComplete && o.IsWinType == false)
			{
				Logger.Log("Lose Condition.");
				return(true);
				
			}
		}
		
		return(false);
	}
	
	public bool AllWinConditionsMet()
	{
		// Non-win objectives are ignored and met ones are usually already removed, so an empty
		// dictionary counts as met.
		foreach(Objective o in mObjectives.Values)
		{
			if(o.IsWinType && !o.IsComplete)
			{
				return(false);
				
			}
		}
		
		Logger.Log("Win Condition.");
		return(true);
	}

	public bool HasObjective(ObjectiveType t)
	{
		return(mObjectives.ContainsKey(t));
	}

	public List<ObjectiveData> GetObjectivesData()
	{
		List<ObjectiveData> tmpList = new List<ObjectiveData>();
		
		return(tmpList);
	}
	
	public Objective GetObjective(ObjectiveType t)
	{
		if(mObjectives.ContainsKey(t))
		{
			return(mObjectives[t]);
		}
		
		return null;
	}

	public string GetObjectiveAmounts(ObjectiveType t)
	{
		Objective obj = GetObjective(t);
		
		if(obj == null)
		{
			return(string.Empty);
		}

		return(obj.Current+" / "+obj.Target);
	}
	
	public ObjectiveType GetObjectiveTypeForGameTileType(GameTileType gameTileType)
	{
		// Builds the enum name from the tile name, so Blue gives CollectBlue.
		ObjectiveType ret = Utils.ParseEnum<ObjectiveType>("Collect" + gameTileType.ToString(), true);
		
		return ret;
	}
	
	public Vector3 GetObjectiveIndicatorPosition( ObjectiveType objectiveType )
	{
		if(mObjectiveHUD == null)
		{
			return(Vector3.zero);
		}
		
		return mObjectiveHUD.GetObjectiveIndicatorPosition( objectiveType );
	}
	
	public void SetupCollectObjectiveEffect( ObjectiveType objectiveType, Vector3 sourcePosition )
	{
		// Spawns a collection effect prefab at sourcePosition only for the obstacle and drop types
		// listed below, and only if the level has that objective; colour collects get no effect
		// here.
		if( Globals.Level.Goals.HasObjective(objectiveType))
		{
			string effectName = null;
			switch( objectiveType )
			{
				case ObjectiveType.ClearRocks:
					effectName = "FX_rockCollectObjective";
					break;
				case ObjectiveType.BreakVines:
					effectName = "FX_vineCollectObjective";
					break;
				case ObjectiveType.ClearThorns:
					effectName = "FX_thornsCollectObjective";
					break;
			
				case ObjectiveType.StrongDropLetter:
					effectName = "FX_StrongDropLetterObjective";
					break;
			
				case ObjectiveType.DropLetter:
					effectName = "FX_DropLetterObjective";
					break;
			
				case ObjectiveType.DropSeeds:
					effectName = "FX_DropSeedObjective";
					break;
			}
			
			if( effectName != null )
			{
				GameObject obj = ResourceManager.Create( effectName, sourcePosition );
				ObjectiveCollectionHandler handle = obj.GetComponent<ObjectiveCollectionHandler>();
				handle.Activate( objectiveType );
			}
		}
	}
	
	public List<int> GetStarGoals()
	{
		return(mStarGoals);	
	}

	public int GetStarGoal(int star)
	{
		// Out-of-range stars return 0: with four entries, star 3 returns entry 3 and star 4
		// returns 0.
		if(mStarGoals.Count > star)
		{
			return(mStarGoals[star]);
		}
		
		return(0);
	}
	
	public bool ObjectivesComplete()
	{
		return(false);
	}
	
	public void FillMoves()
	{
		mMoves = 0;
	}
	
	public void EmptyMoves()
	{
		// Leaves exactly one move: an allowance of 20 sets 19 used, so the next ProcessMove
		// reaches the fail check.
		mMoves = mMovesStart - 1;
	}
	
	public void ChangeMovesBy(int i)
	{
		// Changes the allowance, not the used count, so +5 raises MovesRemaining by 5 without
		// resetting progress.
		mMovesStart += i;
	}
	
	public void SetMoveGoal(int i)
	{
		// Restarts the move count as well as replacing the allowance.
		mMoves = 0;
		mMovesStart = i;
	}
	
	public void PrintObjectives()
	{
		Logger.Log("Moves Remaining: "+MovesRemaining);
		
		string objectiveDebug = "----------SOLVE OBJECTIVES--------------\n";
		
		foreach(Objective ob in mObjectives.Values)
		{
			objectiveDebug += "    "+ob.ToString()+"\n";
		}
		
		objectiveDebug+="\n------------STAR GOALS-------------\n";
		
		// Starts at 1 to match the star indexing used by ProcessStarAchievments.
		for(int i = 1; i < mStarGoals.Count;i++)
		{
			objectiveDebug += "    Star "+(i)+" Goal = "+mStarGoals[i]+"\n";
		}
		
		
		
		objectiveDebug += "\n------------------------------";
		
		Logger.Log(objectiveDebug, 2);
	}	

	
}
