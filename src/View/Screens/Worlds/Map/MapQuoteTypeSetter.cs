/*
 * Prepares a map quote for display from phrase data. Initialize must run first: it stores the
 * data, looks up the level's pie position from the game's progress by level id, then parses text,
 * computes layout frames and builds a four-state machine. The machine begins in the "Hiding"
 * state.
 */
using System;

using UnityEngine;

public class MapQuoteTypeSetter : MonoBehaviour
{
    public PhraseData   Data;

    private Vector3     mGameCamPos;
    private string      mQuoteText;
    private string      mAuthorText;
    private string      mSourceText;
    private string      mThemeText;

    private Rect        mMasterFrame;
    private Rect        mQuoteFrame;
    private Rect        mAuthorFrame;
    private Rect        mSourceFrame;

    private LifeFocusType mTheme;

    private PiePosition mSlicePos;
    private StateMachine mStates;

    public MapQuoteTypeSetter()
    {

    }
    
    public void Initialize( PhraseData data, long levelId )
    {
        Data = data;
        // The level id is turned into a pie slice position through the game's progress data.
        mSlicePos = Game.Instance.Progress.GetProgressPositionFromId( levelId );

        ParseText();

        CalculateFrames();

        InitializeStates();
    }

    private void InitializeStates()
    {
        mStates = new StateMachine( "MapQuoteType" );

        mStates.CreateState( "Hidden" );
        mStates.CreateState( "Visible" );
        mStates.CreateState( "Showing" );
        mStates.CreateState( "Hiding" );

        // The machine is entered in "Hiding" rather than "Hidden".
        mStates.Begin( "Hiding" );
    }

    private void CalculateFrames()
    {
        // Only the quote frame is set, as a 3 by 1 rectangle at the origin.
        mQuoteFrame = new Rect( Vector2.zero, new Vector2( 3, 1 ) );
    }

    private void ParseText()
    {
    }

    private void SetType() {}

    private void SetToInitialiState() {}

    public void Show() {}
    public void Hide() {}
}
