/*
 * Share button in the quote browser. SetData picks the icon and layout for a ShareButtonType.
 * HandleClick subscribes to the quote-shared topic and passes the parent browser's current quote
 * to the share path for that type: Facebook goes through FacebookManager, the Android type uses
 * the general share call, and the other named types share directly by type name.
 */
using UnityEngine;
using UnityEngine.UI;


public class QB_ShareController : DialogController 
{
	public Image Icon;
    public GameObject AndroidObject;

    ShareButtonType mType;

    public override bool Initialize( string name )
    {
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

    public void SetData(ShareButtonType type)
    {
        mType = type;

        string spriteName = "ShareIcon_";

        // The Other type reuses the Android share icon, while the Android type hides the icon and
        // shows AndroidObject instead.
        if(mType == ShareButtonType.Other)
        {
            spriteName = spriteName + "Android";
        } else if(mType == ShareButtonType.Android)
        {
            // wider button on android
            (gameObject.GetComponent<RectTransform>()).sizeDelta = new Vector2(250, 0);

            AndroidObject.SetActive(true);
            Icon.gameObject.SetActive(false);
        } else
        {
            spriteName = spriteName + type.ToString();
        }

        Icon.sprite = ResourceManager.GetSprite(spriteName);
    }

	public void HandleClick()
	{
        QuoteBrowserController qbc = ModuleParent as QuoteBrowserController;
        // Without a browser parent there is no current quote, so nothing is shared or subscribed.
        if(qbc == null)
        {
            return;
        }

		long quote = qbc.CurrentQuote;

		// no way to track the error, so assume success
		NotificationManager.Instance.SubscribeToTopic(SubscriptionTopic.QuoteShared);

        switch(mType)
        {
            case ShareButtonType.Facebook:
				FacebookManager.Instance.ShareQuote(quote);
                break;
            case ShareButtonType.Twitter:
            case ShareButtonType.Instagram:
            case ShareButtonType.Pinterest:
            case ShareButtonType.Other:
                // The enum name is passed as the share target; for example Twitter sends the
                // string "Twitter", with "QuoteBrowser" as the source.
                SocialShare.ShareQuoteDirect(quote, mType.ToString(), "QuoteBrowser");
                break;
            case ShareButtonType.Android:
                SocialShare.ShareQuote(quote, "QuoteBrowser");
                break;
            default:
                // Any type not listed above only logs a warning.
                Logger.Log("ShareButton not set up to handle " + mType.ToString() + " events!", 2, LogTag.Dialogs);
                break;
        }
    }
}
