/*
 * Shows a gem-priced store dialog for one store item and reports the outcome through two
 * callbacks. SetUp stores the item, the success and fail callbacks and an optional level ID, adds
 * a purchase button wired to PurchaseCallBack, and refreshes the bound Cost, Title, Description
 * and Icon properties. Enter locks any running level, hides the game HUDs, slides the panels in
 * and listens for the back button. Closing, by button or back, removes the dialog and calls the
 * fail callback. A purchase result also removes the dialog and then either opens a review dialog
 * or calls the fail callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpStoreController : DialogController
{
	//the store item to display
	private StoreItem mItem;

	private string mTitle;
	private string mDescription;
	private StoreButtonDelegate mSuccess;
	private StoreButtonDelegate mFail ;
	/// <summary>
	/// -1 means no level was given; the value is only passed on to the spend telemetry.
	/// </summary>
	private long mLevelID = -1L;

	public GameObject Darken;
	public GameObject Content;
	public GameObject TopPanel;

	public GameObject LivesArea;
	public GameObject ButtonArea;

	public string Cost
	{
		get { return (mItem.GetAmountOfCostType (RCRID.Gem)).ToString ();}
	}

	public string Title
	{
		get { return mTitle; }
	}

	public string Description
	{
		get { return mDescription; }
	}

	public Sprite Icon
	{
		get {
			// The icon comes from the item's first reward, so the item needs at least one reward.
			return ResourceManager.GetSprite(GameUtils.RCRIDToImageName(mItem.Rewards[0].ID));
		}

	}

	public string GemsCount
	{
		get { return Inventory.Instance.CountOf (RCRID.Gem).ToString();}
    }

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		// These offsets are undone by the SlideUp of 1100 and SlideDown of 100 in Enter. Darken
		// starts fully transparent so its fade can begin at alpha 0.
		MoveBy( Content, new Vector3(0, -1100, 0) );
		MoveBy (TopPanel, new Vector3 (0, 100, 0));
        Content.GetComponent<Image>().material = ColorUtils.GenericMaterial();
        Darken.GetComponent<Image> ().color = new Color (0, 0, 0, 0);
		return true;
	}


	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{	
		if (Game.Instance.CurrentLevel != null) {
			Game.Instance.CurrentLevel.Lock ();
			DialogManager.Instance.Hide ("GameInfoHUD");
			DialogManager.Instance.Hide ("GameHUD");
		}

		SlideDown( TopPanel, 100, .5f, null, 0.5f, EaseType.EaseOutQuint );
		SlideUp(Content, 1100, .75f, Entered, .2f, EaseType.EaseOutQuint);
		Fade( Darken, 0, .75f, 0.3f, null, 0f, EaseType.EaseOutSine );

        Signal.AddListener(SigType.BackButton, HandleBackButton, true);

		base.Enter();
	}

	public override void Exit(bool terminate)
	{
		TopPanel.SetActive (false);
		SlideDown(Content, 1100, .5f, null, 0, EaseType.EaseInQuart);
		Fade( Darken, .75f, 0, .5f, Exited, 0f, EaseType.EaseInQuart );

        Signal.RemoveListener(SigType.BackButton, HandleBackButton);
        base.Exit(terminate);
	}

	public override void Exited()
	{
		base.Exited();
	}

	public void SetUp(StoreItem item, StoreButtonDelegate onSuccess, StoreButtonDelegate onFail, long levelID = -1)
	{
		mItem = item;
		mSuccess = onSuccess;
		mFail = onFail;

		mLevelID = levelID;

		PurchaseButtonController btn = (PurchaseButtonController)DialogManager.Instance.AddModuleOld("PurchaseButtonModule",this,  ButtonArea);
		btn.SetData (mItem, SpendPath.OutOfBoosters, PurchaseCallBack, false);

		// With a null item the button is already added, but the title, description and bindings
		// are left unchanged.
		if (item == null) {
			Logger.Log("Power UP Item is Null.", 2);
			return;
		}

		mTitle = GameUtils.RCRIDReadableName(item.Rewards[0].ID);
		mDescription = item.GetLocalizedName();

		// The binding names match the property names above.
		UIBindings.Instance.Refresh ("Cost");
		UIBindings.Instance.Refresh ("Title");
		UIBindings.Instance.Refresh ("Description");
		UIBindings.Instance.Refresh ("Icon");
	}


	public void CloseBtn()
	{
		DialogManager.Instance.Remove ("PowerUpStoreDialog");

		// GameHUD is shown again only while a level is running and SolveHUD is not active.
		if(Game.Instance.CurrentLevel != null && !DialogManager.Instance.IsActiveUI("SolveHUD")){
			DialogManager.Instance.Show ("GameHUD");
		}

		if (mFail != null) {
			mFail ();
		}
	}

    public void PurchaseCallBack(StoreItem item, PurchaseRequestResult result)
    {
        DialogManager.Instance.Remove("PowerUpStoreDialog");

        // Only this result records the gem spend and hands the success callback to the review
        // dialog. Every other result calls the fail callback instead.
        if (result == PurchaseRequestResult.UnableToFindProduct)
        {
            TelemetryManager.ProcessSpendGemEvent(mItem, SpendPath.OutOfBoosters, mLevelID);
            PurchaseReviewController pReview = (PurchaseReviewController)DialogManager.Instance.Show("PurchaseReviewDialog");
            pReview.SetData(mItem, mSuccess);
        }
        else
        {
            if (mFail != null)
            {
                mFail();
            }
        }
    }

    void HandleBackButton()
    {
        CloseBtn();
    }
}
