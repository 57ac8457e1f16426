/*
 * Shows the player's life count and a countdown in a dialog module. Initialize sets both texts
 * once, then Update refreshes them twice a second. The Timer getter both formats the countdown and
 * swaps the infinite and normal icons, using mInfinite so the icons are toggled only when the
 * infinite state changes. BuyLives opens the more-lives dialog after hiding or unfocusing the
 * parent dialog, and hands it callbacks that restore the parent whether the purchase succeeds or
 * fails.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class LivesModuleController : DialogModule
{
	public Text TimerText;
	public Text LivesText;
	public GameObject InfiniteIcon;
	public GameObject NormalIcon;

	/// <summary>
	/// Records which icon is currently shown, so SetActive runs only when the infinite state flips.
	/// </summary>
	private bool mInfinite = false;
	private float mTicker = 0f;
    public string LivesCount
    {
        get
        {
            return Inventory.Instance.CountOf(RCRID.Life).ToString();
        }
    }

    public string Timer
    {
        get
        {
            if(LifeManager.Instance.HasInfinite == true)
			{
				if(mInfinite == false)
				{
					InfiniteIcon.SetActive(true);
					NormalIcon.SetActive(false);
					mInfinite = true;
				}
				TimeSpan ts = LifeManager.Instance.InfiniteTime;
				// Days are folded into hours, so 1 day 3 h 5 min shows as "27:05"; under an hour
				// the format switches to minutes:seconds, such as "4:07".
				int hours = (ts.Days * 24) + ts.Hours;
				if(hours > 0)
				{
					return hours.ToString("0") + ":" + ts.Minutes.ToString("00");
				}
				else
				{
					return ts.Minutes.ToString("0") + ":" + ts.Seconds.ToString("00");
				}
			}
            else
            {
                // A count of exactly 5 counts as full and shows the localized "ui_full" text
                // instead of a countdown.
                if(LifeManager.Instance.LifeCount == 5)
				{
					if(mInfinite == true)
					{
						InfiniteIcon.SetActive(false);
						NormalIcon.SetActive(true);
						mInfinite = false;
					}
					return CSVManager.Get("GameText", "ui_full", CSVManager.Language);
				} 
				else
				{
					if(mInfinite == true)
					{
						InfiniteIcon.SetActive(false);
						NormalIcon.SetActive(true);
						mInfinite = false;
					}
					TimeSpan ts = LifeManager.Instance.TimeToNextLife;
					// Only Minutes and Seconds are formatted, so any hours in the span do not
					// appear.
					string timer = ts.Minutes.ToString("0") + ":" + ts.Seconds.ToString("00");
					return timer;
				}
                
            }
        }
    }    

	public override void Initialize(string name, DialogController parent, Vector2 pos )
	{
		base.Initialize(name,parent,pos);
		TimerText.text = Timer;
		LivesText.text = LivesCount;
	}

    private void Update()
    {
		mTicker += Time.deltaTime;
        // Refresh is throttled to once per 0.5 s; resetting to 0 drops the time that went past
        // 0.5.
        if(mTicker >= 0.5f)
        {
            mTicker = 0f;
            if(TimerText != null && LivesText != null)
            {
                TimerText.text = Timer;
                LivesText.text = LivesCount;
            }
		}
    }

	public void BuyLives()
	{
		// No purchase is offered while infinite lives are active or the count is full.
		if(LifeManager.Instance.HasInfinite || LifeManager.Instance.LifeCount == 5)
			return;
		
		if(!NetworkTest.ConnectionTest())
		{
			GenericDialogController genericDialog = DialogManager.Instance.Show<GenericDialogController>("GenericDialog",CanvasTarget.Main);
			genericDialog.SetData(CSVManager.Get("GameText", "generic_msg_3", CSVManager.Language));
			return;
		}
        
		// These no-op callbacks are used when the parent is neither the map HUD nor the continue
		// screen.
		StoreButtonDelegate fail = () => {};
		StoreButtonDelegate success = () => {};

		MapHudController map = Parent as MapHudController;
		if(map != null)
		{
			// The map HUD and menu panel are removed while the purchase dialog is open, and both
			// callbacks show them again.
			DialogManager.Instance.Remove("MapHUD");
			DialogManager.Instance.Remove("MenuPanelDialog");
			
			fail = () => 
			{
				DialogManager.Instance.Show("MapHUD");
				DialogManager.Instance.Show("MenuPanelDialog");
			};
			
			success = () =>
			{
				DialogManager.Instance.Show("MapHUD");
				DialogManager.Instance.Show("MenuPanelDialog");	
			};
		}


		LevelContinueController cont = Parent as LevelContinueController;
		if(cont != null)
		{
			cont.LoseFocus();
			fail = () => { cont.GainFocus(); };
			success = () => { cont.GainFocus(); };
		}
        

		// The cast assumes the dialog registered as "MoreLivesDialog" is a MoreLivesController.
		MoreLivesController more = (MoreLivesController)DialogManager.Instance.Show("MoreLivesDialog");
		more.SetData(fail,success,0,CSVManager.Get("GameText", "buy_more_lives", CSVManager.Language).ToUpper());
	}
}
