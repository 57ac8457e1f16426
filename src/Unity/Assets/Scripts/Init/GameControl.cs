/*
 * Boot object of the game. Awake registers the static instance, finds or adds the InitManager and
 * initializes save/load. Start begins initialization. Each frame Update ticks the game, account,
 * job queue, time, save, audio and music systems in a fixed order. It also launches a smoke test
 * or the auto-player dialog once a map has a focus, and steps auto-play while it is engaged.
 * Application pause, focus-gain and quit events are passed on to Game.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Root of the boot scene "Main": owns the InitManager, starts it, and pumps the game's per-frame systems.
/// </summary>
public class GameControl : MonoBehaviour
{
    private static GameControl _instance = null;

    public int LogLevel = 1;
    public string EnvironmentOverride = string.Empty;
    public string MapOverride = string.Empty;
    /// <summary>
    /// Both flags come from the process environment and are on only when the variable is exactly
    /// "1".
    /// </summary>
    public bool SmokeTest = System.Environment.GetEnvironmentVariable("SMOKE_TEST") == "1";
    public bool AutoPlayer = System.Environment.GetEnvironmentVariable("AUTO_PLAYER") == "1";

    private InitManager mInit = null;
    private List<StateMachine> mStateMachines = new List<StateMachine>();

    public static GameControl Instance { get { return _instance; } }

    public InitManager Init { get { return mInit; } }

    private void Awake()
    {
        // The latest GameControl to wake replaces any earlier instance.
        _instance = this;
        mInit = gameObject.GetComponent<InitManager>();
        if (mInit == null)
        {
            mInit = gameObject.AddComponent<InitManager>();
        }
        // Save data is initialized in Awake, before Start begins InitManager.
        SaveLoadManager.Instance.Initialize();
    }

    private void Start()
    {
        mInit.StartInit();
    }

    private void Update()
    {
        Game.Instance.Update();
        AccountManager.Instance.Update();
        JobQueue.Instance.Update();
        TimeKeeper.Update();
        SaveLoadManager.Instance.Update();
        // Audio uses unscaled time, so it keeps running when Time.timeScale is 0.
        AudioManager.Instance.Update(Time.unscaledDeltaTime);
        MusicManager.Instance.Update();
        // This waits until the current map manager exists and has a focus, so the test or dialog
        // starts only after a map is showing.
        if ((SmokeTest || AutoPlayer) && Game.Instance.CurrentMapManager != null && Game.Instance.CurrentMapManager.CurrentFocus != null)
        {
            if (SmokeTest)
            {
                SmokeTestController.Instance.StartTest();
            }
            else
            {
                DialogManager.Instance.Show("AutoPlayerSettingsDialog");
            }
            // Both flags are cleared, so this runs once. If both were set, only the smoke test
            // starts.
            SmokeTest = AutoPlayer = false;
        }
        if (Game.Instance.AutoPlayEngaged)
        {
            Game.Instance.AutoPlay.Update();
        }
    }

    public void RemoveStateMachine(StateMachine machine)
    {
        mStateMachines.Remove(machine);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        Game.Instance.OnApplicationPause(pauseStatus);
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Only gaining focus is forwarded; losing focus is ignored.
        if (hasFocus)
        {
            Game.Instance.HandleApplicationFocus();
        }
    }

    private void OnApplicationQuit()
    {
        Game.Instance.OnApplicationQuit();
    }
}
