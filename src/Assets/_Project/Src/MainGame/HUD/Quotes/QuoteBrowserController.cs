using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Browses quotes as thumbnails or as a detail carousel, with category and favorite filters
/// </summary>
public class QuoteBrowserController : DialogController
{
	//ELEMENT FIELDS
	/// <summary>
	/// Makes sure Update does nothing before LateInitialize has run
	/// </summary>
    private bool mLateInitialized = false;
	/// <summary>
	/// Is the filters currently sliding in or out?
	/// </summary>
    public bool SlidingFilters 
    {
        get{ return (mFiltersEntering || mFiltersExiting); }
    }

    /// <summary>
    /// Whole screen, no offset
    /// </summary>
    private float SCREEN_WIDTH
    {
        get { return DialogManager.Instance.UISize.x; }
    }

    /// <summary>
    /// Distance between two main units in the scrollviews
    /// </summary>
	private float mModuleWidth = 580;

    // CACHED VARIABLES
    /// <summary>
	/// The background graphics -- for fading
	/// </summary>
	private Graphic[] mBackgroundGraphics = null;
	/// <summary>
	/// The OtherError gameobject
	/// </summary>
	public GameObject OtherError;
	/// <summary>
	/// The ConnectionError gameobject
	/// </summary>
	public GameObject ConnectionError;
	/// <summary>
	/// The Background gameobject
	/// </summary>
	public GameObject Background;
	/// <summary>
	/// The Header gameobject
	/// </summary>
	public GameObject Header;
	/// <summary>
	/// The FiltersArea gameobject
	/// </summary>
	public GameObject FiltersArea;
	/// <summary>
	/// The FiltersDarken gameobject
	/// </summary>
	public GameObject FiltersDarken;
	/// <summary>
	/// The FilterCarat gameobject
	/// </summary>
	public GameObject FilterCarat;
	/// <summary>
	/// The FavoritesOn gameobject
	/// </summary>
	public GameObject FavoritesOn;
	/// <summary>
	/// The FavoritesOff gameobject
	/// </summary>
	public GameObject FavoritesOff;
	/// <summary>
	/// The CancelIcon gameobject
	/// </summary>
	public GameObject CancelIcon;
	/// <summary>
	/// The BackIcon gameobject
	/// </summary>
	public GameObject BackIcon;
	/// <summary>
	/// The FilterText gameobject
	/// </summary>
	public Text FilterText;
	/// <summary>
	/// The mCategoryButtons dictionary.
	/// </summary>
	private Dictionary<LifeFocusType, QB_FilterController> mCategoryButtons = new Dictionary<LifeFocusType, QB_FilterController>();
	/// <summary>
	/// The mFavoriteFilter bool.
	/// </summary>
	private bool mFavoriteFilter;
	/// <summary>
	/// The mFiltersEntering bool.
	/// </summary>
	private bool mFiltersEntering;
	/// <summary>
	/// The mFiltersExiting bool.
	/// </summary>
	private bool mFiltersExiting;
	/// <summary>
	/// The mShowingFilters bool.
	/// </summary>
	private bool mShowingFilters;
	/// <summary>
	/// The current LifeFocusType.
	/// </summary>
	private LifeFocusType mCurrentCategory;
	/// <summary>
	/// The mEpisodeQuoteSet HashSet.
	/// </summary>
	private HashSet<long> mEpisodeQuoteSet;
	/// <summary>
	/// The current quote as a long.
	/// </summary>
	[HideInInspector] public long CurrentQuote = 0;
	/// <summary>
	/// These variables are for horizontal mode
	/// </summary>
	public RectTransform HorzProgressBar;
	/// <summary>
	/// The horizontal pip gameobject.
	/// </summary>
	public RectTransform HorzPip;
	/// <summary>
	/// The horizontal scrollrect.
	/// </summary>
	public ScrollRect HorzScroller;
	/// <summary>
	/// The scroll handle image.
	/// </summary>
	public Image ScrollHandle;
	/// <summary>
	/// The DetailLikeCountText gameobject
	/// </summary>
	public Text DetailLikeCountText;
	/// <summary>
	/// The DetailLevelNumberText gameobject
	/// </summary>
	public Text DetailLevelNumberText;
	/// <summary>
	/// The HorzScrollContent gameobject
	/// </summary>
	public GameObject HorzScrollContent;
	/// <summary>
	/// The DetailUI gameobject
	/// </summary>
	public GameObject DetailUI;
	/// <summary>
	/// The starting tween position for horizontal tweens.
	/// </summary>
	private float mStartHorzTweenPos;
	/// <summary>
	/// The ending tween position for horizontal tweens.
	/// </summary>
	private float mEndHorzTweenPos;
	/// <summary>
	/// The ShareArea gameobject
	/// </summary>
	public GameObject ShareArea;
	/// <summary>
	/// The PerLevelUI gameobject
	/// </summary>
	public GameObject PerLevelUI;
	/// <summary>
	/// The DetailFilledHeart gameobject
	/// </summary>
	public GameObject DetailFilledHeart;
	/// <summary>
	/// The LearnMoreArea gameobject
	/// </summary>
	public GameObject LearnMoreArea;
	/// <summary>
	/// The DetailEmptyHeart gameobject
	/// </summary>
	public GameObject DetailEmptyHeart;
	/// <summary>
	/// Is the level liked bool.
	/// </summary>
	private bool mDetailFavorite = false;
	/// <summary>
	/// Are we tweening from off to on bool
	/// </summary>
	private bool mDetailFavToOff = false;
	/// <summary>
	/// Are we tweening from on to off bool
	/// </summary>
	private bool mDetailFavToOn = false;
	/// <summary>
	/// The mShowingPerLevelUI bool.
	/// </summary>
	private bool mShowingPerLevelUI = false;
	/// <summary>
	/// The mMaxDetailCount int.
	/// </summary>
	private int mMaxDetailCount = 7;
	/// <summary>
	/// The mDetailPool of QetailControllers.
	/// </summary>
	private List<QB_DetailController> mDetailPool = new List<QB_DetailController>();
	/// <summary>
	/// The mControllerFromQuoteID dict of DetailControllers
	/// </summary>
	private Dictionary<long, QB_DetailController> mControllerFromQuoteID = new Dictionary<long, QB_DetailController>();
	/// <summary>
	/// The mLastDetailIndex of the last Detail View
	/// </summary>
	private int mLastDetailIndex = 0;
	/// <summary>
	/// The mDetailEmptyHeart Image
	/// </summary>
	private Image mDetailEmptyHeart;
	/// <summary>
	/// The mDetailFilledHeart Image
	/// </summary>
	private Image mDetailFilledHeart;
	/// <summary>
	/// The mDetailPositions Vector2 dict
	/// </summary>
	private Dictionary<long, Vector2> mDetailPositions = new Dictionary<long, Vector2>();
	/// <summary>
	/// This is the horizontal scroll seqeunce
	/// </summary>
	private TweenSequence mHorzScrollSeq;
	/// <summary>
	/// This is the per level UI fade sequence, so we can control it.
	/// </summary>
	private TweenSequence mFadeDetailContentSeq;
	/// <summary>
	/// The mHorzRect RectTransform.
	/// </summary>
	private RectTransform mHorzRect;
	
	/// <summary>
	/// These variables are for vertical mode
	/// </summary>
	public GameObject VertScrollContent;
	/// <summary>
	/// The NoResults gameobject.
	/// </summary>
	public GameObject NoResults;
	/// <summary>
	/// The vertical scrollrect.
	/// </summary>
	public ScrollRect VertScrollRect;
	/// <summary>
	/// The last Vertical Scroll event.
	/// </summary>
	private float mLastScrollEvent;
	/// <summary>
	/// The value that will be faded from, for cross fades.
	/// </summary>
	private float mFadeScrollBarStartValue;
	/// <summary>
	/// The last y value of the scrollview
	/// </summary>
	private float mLastY;
	/// <summary>
	/// The first y value of the scrollview
	/// </summary>
	private float mFirstY;
	/// <summary>
	/// The seconds to fade scroll handle variable.
	/// </summary>
	private float mSecondsToFadeScrollHandle = 0.2f;
	/// <summary>
	/// Are we showing thumbnails bool
	/// </summary>
	private bool mShowingThumbnails = false;
	/// <summary>
	/// The mMaxThumbnailsLoaded float.
	/// </summary>
	private float mMaxThumbnailsLoaded = 18;
	/// <summary>
	/// The mScrollHandleHidden bool.
	/// </summary>
	private bool mScrollHandleHidden = false;
	/// <summary>
	/// Whether the vertical scroll velocity has dropped below four hundred
	/// </summary>
	private bool mEffectivelyStopped = false;
	/// <summary>
	/// The mThumbPool list of Thumnails
	/// </summary>
	private List<QB_ThumbnailController> mThumbPool = new List<QB_ThumbnailController>();
	/// <summary>
	/// The mLastThumbIndex in the ThumbPool
	/// </summary>
	private int mLastThumbIndex = 0;
	/// <summary>
	/// The mVisibleThumbs List.
	/// </summary>
	private List<QB_ThumbnailController> mVisibleThumbs = new List<QB_ThumbnailController>();
	/// <summary>
	/// The mLoadingLevels List.
	/// </summary>
	private List<long> mLoadingLevels = new List<long>();
	/// <summary>
	/// The mSpecialThumb ThumbnailController.
	/// </summary>
	private QB_ThumbnailController mSpecialThumb;
	/// <summary>
	/// The mThumbnailPositions dict.
	/// </summary>
	private Dictionary<long, Vector2> mThumbnailPositions = new Dictionary<long, Vector2>();
	/// <summary>
	/// The mThumbnailAnims list of animations
	/// </summary>
	private List<RedTween.Set> mThumbnailAnims = new List<RedTween.Set>();
	/// <summary>
	/// This is the scroll handle sequence, for animating it in and out
	/// </summary>
	private TweenSequence mScrollHandleSeq;
	/// <summary>
	/// This is the NoContent sequence, for animating it in and out
	/// </summary>
	private TweenSequence mNoResultsSeq;
	/// <summary>
	/// The mVertRect RectTransform.
	/// </summary>
	private RectTransform mVertRect;
	/// <summary>
	/// The mNoResultsIcon Image.
	/// </summary>
	private Image mNoResultsIcon;
	/// <summary>
	/// The mQualifiedQuotes List.
	/// </summary>
	private List<long> mQualifiedQuotes;
	/// <summary>
	/// The mNoResultsGraphics Graphics.
	/// </summary>
	private Graphic[] mNoResultsGraphics;
	
	/// <summary>
	/// This is the Lightweight Loading gameobject. Show when we need it, with its Text.
	/// </summary>
	private Text mInitialLoadingText;
	
	public override bool Initialize(string name)
    {
        base.Initialize(name);

		QuoteManager.Instance.RefreshQuotes();

        // Get the pieces
		mBackgroundGraphics = Background.GetComponentsInChildren<Graphic>();

        // Fade out the background 
        FadeBackground(0);

		//Hide the detail view
		DetailUI.SetActive(false);
		
		SetColor(LifeFocusType.None);
		
		MoveBy(Header, new Vector3(0, 150, 0));
		
        return true;
    }

    public void FadeBackground(float f)
    {
        for (int i = 0; i < mBackgroundGraphics.Length; i++)
        {
            Color c = mBackgroundGraphics[i].color;
            mBackgroundGraphics[i].color = new Color(c.r, c.g, c.b, f);
        }
    }

    public void LateInitialize()
    {
		SetupFilters();
        mCategoryButtons[LifeFocusType.None].Select();
		mCurrentCategory = LifeFocusType.None;
		FiltersDarken.GetComponent<Image>().color = new Color(0,0,0,0);
		
		mFavoriteFilter = false;
		
		// Cache all high level gameobjects and components
		mHorzRect = HorzScrollContent.GetComponent<RectTransform>();
		FavoritesOn.SetActive(false);
		FavoritesOff.SetActive(true);
		PopulateShareIcons();
		DetailUI.SetActive(false);
		mDetailFilledHeart = DetailFilledHeart.GetComponent<Image>();
		mDetailEmptyHeart = DetailEmptyHeart.GetComponent<Image>();
		
		mVertRect = VertScrollContent.GetComponent<RectTransform>();
		mNoResultsIcon = NoResults.GetComponentInChildren<Image>();
		mNoResultsGraphics = NoResults.GetComponentsInChildren<Graphic>();
		
		mInitialLoadingText = Background.GetComponentInChildren<Text>();
        InitializeCardPools();

		mLateInitialized = true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        // This is a bit of a hack for when you click to a new level
        CurrentQuote = 0;
		if (Game.Instance.CurrentLevel != null)
			Game.Instance.CurrentLevel.Lock();
		if (Game.Instance.CurrentMapManager != null)
			Game.Instance.CurrentMapManager.Lock();
        base.Enter();

        Tween.CreateSequence("FadeQB", gameObject, null, 0)
            .AddClip(Tween.OnUpdate(FadeBackground, 0.3f, EaseType.EaseOutQuad, 0))
            .Play();
        SlideDown(Header, 150, 0.5f, Entered, 0.2f, EaseType.EaseOutQuint);

		Signal.AddListener(SigType.BackButton, HandleBackButton, true);

		TelemetryManager.ProcessViewQuoteBrowser();
    }

    public override void Entered()
    {
        base.Entered();

        // LateInitialize does not work in the base Enter function
        // because everything is disabled.
        LateInitialize();
        Tween.CreateSequence("FadeOutLoadingText", gameObject, null, 0)
            .AddClip(Tween.OnUpdate(FadeOutInitialLoadingText, 0.3f, EaseType.EaseInQuad, 0))
            .Play();

        if (CurrentQuote == 0)
        {
            FillThumbnails();
        }
        else
        {
            mQualifiedQuotes = GetFilteredQuoteList();
            FillDetailView(CurrentQuote);
        }        
    }

    void FadeOutInitialLoadingText(float f)
    {
        Color c = mInitialLoadingText.color;
        mInitialLoadingText.color = new Color(c.r, c.g, c.b, 1 - f);
    }

    public void SetData(long quoteID=0)
    {
        CurrentQuote = quoteID;
    }

    public override void Exit(bool terminate)
    {		
		if (Game.Instance.CurrentMapManager != null)
        {
			Game.Instance.CurrentMapManager.Resume();
			RateAppManager.Instance.ClosedQuoteBrowser();
			RateAppManager.Instance.CheckShowRatePrompt();
        }
		
		if (Game.Instance.CurrentLevel != null)
			Game.Instance.CurrentLevel.Resume();
			
		// This is important, or else we get the short light on tween.
		if (mScrollHandleSeq != null)
			mScrollHandleSeq.ForceKill();
		FadeOutScrollBar(1);

		base.Exit(terminate);

		Signal.RemoveListener(SigType.BackButton, HandleBackButton);

		DialogManager.Instance.Show("MapHUD");			
        Exited();
    }

	//END CORE FUNCTIONS

	//CROSS DARK/LIGHT
	void Update()
	{
		if (!mLateInitialized)
			return;

        if (!mScrollHandleHidden && mLastScrollEvent + mSecondsToFadeScrollHandle < Time.time)
		{
			HideScrollHandle();
		}
		// Fade the scroll handle back in
        if (mScrollHandleHidden && mLastScrollEvent + mSecondsToFadeScrollHandle > Time.time)
        {
			ShowScrollHandle();
		}
	}
	
	//CROSS DARK/LIGHT
	public void HandleExit()
    {
        if (mShowingThumbnails)
        {
            for (int i = 0; i < mThumbnailAnims.Count; i++)
            {
                if (mThumbnailAnims[i] != null)
                    mThumbnailAnims[i].Kill();
            }
            
            DialogManager.Instance.Remove("QuoteBrowserDialog");

        }else
        {
			FillThumbnails();
		}
	}
    
	private void InitializeCardPools()
	{
		// Create and configure the thumbnail pool
		for (int i = 0; i < mMaxThumbnailsLoaded; i++)
		{
			QB_ThumbnailController controller = (QB_ThumbnailController)DialogManager.Instance.AddModuleOld("QB_ThumbnailModule", this, VertScrollContent);
			controller.gameObject.SetActive(false);
			mThumbPool.Add(controller);
		}
		
		// Create and configure the detail pool
		for (int i = 0; i < mMaxDetailCount; i++)
		{
			QB_DetailController controller = (QB_DetailController)DialogManager.Instance.AddModuleOld("QB_DetailModule", this, HorzScrollContent);
			mDetailPool.Add(controller);
			mDetailPool[i].gameObject.SetActive(false);
		}
	}

	// Thumbnails
	
	public void RedrawThumbnails(bool force=false)
    {
        if (mQualifiedQuotes.Count == 0)
            return;
		if (force)
			mEffectivelyStopped = false;

        // This seemed like a good way to keep it buttery smooth
        float offScreenThreshold = 600;

        // Move off-screen cards off-screen
		float offset = mVertRect.anchoredPosition.y;
		
		// This could be smoother, but we have to minus off hte y value
		if (-mLastY-offset < 1136+offScreenThreshold && mThumbPool[mLastThumbIndex].QuoteID != mQualifiedQuotes[mQualifiedQuotes.Count-1])
		{
			mEffectivelyStopped = false;
			// Get the next quoteId
			long quoteId = mQualifiedQuotes[(mQualifiedQuotes.IndexOf(mThumbPool[mLastThumbIndex].QuoteID)+1)];
			QB_ThumbnailController conTemp = mThumbPool[0];
			mThumbPool.RemoveAt(0);
			conTemp.SetPosition(mThumbnailPositions[quoteId]);
            conTemp.SetData(quoteId);
            mThumbPool.Add(conTemp);
			// Set a few values for the offscreen checks
			mFirstY = mThumbnailPositions[mThumbPool[0].QuoteID].y;
			mLastY = mThumbnailPositions[mThumbPool[mLastThumbIndex].QuoteID].y;
		}   
        if (offset+mFirstY < offScreenThreshold && mThumbPool[0].QuoteID != mQualifiedQuotes[0])
        {
            mEffectivelyStopped = false;
            long quoteId2 = mQualifiedQuotes[(mQualifiedQuotes.IndexOf(mThumbPool[0].QuoteID) - 1)];
            QB_ThumbnailController conTemp2 = mThumbPool[mLastThumbIndex];
            mThumbPool.RemoveAt(mLastThumbIndex);
            conTemp2.SetPosition(mThumbnailPositions[quoteId2]);
            conTemp2.SetData(quoteId2);
            mThumbPool.Insert(0, conTemp2);
            mFirstY = mThumbnailPositions[mThumbPool[0].QuoteID].y;
            mLastY = mThumbnailPositions[mThumbPool[mLastThumbIndex].QuoteID].y;
        }
        if (VertScrollRect.velocity.magnitude < 400)
        {
			// If we haven't done this already
			if (!mEffectivelyStopped)
			{			
				mEffectivelyStopped = true;
	            mVisibleThumbs.Clear();

				// Load any thumbs that are on-screen
				for (int i = 0; i <= mLastThumbIndex; i++)
				{
					if (mThumbnailPositions[mThumbPool[i].QuoteID].y > -offset)
						continue;
					if (mThumbnailPositions[mThumbPool[i].QuoteID].y < -(offset + 1136 + 350))
						break;
					mVisibleThumbs.Add(mThumbPool[i]);
				}

				mLoadingLevels.Clear();

				// Load the cards if they are all on screen
				for (int i = 0; i < mVisibleThumbs.Count; i++)
				{
					if (!mVisibleThumbs[i].Loaded)
						mLoadingLevels.Add(mVisibleThumbs[i].QuoteID);
				}
				for (int i = 0; i < mVisibleThumbs.Count; i++)
				{
					mVisibleThumbs[i].LoadCard();
				}
				// If no high-super-res images are loading, load the low-res thumbs around here
				if (mLoadingLevels.Count == 0)
				{
					LoadOffScreenCards();
				}
			}
        }
        else
        {
            mEffectivelyStopped = false;
        }
	}
	
	public void VisibleCardLoaded(long levelID)
	{
		if (mLoadingLevels.Contains(levelID))
			mLoadingLevels.Remove(levelID);
		else
			return;
		
		// When all the main cards are loaded, load the rest.
		if (mLoadingLevels.Count == 0)
		{
			LoadOffScreenCards();
		}
	}
	
	private void LoadOffScreenCards()
	{
		// Load all surrounding off-screen cards
		for (int i = 0; i < mThumbPool.Count; i++)
		{
			mThumbPool[i].LoadCard();
		}
	}

	public void VertScrollMoved()
	{
		// If we have the carousel in front of us, nothing happening here is important!
        if (!mShowingThumbnails)
            return;
		ScrollviewUpdated();
		RedrawThumbnails();
	}

    /// <summary>
    /// So... we've chosen not to query the database more than once. Which means we need to build everything on the client size, and it is:
    /// 580 pixels for cards in thumbnail mode, 
    /// 50 thumbnail, card padding
	///  = 17 units of height
    /// +(n-1)/2 for the number of skipped rows
    /// </summary>
    public void FillThumbnails()
    {
		mVertRect.anchoredPosition = Vector2.zero;
        mShowingThumbnails = true;
        CancelIcon.SetActive(true);
        BackIcon.SetActive(false);
        NoResults.SetActive(false);
		FadeInNoResults(0);
        RemoveAllDetails();

        // Force kill whatever scroll handle animation is going
        if (mScrollHandleSeq != null)
            mScrollHandleSeq.ForceKill();
        FadeOutScrollBar(1);
        Signal.RemoveListener(SigType.AssetBundleTimeout, HandleTimeout);
		if (IsExiting)
			return;
		
		// CROSS LIGHT / DARK
		// Remove loading dialog
		DialogManager.Instance.Remove("LoadingLightDialog");
		
        // Unified these two bools because we do a feature for mobile
        bool doubled = false;
        
		float thumbnailHeight = 350;
        float index = thumbnailHeight; // starting point
        
        // Before this is used, we need to calculate page padding and stuff.
        float thumbWidth = 150;
        #if UNITY_IPHONE || UNITY_ANDROID
	        if (Utils.ScreenRatio() > .65)
    	        thumbWidth = 177;
	    #endif
		
        mQualifiedQuotes = GetFilteredQuoteList();
        
		// Set up all the thumbnails
        bool single = !doubled;
        for (int i = 0; i < mQualifiedQuotes.Count; i++)
        {
			mThumbnailPositions.Add(mQualifiedQuotes[i], new Vector2(single ? -thumbWidth : thumbWidth, -index));
            if (!single)
                index += thumbnailHeight;
            single = !single;
        }
        
        int maxForAnim = mQualifiedQuotes.Count < 6 ? mQualifiedQuotes.Count : 6;
        float anticipation = 0.2f;
        mLastThumbIndex = 0;
		mThumbnailAnims.Clear();
		for (int i = 0; i < mThumbPool.Count; i++)
		{
			if (i<mQualifiedQuotes.Count)
			{
				// Add a thumbnail to the end of the scrollrect
				QB_ThumbnailController tempController = mThumbPool[i];
				tempController.gameObject.SetActive(true);
				tempController.SetData(mQualifiedQuotes[i]);
				tempController.SetPosition(mThumbnailPositions[mQualifiedQuotes[i]]);
				if (i < maxForAnim)
				{
					// Slide in the top 6 thumbnails.
					tempController.MoveBy(tempController.gameObject, new Vector3(0, -1100, 0));
					if (i < maxForAnim-1)
						mThumbnailAnims.Add(tempController.SlideUp(tempController.gameObject, 1100, 0.75f, null, anticipation + (0.1f * i)));
					else
						mThumbnailAnims.Add(tempController.SlideUp(tempController.gameObject, 1100, 0.75f, ()=>{ if (!IsExited && !IsExiting) RedrawThumbnails(true); mThumbnailAnims.Clear(); }, anticipation + (0.1f * i)));	
				}

                mLastThumbIndex = i; // just makes it easier to relocate
            }
            else
			{
				mThumbPool[i].gameObject.SetActive(false);
			}
        }

        // Make sure we don't go off-screen early and change the size of the scrollview
        if (mQualifiedQuotes.Count > 0)
        {
            mFirstY = mThumbnailPositions[mThumbPool[0].QuoteID].y;
            mLastY = mThumbnailPositions[mThumbPool[mLastThumbIndex].QuoteID].y;
        }
        else
        {
            NoResults.SetActive(true);
			if (mCurrentCategory == LifeFocusType.None)
				// set event to all quotes icon for now
		        mNoResultsIcon.sprite = ResourceManager.GetSprite("Icon_AllQuotes");
			else
				mNoResultsIcon.sprite = ResourceManager.GetSprite("Icon_"+GameUtils.GetNaturalThemeName(mCurrentCategory));
			if (mNoResultsSeq != null)
				mNoResultsSeq.ForceKill();
			mNoResultsSeq = Tween.CreateSequence("NoContentFade", gameObject, null, 0.3f);
			mNoResultsSeq.AddClip(Tween.OnUpdate(FadeInNoResults, 0.7f, EaseType.EaseInOutQuad, 0));
			mNoResultsSeq.Play();
        }

        // Make sure we can only scroll as far as we've dynamically told it to.
        VertScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, ((mQualifiedQuotes.Count + 1 + (doubled ? 1 : 0)) / 2 * thumbnailHeight) + 100);
	}

	private void FadeInNoResults(float f)
	{
		for (int i = 0; i < mNoResultsGraphics.Length; i++)
		{
			Color c = mNoResultsGraphics[i].color;
			mNoResultsGraphics[i].color = new Color(c.r, c.g, c.b, f);
		}
	}

    public void RemoveAllThumbnails()
    {
		mThumbnailPositions.Clear();
		for (int i = 0; i < mThumbPool.Count; i++)
		{
		    mThumbPool[i].gameObject.SetActive(false);
		}

        VertScrollContent.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		RemoveAllDetails();
    }
    
	//Call from vert
	private void ScrollviewUpdated()
	{
		mLastScrollEvent = Time.time;
	}
	//CROSS DARK/LIGHT
	private void ShowScrollHandle()
	{
		if (mScrollHandleHidden)
            {
                mFadeScrollBarStartValue = ScrollHandle.color.a;
                mScrollHandleHidden = false;
                if (mScrollHandleSeq != null)
                    mScrollHandleSeq.ForceKill();
                mScrollHandleSeq = Tween.CreateSequence("ShowHandle", gameObject, null, 0)
                    .AddClip(Tween.OnUpdate(FadeInScrollBar, 0.2f, EaseType.Linear, 0));
                mScrollHandleSeq.Play();
            }
	}
	//CROSS DARK/LIGHT
	private void HideScrollHandle()
	{
		if (!mScrollHandleHidden)
            {
                mScrollHandleHidden = true;
                mScrollHandleSeq = Tween.CreateSequence("HideHandle", gameObject, null, 0)
                    .AddClip(Tween.OnUpdate(FadeOutScrollBar, 0.5f, EaseType.Linear, 0));
                mScrollHandleSeq.Play();
            }
	}
    
    // Big Handle
	//CROSS DARK/LIGHT
	private void FadeOutScrollBar(float f)
    {
        Color c = ScrollHandle.color;
        ScrollHandle.color = new Color(c.r, c.g, c.b, 1 - f);
    }

	//CROSS DARK/LIGHT
    private void FadeInScrollBar(float f)
    {
        Color c = ScrollHandle.color;
        float g = (1 - mFadeScrollBarStartValue) * f + mFadeScrollBarStartValue;
        ScrollHandle.color = new Color(c.r, c.g, c.b, g);
    }
    
	//CROSS DARK/LIGHT
	// NO DIFFERENCE
	public void RemoveAllDetails()
    {
        DetailUI.SetActive(false);
		mDetailPositions.Clear();
		for (int i = 0; i < mDetailPool.Count; i++)
		{
		    mDetailPool[i].gameObject.SetActive(false);
		}
	}
	
	//NO DARK/LIGHT
	public void FillDetailView(long quoteID=0)
	{
		// Confirm we're in detail view
		mShowingThumbnails = false;
		CancelIcon.SetActive(false);
		BackIcon.SetActive(true);
		if (IsExiting)
			return;

        // Force kill whatever scroll handle animation is going
        if (mScrollHandleSeq != null)
            mScrollHandleSeq.ForceKill();
        FadeOutScrollBar(1);
		
		CurrentQuote = quoteID;
		
		mControllerFromQuoteID = new Dictionary<long, QB_DetailController>();
		
		// Make the scrollview the right size. This is easy because we know the level count, and the padding.
		float sidePadding = (SCREEN_WIDTH-550)/2;
		float size = (mQualifiedQuotes.Count * mModuleWidth) + (sidePadding * 2);
		HorzScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(size, 0);
		
		// Though this can be changed later, it makes it so you know which level each position should be at.
		float scrollMaxRange = (size-SCREEN_WIDTH);
		float halfScreenOffset = -SCREEN_WIDTH/2;
		
		// Since we're using horzscrolling, we need to show part of the level info
		DetailUI.SetActive(true);
		
		// Now we want to create the dynamic scrolling pool.
		ShowInfo();
		mLastDetailIndex = 0;
		for (int i = 0; i < mQualifiedQuotes.Count; i++)
		{
			float pos = (mModuleWidth * i) + sidePadding + (mModuleWidth/2); // we're starting in the middle of each module
			mDetailPositions.Add(mQualifiedQuotes[i], new Vector2(pos, -65));
			// properly create the pool for these positions
			if (BuildThisModule(i, quoteID))
			{
				// Create the model and get it ready for the pool
				QB_DetailController conTemp = mDetailPool[mLastDetailIndex];
				conTemp.SetData(mQualifiedQuotes[i]);
				conTemp.gameObject.SetActive(true);
				conTemp.Position = pos;
				conTemp.SetPosition(new Vector2(pos, -65));
				mControllerFromQuoteID.Add(mQualifiedQuotes[i], conTemp);
				mLastDetailIndex++;
				if (mQualifiedQuotes[i] == quoteID)
				{
					if (conTemp.Loaded)
						FirstCardLoaded(CurrentQuote);
					else
					    conTemp.LoadCard();
				}
			}
		}
		
		// Hide all the modules that aren't active
		for (int i = mLastDetailIndex; i < mMaxDetailCount; i++)
		{
			mDetailPool[i].gameObject.SetActive(false);
		}

        if (mLastDetailIndex > 0)
            mLastDetailIndex--;
        float norm = ((mDetailPositions[quoteID].x + halfScreenOffset) / (scrollMaxRange));
        HorzScroller.horizontalNormalizedPosition = norm;
	}

    public void FirstCardLoaded(long quoteID)
    {
		// Check with the quote ID to make sure it is what we want
		if (quoteID != CurrentQuote)
			return;

		// Load all the others
		for (int i = 0; i < mDetailPool.Count; i++)
		{
			if (mDetailPool[i].QuoteID != quoteID)
				mDetailPool[i].LoadCard();
		}
    }
	
	/// <summary>
    /// Tests whether a card should be created for the position
    /// </summary>
	private bool BuildThisModule(int i, long focusLevel)
	{
		// We're trying to create ideal loading -- so that going left and right is never slow.
		// This is testing whether the module being built should exist, based on the distance to the focus level
		
		int diff = ((mMaxDetailCount-1)/2);
		
		int currentIndex = mQualifiedQuotes.IndexOf(focusLevel);
		
		// basic rules
		if (currentIndex == i)
			return true;
			
		if (mMaxDetailCount >= mQualifiedQuotes.Count)
			return true;
			
		if (Mathf.Abs(currentIndex-i) <= ((mMaxDetailCount-1)/2))
			return true;
		
		// figure out where the front distance is
		
		// front
		int front = (diff-currentIndex);
		if (front > 0)
		{
			int rightChange = front;
			if (i <= (currentIndex + diff + rightChange))
				return true;
		}
		
		int rear = currentIndex-(mQualifiedQuotes.Count-1)+diff;
		if (rear > 0)
		{
			int leftChange = (currentIndex-diff) - (rear);
			if (i >= leftChange)
				return true;
		}
		
		return false;
	}
	
	//NO DARK/LIGHT
	public void HorzScrollMoved()
	{
		// If we have the carousel in front of us, nothing happening here is important!
		if (mShowingThumbnails)
            return;
        UpdatePip();
	}
	
	// Settle on the level you're closest to
    public void StopDragging(bool arrowPress=false)
    {
		// Get current position
		float currentMisplacement = mHorzRect.anchoredPosition.x;
		float oldQuotePos = mDetailPositions[CurrentQuote].x;

		float sidePadding = (SCREEN_WIDTH-550)/2;


		float offsetCenter = sidePadding + (mModuleWidth/2);
		currentMisplacement -= offsetCenter;
		currentMisplacement = -currentMisplacement;
		
		
		// Here... check the position of the horz. At the beginning or end, we know it
		float firstVisibleX = mDetailPositions[mDetailPool[0].QuoteID].x;
		float lastVisibleX = mDetailPositions[mDetailPool[mLastDetailIndex].QuoteID].x;
		
		// CROSS LIGHT DARK
		// Check if to change to the next level 
		float offScreenThreshold = 1000;
		
		if (!arrowPress)
        {
            // 5% scroll needed
            if ((currentMisplacement - oldQuotePos) > mModuleWidth / 20)
            {
                int currentIndex = GetCurrentLevelIndex();
                if (currentIndex < mLastDetailIndex)
                    currentIndex++;
                CurrentQuote = mDetailPool[currentIndex].QuoteID;
            }
            else if ((currentMisplacement - oldQuotePos) < -mModuleWidth / 20)
            {
                int currentIndex = GetCurrentLevelIndex();
                if (currentIndex - 1 >= 0)
                    currentIndex--;
                CurrentQuote = mDetailPool[currentIndex].QuoteID;
                // else nothing to the left.
            }

            // Regardless, tween back... but use the tween now
            mEndHorzTweenPos = -mDetailPositions[CurrentQuote].x + offsetCenter - 15;
            mStartHorzTweenPos = mHorzRect.anchoredPosition.x;

            float distanceTimeMult = Mathf.Abs((mEndHorzTweenPos - mStartHorzTweenPos) / (2 * mModuleWidth)) + 0.5f;

            mHorzScrollSeq = Tween.CreateSequence("MoveHorzScroller", gameObject, SettleOnDetail, 0)
                .AddClip(Tween.OnUpdate(MoveHorzScroller, 0.4f * distanceTimeMult,
                        HorzScroller.velocity.magnitude > 400 ? EaseType.EaseOutSine : EaseType.ExpoEaseOut
                    ));
			// Take out the horzscroll's own speed	
			HorzScroller.velocity = Vector2.zero;
			mHorzScrollSeq.Play();
			
	    }	
		// Check the end of the scrollview for new quotes
		float currentX = mDetailPositions[CurrentQuote].x;
		if ((lastVisibleX - currentX) < (SCREEN_WIDTH/2) + offScreenThreshold 
			&& mDetailPool[mLastDetailIndex].QuoteID != mQualifiedQuotes[mQualifiedQuotes.Count-1])
		{
			// Get the next quoteId
			long quoteId = mQualifiedQuotes[(mQualifiedQuotes.IndexOf(mDetailPool[mLastDetailIndex].QuoteID)+1)];
			QB_DetailController conTemp = mDetailPool[0];
			mDetailPool.RemoveAt(0);
			conTemp.SetPosition(mDetailPositions[quoteId]);
            conTemp.SetData(quoteId);
            mDetailPool.Add(conTemp);
		}   
        // Same thing in the other direction
		if ((currentX - firstVisibleX) < (SCREEN_WIDTH/2) + offScreenThreshold 
			&& mDetailPool[0].QuoteID != mQualifiedQuotes[0])
        {
            long quoteId = mQualifiedQuotes[(mQualifiedQuotes.IndexOf(mDetailPool[0].QuoteID) - 1)];
            QB_DetailController conTemp = mDetailPool[mLastDetailIndex];
            mDetailPool.RemoveAt(mLastDetailIndex);
            conTemp.SetPosition(mDetailPositions[quoteId]);
            conTemp.SetData(quoteId);
            mDetailPool.Insert(0, conTemp);
        }
		
		
		// Load in the current card, and maybe eventually surrounding cards
        mDetailPool[GetCurrentLevelIndex()].LoadCard();
	}

	// Kill any tween sequence that moves the horizontal scroller
	public void StartDragging()
	{
		if (mHorzScrollSeq != null)
			mHorzScrollSeq.ForceKill();
		HideInfo();
	}
	
	public int GetCurrentLevelIndex()
	{
		for (int i = 0; i < mDetailPool.Count; i++)
		{
			if (mDetailPool[i].QuoteID == CurrentQuote)
			{
				return i;
			}
		}
		return 0;
	}
	#region HUDCallbacks
    private void HandleTimeout()
    {
        Signal.RemoveListener(SigType.AssetBundleTimeout, HandleTimeout);
		// CROSS LIGHT DARK
        DialogManager.Instance.Remove("LoadingLightDialog");
    }

    private void PreLoadFailed()
    {
        OtherError.SetActive(true);
        Logger.Log("Remove loading");
        // CROSS LIGHT DARK
        DialogManager.Instance.Remove("LoadingLightDialog");
    }

    #endregion // HUDCallbacks
	
	// Get the list of quotes that fit the current mCurrentCategory, sort by level, and have the episodes close to the top
	// This is used for the thumbnails and for the detail view
	private List<long> GetFilteredQuoteList()
	{
		FavoriteFilter filter = mFavoriteFilter ? FavoriteFilter.On : FavoriteFilter.Off;
		List<long> qualifiedQuotes = QuoteManager.Instance.GetQuoteIds(
		            mCurrentCategory, LifeFocusType.Event, filter, false);

		if (mCurrentCategory == LifeFocusType.None || mCurrentCategory == LifeFocusType.Event)
			qualifiedQuotes.AddRange(QuoteManager.Instance.GetQuoteIds(
			            LifeFocusType.Event, LifeFocusType.None, filter, false));

		return qualifiedQuotes;
	}
	
	public void SetupFilters()
	{
		LifeFocusType[] types = Utils.GetEnumArray<LifeFocusType>();
		for (int i = 0; i < types.Length; i++)
		{
			QB_FilterController tempController = (QB_FilterController)DialogManager.Instance.AddModuleOld("QB_FilterDialog", this, FiltersArea);
			tempController.SetData(types[i]);
			tempController.SetPosition(new Vector2(0, -(100 * i + 120)));
			mCategoryButtons.Add(types[i], tempController);
		}
		FiltersDarken.SetActive(false);
	}
	
	// We can't Invoke many basic things here, so we need the color to switch with the index
	private void SetColor(LifeFocusType type)
	{
		Header.GetComponent<Image>().material = ColorUtils.LifeFocusRadialGrad(type);
		
		if (type == LifeFocusType.None)
		    FilterText.text = CSVManager.Get("GameText", "ui_all", CSVManager.Language).ToUpper();
		else
		    FilterText.text = CSVManager.Get("GameText", "mood_"+GameUtils.GetNaturalThemeName(type).ToLower() , 
			                              CSVManager.Language).ToUpper();
		// Update the little caret too, half width + 10 for padding
		FilterCarat.GetComponent<RectTransform>().anchoredPosition = new Vector2(10+(FilterText.preferredWidth/2), 0);
	}
	
	// Called by the individual filters
	public void SelectFilter(LifeFocusType theme)
	{
		NoResults.SetActive(false);
		// In case someone taps the current one
		if (theme == mCurrentCategory)
		{
			HideFilters(false);
			return;
		}
		
		mCategoryButtons[mCurrentCategory].Unselect();
		mCategoryButtons[theme].Select();
		mCurrentCategory = theme;
		HideFilters();
	}

	public void HandleChangeFilter()
	{
		if (!mShowingFilters)
			ShowFilters();
		else
			HideFilters();
	}
	
	// Gets everything in place for us to select new filters
	private void ShowFilters()
	{
		if (mFiltersExiting || mFiltersEntering)
			return;
		mFiltersEntering = true;
		mShowingFilters = true;
		FiltersDarken.SetActive(true);
		Fade(FiltersDarken, 0, 0.5f, 0.3f, null, 0, EaseType.EaseOutSine);
		SlideDown(FiltersArea, 950, 0.75f, ()=> 
		          {
					mFiltersEntering = false;
		           });
	}
	
	// Throws away the old thumbnails, and gets in position for the new ones
	private void HideFilters(bool reload=true)
	{
		if (mFiltersExiting || mFiltersEntering)
			return;
		mFiltersExiting = true;
		mShowingFilters = false;
		Fade(FiltersDarken, 0.5f, 0, 0.3f, null, 0, EaseType.EaseOutQuad);
		SlideUp(FiltersArea, 950, 0.3f, () => 
		        {
					mFiltersExiting = false;
					FiltersDarken.SetActive(false);
					SetColor(mCurrentCategory);
					if (reload)
					{
		                RemoveAllThumbnails();
						FillThumbnails();
					}
		}, 0, EaseType.EaseInQuad);
	}
	
	public void ToggleFavoriteFilter()
	{
		mFavoriteFilter = !mFavoriteFilter;
		FavoritesOn.SetActive(mFavoriteFilter);
		FavoritesOff.SetActive(!mFavoriteFilter);
		RemoveAllThumbnails();
		FillThumbnails();
	}
	
	private void PopulateShareIcons()
	{
		ShareButtonType[] types = Utils.GetEnumArray<ShareButtonType>();
        List<ShareButtonType> enabled = new List<ShareButtonType>();

        for (int i = 0; i < types.Length; i++)
        {
            if (!GameUtils.IsShareTypeEnabled(types[i]))
                continue;
            enabled.Add(types[i]);
        }

        float width = ShareArea.GetComponent<RectTransform>().rect.width;
        float incriment = width / (enabled.Count + 1);

        for (int i = 0; i < enabled.Count; i++)
        {                       
			QB_ShareController tempController = (QB_ShareController)DialogManager.Instance.AddModuleOld("QB_ShareModule", this, ShareArea);
            tempController.SetData(enabled[i]);
            tempController.SetPosition(new Vector2(incriment + (incriment * i), 0));
		}
	}

    public void ArrowScroll(bool right)
    {
        if (mHorzScrollSeq != null)
            return;
		if (right)
		{
	        int currentIndex = GetCurrentLevelIndex();
	        if (currentIndex + 1 <= mLastDetailIndex)
            {
                currentIndex++;
                HideInfo();
            }else
            {
                return;
            }
	        CurrentQuote = mDetailPool[currentIndex].QuoteID;
	    }else
	    {
			int currentIndex = GetCurrentLevelIndex();
			if (currentIndex - 1 >= 0)
			{
                currentIndex--;
                HideInfo();
            }
            else
			{
		        return;
            }
			CurrentQuote = mDetailPool[currentIndex].QuoteID;
        }

        StopDragging(true);		

        // Regardless, tween back... but use the tween now
        float sidePadding = (SCREEN_WIDTH - 550) / 2;
        float offsetCenter = sidePadding + (mModuleWidth/2);
        mEndHorzTweenPos = -mDetailPositions[CurrentQuote].x + offsetCenter - 15;
        mStartHorzTweenPos = mHorzRect.anchoredPosition.x;

        mHorzScrollSeq = Tween.CreateSequence("MoveHorzScroller", gameObject, SettleOnDetail, 0)
            .AddClip(Tween.OnUpdate(MoveHorzScroller, 0.4f,
                    HorzScroller.velocity.magnitude > 400 ? EaseType.EaseOutSine : EaseType.ExpoEaseOut
                ));
		// Take out the horzscroll's own speed	
		HorzScroller.velocity = Vector2.zero;
		mHorzScrollSeq.SetOnComplete(()=>{ mHorzScrollSeq = null; });
		mHorzScrollSeq.Play();
    }

    public void MoveHorzScroller(float f)
    {
        float ndif = (mEndHorzTweenPos - mStartHorzTweenPos) * f;
        float newpos = mStartHorzTweenPos + ndif;
        mHorzRect.anchoredPosition = new Vector2(newpos, 0);
    }

    public void SettleOnDetail()
    {        
        if (mHorzScrollSeq != null)
        {
            mHorzScrollSeq.ForceKill();
            mHorzScrollSeq = null;
        }
        ShowInfo();
    }

    #region DetailButton
	
	// Hide the per level UI
	private void HideInfo()
	{
		PerLevelUI.SetActive(false);
		if (mFadeDetailContentSeq != null)
			mFadeDetailContentSeq.ForceKill();
		mFadeDetailContentSeq = Tween.CreateSequence("FadePerLevelUI", gameObject, null, 0);
		mFadeDetailContentSeq.AddClip(Tween.OnUpdate(FadeOutPerLevelUI, 0.3f, EaseType.EaseInSine, 0));
		mFadeDetailContentSeq.Play();
	}
	
	/// <summary>
	/// Show the per level info (lvl 3 + heart count)
	/// </summary>
    public void ShowInfo()
    {
        PerLevelUI.SetActive(true);

        FadeInPerLevelManual(0, true);
		
        // Set favorites
        DetailLevelNumberText.text = CSVManager.Get("GameText",
                    "mood_"+QuoteManager.Instance.GetQuoteById(CurrentQuote).NaturalTheme.ToLower(), 
		            CSVManager.Language).ToUpper();

		if (QuoteManager.Instance.GetQuoteById(CurrentQuote).Favorite)
		{
			DetailFilledHeart.transform.localScale = Vector3.one;
			mDetailFavorite = true;
			DetailEmptyHeart.SetActive(false);
		}else
		{
			mDetailFavorite = false;
			DetailFilledHeart.transform.localScale = Vector3.zero;
			DetailEmptyHeart.SetActive(true);
		}
		SetDetailLikeCount();

		// So this will fade in and out as they sit still. but not while being tweened
		if (mFadeDetailContentSeq != null)
			mFadeDetailContentSeq.ForceKill();
		mFadeDetailContentSeq = Tween.CreateSequence("FadePerLevelUI", gameObject, null, 0);
		mFadeDetailContentSeq.AddClip(Tween.OnUpdate(FadeInPerLevelUI, 0.3f, EaseType.EaseOutSine, 0));
		mFadeDetailContentSeq.Play();
    }

	public void FadeInPerLevelManual(float f, bool all=false)
	{
        if (mDetailFavorite || all)
        {
            Color c = mDetailFilledHeart.color;
            mDetailFilledHeart.color = new Color(c.r, c.g, c.b, f);
        }
        if (!mDetailFavorite || all)
        {
            Color c = mDetailEmptyHeart.color;
            mDetailEmptyHeart.color = new Color(c.r, c.g, c.b, f);
        }
		Color d = DetailLevelNumberText.color;
        DetailLevelNumberText.color = new Color(d.r, d.g, d.b, f);
        DetailLikeCountText.color = new Color(d.r, d.g, d.b, f);
	}
	
	public void FadeInPerLevelUI(float f)
	{
		if (mDetailFavorite)
		{
			Color c = mDetailFilledHeart.color;
			mDetailFilledHeart.color = new Color(c.r, c.g, c.b, f);
		}
		if (!mDetailFavorite)
		{
			Color c = mDetailEmptyHeart.color;
			mDetailEmptyHeart.color = new Color(c.r, c.g, c.b, f);
		}
		Color d = DetailLevelNumberText.color;
		DetailLevelNumberText.color = new Color(d.r, d.g, d.b, f);
		DetailLikeCountText.color = new Color(d.r, d.g, d.b, f);
    }

	public void FadeOutPerLevelUI(float f)
	{
		if (mDetailFavorite)
		{
			Color c = mDetailFilledHeart.color;
			mDetailFilledHeart.color = new Color(c.r, c.g, c.b, 1-f);
		}
		else
		{
			Color c = mDetailEmptyHeart.color;
			mDetailEmptyHeart.color = new Color(c.r, c.g, c.b, 1-f);
		}
		Color d = DetailLevelNumberText.color;
		DetailLevelNumberText.color = new Color(d.r, d.g, d.b, 1-f);
		DetailLikeCountText.color = new Color(d.r, d.g, d.b, 1-f);
    }
	
	// Modifies the like count accurately
	private void SetDetailLikeCount(bool? increment = null)
	{
		if (increment != null)
		    QuoteManager.Instance.GetQuoteById(CurrentQuote).Likes += (bool)increment ? 1 : -1;
		
		DetailLikeCountText.text = QuoteManager.Instance.GetQuoteById(CurrentQuote).Likes.ToString("N0");
	}
	
	// This is our typical toggle favorite button
    public void ToggleFavorite()
    {
        if (mDetailFavorite)
        {
            FavoriteOff();
        }else
        {
            FavoriteOn();
        }
    }
    
    // These are very similar, with ramping up and down bools
    
    private void FavoriteOff()
    {
        if (mDetailFavToOn || mDetailFavToOff)
            return;
        mDetailFavToOff = true;
        mDetailFavorite = false;
        
        QuoteManager.Instance.GetQuoteById(CurrentQuote).Favorite = false;
        DetailEmptyHeart.SetActive(true);
        Color noA = mDetailEmptyHeart.color;
        mDetailEmptyHeart.color = new Color(noA.r, noA.g, noA.b, 0);
        TweenSequence doSeq = Tween.CreateSequence("FavoriteOn", DetailFilledHeart, 
            ()=>{
                mDetailFavToOff = false;
                DetailFilledHeart.transform.localScale = Vector3.zero;
            });
        doSeq.AddClip(Tween.OnUpdate(CrossFadeHeart, 0.3f, EaseType.Linear, 0));
        doSeq.Play();
		
		SetDetailLikeCount(false);
    }
    
    private void FavoriteOn()
    {
        if (mDetailFavToOn || mDetailFavToOff)
            return;
        mDetailFavToOn = true;
        QuoteManager.Instance.GetQuoteById(CurrentQuote).Favorite = true;
        mDetailFavorite = true;
        Color noA = mDetailFilledHeart.color;
        mDetailFilledHeart.color = new Color(noA.r, noA.g, noA.b, 1);
        TweenSequence doSeq = Tween.CreateSequence("FavoriteOn", DetailFilledHeart, 
            ()=>{
                mDetailFavToOn = false;
                DetailEmptyHeart.SetActive(false);
            });
        doSeq.AddClip(Tween.ScaleTo(Vector3.one, 0.3f, EaseType.EaseOutBack, 0));
        doSeq.Play();
		
		SetDetailLikeCount(true);
    }
    
    private void CrossFadeHeart(float f)
    {
        Color a = mDetailFilledHeart.color;
        Color b = mDetailEmptyHeart.color;
        mDetailFilledHeart.color = new Color(a.r, a.g, a.b, 1-f);
        mDetailEmptyHeart.color = new Color(b.r, b.g, b.b, f);
    }
    #endregion //DetailFavorites
    
    #region DetailUpdate
    void UpdatePip()
    {
        float totalWidth = HorzProgressBar.rect.width;
        float norm = HorzScroller.horizontalNormalizedPosition;
        if (norm < 0)
            norm = 0;
        if (norm > 1)
            norm = 1;
        float offset = totalWidth * norm;
        HorzPip.anchoredPosition = new Vector2(offset, 0);
    }
    #endregion DetailUpdate
	
	// Close the quote browser
	private void HandleBackButton()
	{
		DialogManager.Instance.Remove("QuoteBrowserDialog");
	}
}
