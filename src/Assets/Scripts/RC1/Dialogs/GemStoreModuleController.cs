/*
 * Shows one cell of the gem store grid. SetItem stores the item and refreshes the ItemName,
 * ItemDescription and CostAmount bindings, whose getters read that item. TryBuyItem passes the
 * item to the parent GemStoreController.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GemStoreModuleController : DialogController
{
	public Image ItemImage;
	
	private StoreItem mItem;
	
	public string ItemName
	{
		get
		{
			return mItem == null ? string.Empty : mItem.UniqueName;
		}
	}
	
	public string ItemDescription
	{
		get
		{
			// Only the first reward's quantity is shown, so a first reward of 500 gives " +500".
			// No item or no rewards gives "+ 0".
			return mItem == null || mItem.Rewards.Count <= 0 ? "+ 0" : " +" + mItem.Rewards[0].Quantity.ToString();
		}
	}
	
	public string CostAmount
	{
		get
		{
			if(mItem == null)
			{
				return "FREE";
			}

			string cost = mItem.GetLocalizedCurrencyCost();
			
			return cost == null ? "UNDEFINED" : cost;
		}
	}


	public override bool Initialize(string name)
	{
		base.Initialize(name);
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}
	
	public override void Enter() 
	{
		base.Enter();
		Entered();
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}
	
	public void SetItem(StoreItem item)
	{		
		mItem = item;
		
		Logger.Log("Store Item Set " + ItemName + " " + CostAmount, Logger.Level.Debug);
		
		UIBindings.Instance.Refresh("ItemName");
		UIBindings.Instance.Refresh("ItemDescription");
		UIBindings.Instance.Refresh("CostAmount");
	}
	
	public void TryBuyItem()
	{
		// The cast requires the module's parent to be a GemStoreController, as FillStoreContent
		// arranges when it adds modules.
		GemStoreController controller = (GemStoreController)ModuleParent;
		
		controller.TryBuyItem(mItem);
	}
}
