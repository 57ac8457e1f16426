/*
 * Runs the gem shop dialog. SetData stores the optional item the shop was opened for and the
 * result delegates. LoadShortContent then preloads every asset bundle the displays need, behind a
 * loading dialog. On success FillContent(true) builds the short list; a failure or a 5 s timeout
 * shows an error instead. The expand tile swaps in the full list through HandleExpandButton.
 * Purchase results from each tile arrive at BuyItemCallback, which closes the shop and calls the
 * matching delegate; telemetry measures browse time from Initialize.
 */
using UnityEngine;
using UnityEngine.UI;

#region

using System;
using System.Collections.Generic;
using System.Text;

#endregion

public class ShopController : DialogController
{
	public GameObject Darken;
	public GameObject Title;
	public GameObject TopPanel;
	public GameObject CancelButtonArea;
	public GameObject Content;
	public GameObject BorderLines;
	public GameObject ScrollContent;
	public GameObject ConnectionError;
	public GameObject OtherError;

	public StoreButtonDelegate SuccessfulPurchaseDelegate;
	public StoreButtonDelegate FailedPurchaseDelegate;
	public SpendPath Path; // Each specialized gem store (ex: Slice Store) has its own path

	private ShopData mData;
	private List<SHOP_ModuleController> mShortModulesList = new List<SHOP_ModuleController>();
	/// <summary>
	/// When set, FilterList hides displays that would still leave too few gems for this item. A
	/// purchase then ends by checking whether this item's transaction can now go through.
	/// </summary>
	private StoreItem mItem;
	// Scrolling Support
	private UnityEngine.UI.ScrollRect mScrollRect;
	/// <summary>
	/// Height of the special tile at the top, so regular tiles start below it; reset to 0 in
	/// LoadShortContent.
	/// </summary>
	private float mAfterSpecialHeight;
	private SHOP_ModuleController mSpecial;
	// Analytics
	private float mStartTime;
	private BundleStatus mBundleCode;
	private DateTime mDealExpires;
	private string mEventName;
	private bool mPreloadEnded;
	/// <summary>
	/// Number of bundle preloads still outstanding. mPreloadEnded stops later callbacks from acting
	/// once success, failure or the timeout has been handled.
	/// </summary>
	private int mPacksToLoad;	

	// ------------------------------------------------------------------
	// Initialization
	// ------------------------------------------------------------------
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		mStartTime = Time.time;
		mScrollRect = gameObject.GetComponentInChildren<ScrollRect>();
		// Parts start hidden so Enter can animate them in: top panel raised by 100, backdrop
		// transparent, content invisible, border lines at zero width.
		MoveBy(TopPanel, new Vector3(0, 100, 0));
		Darken.GetComponent<Image>().color = new Color(0, 0, 0, 0);
		Content.GetComponent<CanvasGroup>().alpha = 0f;
		BorderLines.transform.localScale = new Vector3(0f, 1f, 1f);
		mData = StoreManager.Instance.Shop;
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	// ------------------------------------------------------------------
	// Entering and Exiting
	// ------------------------------------------------------------------
	public override void Enter()
	{
		// The level and map underneath are locked while the shop is open; Exit resumes only the
		// map.
		if (Game.Instance.CurrentLevel != null)
		{
			Game.Instance.CurrentLevel.Lock();
		}
		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Lock();
		}
		// On iPhone X the top panel slides 140 instead of 100; Entered is called when the slide
		// completes.
		if (Globals.IsiPhoneX)
		{
			SlideDown(TopPanel, 140f, 0.5f, Entered, 0.7f, EaseType.EaseOutQuint);
		}
		else
		{
			SlideDown(TopPanel, 100f, 0.5f, Entered, 0.7f, EaseType.EaseOutQuint);
		}
		Fade(Darken, 0f, 0.75f, 0.3f, null, 0.2f, EaseType.EaseOutSine);
		Content.AnimateAlphaTo(1f, 0.5f, EaseMode.Out, EaseFunctionType.Quintic, null, 0.4f);
		BorderLines.AnimateScaleTo(new Vector3(1f, 1f, 1f), 0.5f, EaseMode.Out, EaseFunctionType.Quintic, null, 0.5f);
		Signal.AddListener(SigType.BackButton, HandleBackButton, true);
		base.Enter();
	}

	public override void Exit(bool terminate)
	{
		CancelButtonArea.SetActive(false);
		FadeContents(TopPanel, 1f, 0f, 0.25f, null, 0f, EaseType.EaseOutQuart);
		FadeContents(Content, 1f, 0f, 0.25f, null, 0f, EaseType.EaseOutQuart);
		Fade(Darken, 0.75f, 0f, 0.5f, Exited, 0f, EaseType.EaseInQuart);
		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Resume();
		}
		base.Exit(terminate);
	}

	public override void Exited()
	{
		base.Exited();
		Signal.RemoveListener(SigType.BackButton, HandleBackButton);
	}

	// ------------------------------------------------------------------
	// ExternalInterface
	// ------------------------------------------------------------------

	/// <summary>
	/// This can be called from the X button, OR from other stuff! Make it safe. 
	/// </summary>
	public void HandleExit()
	{
		if (IsEntered == false)
		{
			// already leaving!
			return;
		}
		LogBrowseEvent();
		DialogManager.Instance.Remove("ShopDialog");
		DialogManager.Instance.Remove("LoadingLightDialog");
		// Closing without a purchase is reported to the caller as a failed purchase.
		if (FailedPurchaseDelegate != null)
		{
			FailedPurchaseDelegate();
		}
	}

	public void SetData(
		StoreItem item = null,
		StoreButtonDelegate onSuccess = null,
		StoreButtonDelegate onFail = null,
		SpendPath path = SpendPath.PlainGemStore)
	{
		mItem = item;
		SuccessfulPurchaseDelegate = onSuccess;
		FailedPurchaseDelegate = onFail;
		Path = path;
		LoadShortContent();
	}

	public void HandleExpandButton()
	{
		// Only the short-list tiles are removed. The special tile stays, and because
		// mAfterSpecialHeight is unchanged, the full list is laid out below it.
		for (int i = 0; i < mShortModulesList.Count; i++)
		{
			DialogManager.Instance.RemoveModuleOld(mShortModulesList[i], this);
		}
		FillContent(false);
	}

	// ------------------------------------------------------------------
	// Content Building
	// ------------------------------------------------------------------
	private void FillContent(bool shortList)
	{
		// Detaches HandleTimeout from the AssetBundleTimeout signal. Nothing is built if the
		// dialog has already begun to exit.
		Signal.RemoveListener(SigType.AssetBundleTimeout, HandleTimeout);
		if (IsExiting)
		{
			Logger.Log("Store Dialog is Exiting. Do not Fill Content.", 1, LogTag.Store);
			return;
		}
		DialogManager.Instance.Remove("LoadingLightDialog");
		float delayBase = 0.5f;
		float ypos = 0;
		bool left = false;
		Logger.Log("Fill Store Content", 1, LogTag.Store);
		List<StoreDisplay> displays = new List<StoreDisplay>();
		if (shortList)
		{
			// Shows three regular tiles with a special tile and five without one, capped in both
			// cases by how many pass FilterList. An expand tile is always appended last.
			int max = 0;
			// First, get an 'Special'
			StoreDisplay largeDisplay = StoreManager.Instance.GetLargeDisplayItem(out mDealExpires, mItem);
			string eventName = "none";
			if (largeDisplay != null)
			{
				SHOP_ModuleController big =
					(SHOP_ModuleController)DialogManager.Instance.AddModuleOld(largeDisplay.PrefabName, this, ScrollContent);
				if (big == null)
				{
					Logger.Log("ERROR! Bad name while making a storemodule: " + largeDisplay.PrefabName, 3, LogTag.Data);
				}
				else
				{
					mSpecial = big;
					big.LoadData(largeDisplay, mDealExpires, eventName);
					big.SetPosition(new Vector2(0f, -big.Height));
					// Each tile is pushed 1100 down and then slides back up, so the tiles rise
					// into place one after another.
					big.MoveBy(big.gameObject, new Vector3(0, -1100));
					big.SlideUp(big.gameObject, 1100, 0.75f, null, delayBase, EaseType.EaseOutQuint);
					delayBase += 0.1f;
					mAfterSpecialHeight = big.Height;
				}
			}
			else
			{
				max += 2;
			}
			max += 3;
			// How many items can we afford?
			List<StoreDisplay> available = FilterList(mData.ShortDisplayList);
			for (int i = 0; i < max; i++)
			{
				// Safety catch
				if (i == available.Count)
				{
					break;
				}
				displays.Add(available[i]);
			}
			StoreDisplay expandButton = new StoreDisplay();
			expandButton.PrefabName = "SHOP_Expand";
			displays.Add(expandButton);
			mScrollRect.movementType = ScrollRect.MovementType.Clamped;
		}
		else
		{
			displays.AddRange(FilterList(mData.FullDisplayList));
			mScrollRect.movementType = ScrollRect.MovementType.Elastic;
		}
		ypos = mAfterSpecialHeight;
		mShortModulesList.Clear();
		for (int i2 = 0; i2 < displays.Count; i2++)
		{
			SHOP_ModuleController b =
				(SHOP_ModuleController)DialogManager.Instance.AddModuleOld(displays[i2].PrefabName, this, ScrollContent);
			if (shortList)
			{
				mShortModulesList.Add(b);
			}

			b.LoadData(displays[i2]);
			// A wide tile fills a row. Narrow tiles pair up: the first goes left and advances
			// ypos, and the second goes right at -ypos, which is the same height. For example,
			// from ypos 0 with 300-high tiles, the left tile lands at (-CenterOffset, -300), ypos
			// becomes 300, and the right tile lands at (CenterOffset, -300). A wide tile resets
			// the pairing.
			if (b.Wide)
			{
				b.SetPosition(new Vector2(0f, -b.Height - ypos));
				ypos += b.Height;
				left = false;
			}
			else if (!left)
			{
				b.SetPosition(new Vector2(-b.CenterOffset, -b.Height - ypos));
				ypos += b.Height;
				left = true;
			}
			else
			{
				b.SetPosition(new Vector2(b.CenterOffset, -ypos));
				left = false;
			}
			b.MoveBy(b.gameObject, new Vector3(0, -1100));
			// Slide starts are staggered by 0.1 s per tile after delayBase, which is 0.5 s, or 0.6
			// s once a special tile has been placed.
			b.SlideUp(b.gameObject, 1100, 0.75f, null, delayBase + 0.1f * i2, EaseType.EaseOutQuint);
		}
		// The short list uses a fixed content height of 945; the full list uses its laid-out
		// height plus 30.
		if (shortList)
		{
			//magic number 945
			ScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 945);
		}
		else
		{
			//magic 30
			ScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, ypos + 30);
		}
		if (mSpecial != null)
		{
			// Making the special tile the last sibling draws it above the regular tiles.
			mSpecial.gameObject.transform.SetAsLastSibling();
		}
	}

	// ------------------------------------------------------------------
	// Loading
	// ------------------------------------------------------------------
	/// <summary>
	/// Loads the relevant asset bundles for this particular store content
	/// </summary>
	private void LoadShortContent()
	{
		Logger.Log("[ShopController]: LoadShortContent", 1, LogTag.Store);
		//need to set near height of list before asset bundles called by filllist.
		mAfterSpecialHeight = 0f;
		// Images from the special display and from both lists are gathered, so the bundles cover
		// whichever list is shown later.
		List<string> assetNames = new List<string>();
		StoreDisplay largeDisplay = StoreManager.Instance.GetLargeDisplayItem(out mDealExpires, mItem);
		if (largeDisplay != null)
		{
			assetNames.AddRange(largeDisplay.Images);
		}
		for (int i = 0; i < mData.ShortDisplayList.Count; i++)
		{
			assetNames.AddRange(mData.ShortDisplayList[i].Images);
		}
		for (int i2 = 0; i2 < mData.FullDisplayList.Count; i2++)
		{
			assetNames.AddRange(mData.FullDisplayList[i2].Images);
		}
		// Don't do anything with 'none' pictures. They mean there's no picture.
		while (assetNames.Contains("none"))
		{
			assetNames.Remove("none");
		}
		StringBuilder sb = new StringBuilder("[ShopController]: Store Assets: ");
		for (int i3 = 0; i3 < assetNames.Count; i3++)
		{
			sb.Append(", " + assetNames[i3]);
		}
		Logger.Log(sb.ToString(), 1, LogTag.Store);
		DialogManager.Instance.Show("LoadingLightDialog");
		//5 seconds. random magic number. just should not take forever.
		Wait.For(5f, HandleTimeout, true);
		string[] packstoload = AssetBundleManager.Instance.AssetBundlesForAssets(assetNames);
		// With no bundles to load, the preload counts as failed and the error panel is shown
		// instead of content.
		if (packstoload == null || packstoload.Length == 0)
		{
			Debug.LogWarning("[ShopController]: Store Packs is Null/Empty. Pre-Load Failed.");
			PreLoadFailed();
			return;
		}
		mPacksToLoad = packstoload.Length;

		// Each bundle reports back on its own. RegisterPackLoad counts them down, and
		// PreLoadFailed ends the preload on the first failure.
		for (int b = 0; b < packstoload.Length; b++)
		{
			AssetBundleManager.Instance.PreloadAssetBundle(packstoload[b], RegisterPackLoad, PreLoadFailed);
		}
	}

	private void RegisterPackLoad()
	{
		if (mPreloadEnded)
		{
			//deadpath.
			return;
		}
		// For example, with 3 bundles the third callback brings the count to 0 and builds the
		// short list.
		mPacksToLoad--;
		if (mPacksToLoad <= 0)
		{
			Logger.Log("Store Packs Loaded Successfully", 1, LogTag.Store);
			PreLoadSuccess();
		}
	}

	private void PreLoadFailed()
	{
		mPreloadEnded = true;
		Logger.Log("[ShopController]: Preload failure", 2, LogTag.AssetBundles);
		OtherError.SetActive(true);
		Logger.Log("[ShopController]: Remove Loading screen", 1,  LogTag.Dialogs);
		DialogManager.Instance.Remove("LoadingLightDialog");
	}

	private void PreLoadSuccess()
	{
		mPreloadEnded = true;
		DialogManager.Instance.Remove("LoadingLightDialog");
		FillContent(true);
	}

	private void HandleTimeout()
	{
		Logger.Log("[ShopController]: Loading Store Packs Timed Out", 2, LogTag.Store);
		// Fires 5 s after loading starts, and acts only if neither success nor failure has been
		// handled yet.
		if (mPreloadEnded)
		{
			return;
		}
		PreLoadFailed();	
	}

	private List<StoreDisplay> FilterList(List<StoreDisplay> displays, StoreItem item = null)
	{
		if (item == null)
		{
			item = mItem;
		}
		// Without an item, the same list instance is returned unfiltered.
		if (item == null)
		{
			return displays;
		}
		List<StoreDisplay> list = new List<StoreDisplay>();
		for (int i = 0; i < displays.Count; i++)
		{
			StoreItem candidateItem = StoreManager.Instance.GetStoreItemByUniqueID(displays[i].ItemID);
			int candidateValue = candidateItem.GetAmountOfRewardType(RCRID.Gem);
			int itemValue = item.GetAmountOfCostType(RCRID.Gem);
			// A display is kept when its gem reward plus the gems owned covers the item's gem
			// cost. With a 500-gem cost and 200 gems owned, a 250-gem pack is dropped (450 < 500)
			// and a 300-gem pack is kept (500).
			if (itemValue > candidateValue + Inventory.Instance.CountOf(RCRID.Gem))
			{
				continue;
			}
			list.Add(displays[i]);
		}
		return list;
	}

	/// <summary>
	/// A buy item callback. This 'redirects' to the correct next action
	/// </summary>
	/// <param name="requestItem">Request item.</param>
	/// <param name="result">Result of the purchase request.</param>
	public void BuyItemCallback(StoreItem requestItem, PurchaseRequestResult result, string special = "none")
	{
		// Only UnableToFindProduct is routed to OnBuyItemSuccess; every other result goes to
		// OnBuyItemFailure.
		if (result == PurchaseRequestResult.UnableToFindProduct)
		{
			OnBuyItemSuccess(requestItem, special);
		}
		else
		{
			OnBuyItemFailure(requestItem);
		}
	}

	/// <summary>
	/// What happens if we successfuly get the item we want to buy
	/// </summary>
	/// <param name="item">The item we got</param>
	private void OnBuyItemSuccess(StoreItem item, string special = "none")
	{
		//Pop Dialog, Update Player, Load Reward Dialog.	
		DialogManager.Instance.Remove("ShopDialog");
		// If the shop was opened for an item, the caller's delegate is chosen by whether that
		// item's transaction can now be made. Otherwise the bought item goes to a
		// PurchaseReviewDialog.
		if (mItem != null)
		{
			if (Inventory.CanMakeTransaction(mItem) == false)
			{
				Logger.Log("[ShopController]: Error! Could not process an expected transaction!!: " + item.ToString(), 3, LogTag.Store);
				PurchaseManager.Instance.ExternalPurchaseResult = PurchaseRequestResult.PurchasingUnavailable;
				if (FailedPurchaseDelegate != null)
				{
					FailedPurchaseDelegate();
				}
			}
			else if (SuccessfulPurchaseDelegate != null)
			{
				SuccessfulPurchaseDelegate();
			}
		}
		else
		{
			PurchaseReviewController prc = (PurchaseReviewController)DialogManager.Instance.Show("PurchaseReviewDialog");
			prc.SetData(item, SuccessfulPurchaseDelegate);
		}
		// Tiles loaded with an event name pass it here; only a name other than "none" is saved as
		// the last event purchased.
		if (special != "none")
		{
			SaveUtils.LastEventPurchased(special);
		}
		ReEvaluatePlayerTrack(item);
		LogBrowseEvent(item);
		TelemetryManager.ProcessBrowseGemItemEvent(Path, mItem, item);
		// Exited is called directly, which also removes the back-button listener.
		Exited();
	}

	/// <summary>
	/// What happens if we fail to get the item we want to buy
	/// </summary>
	/// <param name="item">The item we wanted to get</param>
	private void OnBuyItemFailure(StoreItem item)
	{
		// A failed purchase only records telemetry, with no bought item.
		TelemetryManager.ProcessBrowseGemItemEvent(Path, mItem, null);
	}

	public void LogBrowseEvent(StoreItem item = null)
	{
		TelemetryManager.ProcessBrowseStoreEvent(Time.time - mStartTime, Path, mItem, item);
	}

	public void ReEvaluatePlayerTrack(StoreItem boughtItem)
	{
	}

	// ------------------------------------------------------------------
	// Response Handling
	// ------------------------------------------------------------------

	private void HandleBackButton()
	{
		HandleExit();
	}
}
