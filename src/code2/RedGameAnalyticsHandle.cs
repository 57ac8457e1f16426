/*
 * Turns queued gameplay telemetry into colon-separated design labels and counts them. SendEvents
 * runs its senders in a fixed order. SendMoves and SendMatches each start a fresh tally, count one
 * label per event through TallyDesignEvent and then empty the tally in SendDesignTally, so
 * mEventTally holds counts only during one of those calls. The other senders read their
 * TelemetryManager lists and derive local values per event, and SendLevelEnd continues only when
 * exactly one win or fail has been recorded.
 */
using UnityEngine;
using System.Collections; 
using System;
using System.Collections.Generic;

public class RedGameAnalyticsHandle : TelemetrySystemInterface
{
    /// <summary>
    /// Maps each label to its count. It is shared by TallyDesignEvent and SendDesignTally and stays
    /// null until it is first created.
    /// </summary>
    Dictionary<string, int> mEventTally;

    public RedGameAnalyticsHandle()
    {
    }

    public override void SendEvents()
    {
        SendMoves();
        SendMatches();
        SendGuesses();
        SendLevelEnd();
        SendRMTEvents();
        SendSocialEvents();
        SendABEvents();
        SendRetBreakEvents();
    }

    /// <summary>
    /// Replaces any existing tally with an empty one, dropping the earlier counts.
    /// </summary>
    private void CreateDesignTally()
    {
        mEventTally = new Dictionary<string, int>();
    }
    /// <summary>
    /// Creates the tally if needed, then counts the label: the first occurrence stores 1 and later
    /// ones increment it, so a label seen three times ends at 3.
    /// </summary>
    private void TallyDesignEvent(string s)
    {
        if (mEventTally == null)
        {
            CreateDesignTally();
        }

        if (!mEventTally.ContainsKey(s))
        {
            mEventTally.Add(s, 1);
        }
        else
        {
            mEventTally[s]++;
        }
    }
    /// <summary>
    /// Requires that mEventTally already exists, since a call before any creation throws
    /// NullReferenceException. Both callers create the tally first, and the method empties it at
    /// the end.
    /// </summary>
    private void SendDesignTally()
    {
        foreach (string key in mEventTally.Keys)
        {
        }
        mEventTally.Clear();
    }

    private void SendABEvents()
    {
        List<TelemetryEvent> abEvents = TelemetryManager.ABEvents;
        for (int i = 0; i < abEvents.Count; i++)
        {
            TelemetryABEvent evt = (TelemetryABEvent)abEvents[i];

            // Joins the group and cohort into one colon-separated label.
            string testDesignEvent = "ABTest" +
                ":Group_" + evt.Group +
                ":Cohort_" + evt.Cohort;
        
        }
    }

    private void SendRetBreakEvents()
    {
        List<TelemetryEvent> streakEvents = TelemetryManager.RetStreakEvents;
        for (int i = 0; i < streakEvents.Count; i++)
        {
            TelemetryBreakRetStreakEvent evt = (TelemetryBreakRetStreakEvent)streakEvents[i];
        }
    }

    private void SendSocialEvents()
    {

    }
    private void SendMoves()
    {
        List<TelemetryEvent> moveEvents = TelemetryManager.MoveEvents;

        // Starts from an empty tally so the counts cover only this pass's moves.
        CreateDesignTally();

        for (int i = 0; i < moveEvents.Count; i++)
        {
            string designMessage = string.Empty;

            TelemetryMoveEvent evt = (TelemetryMoveEvent)moveEvents[i];

            Move data = evt.MoveData;

            // A move between two color tiles gets the Normal label, such as
            // "Move:BoardSettled:Valid:Normal".
            if (Game.Instance.Tiles.IsColor(data.SelectedTile) && Game.Instance.Tiles.IsColor(data.TargetTile))
            {
                designMessage = "Move" +
                    ":" + (evt.DuringCascade ? "MidCascade" + ":" : "BoardSettled" + ":") +
                    (data.ValidMove ? "Valid" : "Invalid") + ":" +
                    "Normal";
            }
            else if (Game.Instance.Tiles.IsSpecial(data.SelectedTile) ^ Game.Instance.Tiles.IsSpecial(data.TargetTile))
            {
                // This branch is reached only when the two tiles are not both color tiles; the XOR
                // matches when exactly one of them is special.
                designMessage = "Move" +
                    ":" + (evt.DuringCascade ? "MidCascade" + ":" : "BoardSettled" + ":") +
                    (data.ValidMove ? "Valid" : "Invalid") + ":" +
                    "SpecialNormal";
            }
            else if (Game.Instance.Tiles.IsSpecial(data.SelectedTile) && Game.Instance.Tiles.IsSpecial(data.TargetTile))
            {
                // A move between two special tiles gets the Combo label.
                designMessage = "Move" +
                    ":" + (evt.DuringCascade ? "MidCascade" + ":" : "BoardSettled" + ":") +
                    (data.ValidMove ? "Valid" : "Invalid") + ":" +
                    "Combo";
            }
            else
            {
                // Any other pair of tiles is counted under the single label "error".
                designMessage = "error";
            }

            TallyDesignEvent(designMessage);
        }

        SendDesignTally();
    }

    private void SendMatches()
    {
        List<TelemetryEvent> matchEvents = TelemetryManager.MatchEvents;

        CreateDesignTally();

        for (int i = 0; i < matchEvents.Count; i++)
        {
            TelemetryMatchEvent evt = (TelemetryMatchEvent)matchEvents[i];

            MatchGroup data = evt.MatchData;

            string designMessage = string.Empty;

            if (data.PlayerMatch)
            {
                // The label records who made the match and its size, for example
                // "Match:PlayerMade:4Tiles".
                designMessage = "Match" + ":" + "PlayerMade" + ":" + data.Indices.Count.ToString() + "Tiles";
            }
            else
            {
                designMessage = "Match" + ":" + "Cascade" + ":" + data.Indices.Count.ToString() + "Tiles"; ;
            }

            // Expects one award per started group of five tiles, which is ceil(count / 5). For 7
            // tiles that gives 1 + 1 = 2: with one award the label gets ":MissedReward", and with
            // two or more it gets ":MaxReward".
            if ((data.Indices.Count / 5 + (data.Indices.Count % 5 > 0 ? 1 : 0)) > data.Awards.Count)
            {
                designMessage += ":MissedReward";
            }
            else
            {
                designMessage += ":MaxReward";
            }

            TallyDesignEvent(designMessage);
        }

        SendDesignTally();
    }

    private void SendGuesses()
    {
        List<TelemetryEvent> guessEvents = TelemetryManager.GuessEvents;

        for (int i = 0; i < guessEvents.Count; i++)
        {
            TelemetryGuessEvent evt = (TelemetryGuessEvent)guessEvents[i];

            float data = (int)evt.Letter;
            long levelID = evt.LevelID;
            bool correct = evt.Correct;

            // Builds a label such as "Guess:Correct:Level12" from the correctness flag and the
            // level id.
            string designMessage = "Guess" + ":" + (correct ? "Correct" : "Incorrect") + ":" + "Level" + levelID.ToString();
        }
    }

    private void SendPowerups()
    {
        // Every PowerUpType starts at zero so that the increment below never hits a missing key.
        Dictionary<PowerUpType, int> dict = new Dictionary<PowerUpType, int>();

        IEnumerable<PowerUpType> enums = Utils.GetEnumValues<PowerUpType>();
        foreach (PowerUpType e in enums)
        {
            dict.Add(e, 0);
        }

        for (int i = 0; i < TelemetryManager.PowerupEvents.Count; i++)
        {
            TelemetryPowerUpEvent evt = (TelemetryPowerUpEvent)TelemetryManager.PowerupEvents[i];
            // Counts uses per type; the check below picks out the types used at least once.
            dict[evt.Type]++;
        }

        foreach (PowerUpType t in dict.Keys)
        {
            if (dict[t] > 0)
            {

            }
        }
    }

    private void SendLevelEnd()
    {
        // Continues only when exactly one level end has been recorded; zero ends and multiple ends
        // both log the same message and return.
        if (TelemetryManager.LevelFails.Count + TelemetryManager.LevelWins.Count != 1)
        {
            Logger.Log("Telemetry Error! More than one level ending was recorded for a single session!");
            return;
        }

        bool success = false;
        float playTime = 0f;
        long level = 0;
        float score = 0f;

        // add item events if WIN
        if (TelemetryManager.LevelWins.Count == 1)
        {
            TelemetryLevelSuccessEvent evt = (TelemetryLevelSuccessEvent)TelemetryManager.LevelWins[0];
            // The label depends only on whether any power-up events were recorded in the session.
            string designEvent = TelemetryManager.PowerupEvents.Count > 0 ? "UsedPowerups" : "NoPowerups";

            success = true;
            level = evt.LevelID;
            playTime = evt.PlayTime;
            score = evt.Score;
        }

        // and LOSS
        if (TelemetryManager.LevelFails.Count == 1)
        {
            // Since exactly one level end passed the check above, at most one of these two
            // branches runs.
            TelemetryLevelFailEvent evt = (TelemetryLevelFailEvent)TelemetryManager.LevelFails[0];
            string designEvent = TelemetryManager.PowerupEvents.Count > 0 ? "UsedPowerups" : "NoPowerups";

            success = false;
            level = evt.LevelID;
            playTime = evt.PlayTime;
            score = evt.Score;
        }
    }

    private void SendRMTEvents()
    {
        List<TelemetryEvent> rmtEvents = TelemetryManager.RMTEvents;

        for (int i = 0; i < rmtEvents.Count; i++)
        {
            // The cast assumes every RMTEvents entry is a TelemetryRMTEvent.
            TelemetryRMTEvent evt = (TelemetryRMTEvent)rmtEvents[i];
        }
    }
}
