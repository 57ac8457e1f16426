/*
 * Runs a full-screen fade between game screens. A caller picks the destination with SetNextState.
 * Enter puts the game in the Transition state and fades the overlay in; when that fade ends,
 * Entered calls GoToNextState, which tears down the current screen and starts the next one. Exit
 * then sets the game state that matches the destination and fades the overlay out, calling Exited
 * when the fade finishes. The destination, area index and completion callback are held in fields
 * between these calls.
 */
using UnityEngine;
using UnityEngine.UI;

#region

using System;
using System.Collections.Generic;

#endregion

public class ScreenTransitionController : DialogController
{
	// References
	public UnityEngine.UI.Image OverlayImage;
	public UnityEngine.UI.Image GlowImage;
	/// <summary>
	/// Completion callback passed on only by the MapFromTitle, MapFromLevel and EpisodeFromLevel
	/// cases; other destinations ignore it.
	/// </summary>
	public Action mOnComplete;
	private ScreenTransitionController.NextState mNextState;
	/// <summary>
	/// Area index given to map-bound destinations; stays -1 unless SetNextState receives one.
	/// </summary>
	private int NextIndex = -1;

	public enum NextState
	{
		Level,
		EpisodeLevel,
		MapFromTitle,
		MapFromLevel,
		Title,
		MapFromMap,
		Episode,
		MapFromEpisode,
		EpisodeFromLevel,
		EditorLevel,
		Event,
		EventLevel,
		EventFromLevel,
		MapFromEvent
	}

	// ------------------------------------------------------------------
	// Initialization
	// ------------------------------------------------------------------
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		return true;
	}

	// ------------------------------------------------------------------
	// Entering and Exiting
	// ------------------------------------------------------------------

	public override void Enter()
	{
		base.Enter();

		// Hide the Game Content
		Game.Instance.SetState(GameState.Transition);
		// The overlay goes from transparent to opaque over 0.75 s. Only when that fade completes
		// does Entered switch screens, so the change happens behind the overlay.
		Fade(gameObject: OverlayImage.gameObject, startAlpha: 0f, endAlpha: 1f, animDuration: 0.75f, onComplete: Entered, delay: 0f, mode: EaseType.EaseOutQuad);
	}

	public override void Entered()
	{
		base.Entered();
		GoToNextState();
	}

	public override void Exit(bool terminate)
	{
		Logger.Log("Enter Screen Trans - Exit", 1, LogTag.Dialogs);
		// EpisodeLevel, EditorLevel and MapFromMap have no branch here, so the game state is left
		// as it is for them.
		if (mNextState == ScreenTransitionController.NextState.Level)
		{
			Game.Instance.SetState(GameState.Level);
		}
		else if (mNextState == ScreenTransitionController.NextState.MapFromTitle)
		{
			Game.Instance.SetState(GameState.Map);
		}
		else if (mNextState == ScreenTransitionController.NextState.MapFromLevel)
		{
			Game.Instance.SetState(GameState.Map);
		}
		else if (mNextState == ScreenTransitionController.NextState.Title)
		{
			Game.Instance.SetState(GameState.Intro);
		}
		else if (mNextState == ScreenTransitionController.NextState.Episode)
		{
			Game.Instance.SetState(GameState.Episode);
		}
		else if (mNextState == ScreenTransitionController.NextState.MapFromEpisode)
		{
			Game.Instance.SetState(GameState.Map);
		}
		else if (mNextState == ScreenTransitionController.NextState.EpisodeFromLevel)
		{
			Game.Instance.SetState(GameState.Episode);
		}
		else if (mNextState == ScreenTransitionController.NextState.Event)
		{
			Game.Instance.SetState(GameState.Event);
		}
		else if (mNextState == ScreenTransitionController.NextState.EventLevel)
		{
			Game.Instance.SetState(GameState.Level);
		}
		else if (mNextState == ScreenTransitionController.NextState.EventFromLevel)
		{
			Game.Instance.SetState(GameState.Event);
		}
		else if (mNextState == ScreenTransitionController.NextState.MapFromEvent)
		{
			Game.Instance.SetState(GameState.Map);
		}
		// Unity's == treats a destroyed object as null, so this also catches a controller or
		// images already torn down; Exited is then called at once, with no fade.
		if (this == null || OverlayImage == null || GlowImage == null)
		{
			Logger.Log("ScreenTrans warning: Something is null when trying to EXIT", 2, LogTag.Dialogs);
			Exited();
			return;
		}

		base.Exit(terminate);
		// The 0.25 s delay holds the opaque overlay briefly before it clears; Exited runs when
		// this fade finishes.
		this.Fade(gameObject: OverlayImage.gameObject, startAlpha: 1f, endAlpha: 0f, animDuration: 0.75f, onComplete: Exited, delay: 0.25f, mode: EaseType.EaseOutQuad);
		// The glow image is faded out as well only when going from map to map.
		if (mNextState == ScreenTransitionController.NextState.MapFromMap)
		{
			this.Fade(gameObject: GlowImage.gameObject, startAlpha: 1f, endAlpha: 0f, animDuration: 0.75f, onComplete: null, delay: 0.25f, mode: EaseType.EaseOutQuad);
		}
	}

	public override void Exited()
	{
		base.Exited();
	}

	public void SetNextState(ScreenTransitionController.NextState nextState, int nextIndex = -1, System.Action onComplete = null)
	{
		mNextState = nextState;
		NextIndex = nextIndex;
		Setbackground();
		mOnComplete = onComplete;
	}

	/// <summary>
	/// Assigns Utils.PSDColor(0, 0, 0, 0) to both images, whichever destination was chosen.
	/// </summary>
	private void Setbackground()
	{
		if (mNextState == ScreenTransitionController.NextState.MapFromMap)
		{
			OverlayImage.color = Utils.PSDColor(0, 0, 0, 0);
			GlowImage.color = Utils.PSDColor(0, 0, 0, 0);
		}
		else
		{
			OverlayImage.color = Utils.PSDColor(0, 0, 0, 0);
			GlowImage.color = Utils.PSDColor(0, 0, 0, 0);
		}
	}

	private void GoToNextState()
	{
		// Destinations that change screens remove the ScreenTransition dialog themselves; Level,
		// EditorLevel, EpisodeLevel, EventLevel and MapFromMap leave it in place.
		switch (mNextState)
		{
			case ScreenTransitionController.NextState.Level:
				Game.Instance.ManageWorldMap(false);
				Game.Instance.StartNormalLevel(Game.Instance.LevelToLoad, null, null);
				break;

			case ScreenTransitionController.NextState.EditorLevel:
				Game.Instance.ManageWorldMap(false);
				Game.Instance.StartEditorLevel();
				break;

			case ScreenTransitionController.NextState.EpisodeLevel:
				EpisodeManager.Instance.ManageEpisodeMap(false);
				Game.Instance.StartEpisodeLevel(Game.Instance.LevelToLoad, null, null);
				break;

			case ScreenTransitionController.NextState.MapFromTitle:
				// With no current player marker the area falls back to 0. Either way, CurrentArea
				// is set to NextIndex before ExitToMain runs, so ExitToMain sees NextIndex.
				int startMap = 0;
				if (Game.Instance.Progress.CurrentPlayerMarker != null)
				{
					startMap = Game.Instance.Progress.GetAreaOfMarkerId(Game.Instance.Progress.CurrentPlayerMarker.Id);
				}
				Game.Instance.CurrentArea = startMap;
				DialogManager.Instance.Remove("ScreenTransition");
				Game.Instance.CurrentArea = NextIndex;
				Game.Instance.ExitToMain(mOnComplete);
				break;

			case ScreenTransitionController.NextState.MapFromLevel:
				// LastLevel is a long; only a non-negative value sets a map destination pointing
				// at that level.
				if (Game.Instance.LastLevel >= 0L)
				{
					Game.Instance.mDestination = new MapTransitionDestination(Game.Instance.LastLevel);
				}
				DialogManager.Instance.Remove("ScreenTransition");
				Game.Instance.CurrentArea = NextIndex;
				Game.Instance.ExitToMain(mOnComplete);
				break;

			case ScreenTransitionController.NextState.EpisodeFromLevel:
				// Move to Episode
				DialogManager.Instance.Remove("ScreenTransition");
				// The running level is terminated and its reference cleared before the episode map
				// opens. The same completion callback is passed for both callback arguments.
				if (Game.Instance.CurrentLevel != null)
				{
					Game.Instance.CurrentLevel.Terminate(true, true);
					Game.Instance.CurrentLevel = null;
				}
				EpisodeManager.Instance.ManageEpisodeMap(true, mOnComplete, mOnComplete);
				break;

			case ScreenTransitionController.NextState.MapFromMap:
				// The world map is closed and reopened at NextIndex while the overlay covers the
				// screen.
				Game.Instance.ManageWorldMap(false);
				Game.Instance.ManageWorldMap(true, NextIndex);
				break;

			case ScreenTransitionController.NextState.Title:
				DialogManager.Instance.Remove("ScreenTransition");
				Game.Instance.ManageWorldMap(false);
				DialogManager.Instance.Show("IntroScreenDialog");
				break;

			case ScreenTransitionController.NextState.Episode:
				DialogManager.Instance.Remove("ScreenTransition");
				Game.Instance.ManageWorldMap(false);
				EpisodeManager.Instance.ManageEpisodeMap(true, null, null);
				break;

			case ScreenTransitionController.NextState.MapFromEpisode:
				EpisodeManager.Instance.ManageEpisodeMap(false);
				int startMap2 = Game.Instance.Progress.GetAreaOfMarkerId(
					Game.Instance.Progress.CurrentPlayerMarker.Id);
				Game.Instance.CurrentArea = startMap2;
				// Episodes are refreshed only when the refresh manager reports a pending systems
				// refresh.
				if (RefreshManager.Instance.NeedsSystemsRefresh)
				{
					RefreshManager.Instance.RefreshEpisodesOnly();
				}
				DialogManager.Instance.Remove("ScreenTransition");
				Game.Instance.CurrentArea = NextIndex;
				Game.Instance.ExitToMain();
				break;
			case ScreenTransitionController.NextState.Event:
				DialogManager.Instance.Remove("ScreenTransition");
				Game.Instance.ManageWorldMap(false);
				ChallengeManager.ShowEvent();
				break;
			case ScreenTransitionController.NextState.EventLevel:
				ChallengeManager.HideEvent();
				Game.Instance.StartChallengeLevel();
				break;
			case ScreenTransitionController.NextState.EventFromLevel:
				DialogManager.Instance.Remove("ScreenTransition");
				// As with EpisodeFromLevel, the current level is torn down before the event screen
				// is shown.
				if (Game.Instance.CurrentLevel != null)
				{
					Game.Instance.CurrentLevel.Terminate(true, true);
					Game.Instance.CurrentLevel = null;
				}
				ChallengeManager.ShowEvent();
				break;

			case ScreenTransitionController.NextState.MapFromEvent:
				// Follows MapFromEpisode, but hides the event screen instead of the episode map;
				// ExitToMain again gets no callback.
				ChallengeManager.HideEvent();
				int startMap3 = Game.Instance.Progress.GetAreaOfMarkerId(
					Game.Instance.Progress.CurrentPlayerMarker.Id);
				Game.Instance.CurrentArea = startMap3;
				if (RefreshManager.Instance.NeedsSystemsRefresh)
				{
					RefreshManager.Instance.RefreshEpisodesOnly();
				}
				DialogManager.Instance.Remove("ScreenTransition");
				Game.Instance.CurrentArea = NextIndex;
				Game.Instance.ExitToMain();
				break;
		}
	}
}
