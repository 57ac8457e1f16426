/*
 * Small quote thumbnail with a favorite heart and a like count. SetData(long) fills the card
 * through the base class, then shows the favorite state and counts the user's own favorite as one
 * extra like. ToggleFavorite flips the quote's Favorite flag with a heart animation and adjusts
 * the count. A finished image load is reported to the browser as a visible card. Touching the card
 * makes the browser clear the thumbnails and open the detail view.
 */
using UnityEngine;
using UnityEngine.UI;

public class QB_ThumbnailController : QB_QuoteCardController 
{
    public Text InfoLevelNumber;
    public Text LikeCountText;
    public GameObject EmptyHeart;
    public GameObject FilledHeart;

    bool mFavorite = false;

    /// <summary>
    /// Set while a heart animation runs; either flag blocks a new toggle until that tween's
    /// completion delegate clears it.
    /// </summary>
    bool mFavToOff = false;
    bool mFavToOn = false;

    Image mFilledHeart;
    Image mEmptyHeart;

    public override bool Initialize( string name )
    {
        // Set before base.Initialize so the load methods build the small-image bundle name.
        pImageSize = Globals.SmallImageName;

        base.Initialize(name);

        mFilledHeart = FilledHeart.GetComponent<Image>();
        mEmptyHeart = EmptyHeart.GetComponent<Image>();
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

    public void SetData(int level)
    {
        Card.SetActive(false);
    }

    public override void SetData(long quoteID)
    {
        base.SetData(quoteID);

        if(QuoteManager.Instance.GetQuoteById(QuoteID).Favorite == true)
        {
            FilledHeart.transform.localScale = Vector3.one;
            // A favorited quote shows one more than its stored Likes; for example 10 stored likes
            // display as 11.
            LikeNumber++;
            mFavorite = true;
            EmptyHeart.SetActive(false);
        } else
        {
            mFavorite = false;
            FilledHeart.transform.localScale = Vector3.zero;
            EmptyHeart.SetActive(true);
        }

        // N0 formats with group separators and no decimals, so 1234 shows as 1,234 in an English
        // culture.
        LikeCountText.text = LikeNumber.ToString("N0");

        InfoLevelNumber.text = CSVManager.Get("GameText", "mood_" + QuoteManager.Instance.GetQuoteById(QuoteID).NaturalTheme.ToLower(), CSVManager.Language).ToUpper();
    }

    public override void FinishedCardLoad(long quoteID)
    {
        QuoteBrowserController qbc = ModuleParent as QuoteBrowserController;
        if(qbc != null)
        {
            qbc.VisibleCardLoaded(QuoteID);
        }

        base.FinishedCardLoad(quoteID);
    }

    public void ToggleFavorite()
    {
        if(mFavorite == true)
        {
            FavoriteOff();
        } else
        {
            FavoriteOn();
        }
    }

    void FavoriteOff()
    {
        if(mFavToOn || mFavToOff)
        {
            return;
        }

        mFavToOff = true;
        mFavorite = false;
        QuoteManager.Instance.GetQuoteById(QuoteID).Favorite = false;
        EmptyHeart.SetActive(true);

        // guarantee visibility of just the empty heart
        Color c = mEmptyHeart.color;
        mEmptyHeart.color = new Color(c.r, c.g, c.b, 0);

        TweenSequence pop = Tween.CreateSequence("FavoriteOn", FilledHeart, delegate{mFavToOff = false; FilledHeart.transform.localScale = Vector3.zero;}
        );
        pop.AddClip(Tween.OnUpdate(CrossFadeHeart, 0.3f));
        pop.Play();

        SetLikeCount(false);
    }

    void FavoriteOn()
    {
        if(mFavToOn || mFavToOff)
        {
            return;
        }

        mFavToOn = true;
        QuoteManager.Instance.GetQuoteById(QuoteID).Favorite = true;
        mFavorite = true;

        // guarantee visibility of just the filled heart
        Color c = mFilledHeart.color;
        mFilledHeart.color = new Color(c.r, c.g, c.b, 1);

        TweenSequence pop = Tween.CreateSequence("FavoriteOn", FilledHeart, delegate{mFavToOn = false; EmptyHeart.SetActive(false);});
        pop.AddClip(Tween.ScaleTo(Vector3.one, 0.3f, EaseType.EaseOutBack));
        pop.Play();

        SetLikeCount(true);
    }

    void CrossFadeHeart(float f)
    {
        Color a = mFilledHeart.color;
        Color b = mEmptyHeart.color;

        mFilledHeart.color = new Color(a.r, a.g, a.b, 1f - f);
        // The two alphas always add up to 1; at f = 0.3 the filled heart has 0.7 and the empty
        // heart 0.3.
        mEmptyHeart.color = new Color(b.r, b.g, b.b, f);
    }

    public void SetLikeCount(bool increment)
    {
        // Lowers the count only while it is above zero; for example 5 becomes 4.
        if(increment == false && LikeNumber > 0)
        {
            LikeNumber--;
        } else
        {
            LikeNumber++;
        }

        LikeCountText.text = LikeNumber.ToString("N0");
    }

    public void HandleTouchCard()
    {
        QuoteBrowserController qbc = ModuleParent as QuoteBrowserController;
        if(qbc != null)
        {
            // Thumbnails are removed before the detail view is filled with this card's quote.
            qbc.RemoveAllThumbnails();
            qbc.FillDetailView(QuoteID);
        }
    }

}
