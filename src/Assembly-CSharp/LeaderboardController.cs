/*
 * Shows the friends leaderboard for one level. SetData moves the content panel down by 1100,
 * remembers the level and asks LeaderboardManager for that level's leaders. The callback builds
 * one slot module per matched friend, one for the local player if they scored, and invite slots
 * when logged in. It then sorts the slots by score, trims them to the maximum and spreads them
 * horizontally. Exit calls SlideDown on the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Leaderboard;

public class LeaderboardController : DialogController
{
  public GameObject ContentPanel;

  private int mLevelindex;
  /// <summary>
  /// Slot modules currently shown; once PlaceLeaders runs, they are ordered by Score with the
  /// highest first.
  /// </summary>
  private System.Collections.Generic.List<LBD_PlayerController> mLeaderModules = new System.Collections.Generic.List<LBD_PlayerController>();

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

    SlideDown(ContentPanel, 1100, 0.5f, null, 0.0f, EaseType.EaseInQuart);

    Exited();
  }

  public void SetData(int index)
  {
    MoveBy(ContentPanel, new Vector3(0, -1100, 0));
    mLevelindex = index;
    LeaderboardManager.PrepLeadersAtLevel(index, LeaderboardCallback);
  }

  private void LeaderboardCallback(bool result)
  {
    // The request finishes later; if the dialog has already exited by then, no modules are added
    // to it.
    if (IsExited) return;

    if (result)
    {
      Leader[] leaders = LeaderboardManager.LeaderArrayAtLevel(mLevelindex);

      string debugString = "---- Leaderboard for Level " + mLevelindex + " ----\n";
      for (int i = 0; i < leaders.Length; i++)
      {
        debugString += "\tID: " + leaders[i].FBID + " \tScore: " + leaders[i].Score + "\n";
      }

      Logger.Log(debugString, 1, LogTag.Server);

      SetLeaders(leaders);
    }
    else
      Logger.Log("Unable to get leaderboard do to issue", 2, LogTag.Server);
  }

  private void SetLeaders(Leader[] i_leaders)
  {
    for (int i = 0; i < i_leaders.Length; i++)
    {
      // A module whose leader is not a known friend with a picture is removed right away.
      LBD_PlayerController player = ( LBD_PlayerController)DialogManager.Instance.AddModuleOld("LBD_PlayerModule", this, ContentPanel);
      if (player.SetData(i_leaders[i]) == true)
      {
        mLeaderModules.Add(player);
      }
      else
        DialogManager.Instance.RemoveModuleOld(player, this);
    }

    // Inside a level the live total is used; otherwise the saved score is read with mLevelindex
    // treated as one-based, so level 3 reads LevelSequence[2].
    int myscore = 0;
    if (Game.Instance.CurrentLevel != null)
      myscore = Game.Instance.CurrentLevel.LevelScore.TotalScore;
    else
      myscore = SaveUtils.GetLevelSaveData(Game.Instance.LevelSequence[mLevelindex-1]).Score;

    // The player's own slot appears only when the score is positive.
    if (myscore > 0)
    {
      LBD_PlayerController player = (LBD_PlayerController)DialogManager.Instance.AddModuleOld("LBD_PlayerModule", this, ContentPanel);
      player.SetData(myscore);
      mLeaderModules.Add(player);
    }
      
    if (FacebookManager.Instance.IsActiveLoggedIn)
    {
      // When logged in, empty invite slots pad the row to four; two friends plus the player gives
      // three modules, so one invite slot is added.
      for (int i = mLeaderModules.Count; i < 4; i++)
      {
        LBD_PlayerController player = (LBD_PlayerController)DialogManager.Instance.AddModuleOld("LBD_PlayerModule", this, ContentPanel);
        player.SetEmpty();
        mLeaderModules.Add(player);
      }
    }
    
    PlaceLeaders();
  }
   
  /// <summary>
  /// Insertion sort with the highest Score first. Equal scores never swap, so modules added earlier
  /// stay ahead. Example: scores 5, 9, 0 become 9, 5, 0.
  /// </summary>
  private void SortLeaders()
  {
    for (int i = 0; i < mLeaderModules.Count - 1; ++i)
    {
      for (int j = i+1; j > 0 && mLeaderModules[j-1].Score < mLeaderModules[j].Score; j--)
      {
        LBD_PlayerController temp = mLeaderModules[j-1];
        mLeaderModules[j-1] = mLeaderModules[j];
        mLeaderModules[j]   = temp;
      }
    }
  }

  private void PlaceLeaders()
  {
    if (mLeaderModules.Count < 1)
    {
      Logger.Log("Not enough leaders to show on this level!", 1, LogTag.Dialogs);
      return;
    }

    SortLeaders();

    // After sorting, the lowest scores sit at the end, so trimming from the end keeps the top
    // MAX_LEADERS.
    while (mLeaderModules.Count > LeaderboardForLevel.MAX_LEADERS)
    {
      DialogManager.Instance.RemoveModuleOld(mLeaderModules[mLeaderModules.Count-1], this);
      mLeaderModules.Remove(mLeaderModules[mLeaderModules.Count-1]);
    }

    float xOffset = 120.0f;
    // Slots are 120 apart and centred on x = 0; four slots give moveAmount 360 and x positions of
    // -180, -60, 60 and 180.
    float moveAmount = xOffset * (mLeaderModules.Count - 1);

    for (int i = 0; i < mLeaderModules.Count; i++)
    {
      Vector2 Pos = new Vector2(
        i * xOffset - moveAmount / 2,
        0
      );

      mLeaderModules[i].SetPosition(Pos);
    }
  }
}
