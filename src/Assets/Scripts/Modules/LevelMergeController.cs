/*
 * A dialog with no slide animation: Enter and Exit report Entered and Exited straight after the
 * base call. It has fields for three LevelsData sets, success and failure callbacks, pack and
 * level positions, and pack resolve and conflict lists.
 */
using System;
using System.Collections.Generic;
using Strings;
using UnityEngine;
using UnityEngine.UI;

public class LevelMergeController : DialogController
{
    private LevelsData mOriginal;
    private LevelsData mHottest;
    private LevelsData mMyChanges;

    private System.Action mOnSuccess;
    private System.Action mOnFail;

    private int mCurrentPackIndex = 0;
    private int mCurrentLevelIndex = 0;
    private int mCurrentNewPackIndex = 0;

    private List<string> mPackResolves = new List<string>();
    private List<string> mNewPackConflicts = new List<string>();

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        return true;
    }
    
    public override void Terminate()
    {
        base.Terminate();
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

}
