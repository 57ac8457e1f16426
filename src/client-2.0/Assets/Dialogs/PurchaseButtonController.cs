/*
 * Store purchase button. SetData binds a StoreItem, a spend path and a result callback, and shows
 * either custom text or the item's gem cost. TryPurchase starts a spinner and a background
 * connection test. A successful test sends the purchase request, and its result stops the spinner,
 * restores the text and goes to the caller's callback. A failed test stops the spinner and shows a
 * generic dialog instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseButtonController : DialogController 
{
	PurchaseDelegate mCallback;

	StoreItem mItem;
	SpendPath mSpendPath;

	public Text CenteredButtonText;
	public Text RightSideText;
	public GameObject GemIcon;
	public GameObject Spinner;

	public Image ButtonBorder;
	public Image ButtonFill;

	/// <summary>
	/// True from the request to PurchaseManager until ButtonCallback; it is not set during the
	/// connection test.
	/// </summary>
	bool mAttemptingPurchase = false;
	bool mShowCustomText = false;
	string mCustomText = null;

	/// <summary>
	/// Spinner rotation tween; it is killed before a new one starts and when spinning ends.
	/// </summary>
	TweenSequence mSeq;

	//
	//	Initializers and Handlers
	//
	public override bool Initialize( string name )
	{
		base.Initialize(name);

		Spinner.SetActive(false);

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

	public void SetData(StoreItem item, SpendPath path, PurchaseDelegate callback, bool customText = false, string buttonText = null)
	{
		mShowCustomText = customText;
		mCustomText = buttonText;

		// Assigned before the null check, so even a null item leaves buttonText on the button.
		CenteredButtonText.text = buttonText;

		// With a null item, the previous item, path and callback stay bound and the text layout is
		// not refreshed.
		if(item == null)
		{
			Logger.Log("Button setup called on a null storeitem!", 3, LogTag.Store);
			return;
		}

        mItem = item;
        mSpendPath = path;
        mCallback = callback;
        
        SetText(true);
	}

	/// <summary>
	/// Default arguments mean no change: a fontSize of 0, a default Color and a spinnerSize of 64
	/// are each skipped.
	/// </summary>
	public void Customize(Sprite buttonImage = null, Color spinnerColor = new Color(), Color buttonColor = new Color(), int fontSize = 0, int spinnerSize = 64)
	{
		if(fontSize != 0)
		{
			CenteredButtonText.fontSize = fontSize;
		}

		// A custom image replaces the two-layer look: the fill is hidden and the border shows the
		// sprite untinted.
		if(buttonImage != null)
		{
			ButtonFill.gameObject.SetActive(false);
            ButtonBorder.sprite = buttonImage;
            ButtonBorder.color = Color.white;
        }

        if(spinnerColor != new Color())
        {
            Spinner.GetComponent<Image>().color = spinnerColor;
        }

        // This runs after the image step, so a given buttonColor overrides the white tint set
        // there.
        if(buttonColor != new Color())
        {
            ButtonBorder.color = buttonColor;
            ButtonFill.color = buttonColor;
        }

        if(spinnerSize != 64)
        {
            // Scale is relative to 64, so a spinnerSize of 32 gives half scale and 128 gives
            // double.
            float scale = spinnerSize / 64f;
            Spinner.transform.localScale = Vector3.one * scale;
        }
    }

    public void TryPurchase()
    {
        if(mAttemptingPurchase)
        {
            return;
        }

        if(mItem == null)
        {
            return;
        }

		// test the ( loosely ) defined PreRequest connection time
		NetworkTest.TestConnectionInBackground( PriorityType.Normal, FinishNetworkTest );

        // The spinner starts at once and hides the text; FinishNetworkTest ends it on failure, and
        // ButtonCallback ends it after the purchase result.
        StartSpinner();
    }

	public void FinishNetworkTest( bool success )
	{
		if( success == false )
		{
			EndSpinner();

			GenericDialogController gdc = DialogManager.Instance.Show<GenericDialogController>("GenericDialog", CanvasTarget.Main, null);
			gdc.SetData( CSVManager.Get("GameText", "generic_msg_3", CSVManager.Language), null, false);
		}
		else
		{
		    // Set only once the test passes, so taps during the test are not blocked by this flag.
		    mAttemptingPurchase = true;
			PurchaseManager.Instance.RequestPurchase(mItem, mSpendPath, ButtonCallback);
		}
	}

	void ButtonCallback( StoreItem item, PurchaseRequestResult result )
	{
	    mAttemptingPurchase = false;

		EndSpinner();

		if(mCallback != null)
	    {
	        mCallback(item, result);
	    }
	}

	// this is hacky, but it'll do for now
	string GetGemText()
	{
		// Returns the first Gem cost's quantity; an item with no costs, or with no gem cost, shows
		// the localized free label, and an error or warning is logged.
		if( mItem.Costs.Count < 1 )
		{
			Logger.Log("Error! No cost types associated with this item!");
			return CSVManager.Get("GameText", "ui_free", CSVManager.Language).ToUpper();
		}

		for( int i = 0; i < mItem.Costs.Count; i++ )
		{
			if( mItem.Costs[i].ID == RCRID.Gem )
			{
				return mItem.Costs[i].Quantity.ToString();
			}
		}

		Logger.Log("Warning! No Gems associated with this store item!", 2, LogTag.Default);
		return CSVManager.Get("GameText", "ui_free", CSVManager.Language).ToUpper();
	}

	void SetText(bool show)
	{
		if(show)
		{
			// Custom text shows only the centered label; otherwise the gem cost goes in the
			// right-side text next to the gem icon.
			if(mShowCustomText)
			{
				CenteredButtonText.gameObject.SetActive(true);
		        CenteredButtonText.text = mCustomText;
		        RightSideText.gameObject.SetActive(false);
				GemIcon.SetActive(false);

			} else
			{
				CenteredButtonText.gameObject.SetActive(false);

		        RightSideText.text = GetGemText();
		        RightSideText.gameObject.SetActive(true);
		        GemIcon.SetActive(true);
            }
		} else
		{
            CenteredButtonText.gameObject.SetActive(false);
            RightSideText.gameObject.SetActive(false);
            GemIcon.SetActive(false);
        }
    }

    void StartSpinner()
    {
        if(mSeq != null)
        {
            mSeq.ForceKill();
        }

        Spinner.SetActive(true);
        SetText(false);

        mSeq = Tween.CreateSequence("ButtonSpinner", Spinner, null);
        // Rotating to -36000 degrees over 120 seconds is 100 full turns, or 300 degrees per
        // second, which keeps the spinner turning through a long wait.
        mSeq.AddClip(Tween.RotateTo(new Vector3(0, 0, -36000f), 120f, EaseType.Linear));
        mSeq.Play();
    }

    void EndSpinner()
    {        
        if(mSeq != null)
        {
            mSeq.ForceKill();
        }

        // Unity's null check also catches a destroyed object, so a destroyed spinner is skipped.
        if(Spinner != null)
        {
            Spinner.SetActive(false);
        }

        SetText(true);
    }
}
