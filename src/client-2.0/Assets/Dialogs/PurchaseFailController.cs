/*
 * Purchase failure dialog that names the item that failed. Closing it removes the dialog, resumes
 * the current level when the game is in the Level state, and then runs the fail delegate given to
 * SetData.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseFailController : DialogController 
{
    public Text DisplayedItemName;

    StoreButtonDelegate mFailDelegate;

    public GameObject Content;

	//
	//	Initializers and Handlers
	//
	public override bool Initialize( string name )
	{
        Content.GetComponent<Image>().material = ColorUtils.GenericMaterial();

		base.Initialize(name);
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

    /// <summary>
    /// The item must not be null, since its localized name is read directly.
    /// </summary>
    public void SetData(StoreItem item, StoreButtonDelegate failDelegate)
    {
        DisplayedItemName.text = item.GetLocalizedName();

        mFailDelegate = failDelegate;
    }
    public void CloseReviewPanel()
    {
        DialogManager.Instance.Remove("PurchaseFailDialog");

        if(Game.Instance.CurrentState == GameState.Level)
        {
            Game.Instance.CurrentLevel.Resume(true, false);
        }

        // The delegate runs after the dialog is removed and the level resumed; without SetData it
        // is null and skipped.
        if(mFailDelegate != null)
        {
            mFailDelegate();
        }
    }
}
