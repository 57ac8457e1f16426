/*
 * Shows the player's gem count inside a dialog module and opens the gem shop. BuyGems first checks
 * connectivity and shows a generic message when offline. Otherwise it removes or defocuses the
 * parent dialog and gives the shop back and home callbacks that restore that dialog and send
 * telemetry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Airtime.Localization;

public class GemsModuleController : DialogModule
{
	public Text GemText;

	public string GemsCount
	{
		get { return Inventory.Instance.CountOf(RCRID.Gem).ToString(); }
	}

	//-----------------------------------------------------------------------------
	//	Dialog Call Defaults
	//-----------------------------------------------------------------------------
	public override void Initialize(string name, DialogController parent, Vector2 pos)
	{
		base.Initialize(name, parent, pos);
		// Fills in the count at once rather than waiting for Update.
		GemText.text = GemsCount;
	}

	private float mTicker = 0.00f;
	void Update()
	{
		mTicker += Time.deltaTime;

		if (mTicker >= 1.00f && GemText != null)
		{
			GemText.text = GemsCount;
		}
	}

	//-----------------------------------------------------------------------------
	//	Button Responses
	//-----------------------------------------------------------------------------

	public void BuyGems()
	{
		// When offline, shows the message and stops without opening the shop.
		if (!NetworkTest.ConnectionTest(null))
		{
			GenericDialogController genericDialogController = (GenericDialogController)DialogManager.Instance.Show("GenericDialog");
			genericDialogController.SetData(CSVManager.Get("GameText", "generic_msg_3", CSVManager.Language));

			return;
		}

		// Defaults for a parent that is neither dialog type: only telemetry is sent.
		StoreButtonDelegate backAction = delegate {
			TelemetryManager.SendEvents();
		};

		StoreButtonDelegate homeAction = delegate {
			TelemetryManager.SendEvents();
		};

		MapHudController map;

		// From the map HUD, the HUD and menu panel are removed, and both callbacks show them
		// again.
		if ((map = Parent as MapHudController) != null)
		{
			DialogManager.Instance.Remove("MapHUD");
			DialogManager.Instance.Remove("MenuPanelDialog");

			backAction = delegate {
				DialogManager.Instance.Show("MapHUD");
				DialogManager.Instance.Show("MenuPanelDialog");
				TelemetryManager.SendEvents();
			};

			homeAction = delegate {
				DialogManager.Instance.Show("MapHUD");
				DialogManager.Instance.Show("MenuPanelDialog");
				TelemetryManager.SendEvents();
			};
		}

		LevelContinueController cont;
		// From the continue dialog, that dialog loses focus, and both callbacks give it focus
		// back.
		if ((cont = Parent as LevelContinueController) != null)
		{
			cont.LoseFocus();

			backAction = delegate {
				cont.GainFocus();
				TelemetryManager.SendEvents();
			};

			homeAction = delegate {
				cont.GainFocus();
				TelemetryManager.SendEvents();
			};
		}

		ShopController content =   (ShopController)DialogManager.Instance.Show("ShopDialog");
		content.SetData(null, backAction,homeAction, SpendPath.PlainGemStore);

	}
}
