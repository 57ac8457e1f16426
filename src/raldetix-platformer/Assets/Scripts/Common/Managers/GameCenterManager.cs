/*
 * Keeps achievements in the "Achievements" record of the static save and reports them to the
 * platform game service through a lazily created singleton. UnlockAchievement sets an id's boolean
 * once and reports it as 100 percent through Social. IncrementAndReportProgress counts steps in a
 * separate field and sends each step to Google Play Games. Both request a save before reporting,
 * so the local state stands whatever the report's callback says.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Achievements and the platform game-service account. Achievements are kept in the static save; each unlock is
/// reported to the platform's social service once, each step of a counted achievement as it happens.
/// </summary>
public class GameCenterManager
{
    private static GameCenterManager _instance;

    public static GameCenterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameCenterManager();
            }
            return _instance;
        }
    }

    public bool IsLoggedIn { get; private set; }

    public string ID { get; private set; }

    public string GetServiceType()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer ? "GameCenter" : "GooglePlay";
    }

    private SaveLoadManager.SaveLoadRecord Record
    {
        get { return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Achievements", true); }
    }

    public void UnlockAchievement(string id)
    {
        SaveLoadManager.SaveLoadField field = Record.GetSaveLoadField(id, true);
        // A repeat unlock returns here, so it neither saves nor reports again.
        if (field.Boolean)
        {
            return;
        }
        field.Boolean = true;
        SaveLoadManager.Instance.RequestSave();
        Debug.Log("[GameCenter] Achievement unlocked: " + id);
        Social.ReportProgress(id, 100.0, delegate(bool sent)
        {
            Logger.Log("[GameCenter] Achievement " + id + (sent ? " reported" : " kept on this device: no game service signed in"), 1, LogTag.Default);
        });
    }

    public void IncrementAndReportProgress(string id)
    {
        // Steps live in their own field named with the id plus "_Steps", so "coins" counts under
        // "coins_Steps".
        SaveLoadManager.SaveLoadField field = Record.GetSaveLoadField(id + "_Steps", true);
        field.Integer++;
        SaveLoadManager.Instance.RequestSave();
        // Copied now so the callback logs this call's count, even if later calls raise the field
        // first.
        int steps = field.Integer;
        GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(id, 1, delegate(bool sent)
        {
            Logger.Log("[GameCenter] Achievement " + id + " step " + steps + (sent ? " reported" : " kept on this device: no game service signed in"), 1, LogTag.Default);
        });
    }

    public void LogoutGameCenter()
    {
        if (IsLoggedIn)
        {
            // The state is cleared either way; only this log needs a signed-in account.
            Debug.Log("[GameCenter] Signed out " + ID);
        }
        IsLoggedIn = false;
        ID = string.Empty;
    }
}
