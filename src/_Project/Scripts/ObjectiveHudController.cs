/*
 * Places the objective HUD above the board, lays out one module per objective and, once the
 * objectives are met, plays a line clear effect and fades the solve button. Initialize moves the
 * HUD up by the board's footer, gaps and height, and listens for the objectives-met and win
 * signals. InitialSolveReveal removes its own listener and sets ObjectivesMet, which LockClear
 * reads. HandleObjectiveComplete removes the dialog and both listeners. ShowSolve and HideSolve
 * share one tween slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveHudController : DialogController 
{
	public GameObject SolveButton;
	public GameObject ObjectivesArea;

	/// <summary>
	/// SetObjectiveQuantity and CompleteObjective index this directly, so an unknown type throws
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<ObjectiveType, ObjectiveHudModuleController> mModules = new Dictionary<ObjectiveType, ObjectiveHudModuleController>();
	private Graphic[] SolveButtonGraphics;
	private TweenSequence mFadeComp;
	private bool mStartWithButton = false;
	public bool ObjectivesMet;
	private Vector3 mPosition;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		float moveHeight = 	Game.Instance.Tuning.Board.Footer * DialogManager.Instance.UIScale + 
							GameUtils.BoardGapPercent(3) * Globals.Level.BoardGaps + 
							Globals.Board.GetBoardHeight() + 
							GameUtils.BoardGapPercent(2) * Globals.Level.BoardGaps;
		// moveHeight is in scaled units, so it is divided by UIScale before the move.
		MoveBy(gameObject, new Vector3(0, moveHeight/DialogManager.Instance.UIScale, 0));

		Signal.AddListener<Action>(SigType.Match3ObjectivesMet, InitialSolveReveal);
		Signal.AddListener(SigType.WinConditionMet, HandleObjectiveComplete );
		SolveButtonGraphics = SolveButton.GetComponentsInChildren<Graphic>();
		ObjectivesMet = false;

		// Captured after the move; PlayLineClear converts this point between cameras.
		mPosition = gameObject.transform.position;

		return true;
	}

	public override void Enter()
	{
		base.Enter();
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	public void SetData(Dictionary<ObjectiveType, Objective> objectives, Action onComplete = null)
	{
		float AddedDist = 0.0f;
		switch(objectives.Count)
		{
		// Zero objectives, or more than three, run the solve reveal here; since that sets
		// ObjectivesMet, LockClear then hides the objectives area.
		case 0:
		default:
			mStartWithButton = true;
			InitialSolveReveal(onComplete);
			LockClear();
			FadeObjectives(1.0f);
			break;
		case 1:
			AddedDist = 1.0f;
			break;
		case 2:
			AddedDist = 0.5f;
			break;
		case 3:
			break;
		}
		
		int Index = 0;
		mModules.Clear();
		float xOffset = 100;
		foreach(var key in objectives.Keys)
		{
			// Modules are spaced 100 apart and centered by AddedDist: one objective sits at x 0,
			// two at -50 and 50, three at -100, 0 and 100.
			var newObjective = AddModule<ObjectiveHudModuleController>("ObjectivesHUDModule", ObjectivesArea, new Vector2(xOffset * (Index + AddedDist - 1f), 0));
			mModules.Add(key, newObjective);
			mModules[key].SetData(objectives[key], Index * 0.15f);
			Index++;
		}

		FadeObjectives(0.0f);
		
		if(onComplete != null)
		{
			onComplete();
		}
	}

	public void SetObjectiveQuantity(ObjectiveType type, int count)
	{
		mModules[type].SetCount(count);
	}

	public void HandleObjectiveComplete()
	{
		DialogManager.Instance.Remove("ObjectivesHUD");
		Signal.RemoveListener<Action>(SigType.Match3ObjectivesMet, InitialSolveReveal);
		Signal.RemoveListener(SigType.WinConditionMet, HandleObjectiveComplete);
	}

	public void CompleteObjective(ObjectiveType type)
	{
		mModules[type].Complete(true);
	}

	public void InitialSolveReveal(Action onComplete = null)
	{
		// Removing the listener here keeps the signal from triggering the reveal a second time.
		Signal.RemoveListener<Action>(SigType.Match3ObjectivesMet, InitialSolveReveal);
		PlayLineClear();
		ObjectivesMet = true;
	}

	public void PlayLineClear()
	{
		Vector3 newPos = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(mPosition);
		Vector3 ScreenPosition = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(newPos);

		
		float LineClearY =  (Game.Instance.Tuning.Board.Footer * DialogManager.Instance.UIScale +
		                     GameUtils.BoardGapPercent(3) * Globals.Level.BoardGaps +
		                     Globals.Board.GetBoardHeight() +
		                     GameUtils.BoardGapPercent(2) * Globals.Level.BoardGaps - CameraManager.Instance.OrthographicViewSize
		                     + CameraManager.Instance.GetCameraObject("Game").transform.position.y) + 45f * DialogManager.Instance.UIScale;
		
		// The effect sits at the game camera's x, at a height from the same board sum as
		// Initialize, shifted by the camera's view size and y plus 45 scaled units.
		Vector3 world = new Vector3(CameraManager.Instance.GetCameraObject("Game").transform.position.x, LineClearY);
		
		GameObject obj = ResourceManager.Create("LineClearEffect", ScreenPosition);
		obj.transform.position = world;
		obj.GetComponent<LineClearEffect>().Activate(true, world, GameTileType.Purple);
	}

	public void LockClear()
	{
		if(ObjectivesMet)
			ObjectivesArea.SetActive(false);
	}

	public void ShowSolve()
	{
		// Killing the running fade first stops two tweens from writing the button alpha at once.
		if (mFadeComp != null)
		{
			mFadeComp.ForceKill();
		}
		mFadeComp = Tween.CreateComp("FadeObjectivesButton").
			AddSequence(SolveButton).
			AddClip(Tween.OnUpdate(FadeInButton, 1, EaseType.Linear));
		mFadeComp.Play();
	}

	public void HideSolve()
	{
		if (mFadeComp != null)
		{
			mFadeComp.ForceKill();
		}
		mFadeComp = Tween.CreateComp("FadeObjectivesButton").
			AddSequence(SolveButton).
			AddClip(Tween.OnUpdate(FadeOutButton, 1.0f, EaseType.Linear));
		mFadeComp.Play();
	}

	public void FadeOutButton(float f)
	{
		for(int i = 0; i < SolveButtonGraphics.Length; i++)
		{
			Color col = SolveButtonGraphics[i].color;
			SolveButtonGraphics[i].color = new Color(col.r, col.g, col.b, (1.0f - f));
		}
	}

	public void FadeInButton(float f)
	{
		for(int i = 0; i < SolveButtonGraphics.Length; i++)
		{
			Color col = SolveButtonGraphics[i].color;
			SolveButtonGraphics[i].color = new Color(col.r, col.g, col.b, f);
		}
	}

	public void FadeObjectives(float f)
	{
		// 0 gives alpha 1 and 1 gives alpha 0, with the color forced to white.
		Color col = new Color(1f, 1.0f, 1.0f, (1.0f - f));

		foreach(ObjectiveHudModuleController module in mModules.Values)
		{
			module.ObjectiveImage.color = col;
		}
	}

	public void SolvePhrase()
	{
		// The solve HUD only opens once the board has settled.
		if(!Game.Instance.BoardSettled)
			return;

        DialogManager.Instance.Show("SolveHUD");
		DialogManager.Instance.Hide("GameHUD");
		HideSolve();
	}
}
