/*
 * Map marker for an area's intro card, drawn as an envelope object created from a resource and
 * parented under EnvelopeContainer. Initialize builds the envelope, hides the marker at once and
 * clears selection. Showcasing opens or closes the envelope. FocusSelect toggles between pulling
 * the letter out (hiding the map HUD) and putting it back. After the letter is put back,
 * FinishUnselect restores the HUD and either starts the first level or moves the map on to the
 * next marker. mAnimatingSelected is set while envelope animations run and is cleared by their
 * callbacks.
 */
using System;
using System.Collections.Generic;


using UnityEngine;



public class IntroMarker : BaseMapMarker
{
    public SpriteRenderer Glow;

    public ParticleSystem ParticleGlow;

    public GameObject EnvelopeContainer;
    public GameObject Envelope;

    public GameObject GiftCardContainer;
    
    public SpriteRenderer Darken;

    public GameObject OpenEffects;

    private EnvelopeControl EnvelopeCtrl;

    private TweenComp ShowcaseComp;
    private TweenComp FocusComp;

    private bool mSelected;
    private bool mAnimatingSelected;

    private LifeFocusType theme;

    private RectTransform mCardRect;


	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    /// <summary>
    /// Initialize a map marker with the given necessary data.
    /// </summary>
    public override void Initialize(ProgressPoint data, int areaOrder, float percent)
    {
        base.Initialize(data, areaOrder, percent);

        mTheme = data.Theme;
        MarkerType = MapMarkerType.Intro;

        // Set true so the Hide(0, 0) below passes the base visibility guard and snaps the
        // container down instantly.
        mVisible = true;

        // The envelope is built with the theme from data; LoadIntroCard then replaces mTheme with
        // the slice theme read from progress.
        SetInitialState();
        LoadIntroCard(data.Id);

        Hide(0, 0);

        mSelected = false;

        SetColors();
    }

    private void SetColors()
    {
        
    }

    /// <summary>
    /// Maps each theme to a fixed tint; any other value falls through to gray.
    /// </summary>
    private Color GetColor(LifeFocusType t)
    {
        switch (t)
        {
            case LifeFocusType.Love:
                return Utils.PSDColor(255, 90, 94);
            case LifeFocusType.Knowledge:
                return Utils.PSDColor(193, 120, 240);
            case LifeFocusType.Wellness:
                return Utils.PSDColor(255, 118, 220);
            case LifeFocusType.Nature:
                return Utils.PSDColor(5, 234, 180);
            case LifeFocusType.Spirituality:
                return Utils.PSDColor(89, 195, 249);
            case LifeFocusType.Creativity:
                return Utils.PSDColor(255, 205, 50);
            default:
                return Utils.PSDColor(200, 200, 200);
        }
    }


    public void FinishThemeSelectReveal()
    {
        EnvelopeCtrl.ShowLetter(false);
    }



    private void LoadIntroCard(long id)
    {
        mTheme = Game.Instance.Progress.GetSliceTheme(Data.Pie, Data.Slice);
        string themeSuffix = "Intro_Pie" + Data.Pie + "_" + mTheme.ToString();

        GiftCardContainer.SetActive(false);
    }

    public override void SetDrawOrders()
    {
    }

    public override void ShowShowcase(float delay)
    {
        Showcasing = true;

        mAnimatingSelected = true;

        // mAnimatingSelected stays true until the envelope reports that its open animation has
        // finished.
        EnvelopeCtrl.OpenEnvelope(false, false, delegate()
        {
            mAnimatingSelected = false;
            
            AudioManager.Instance.PlayCue("Audio/Cues/CardOpen1");
            
            // Only the first intro (pie 0, slice 0) moves on by itself, and only before level one
            // is beaten: it calls Intro, then FocusSelect half a second later.
            if (Data.Pie == 0 && Data.Slice == 0)
            {
                if (!GameUtils.BeatLevelOne())
                {
                    Game.Instance.CurrentMapManager.Intro();
                    Wait.For(.5f, FocusSelect);
                }
            }
        });
    }

    public override void HideShowcase(float delay)
    {
        // Returns at once when not showcasing, so the HideShowcase(0) in FinishUnselect does
        // nothing for an envelope that is already closed.
        if(!Showcasing)
        {
            return;
        }

        Showcasing = false;
        mAnimatingSelected = true;
        EnvelopeCtrl.CloseEnvelope(delegate()
        {
            mAnimatingSelected = false;
        });
        
    }

    public override void FocusSelect()
    {
        // Selection input is ignored while the quote browser dialog is open.
        if (DialogManager.Instance.IsActiveUI("QuoteBrowserDialog"))
        {
            return;
        }

        if (mSelected)
        {
            // Only the unselect path is blocked while an animation runs; the select branch below
            // starts regardless.
            if (mAnimatingSelected)
            {
                return;
            }

            mAnimatingSelected = true;
            FocusUnselect();
            mSelected = false;
        }
        else
        {
            mAnimatingSelected = true;

            EnvelopeCtrl.RemoveLetter(false, delegate()
            {
                mAnimatingSelected = false;
            });
            AudioManager.Instance.PlayCue("Audio/Cues/CardOpen2");

            Game.Instance.CurrentMapManager.Intro();
            DialogManager.Instance.Remove("MapHUD");
            DialogManager.Instance.Hide("MenuPanelDialog");
            mSelected = true;
        }

    }

    /// <summary>
    /// Marks the marker selected and shows the letter directly, with no animation, so the next
    /// FocusSelect takes the unselect path.
    /// </summary>
    public void SetFocusSelected()
    {
        mSelected = true;
        EnvelopeCtrl.SetLetterShowing();
    }

    public void FinishFocusSelect()
    {
        
    }

    private void UpdateDarken(float val)
    {
        // val 0 gives a clear overlay and val 1 gives black at 0.8 alpha; UpdateLighten runs the
        // same range in reverse.
        Darken.color = new Color(0f, 0f, 0f, val * .8f);
    }

    public void FocusUnselect()
    {
        // Automation is switched on before the letter hides; FinishUnselect switches it off again
        // only on the branch that does not start the first level.
        Game.Instance.CurrentMapManager.IsAutomated = true;
        EnvelopeCtrl.HideLetter(true, FinishUnselect);
    }

    public void FinishUnselect()
    {
        DialogManager.Instance.Show("MapHUD");
        DialogManager.Instance.Show("MenuPanelDialog");
        Game.Instance.CurrentMapManager.Rest();

        FocusComp = null;

        mAnimatingSelected = false;


        int startingScore = SaveUtils.GetLevelSaveData(Game.Instance.LevelSequence[0]).Score;

        // The first level starts on its own only from the first intro marker, and only while the
        // first level in LevelSequence has a saved score of 0. Otherwise the map rests, moves to
        // the next marker and closes this envelope.
        if (Data.Pie == 0 && Data.Slice == 0 && startingScore == 0)
        {
            Game.Instance.CurrentMapManager.PlayFirstLevel();
        }
        else
        {
            Game.Instance.CurrentMapManager.Rest();

            Game.Instance.CurrentMapManager.IsAutomated = false;
            Game.Instance.CurrentMapManager.GoToNextMarker(this);
            HideShowcase(0);
        }
    }

    private void UpdateLighten(float val)
    {
        Darken.color = new Color(0f, 0f, 0f, (1f - val) * .8f);
    }

    private void SetInitialState()
    {
        GameObject go = ResourceManager.Create("Envelope");
        EnvelopeCtrl = go.GetComponent<EnvelopeControl>();
        EnvelopeCtrl.Initialize(Data.Pie, mTheme, 0, EnvelopeContainer.transform);
        // The envelope copies this marker's scale and sits at the container's origin.
        EnvelopeCtrl.gameObject.transform.localScale = gameObject.transform.localScale;
        EnvelopeCtrl.gameObject.transform.localPosition = Vector3.zero;
        EnvelopeCtrl.ShowEnvelope(true);
    }

    
}
