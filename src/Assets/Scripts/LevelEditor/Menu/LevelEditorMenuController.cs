/*
 * Drives the level editor's menu bar. Each tab has a sprite property that refreshes its UI binding
 * by name. A string-keyed state machine ties each tab to an enter handler, and all tabs but
 * Discard also get an exit handler. Enter handlers swap the tab to the active sprite and ask
 * LevelEditor to move from the last state to the current one; exit handlers restore the normal
 * sprite. Initialize must run first, since it loads both sprites and builds the machine, and
 * Entered opens the Tiles tab once the slide-in has finished.
 */
using System;
using Strings;
using UnityEngine;
using UnityEngine.UI;

public class LevelEditorMenuController : DialogController
{
    /// <summary>
    /// Backing field for Play. The setter passes "Play" to UIBindings.Refresh, so that string must
    /// match the property name for the bound image to update; every sprite property below follows
    /// the same rule.
    /// </summary>
    private Sprite mPlay;

    public Sprite Play
    {
        get { return mPlay; }
        set
        {
            mPlay = value;
            UIBindings.Instance.Refresh("Play");
        }
    }

    private Sprite mSettings;

    public Sprite Settings
    {
        get { return mSettings; }
        set
        {
            mSettings = value;
            UIBindings.Instance.Refresh("Settings");
        }
    }

    private Sprite mTiles;

    public Sprite Tiles
    {
        get { return mTiles; }
        set
        {
            mTiles = value;
            UIBindings.Instance.Refresh("Tiles");
        }
    }
    
    private Sprite mObjectives;

    public Sprite Objectives
    {
        get { return mObjectives; }
        set
        {
            mObjectives = value;
            UIBindings.Instance.Refresh("Objectives");
        }
    }

    private Sprite mSave;

    public Sprite Save
    {
        get { return mSave; }
        set
        {
            mSave = value;
            UIBindings.Instance.Refresh("Save");
        }
    }

    private Sprite mBoard;

    public Sprite Board
    {
        get { return mBoard; }
        set
        {
            mBoard = value;
            UIBindings.Instance.Refresh("Board");
        }
    }

    private Sprite mPhrase;

    public Sprite Phrase 
    {
        get {return mPhrase; } 
        set
        {
            mPhrase = value;
            UIBindings.Instance.Refresh("Phrase");
        }
    }

    /// <summary>
    /// Built in Initialize; its LastState and CurrentState are what every enter handler hands to
    /// LevelEditor.Transition.
    /// </summary>
    [HideInInspector]
    public StateMachine mState;

    /// <summary>
    /// Highlight sprite for the open tab; mNorm is the resting sprite. Both are loaded in
    /// Initialize before any property is assigned.
    /// </summary>
    [HideInInspector]
    public Sprite mActive;

    [HideInInspector]
    public Sprite mNorm;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        mActive = ResourceManager.GetSprite("Button_Debug_Active");
        mNorm = ResourceManager.GetSprite("Button_Debug_Normal");

        Play = mNorm;
        Settings = mNorm;
        Tiles = mNorm;
        Objectives = mNorm;
        Save = mNorm;

        // Eight states are created, but only seven get an OnExit below, so leaving Discard runs no
        // exit handler.
        mState = new StateMachine("LevelEditorStates");
        mState.CreateState("Play");
        mState.CreateState("Settings");
        mState.CreateState("Tiles");
        mState.CreateState("Objectives");
        mState.CreateState("Save");
        mState.CreateState("Board");
        mState.CreateState("Phrase");
        mState.CreateState("Discard");

        mState.GetState("Play").OnEnter = EnterTestPlay;
        mState.GetState("Settings").OnEnter = EnterLevelSettings;
        mState.GetState("Tiles").OnEnter = EnterTileEditor;
        mState.GetState("Objectives").OnEnter = EnterObjectives;
        mState.GetState("Save").OnEnter = EnterSave;
        mState.GetState("Board").OnEnter = EnterBoardSettings;
        mState.GetState("Phrase").OnEnter = EnterPhraseSettings;
        mState.GetState("Discard").OnEnter = EnterDiscard;

        mState.GetState("Play").OnExit = ExitPlay;
        mState.GetState("Settings").OnExit = ExitSettings;
        mState.GetState("Tiles").OnExit = ExitTiles;
        mState.GetState("Objectives").OnExit = ExitObjectives;
        mState.GetState("Save").OnExit = ExitSave;
        mState.GetState("Board").OnExit = ExitBoard;
        mState.GetState("Phrase").OnExit = ExitPhrase;

        // Starts the menu 50 units below its resting place, and Enter's SlideUp of 50 brings it
        // back, so the two offsets must stay equal.
        MoveBy(gameObject, new Vector3(0, -50.0f, 0));

        return true;
    }
        
    public override void Terminate()
    {
        base.Terminate();
    }
        
    public override void Enter()
    {
        base.Enter();

        // Entered is the completion callback, so the Tiles state is only set after the 0.75 second
        // slide finishes.
        SlideUp(gameObject, 50.0f, 0.75f, Entered, 0.0f, EaseType.EaseOutQuart);
    }

    public override void Entered()
    {
        base.Entered();

        mState.SetState("Tiles");
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        // There is no exit animation here, so Exited is reported straight away.
        Exited();
    }

    /// <summary>
    /// Only the names created in Initialize have enter and exit handlers wired to them.
    /// </summary>
    public void ChangeState(string state)
    {
        mState.SetState(state);
    }

    public void EnterTestPlay()
    {
        // Every enter handler follows this pattern: highlight its tab, then pass the previous and
        // new state to the editor.
        Play = mActive;
        LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
    }

    public void EnterLevelSettings()
    {
        Settings = mActive;
        LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
    }

    public void EnterTileEditor()
    {
        Tiles = mActive;
        LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
    }

    public void EnterObjectives()
    {
        Objectives = mActive;
        LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
    }

    public void EnterBoardSettings()
    {
        Board = mActive;
        LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
    }

    public void EnterPhraseSettings()
    {
        Phrase = mActive;
        LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
    }

    public void EnterSave()
    {
        Save = mActive;

        // The chapter editor dialog opens 1.25 seconds later, but the transition below runs at
        // once and does not wait for it.
        Wait.For(1.25f, () => {
            DialogManager.Instance.Show("ChapterEditorDialog", (System.Action)null);
        }, true);

        LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
    }

    public void EnterDiscard()
    {
        // Opens a confirm prompt. The editor transition runs only in the confirm callback, and the
        // cancel callback is null, so choosing keep editing triggers no transition.
        DialogManager.Instance.Show<GenericChoiceDialog>("GenericChoiceDialog", (ctrl) => 
        {
            // The title is the localized "are_you_sure" text in upper case, and the body is the
            // "discard_exit_msg" text in the current language.
            ctrl.SetData(CSVManager.Get("GameText", "are_you_sure", CSVManager.Language).ToUpper(), CSVManager.Get("GameText", "discard_exit_msg", CSVManager.Language),
                () => {
                    LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
                }, null);

            ctrl.UseText = true;
            ctrl.SortingOrder = 1000;

            ctrl.CancelText.text = CSVManager.Get("GameText", "keep_editing", CSVManager.Language);
            ctrl.ConfirmText.text = CSVManager.Get("GameText", "discard_exit", CSVManager.Language);

        }, (System.Action)null);
    }

    /// <summary>
    /// Exit handlers only restore the normal sprite; the editor transition is driven only from the
    /// enter side.
    /// </summary>
    public void ExitPlay()
    {
        Play = mNorm;
    }

    public void ExitSettings()
    {
        Settings = mNorm;
    }

    public void ExitTiles()
    {
        Tiles = mNorm;
    }

    public void ExitObjectives()
    {
        Objectives = mNorm;
    }

    public void ExitSave()
    {
        Save = mNorm;
    }

    public void ExitBoard()
    {
        Board = mNorm;
    }

    public void ExitPhrase()
    {
        Phrase = mNorm;
    }

}
