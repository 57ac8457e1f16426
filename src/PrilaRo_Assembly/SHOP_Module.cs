/*
 * Fills one shop tile from a StoreDisplay. LoadData resolves the store item, sets the tile's
 * images and localized texts, and starts an optional countdown. Unless the tile is an expansion
 * module, it also adds a purchase button under ButtonArea. The parent must be a ShopController:
 * purchase results return through ModuleCallBack to its BuyItemCallback along with the stored
 * event name, and HandleExpand asks the parent to show the full list. Once SetCountDown has
 * enabled it, Update redraws the countdown every frame.
 */
using UnityEngine;
using UnityEngine.UI;

#region

using System;
using System.Collections.Generic;

#endregion

public class SHOP_ModuleController : DialogController
{
	public List<UnityEngine.UI.Image> Images;
	public List<UnityEngine.UI.Text> Texts;
	/// <summary>
	/// ShopController reads Height and CenterOffset to lay out tiles; Wide makes the tile fill a
	/// whole row instead of half of one.
	/// </summary>
	public float Height;
	public float CenterOffset;
	public bool Wide;
	/// <summary>
	/// When set, LoadData returns before any purchase button is created.
	/// </summary>
	public bool ExpansionModule;
	// References
	public UnityEngine.UI.Text CountDownText;
	public GameObject ButtonArea;
	[HideInInspector]
	public StoreItem Item;
	// Data
	private bool mShowTime;
	private DateTime mEndTime;
	private string mEventName;
	// Shared
	private TweenSequence mSeq;
	private string mButtonText;
	private Sprite mButtonSprite;
	// Parent
	private ShopController mShop;

	// ------------------------------------------------------------------
	// Initialization
	// ------------------------------------------------------------------
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		return true;
	}

	void Update()
	{
		if (mShowTime == false)
		{
			return;
		}

		DateTime now = DateTime.UtcNow;
		TimeSpan timeLeft = mEndTime.Subtract(now);
		if (timeLeft.Ticks < 0)
		{
			CountDownText.text = "0:00:00";
		}
		else
		{
			// Days are folded into the hour field, so 1 day 2 h 3 min 4 s shows as 26:03:04; an
			// end time already passed shows 0:00:00.
			CountDownText.text = (timeLeft.Hours + timeLeft.Days * 24).ToString("0") + ":" + timeLeft.Minutes.ToString("00") +
			                     ":" + timeLeft.Seconds.ToString("00");
		}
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
		base.Enter();
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		FadeContents(gameObject, 1f, 0f, 0.25f, Exited, 0f, EaseType.EaseOutQuart);
	}

	//----- Common -----

	public void LoadData(StoreDisplay sd, DateTime endTime = new DateTime(), string eventName = "none")
	{
		Item = StoreManager.Instance.GetStoreItemByUniqueID(sd.ItemID);
		LoadImages(sd.Images);
		LoadTexts(sd.Texts);
		// A null name keeps the event name stored before; the default "none" makes BuyItemCallback
		// record no event purchase.
		if (eventName != null)
		{
			mEventName = eventName;
		}
		// This comes after LoadTexts, which hides CountDownText, so displays that want a countdown
		// get the text shown again here.
		if (sd.ShowCountdown)
		{
			SetCountDown(endTime);
		}
		mShop = ModuleParent as ShopController;
		if (mShop == null)
		{
			Logger.Log("ERROR! SHOP_ModuleController's parent is not a ShopController!!", 3, LogTag.Dialogs);
		}
		if (ExpansionModule)
		{
			return;
		}
		// The button is built after LoadTexts, so a "localcost" text has already put the localized
		// price into mButtonText.
		PurchaseButtonController PB = (PurchaseButtonController)DialogManager.Instance.AddModuleOld(
			"PurchaseButtonModule", this, ButtonArea);
		PB.SetData(Item, mShop.Path, ModuleCallBack, true, mButtonText);
		PB.Customize(mButtonSprite, default(Color), default(Color), 24, 40);
	}

	void LoadImages(List<string> paths)
	{
		if (Images.Count == 0)
		{
			return;
		}
		// Slot 0 is always hidden. Each slot from 1 on takes the path with the same index, and is
		// hidden when that path is missing, reads "none" in any case, or yields no sprite from the
		// bundle manager.
		Images[0].gameObject.SetActive(false);
		for (int i = 1; i < Images.Count; i++)
		{
			if (i >= paths.Count || paths[i].ToLower() == "none")
			{
				Images[i].gameObject.SetActive(false);
				continue;
			}
			Sprite asset = AssetBundleManager.Instance.GetAsset<Sprite>(paths[i]);
			if (asset == null)
			{
				Images[i].gameObject.SetActive(false);
				continue;
			}
			Images[i].sprite = asset;
		}
	}

	private void SetCountDown(DateTime endTime)
	{
		if (CountDownText == null)
		{
			return;
		}
		CountDownText.gameObject.SetActive(true);
		mEndTime = endTime;
		mShowTime = true;
	}

	public void ModuleCallBack(StoreItem item, PurchaseRequestResult result)
	{
		mShop.BuyItemCallback(item, result, mEventName);
	}

	void LoadTexts(List<string> messages)
	{
		for (int i = 0; i < Texts.Count; i++)
		{
			if (i >= messages.Count || messages[i].ToLower() == "none")
			{
				Texts[i].gameObject.SetActive(false);
				continue;
			}
			// A "localcost" entry shows no text of its own; its localized price becomes the
			// purchase button's label.
			if (i >= messages.Count || messages[i].ToLower() == "localcost")
			{
				mButtonText = PurchaseManager.Instance.GetLocalizedCostString(Item);
				Texts[i].gameObject.SetActive(false);
				continue;
			}
			string combo = CSVManager.Get("GameText", messages[i], CSVManager.Language);
			if (combo == "#Missing Key#")
			{
				Texts[i].text = messages[i];
			}
			else
			{
				Texts[i].text = combo;
			}
		}
		if (CountDownText != null)
		{
			CountDownText.gameObject.SetActive(false);
		}
	}

	public void HandleExpand()
	{
		ShopController sc = (ShopController)ModuleParent;
		sc.HandleExpandButton();
	}
}
