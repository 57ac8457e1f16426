/*
 * Runs the gem store dialog. Initialize moves the content panel down and the exit button up so
 * that Enter can slide them back into place. FillStoreContent records the item to buy and its
 * callbacks, then lays out store modules in a two-column grid inside the scroll window. Modules
 * call back into TryBuyItem, and the purchase result goes either to OnBuyItemSuccess, which
 * replaces this dialog with the purchase review dialog, or to OnBuyItemFailure, which only sends
 * telemetry. Browse telemetry reports the time elapsed since Initialize.
 */
using UnityEngine;
using System.Collections.Generic;

public class GemStoreController : DialogController
{
	public GameObject Cover;
	public GameObject Content;
	public GameObject ExitButton;
	public GameObject ScrollView;
	public GameObject ScrollWindow;
	
	/// <summary>
	/// Vertical gap in pixels above, between and below module rows. Both the scroll window height
	/// and each module's position use it.
	/// </summary>
	private int mModulePadding = 27;
	/// <summary>
	/// Items the grid is built from. FindStoreFrontItems empties this list during Initialize.
	/// </summary>
	private List<StoreItem> mItems = new List<StoreItem>();
	
	/// <summary>
	/// Set by FillStoreContent. CloseStoreFront invokes the fail delegate and passes it to the fail
	/// dialog. The success delegate goes to the review dialog.
	/// </summary>
	public StoreButtonDelegate SuccessfulPurchaseDelegate;
	public StoreButtonDelegate FailedPurchaseDelegate;
	public StoreItem ToBuy;
	
	/// <summary>
	/// Time.time at Initialize. LogBrowseEvent reports the seconds elapsed since this value.
	/// </summary>
	private float mStartTime = 0f;
	public SpendPath Path; 
	public float OpenTime;
	
	public override bool Initialize(string name)
	{
		mStartTime = Time.time;
		base.Initialize(name);
		
		// These offsets match the distances Enter slides back by: 1000 up for Content and 100 down
		// for ExitButton. The open animation therefore ends at the layout positions.
		MoveBy(Content, new Vector3(0f, -1000f, 0f));
		MoveBy(ExitButton, new Vector3(0f, 100f, 0f));
		
		FindStoreFrontItems();
		
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}
	
	private void FindStoreFrontItems()
	{
		mItems.Clear();
	}
	
	public void FillStoreContent(
		StoreItem item,
		StoreButtonDelegate successDelegate = null, 
		StoreButtonDelegate failDelegate = null
	)
	{
		SuccessfulPurchaseDelegate = successDelegate;
		FailedPurchaseDelegate = failDelegate;
		ToBuy = item;
		
		// Removes modules from any earlier fill so that repeated calls do not stack rows.
		foreach(Transform transform in ScrollWindow.transform)
		{
			GameObject.Destroy(transform.gameObject);
		}

		int size = mItems.Count;
		int elementHeight = 242;
		// Each row holds two modules, so the height is rows times row pitch plus one padding. For
		// example, 4 items give 2 * (242 + 27) + 27 = 565. With 3 items, size / 2 is 1, which
		// gives 269 + 27 = 296.
		int scrollButtonHeight = (size / 2) * (elementHeight + mModulePadding) + mModulePadding;

		ScrollWindow.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, scrollButtonHeight);

		// -1 means no gem cost has been found yet. The first Gem entry in the item's costs wins. A
		// null item sets the threshold to 0 for the affordability filter below.
		int gemCost = -1;
		if (item != null)
		{
			for (int i = 0; i < item.Costs.Count; i++)
			{
				if (item.Costs[i].ID == RCRID.Gem)
				{
					gemCost = item.Costs[i].Quantity;
					break;
				}
			}
		}
		else
		{
			Logger.Log("No Store Item specified; showing all related store items.", Logger.Level.Warning);
			gemCost = 0;
		}

		// Sanity Check
		if (gemCost == -1)
		{
			// The item has costs but none in gems. The threshold falls back to 0, the same value
			// the null-item case uses.
			Logger.Log("Error! Item has no currency cost associated with it!", Logger.Level.Error);
			gemCost = 0;
		}

		int validModuleCount = 0;
		for (int i = 0; i < size; i++)
		{
			// Set when an item's gem reward plus the gems the player owns still falls short of
			// gemCost. For example, with cost 100, 30 owned and a reward of 50, the total is 80 <
			// 100 and the item is skipped. Only the first Gem reward is checked, and an item with
			// no Gem reward is not filtered.
			bool continueLoop = false;
			if (mItems[i] == null)
			{
				continue;
			}
			for (int j = 0; j < mItems[i].Rewards.Count; j++)
			{
				if (mItems[i].Rewards[j].ID == RCRID.Gem)
				{
					if (mItems[i].Rewards[j].Quantity + Inventory.Instance.CountOf(RCRID.Gem) < gemCost)
					{
						continueLoop = true;
					}
					break;
				}
			}
			if (continueLoop)
			{
				continue;
			}

			// Column and row come from validModuleCount rather than i, so skipped items leave no
			// gaps in the grid.
			GemStoreModuleController module = (GemStoreModuleController)DialogManager.Instance.AddModuleOld("GemStoreItemModule", this, ScrollWindow);
			// move it 
			Vector2 position = new Vector2(
				validModuleCount % 2 == 0 ? -120f : 120f,
			    scrollButtonHeight * 0.5f - (elementHeight * 0.5f + mModulePadding) - (validModuleCount / 2) * (elementHeight + mModulePadding)
			);
			// X alternates -120/120 for even and odd counts. Y counts down from the top of the
			// window. For example, with height 565, module 0 sits at 282.5 - (121 + 27) = 134.5
			// and module 2 sits one row pitch lower at -134.5.
			module.gameObject.GetComponent<RectTransform>().anchoredPosition = position;
			module.SetItem(mItems[i]);
			
			validModuleCount++;
		}
	}
	
	public void TryBuyItem(StoreItem item)
	{
		PurchaseManager.Instance.RequestPurchase(item, Path, (StoreItem requestItem, PurchaseRequestResult result) => {
			if(result == PurchaseRequestResult.UnableToFindProduct)
			{
				OnBuyItemSuccess(requestItem);
			}
			else
			{
				OnBuyItemFailure(requestItem);
			}
		});
	}

	// Handler for successful store item purchase
	private void OnBuyItemSuccess(StoreItem item)
	{
		// Order is significant here because purchasing done in the review handler can lead to another review
		// pop up (if you buy an item that sets off a sale of another item upon acquisition)
		DialogManager.Instance.Remove("GemStoreDialog");
		// The review dialog gets ToBuy when FillStoreContent was given an item, and otherwise the
		// item just bought. In both cases it receives SuccessfulPurchaseDelegate.
		PurchaseReviewController reviewController = (PurchaseReviewController)DialogManager.Instance.Show("PurchaseReviewDialog");
		if (ToBuy != null)
		{
			// Failure here is only logged; the review dialog still receives ToBuy.
			if (!Inventory.CanMakeTransaction(ToBuy))
			{
				Logger.Log("Error! Could not process an expected transaction!!", Logger.Level.Error);
			}
			reviewController.SetData(ToBuy, SuccessfulPurchaseDelegate);
		}
		else
		{
			reviewController.SetData(item, SuccessfulPurchaseDelegate);
		}
		
		// Telemetry Store BrowseEvent
		LogBrowseEvent(item);
	
		// Telemetry Store SuccessEvent
		TelemetryManager.ProcessBrowseGemItemEvent(Path, ToBuy, item);
	}

	// Handler for failed store item purchase
	private void OnBuyItemFailure(StoreItem item)
	{
		// Telemetry Store FailEvent
		TelemetryManager.ProcessBrowseGemItemEvent(Path, ToBuy, null);
	}
	
	public override void Enter()
	{
		base.Enter();
		
		// Both slides reverse the Initialize offsets. Entered rides on the Content slide, so the
		// dialog counts as entered when that tween ends. The Cover fades from 0 to 0.75 alpha.
		SlideDown(ExitButton, 100f, 0.75f, null, 0f, EaseType.EaseOutQuad);
		SlideUp(Content, 1000f, 0.75f, Entered, 0f, EaseType.EaseOutQuart);
		Fade(Cover, 0f, 0.75f, 0.75f, null, 0f, EaseType.EaseOutQuad);
		// The map stays locked while the store is open; Exit resumes it.
		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Lock();
		}

		OpenTime = Time.time;
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		SlideUp(ExitButton, 100f, 0.5f, null, 0f, EaseType.EaseOutQuart);
		// Exited is passed with the 0.5 second Content slide, so exit completes when that slide
		// ends.
		SlideDown(Content, 1000f, 0.5f, Exited, 0f, EaseType.EaseOutQuad);
		Fade(Cover, 0.75f, 0f, 0.5f, null, 0f, EaseType.EaseOutQuad);
		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Resume();
		}
	}

	// Handler for failed gem store item purchase
	public void CloseStoreFront()
	{
		// Telemetry Store FailEvent
		LogBrowseEvent();
		// A non-null ToBuy means the store was opened for a specific purchase. Closing then counts
		// as failing that purchase: the fail delegate runs, and the fail dialog opens with the
		// same item and delegate.
		DialogManager.Instance.Remove("GemStoreDialog");
		if (ToBuy != null)
		{
			if (FailedPurchaseDelegate != null)
			{
				FailedPurchaseDelegate();
			}
			
			PurchaseFailController failController = (PurchaseFailController)DialogManager.Instance.Show("PurchaseFailDialog");
			
			failController.SetData(
				ToBuy,
				FailedPurchaseDelegate
			);
		}
	}
	
	// Handler for store browsing even either failing or not failing
	public void LogBrowseEvent(StoreItem item = null)
	{
		// CloseStoreFront passes no item here; OnBuyItemSuccess passes the bought item.
		TelemetryManager.ProcessBrowseStoreEvent(Time.time - mStartTime, Path, ToBuy, item);
	}
}
