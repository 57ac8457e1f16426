/*
 * Two flags, mSolveUnlocked (set by the first reveal) and mLocksOverridden (set while an override
 * is on), decide whether the solve button is shown and takes presses. A press only counts when it
 * and its release both arrive, and a release inside the button, or anywhere when bounds are not
 * checked, calls Goals.SolvePhrase. Objective types are matched to their HUD modules in SetData.
 * Those modules pulse when effects arrive and give positions for effects to fly to. A sheen sweeps
 * across the button in Update while looping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objective HUD under the board with its solve button ("SolveButton" prefab): the ObjectiveHudController
/// as the level's ObjectiveManager drives it, plus the press/release handling of the solve button.
/// </summary>
public class SolveButtonController : ObjectiveHudController
{
    public GameObject Sheen;

    /// <summary>
    /// This maps each objective to its HUD module. An objective without an entry is skipped by
    /// completion and pulse handling and sends effects to the solve button instead.
    /// </summary>
    private Dictionary<ObjectiveType, ObjectiveHudModuleController> mIndicators = new Dictionary<ObjectiveType, ObjectiveHudModuleController>();
    private bool mSolveUnlocked = false;
    private bool mLocksOverridden = false;
    /// <summary>
    /// This is set only by an accepted press, so a release with no press before it does nothing.
    /// </summary>
    private bool mPressed = false;
    private bool mSheenLooping = false;
    private float mSheenTicker = 0f;
    private GameObject mDarken;

    public bool SolveUnlocked
    {
        get { return mSolveUnlocked; }
    }

    public bool Initialize()
    {
        // Both flags and the sheen are reset, so a reused HUD starts locked.
        mSolveUnlocked = false;
        mLocksOverridden = false;
        StopSheen();
        // the HUD's canvas lies in the UI camera's world, where InsideButtonBounds looks for the button
        Canvas canvas = GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = CameraManager.Instance.GetCamera("UI");
        }
        // Returns whatever the base Initialize returns for the "SolveButton" prefab.
        return Initialize("SolveButton");
    }

    public new void SetData(Dictionary<ObjectiveType, Objective> objectives, Action onComplete = null)
    {
        base.SetData(objectives, onComplete);
        mIndicators.Clear();
        // Passing true also finds modules on inactive objects.
        ObjectiveHudModuleController[] modules = ObjectivesArea.GetComponentsInChildren<ObjectiveHudModuleController>(true);
        int i = 0;
        // Objectives are paired with modules by position only: the i-th key gets the i-th module
        // found. Keys beyond the module count get no indicator.
        foreach (ObjectiveType type in objectives.Keys)
        {
            if (i < modules.Length)
            {
                mIndicators[type] = modules[i];
            }
            i++;
        }
    }

    public void StartHUD(Action onComplete)
    {
        gameObject.SetActive(true);
        Enter();
        if (onComplete != null)
        {
            // The callback runs right after Enter starts, without waiting for any entry animation.
            onComplete();
        }
    }

    #region Objectives
    public void ObjectiveComplete(ObjectiveType type)
    {
        // The HUD marks the objective complete only if it has an indicator, but Goals.LockComplete
        // below is called for every type.
        if (mIndicators.ContainsKey(type))
        {
            CompleteObjective(type);
        }
        // its lock opens with it (Complete's LockAnimExit); after the last one the level locks and the solve button comes
        Globals.Level.Goals.LockComplete(type);
    }

    public void ObjectiveParticleArrived(ObjectiveType type)
    {
        if (!mIndicators.ContainsKey(type))
        {
            return;
        }
        GameObject target = mIndicators[type].ObjectiveImage.gameObject;
        TweenSequence seq = Tween.CreateSequence("ObjectiveParticleArrived", target, null, 0f);
        // The pulse grows to 1.2 in 0.1 s and returns to 1 in 0.15 s, 0.25 s in total.
        seq.AddClip(Tween.ScaleTo(Vector3.one * 1.2f, 0.1f, EaseType.EaseOutQuad));
        seq.AddClip(Tween.ScaleTo(Vector3.one, 0.15f, EaseType.EaseInQuad));
        seq.Play();
    }

    /// <summary>
    /// Where on the game camera an effect should fly to reach the objective's counter.
    /// </summary>
    public Vector3 GetObjectiveIndicatorPosition(ObjectiveType type)
    {
        // This maps the UI camera's world point to the viewport and then into the game camera's
        // world, with z flattened to 0. A type with no indicator, such as one removed by
        // LockComplete, falls back to the solve button.
        Vector3 ui = mIndicators.ContainsKey(type) ? mIndicators[type].transform.position : SolveButton.transform.position;
        Vector3 viewport = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(ui);
        Vector3 world = CameraManager.Instance.GetCamera("Game").ViewportToWorldPoint(viewport);
        return new Vector3(world.x, world.y, 0f);
    }

    public void LockComplete(ObjectiveType lockType)
    {
        // After this the type's particle pulses are ignored and its effects fly to the solve
        // button.
        mIndicators.Remove(lockType);
    }

    public void JustBeatTheFingLevel()
    {
        // Both flags are cleared, so presses after the win are ignored and UnHideSolve will not
        // bring the button back.
        mSolveUnlocked = false;
        mLocksOverridden = false;
        StopSheen();
        HideSolve();
        FadeObjectives(1f);
    }
    #endregion

    #region Solve Button
    public new void InitialSolveReveal(Action onComplete = null)
    {
        // The flag is set before the base reveal runs, so the button already counts as unlocked
        // during it.
        mSolveUnlocked = true;
        base.InitialSolveReveal(onComplete);
        ShowSolve();
        LoopSheen();
        if (onComplete != null)
        {
            onComplete();
        }
    }

    public void ForceSolvePhrase()
    {
        DialogManager.Instance.Show("SolveHUD");
        DialogManager.Instance.Hide("GameHUD");
        HideSolve();
    }

    public void UnHideSolve()
    {
        // The button returns only if the solve is unlocked or locks are overridden; otherwise it
        // stays hidden.
        if (mSolveUnlocked || mLocksOverridden)
        {
            ShowSolve();
        }
    }

    public void ResumeShowSolve()
    {
        UnHideSolve();
        // The sheen resumes only for a real unlock, not for an override alone.
        if (mSolveUnlocked)
        {
            LoopSheen();
        }
    }

    public void OverrideLocks()
    {
        mLocksOverridden = true;
        ShowSolve();
    }

    public void EndLockOverrides()
    {
        mLocksOverridden = false;
        // Ending the override hides the button only if objectives have not unlocked it.
        if (!mSolveUnlocked)
        {
            HideSolve();
        }
    }

    public void HandlePress()
    {
        if (!mSolveUnlocked && !mLocksOverridden)
        {
            // Presses are ignored while the button is neither unlocked nor overridden.
            return;
        }
        mPressed = true;
        // Shrinking to 0.9 shows the press; the release restores the scale.
        SolveButton.transform.localScale = Vector3.one * 0.9f;
    }

    public void HandleRelease(Vector3 pos, bool respectBounds)
    {
        if (!mPressed)
        {
            return;
        }
        mPressed = false;
        SolveButton.transform.localScale = Vector3.one;
        // With respectBounds false, a release anywhere counts as a solve.
        if (!respectBounds || InsideButtonBounds(pos))
        {
            StopSheen();
            if (mLocksOverridden)
            {
                // solving from the out-of-moves offer ends the offer
                DialogManager.Instance.Remove("LevelContinueDialog");
            }
            Globals.Level.Goals.SolvePhrase();
        }
    }

    /// <summary>
    /// Is the game-camera point on the solve button?
    /// </summary>
    public bool InsideButtonBounds(Vector3 pos)
    {
        // A missing or inactive button never counts as hit.
        if (SolveButton == null || !SolveButton.activeInHierarchy)
        {
            return false;
        }
        // This is the reverse of GetObjectiveIndicatorPosition: the game-camera point goes through
        // the viewport into the UI camera's world, then into the button's local space, where only
        // x and y are tested against its rect.
        Vector3 viewport = CameraManager.Instance.GetCamera("Game").WorldToViewportPoint(pos);
        Vector3 ui = CameraManager.Instance.GetCamera("UI").ViewportToWorldPoint(viewport);
        RectTransform rt = SolveButton.GetComponent<RectTransform>();
        if (rt == null)
        {
            return false;
        }
        Vector3 local = rt.InverseTransformPoint(ui);
        return rt.rect.Contains(new Vector2(local.x, local.y));
    }
    #endregion

    #region Highlight and Sheen
    public void Highlight(bool highlight)
    {
        // 250 lifts the HUD above other content, and -1 puts it back.
        SortingOrder = highlight ? 250 : -1;
    }

    public void HighlightWithBackground()
    {
        // The darkening layer is made only once, so repeated calls reuse it.
        if (mDarken == null)
        {
            mDarken = GameUtils.CreateDarkenAt750();
        }
        Highlight(true);
    }

    public void UnHighlightWithBackgound()
    {
        if (mDarken != null)
        {
            // The darkening layer is destroyed and cleared here, so the next highlight makes a new
            // one.
            Destroy(mDarken);
            mDarken = null;
        }
        Highlight(false);
    }

    public void LoopSheen()
    {
        mSheenLooping = true;
        // Looping restarts the sweep from its start.
        mSheenTicker = 0f;
        if (Sheen != null)
        {
            Sheen.SetActive(true);
        }
    }

    public void StopSheen()
    {
        mSheenLooping = false;
        if (Sheen != null)
        {
            Sheen.SetActive(false);
        }
    }

    void Update()
    {
        if (!mSheenLooping || Sheen == null)
        {
            return;
        }
        // the sheen sweeps across the button once every two seconds
        mSheenTicker = (mSheenTicker + Time.deltaTime) % 2f;
        float x = Mathf.Lerp(-1f, 1f, Mathf.Clamp01(mSheenTicker / 0.6f));
        Sheen.transform.localPosition = new Vector3(x * 100f, 0f, 0f);
    }
    #endregion
}
