/*
 * Purchase confirmation dialog. It slides in over a darkened backdrop, locks the map while shown
 * and listens for the back button. Its OK button stays disabled until the slide-in finishes.
 * Closing, by OK or back, runs the success delegate and removes the dialog. On exit it resumes the
 * map or, inside a level, shows the game HUDs again unless the solve or continue UI is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseReviewController : DialogController 
{
    public Text DisplayedItemName;
    public GameObject Contents;
    public GameObject Darken;
    public Button ButtonOK;

    StoreButtonDelegate mSuccessDelegate;

	const float kOffscreenShift = 1000f;

    #region Dialog
    public override bool Initialize( string name )
    {
        base.Initialize(name);

        Contents.GetComponent<Image>().material = ColorUtils.GenericMaterial();
        MoveBy(Contents, new Vector3(0f, -kOffscreenShift, 0f));

        Darken.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);

        return true;
    }

    public override void Terminate( )
    {
        base.Terminate();
    }

    public override void Enter( )
    {
        // Disabled until Entered runs at the end of the slide, so OK cannot be pressed
        // mid-animation.
        ButtonOK.interactable = false;

        SlideUp(Contents, kOffscreenShift, 0.75f, Entered, 0.2f, EaseType.EaseInOutQuint);
        Fade(Darken, 0f, 0.75f, 0.3f, null, 0f, EaseType.EaseOutSine);

		if(Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Lock();
		}

		// Back presses close the panel the same way OK does; Exit removes this listener.
		Signal.AddListener(SigType.BackButton, HandleBackButtonPress, true);
		base.Enter();
    }

    public override void Entered()
    {
        base.Entered();
        ButtonOK.interactable = true;
    }

    public override void Exit( bool terminate = false )
    {
        SlideDown(Contents, kOffscreenShift, 0.5f, null, 0f, EaseType.EaseInQuart);
        // Here Exited is the backdrop fade's completion callback, so exit is reported after the
        // 0.5-second fade.
        Fade(Darken, 0.75f, 0f, 0.5f, Exited, 0f, EaseType.EaseInQuart);
		Signal.RemoveListener(SigType.BackButton, HandleBackButtonPress);

		if(Game.Instance.CurrentMapManager != null)
		{
			// The map is resumed here at the start of exit and again in Exited after the fade.
			Game.Instance.CurrentMapManager.Resume();
		}

        base.Exit(terminate);
    }

	public override void Exited()
	{
		base.Exited();

		if(Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Resume();
		} else if ( Game.Instance.CurrentLevel != null )
		{
			// The HUDs are shown again only when neither the solve HUD nor the continue dialog is
			// active.
			if ( !DialogManager.Instance.IsActiveUI("SolveHUD") && !DialogManager.Instance.IsActiveUI("LevelContinueDialog") )
			{
				DialogManager.Instance.Show("GameInfoHUD");
				DialogManager.Instance.Show("GameHUD");
			}
		}
	}
	#endregion


    public void SetData(StoreItem item, StoreButtonDelegate successDelegate)
    {
        DisplayedItemName.text = item.GetLocalizedName().ToUpper();

        mSuccessDelegate = successDelegate;
    }

    public void CloseReviewPanel()
    {
        // The delegate runs before the dialog is removed.
        if(mSuccessDelegate != null)
        {
            mSuccessDelegate();
        }

        DialogManager.Instance.Remove("PurchaseReviewDialog");
    }

    void HandleBackButtonPress()
    {
        CloseReviewPanel();
    }
}
