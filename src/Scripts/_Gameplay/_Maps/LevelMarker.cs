/*
 * Map marker for a playable level. It shows the level number, an optional mode icon, earned stars,
 * a theme-tinted body and an optional friend avatar, and its state hooks choose which overlays are
 * active and how they are coloured. Showcasing tweens the marker larger and moves the stars and
 * mode icon to showcase positions. mShowcaseCurrentPercent tracks that progress from 0 to 1, so an
 * interrupted show or hide resumes from where it stopped. Selecting a playable level opens the
 * pre-game dialog.
 */
using UnityEngine;

public class LevelMarker : BaseMapMarker
{
    public GameObject ModeMarker;
    public SpriteRenderer ModeMarkerColor;
    public SpriteRenderer ModeMarkerIcon;

    public GameObject FriendArea;
    public SpriteRenderer FriendImage;

    public GameObject MarkerObj;
    public SpriteRenderer MarkerColor;
    public SpriteRenderer MarkerDepthColor;

    public SpriteRenderer ShowcaseOverlay;
    public SpriteRenderer ActiveOverlay;
    public SpriteRenderer LockedOverlay;

    public TextMesh LevelNumber;

    public GameObject Stars;
    public SpriteRenderer Star1;
    public SpriteRenderer Star2;
    public SpriteRenderer Star3;

    private int mStars;
    public int StarCount
    {
        get
        {
            return mStars;
        }
        set
        {
            mStars = value;
        }
    }

    private LevelModeType mMode;
    public LevelModeType Mode
    {
        get
        {
            return mMode;
        }
    }

    /// <summary>
    /// Only one showcase tween is kept at a time; KillExistingShowcase stops it before a new one is
    /// created.
    /// </summary>
    private TweenSequence ShowcaseSequence;
    /// <summary>
    /// With 0.5 s in total and a 0.25 split, the two-phase show runs phase A for 0.125 s and then
    /// phase B for 0.375 s.
    /// </summary>
    private float mFullShowcaseTime = .5f;
    private float mSplitShowcasePercent = .25f;
    private float mShowcaseStartPercent = 0f;
    /// <summary>
    /// Showcase progress, from 0 at rest to 1 fully showcased, written by every update and end
    /// method.
    /// </summary>
    private float mShowcaseCurrentPercent;

    private Vector3 mActiveOverlaySize = new Vector3(1.2f, 1.2f, 1.2f);
    private Vector3 mShowcaseSize = Vector3.one * 1.35f;

    private Vector3 mStarsShowcasePos = new Vector3(0f, .5f, 0f);
    private Vector3 mModeShowcasePos = new Vector3(0f, 2.6f, 0f);

    private float mStartActiveOverlayAlpha;
    private Vector3 mStartActiveOverlayScale;
    private Vector3 mStartMarkerScale;
    private Vector3 mStartDepthPosition;
    private Vector3 mStartStarsPosition;
    private Vector3 mStartModePosition;

    private Vector3 mStartModeScale;

    private Vector3 mStartLockedScale;

    /// <summary>
    /// True when the level has no valid index. Such markers show "-", skip the friend avatar and
    /// open a message dialog when selected.
    /// </summary>
    private bool mEmpty;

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

        MarkerType = MapMarkerType.Level;

        // Valid indices run from 1 to LastLevelIndex; with LastLevelIndex 40, for example, both 0
        // and 41 give "-" and an empty marker.
        int ultimateLevalIndex = Game.Instance.GetUltimateLevelOrder(data.Id);
        if (ultimateLevalIndex <= 0)
        {
            mEmpty = true;
            LevelNumber.text = "-";
        }
        else if (ultimateLevalIndex > Game.Instance.LastLevelIndex)
        {
            LevelNumber.text = "-";
            mEmpty = true;
        }
        else
        {
            LevelNumber.text = ultimateLevalIndex.ToString();
        }

        mVisible = true;
        mShowcaseStartPercent = 0f;

        // Normal mode leaves the mode marker hidden, as EnterInitialized left it.
        if (data.Mode != LevelModeType.Normal)
        {
            SetMode(data.Mode);
        }
        
        // Runs after base.Initialize has chosen a state, and replaces that state with LockedThemed
        // or Active depending on Locked.
        SetTheme(data.Theme);

        FriendArea.SetActive(false);

        // mVisible was set true above so this zero-time Hide passes the guard and snaps the
        // container out of view.
        Hide(0f, 0f);
    }

    public override void SetDrawOrders()
    {
    }

    public void SetMode(LevelModeType mode)
    {
        mMode = mode;

        if (mode != LevelModeType.Normal)
        {
            ModeMarkerIcon.sprite = ResourceManager.GetSprite("LevelMode_" + mode.ToString());
            ModeMarker.SetActive(true);
        }
    }

    public void SetFriendArea(Texture2D i_texture)
    {
        if (mEmpty)
        {
            return;
        }

        // The sprite covers the whole texture with a centred pivot; the stencil shader is looked
        // up by name on every call.
        FriendImage.sprite = Sprite.Create(i_texture, new Rect(0f, 0f, i_texture.width, i_texture.height), new Vector2(.5f, .5f));
        FriendImage.sprite.name = "Avatar_" + i_texture.name;
        FriendImage.material.mainTexture = i_texture;
        FriendImage.material.shader = Shader.Find("Custom/Stencil_Object");
        FriendArea.SetActive(true);
    }

    #region State Methods

    /// <summary>
    /// Both locked states set mLocked, which Locked, SetTheme and the showcase code read; they
    /// differ only in the overlay tint, white here versus the theme colour.
    /// </summary>
    public override void EnterLocked()
    {
        mLocked = true;

        ShowcaseOverlay.gameObject.SetActive(false);
        LockedOverlay.gameObject.SetActive(true);
        Stars.SetActive(false);

        LockedOverlay.color = Color.white;
        LevelNumber.color = Color.white;
    }

    public override void EnterLockedThemed()
    {
        mLocked = true;

        ShowcaseOverlay.gameObject.SetActive(false);
        LockedOverlay.gameObject.SetActive(true);
        Stars.SetActive(false);

        LockedOverlay.color = ColorUtils.GetThemeMarkerColor(mTheme);
        LevelNumber.color = Color.white;
    }

    /// <summary>
    /// Active and Completed apply the same colours. Active also scales the centre overlay to 1.25
    /// instead of 1.2 and turns the stars on, while Completed leaves the stars alone.
    /// </summary>
    public override void EnterActive()
    {
        mLocked = false;

        ShowcaseOverlay.gameObject.SetActive(true);
        ActiveOverlay.gameObject.SetActive(true);
        ActiveOverlay.gameObject.transform.localScale = Vector3.one * 1.25f;

        MarkerColor.gameObject.SetActive(true);
        MarkerColor.color = ColorUtils.GetThemeMarkerColor(mTheme);

        ActiveOverlay.color = ColorUtils.GetThemeMarkerCenterColor(mTheme);
        ShowcaseOverlay.color = ColorUtils.GetThemeMarkerGlowColor(mTheme);
        
        MarkerDepthColor.gameObject.SetActive(true);
        MarkerDepthColor.color = ColorUtils.GetThemeShadowColor(mTheme);
        MarkerDepthColor.gameObject.transform.localPosition = Vector3.zero;

        LevelNumber.color = Utils.PSDColor(75, 75, 75);

        Stars.SetActive(true);
        SetStars();
    }

    public override void EnterCompleted()
    {
        mLocked = false;

        ShowcaseOverlay.gameObject.SetActive(true);
        ActiveOverlay.gameObject.SetActive(true);
        ActiveOverlay.gameObject.transform.localScale = Vector3.one * 1.2f;

        MarkerColor.gameObject.SetActive(true);
        MarkerColor.color = ColorUtils.GetThemeMarkerColor(mTheme);

        ActiveOverlay.color = ColorUtils.GetThemeMarkerCenterColor(mTheme);
        ShowcaseOverlay.color = ColorUtils.GetThemeMarkerGlowColor(mTheme);

        MarkerDepthColor.gameObject.SetActive(true);
        MarkerDepthColor.gameObject.transform.localPosition = Vector3.zero;
        MarkerDepthColor.color = ColorUtils.GetThemeShadowColor(mTheme);
        LevelNumber.color = Utils.PSDColor(75, 75, 75);
    }

    /// <summary>
    /// mLocked is true here, so a marker still in Initialized counts as locked for showcasing.
    /// </summary>
    public override void EnterInitialized()
    {
        mLocked = true;

        ModeMarker.SetActive(false);

        ShowcaseOverlay.gameObject.SetActive(true);
        ActiveOverlay.gameObject.SetActive(false);
        LockedOverlay.gameObject.SetActive(false);
        MarkerColor.gameObject.SetActive(false);
        MarkerDepthColor.gameObject.SetActive(false);
        
        Star1.gameObject.SetActive(false);
        Star2.gameObject.SetActive(false);
        Star3.gameObject.SetActive(false);

        LevelNumber.color = Color.white;
    }

    public override void LeaveLocked()
    {
        LockedOverlay.gameObject.SetActive(false);
        Stars.SetActive(true);
    }

    public override void LeaveLockedThemed()
    {
        LockedOverlay.gameObject.SetActive(false);
        Stars.SetActive(true);
    }

    public override void LeaveActive()
    {
        ActiveOverlay.gameObject.SetActive(false);
        MarkerColor.gameObject.SetActive(false);
        MarkerDepthColor.gameObject.SetActive(false);
    }

    /// <summary>
    /// Leaving Completed also hides every star, unlike leaving Active, so any stars shown later
    /// come only from SetStars.
    /// </summary>
    public override void LeaveCompleted()
    {
        ActiveOverlay.gameObject.SetActive(false);
        MarkerColor.gameObject.SetActive(false);
        MarkerDepthColor.gameObject.SetActive(false);
        Stars.SetActive(false);
        Star1.gameObject.SetActive(false);
        Star2.gameObject.SetActive(false);
        Star3.gameObject.SetActive(false);
    }

    public override void LeaveInitialized()
    {
        
    }

    /// <summary>
    /// Stars are only switched on here, never off: 0 shows none, 2 shows Star1 and Star2, and 3 or
    /// more shows all three.
    /// </summary>
    private void SetStars()
    {
        StarCount = mData.Stars;

        if (StarCount > 0)
        {
            Star1.gameObject.SetActive(true);
        }

        if (StarCount > 1)
        {
            Star2.gameObject.SetActive(true);
        }

        if (StarCount > 2)
        {
            Star3.gameObject.SetActive(true);
        }
    }

    #endregion

    #region Showcase

    public void KillExistingShowcase()
    {
        // The progress reached so far becomes the start point of the next tween; when there is no
        // sequence, the old start percent stays.
        if (ShowcaseSequence != null)
        {
            mShowcaseStartPercent = mShowcaseCurrentPercent;
            ShowcaseSequence.ForceKill();
            ShowcaseSequence = null;
        }
    }

    public override void ShowShowcase(float delay)
    {
        KillExistingShowcase();

        Showcasing = true;

        if (Locked)
        {

        }
        else
        {
            // Unlocked markers turn the depth sprite on for the showcase; locked ones leave it as
            // it is.
            MarkerDepthColor.gameObject.SetActive(true);
        }

        // Captures the current scales and positions as lerp origins, so a tween cut off midway
        // continues from there.
        SetInitialAnimationValues();

        ShowcaseSequence = Tween.CreateSequence("showcase", gameObject, EndShowShowcase);
             
        
        // The two-phase pop runs only when the marker is unlocked and starts from near rest (below
        // 0.05). A marker already partly showcased, or a locked one, uses the single quick tween
        // instead: 0.25 s if locked, 0.5 s otherwise.
        if (!Locked && mShowcaseStartPercent < .05f)
        {
            float timeA = mSplitShowcasePercent * mFullShowcaseTime;
            // Phase A's completion captures the start values again, so phase B scales the marker
            // from the 0.9 reached at the end of phase A.
            ShowcaseSequence.AddClip(Tween.OnUpdate(UpdateActiveShowShowcaseA, timeA, EaseType.EaseOutQuad).SetOnComplete(SetInitialAnimationValues));

            float timeB = (1f - mSplitShowcasePercent) * mFullShowcaseTime;
            ShowcaseSequence.AddClip(Tween.OnUpdate(UpdateActiveShowShowcaseB, timeB, EaseType.EaseInOutQuad));
        }
        else
        {
            float time = Locked ? .25f : mFullShowcaseTime;
            ShowcaseSequence.AddClip(Tween.OnUpdate(UpdateShowShowcaseQuick, time, EaseType.EaseOutQuad));
        }

        ShowcaseSequence.Play();
    }

    public override void HideShowcase(float delay)
    {
        KillExistingShowcase();

        Showcasing = false;

        SetInitialAnimationValues();

        // Hide time scales with how far the showcase got. An unlocked marker cut off at 0.6 hides
        // in 0.6 × 0.5 = 0.3 s; after a finished hide the time is 0.
        float time = mShowcaseStartPercent * (Locked ? .25f : .5f);

        ShowcaseSequence = Tween.CreateSequence("hideShowcase", gameObject, EndHideShowcase);
        ShowcaseSequence.AddClip(Tween.OnUpdate(UpdateHideShowcase, time, EaseType.EaseOutQuad));
        ShowcaseSequence.Play();
    }

    public void UpdateShowShowcaseQuick(float val)
    {
        if (Locked)
        {
            UpdateLockedShowShowcaseQuick(val);
        }
        else
        {
            UpdateActiveShowShowcaseQuick(val);
        }
    }

    public void UpdateHideShowcase(float val)
    {
        if (Locked)
        {
            UpdateLockedHideShowcase(val);
        }
        else
        {
            UpdateActiveHideShowcase(val);
        }
    }

    public void UpdateActiveShowShowcaseA(float val)
    {
        ActiveOverlay.transform.localScale = Vector3.Lerp(mStartActiveOverlayScale, Vector3.one, val);
        MarkerObj.transform.localScale = Vector3.Lerp(mStartMarkerScale, Vector3.one * .9f, val);
        // Phase A covers progress 0 to 0.25; val 0.5 gives 0.125.
        mShowcaseCurrentPercent = val * mSplitShowcasePercent;
    }

    public void UpdateActiveShowShowcaseB(float val)
    {
        ActiveOverlay.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.25f, val);
        MarkerObj.transform.localScale = Vector3.Lerp(mStartMarkerScale, mShowcaseSize, val);

        MarkerDepthColor.transform.localPosition = Vector3.Lerp(mStartDepthPosition, new Vector3(0, -.125f), val);

        Stars.transform.localPosition = Vector3.Lerp(mStartStarsPosition, mStarsShowcasePos, val);
        ModeMarker.transform.localPosition = Vector3.Lerp(mStartModePosition, mModeShowcasePos, val);
        
        ModeMarker.transform.localScale = Vector3.Lerp(mStartModeScale, Vector3.one * 1.5f, val);
        
        // Phase B covers progress 0.25 to 1; val 0.5 gives 0.25 + 0.5 × 0.75 = 0.625.
        mShowcaseCurrentPercent = mSplitShowcasePercent + val * (1f - mSplitShowcasePercent);
    }

    public void UpdateLockedShowShowcaseQuick(float val)
    {
        LockedOverlay.transform.localScale = Vector3.Lerp(mStartMarkerScale, mShowcaseSize, val);
    }

    public void UpdateActiveShowShowcaseQuick(float val)
    {
        MarkerObj.transform.localScale = Vector3.Lerp(mStartMarkerScale, mShowcaseSize, val);

        MarkerDepthColor.transform.localPosition = Vector3.Lerp(mStartDepthPosition, new Vector3(0, -.125f), val);

        Stars.transform.localPosition = Vector3.Lerp(mStartStarsPosition, mStarsShowcasePos, val);

        ModeMarker.transform.localPosition = Vector3.Lerp(mStartModePosition, mModeShowcasePos, val);
        
        ModeMarker.transform.localScale = Vector3.Lerp(mStartModeScale, Vector3.one * 1.5f, val);
        
        mShowcaseCurrentPercent = val;
    }

    public void UpdateActiveHideShowcase(float val)
    {
        if (val > .25f)
        {
            // The centre overlay holds still for the first quarter of the hide. (val − 0.25) ×
            // 1.666 reaches about 1 at val 0.85, and Vector3.Lerp clamps larger values, so the
            // overlay finishes before the rest.
            ActiveOverlay.transform.localScale = Vector3.Lerp(mStartActiveOverlayScale, Vector3.one * 1.2f, (val - .25f) * 1.666f);
        }
        MarkerObj.transform.localScale = Vector3.Lerp(mStartMarkerScale, Vector3.one, val);

        MarkerDepthColor.transform.localPosition = Vector3.Lerp(mStartDepthPosition, Vector3.zero, val);

        Stars.transform.localPosition = Vector3.Lerp(mStartStarsPosition, Vector3.zero, val);

        ModeMarker.transform.localPosition = Vector3.Lerp(mStartModePosition, new Vector3(0, 2.25f, 0), val);

        ModeMarker.transform.localScale = Vector3.Lerp(mStartModeScale, Vector3.one, val);

        // Records 1 − val, so a show started midway through the hide counts from the progress
        // still left.
        mShowcaseCurrentPercent = 1f - val;
    }

    public void UpdateLockedHideShowcase(float val)
    {
        LockedOverlay.transform.localScale = Vector3.Lerp(mStartLockedScale, Vector3.one, val);
    }

    public void EndHideShowcase()
    {
        // Snaps each animated part to the resting values that the hide updates aim for.
        if (Locked)
        {
            LockedOverlay.transform.localScale = Vector3.one;
        }
        else
        {
            ActiveOverlay.transform.localScale = Vector3.one * 1.2f;
            MarkerObj.transform.localScale = Vector3.one;
            MarkerDepthColor.transform.localPosition = Vector3.zero;
            Stars.transform.localPosition = Vector3.zero;
            ModeMarker.transform.localPosition = new Vector3(0, 2.25f, 0);
            ModeMarker.transform.localScale = Vector3.one;
        }

        mShowcaseCurrentPercent = 0f;
    }

    public void SetInitialAnimationValues()
    {
        mStartActiveOverlayAlpha = ActiveOverlay.color.a;
        mStartActiveOverlayScale = ActiveOverlay.transform.localScale;
        mStartMarkerScale = MarkerObj.transform.localScale;
        mStartDepthPosition = MarkerDepthColor.transform.localPosition;
        mStartStarsPosition = Stars.transform.localPosition;
        mStartModePosition = ModeMarker.transform.localPosition;
        mStartLockedScale = LockedOverlay.transform.localScale;

        mStartModeScale = ModeMarker.transform.localScale;
    }

    public void EndShowShowcase()
    {
        if (Locked)
        {
            LockedOverlay.transform.localScale = mShowcaseSize;
        }
        else
        {
            // Matches the final values of the show updates and marks progress as 1.
            ActiveOverlay.transform.localScale = Vector3.one * 1.25f;
            MarkerObj.transform.localScale = mShowcaseSize;
            MarkerDepthColor.transform.localPosition = new Vector3(0, -.125f);
            Stars.transform.localPosition = mStarsShowcasePos;
            ModeMarker.transform.localPosition = mModeShowcasePos;
            ModeMarker.transform.localScale = Vector3.one * 1.5f;
        }

        mShowcaseCurrentPercent = 1f;
    }

    #endregion

    #region Select

    /// <summary>
    /// Just bring the focus to the marker.
    /// </summary>
    public override void FocusSelect()
    {
        Logger.Log("Level Selected " + Id, 1, LogTag.Interactions);
        // Three outcomes: an empty marker shows a generic message, a locked marker or id -1
        // returns the map to rest, and anything else opens the pre-game dialog with SetUp as its
        // setup callback.
        if (mEmpty)
        {
            GenericDialogController dialog = (GenericDialogController)DialogManager.Instance.Show("GenericDialog");
            dialog.SetData(CSVManager.Get("GameText", "generic_msg_4", CSVManager.Language));
        }
        else if (Locked || Id == -1)
        {
            Logger.Log("Level Locked", 1, LogTag.Interactions);
            Game.Instance.CurrentMapManager.Rest();
        }
        else
        {
            DialogManager.Instance.Show<PreGameController>("PreGameDialog", SetUp, null);
        }
    }

    private void SetUp(PreGameController ctrl)
    {
        ctrl.SetUpForNormalLevel(Id, false);
    }


    #endregion
}
