/*
 * Shows a quote card image and fades out a loading overlay once that image's asset is ready.
 * SetData resets the loading state for a quote and sets the overlay icon and like count. LoadCard
 * then requests the asset at most once per SetData. The completion callback applies the sprite
 * only if the card still shows the same quote. Initialize caches the overlay graphics, so it must
 * run before SetData.
 */
using UnityEngine;
using UnityEngine.UI;

public class QB_QuoteCardController : DialogController 
{
    public Image CardImg;
    public GameObject Card;

    public GameObject LoadingImage;
    public GameObject LoadingIcon;
    /// <summary>
    /// Filled in Initialize; DissolvePolaroid reads it, so it fails if called before Initialize.
    /// </summary>
    Graphic[] LoadingIcons;

    [HideInInspector]
    public long QuoteID { get; private set; }
    [HideInInspector]
    public int LikeNumber = 0;

    protected string pImageSize;
    [HideInInspector]
    public bool Loaded = false;
    /// <summary>
    /// Set by the first LoadCard after SetData, so repeated calls issue one request; it is also set
    /// when QuoteID is 0, so no load happens for that data.
    /// </summary>
    bool mBegunLoading = false;
    
    public override bool Initialize( string name )
    {
        base.Initialize(name);

        LoadingIcons = LoadingImage.GetComponentsInChildren<Graphic>();

        return true;
    }

    public override void Terminate( )
    {
        base.Terminate();
    }

    public override void Enter( )
    {       
        base.Enter();
        Entered();
    }

    public override void Exit( bool terminate = false )
    {
        base.Exit(terminate);
        Exited();
    }

    public virtual void SetData(long quoteID)
    {
        mBegunLoading = false;

        Loaded = false;

        QuoteID = quoteID;

        LoadingImage.SetActive(true);
        // Makes the overlay fully opaque again (alpha 1 - 0).
        DissolvePolaroid(0f);

        // Quote ID 0 gets a generic icon instead of a theme icon.
        if(QuoteID != 0)
        {
            LoadingIcon.GetComponent<Image>().sprite = ResourceManager.GetSprite("Icon_" + QuoteManager.Instance.GetQuoteById(QuoteID).NaturalTheme);
        } else
        {
            LoadingIcon.GetComponent<Image>().sprite = ResourceManager.GetSprite("Icon_AllQuotes");
        }

        LikeNumber = QuoteManager.Instance.GetQuoteById(QuoteID).Likes;
    }

    public virtual void LoadCard()
    {
        if(mBegunLoading || Loaded)
        {
            return;
        }

        mBegunLoading = true;

        if(QuoteID == 0)
        {
            return;
        }

        // Captured so a callback that arrives after SetData switched quotes can be recognised and
        // ignored.
        long targetID = QuoteID;

		string bundleName = "QuoteCard_" + pImageSize + "_" + QuoteID.ToString() + ".jpg";
        AssetBundleManager.Instance.PreloadAsset(bundleName, 
            ()=>FinishedCardLoad(targetID),
            ()=>FailLoad(targetID)
            );
    }

    public virtual void FinishedCardLoad(long quoteID)
    {
        // Drops stale callbacks and repeat completions.
        if(Loaded || quoteID != QuoteID)
        {
            return;
        }

        Loaded = true;        

        // safety check
        if(LoadingImage == null || quoteID != QuoteID)
        {
            return;
        }

        string assetName = "QuoteCard_" + pImageSize + "_" + QuoteID.ToString() + ".jpg";

        TweenSequence fade = Tween.CreateSequence("PolaroidFade", this.gameObject);
        // Calls DissolvePolaroid over 0.3 seconds; for example, f = 0.5 gives each overlay graphic
        // alpha 0.5.
        fade.AddClip(Tween.OnUpdate(DissolvePolaroid, 0.3f, EaseType.EaseInOutQuad));
        fade.Play();

        CardImg.sprite = AssetBundleManager.Instance.GetAsset<Sprite>(assetName);
    }

    void FailLoad(long q)
    {
        Logger.Log("Error! Failed loading quote with ID: " + q.ToString(), 3, LogTag.Default);
    }


    /// <summary>
    /// Sets every overlay graphic's alpha to 1 - f and keeps its RGB.
    /// </summary>
    void DissolvePolaroid(float f)
    {
        for(int i = 0; i < LoadingIcons.Length; i++)
        {
            Color c = LoadingIcons[i].color;
            LoadingIcons[i].color = new Color(c.r, c.g, c.b, 1f - f);
        }
    }


}
