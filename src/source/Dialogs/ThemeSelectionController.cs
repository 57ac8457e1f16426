/*
 * Presents six life-theme choices, each in its own container, and records the one the player picks
 * for a pie slice. SetData maps each LifeFocusType to a container index, creates one module per
 * theme, fades the title in and staggers the modules' entrances. SelectTheme stores the choice and
 * runs the caller's action. HideGifts slides the unchosen modules away and ShowSelected activates
 * the chosen one. FinishSelectTheme saves the "pie:slice" choice to the profile and grants that
 * slice's reward.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ThemeSelectionController : DialogController
{
    public Text Title;
    public RectTransform WheelMarker;

    private int mPie;
    private int mSlice;
    private LifeFocusType mTheme;
    private Action ThemeSelectedAction;

    public GameObject Content;

    public List<GameObject> Containers = new List<GameObject>();

    public LifeFocusType mSelectedTheme;
    private RectTransform mCardRect;
    private int mSelectetIndex;
    private List<ThemeSelectModuleController> ThemeModules = new List<ThemeSelectModuleController>();
    /// <summary>
    /// Maps each theme to the index of its container in Containers, so Containers needs at least
    /// six entries.
    /// </summary>
    Dictionary<LifeFocusType, int> Themes = new Dictionary<LifeFocusType,int>();
    private Color C;
    public override bool Initialize(string name)
    {
        base.Initialize(name);

        // The title starts with this color at zero alpha and is faded in by SetData's tween.
        C = Utils.PSDColor(125, 100, 140, 255);
        Title.color = new Color(C.r, C.g, C.b, 0);

        return true;
    }

    /// <summary>
    /// Themes.Add throws on a duplicate key, so SetData can run only once per instance.
    /// </summary>
    public void SetData(int pie, int slice, LifeFocusType background, Action endAction)
    {
        ThemeSelectedAction = endAction;
        mPie = pie;
        mSlice = slice;
        mTheme = background;

        Themes.Add(LifeFocusType.Knowledge, 0);
        Themes.Add(LifeFocusType.Creativity, 1);
        Themes.Add(LifeFocusType.Nature, 2);
        Themes.Add(LifeFocusType.Wellness, 3);
        Themes.Add(LifeFocusType.Love, 4);
        Themes.Add(LifeFocusType.Spirituality, 5);
        AddThemeModules();


        TweenSequence fadeIn = Tween.CreateSequence("fadeTitle", gameObject);
        fadeIn.AddClip(Tween.OnUpdate(FadeInTitle, 0.5f, EaseType.Linear, 0.75f)).Play();

        // The modules enter in order with delays of (i + 1) * 0.2 s, that is 0.2 s through 1.2 s
        // for the six themes.
        for(int i = 0; i < Themes.Count; ++i)
        {
            ThemeModules[i].SlideEnter(1, (i + 1) * 0.2f);
        }

        AudioManager.Instance.PlayCue("Audio/Cues/PiePresentsBuildout");
    }

    void AddThemeModules()
    {
        foreach (KeyValuePair<LifeFocusType, int> pair in Themes)
        {
            ThemeSelectModuleController tempController = (ThemeSelectModuleController)DialogManager.Instance.AddModuleOld("ThemeSelectModule", this, Containers[pair.Value]);
            ThemeModules.Add(tempController);
            // Each module receives its theme, the pie index and the background theme passed to
            // SetData.
            tempController.SetData(pair.Key, mPie, mTheme);
        }
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        // There is no entry animation; the dialog counts as entered at once. Exit likewise calls
        // Exited straight away.
        Entered();
    }

    public void FadeInTitle(float val)
    {
        Title.color = new Color(C.r, C.g, C.b, val);
    }
    public void FadeOutTitle(float val)
    {
        Title.color = new Color(C.r, C.g, C.b, 1 - val);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        
        Exited();
    
    }

    public override void Entered()
    {
        base.Entered();
               
    }

    public override void Exited()
    {
        base.Exited();
    }

    public void SelectTheme(LifeFocusType theme)
    { 
        mSelectedTheme = theme;
        // The choice is also written to the map's progress sequence before the caller's action
        // runs.
        Game.Instance.CurrentMapManager.ProgressSequence.NewSelectedTheme = theme;

        AudioManager.Instance.PlayCue("Audio/Cues/PiePresentOpen");

        if(ThemeSelectedAction != null)
        {
          ThemeSelectedAction();
        }
    }

    public void HideGifts()
    {
        TweenSequence fadeTitle = Tween.CreateSequence("fadeTitle", gameObject);
        fadeTitle.AddClip(Tween.OnUpdate(FadeOutTitle, 0.5f, EaseType.Linear, 0.5f)).Play();
       
        // Rest go down
        for(int i = 0; i < ThemeModules.Count; ++i)
        {
            if(ThemeModules[i].mTheme == mSelectedTheme)
            {
                continue;
            }

            // Unchosen modules alternate direction: even indices slide by -600 and odd by 600.
            // Integer division pairs the delays, so indices 0–1 start at 0 s, 2–3 at 0.1 s and 4–5
            // at 0.2 s.
            float dir = i % 2 == 0 ? -600 : 600;
            ThemeModules[i].SlideExit(dir, 0.5f, (i / 2) * 0.1f);
        }
    }

    public void ShowSelected()
    {
        for(int i = 0; i < ThemeModules.Count; ++i)
        {   
            if (ThemeModules[i].mTheme == mSelectedTheme)
            {
                ThemeModules[i].ActivateSelection();
            }
        }
    }

    public void FinishSelectTheme()
    {
        // The profile key joins pie and slice with a colon, so pie 2 slice 3 gives "2:3"; the
        // value is the selected theme as an int.
        KeyValuePair<string , int> updatedPieThemes = new KeyValuePair<string, int>(mPie.ToString() + ":" + mSlice.ToString(),(int)mSelectedTheme);

        Dictionary<string, int> updatedData = new Dictionary<string, int>();
        updatedData.Add(updatedPieThemes.Key, updatedPieThemes.Value);

        AccountManager.Instance.PutProfileData(ProfileResponse.eInclude.PACKS, updatedData, null, false);

        RewardData reward = Game.Instance.GetRewardForSlice(mPie, mSlice);

        // The slice's reward is granted as a bonus with the SliceCompletion source and an empty
        // string argument.
        Inventory.GiveBonusReward(reward.Reward.ID, reward.Reward.Quantity, ItemSource.SliceCompletion, string.Empty);
    }

    public void ShowPrize(Action end)
    {

    }
}
