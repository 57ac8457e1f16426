/*
 * Purchase error dialog. It slides its panel up from offscreen over a fading dark backdrop and
 * shows a localized header and message chosen from a PurchaseRequestResult and
 * PurchaseRequestFlags. Exit slides the panel back down. Once that animation ends, it calls the
 * delegate passed to SetData and then reports the exit. Close removes the dialog by its registered
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseErrorController : DialogController 
{
    public GameObject Contents;
    public GameObject Darken;
    public GameObject HeaderText;
    public GameObject Details;

    Text mHeaderText;
    Text mDetailsText;

    System.Action mEndDelegate;

    /// <summary>
    /// Distance the panel sits below its rest position while hidden; Initialize moves it down by
    /// this amount, and Enter and Exit slide it over the same distance.
    /// </summary>
    const float kOffscreenShift = 1000f;

    #region Dialog
    public override bool Initialize( string name )
    {
        base.Initialize(name);

        Contents.GetComponent<Image>().material = ColorUtils.GenericMaterial();
        MoveBy(Contents, new Vector3(0f, -kOffscreenShift, 0f));

        // The backdrop starts fully transparent; Enter fades it up to 0.75 and Exit back to 0.
        Darken.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);

        mHeaderText = HeaderText.GetComponent<Text>();
        mDetailsText = Details.GetComponent<Text>();

        return true;
    }

    public override void Terminate( )
    {
        base.Terminate();
    }

    public override void Enter( )
    {
        base.Enter();
        // Entered is the slide's completion callback, so the dialog reports entry only when the
        // panel is in place.
        SlideUp(Contents, kOffscreenShift, 0.75f, Entered, 0.2f, EaseType.EaseInOutQuint);
        Fade(Darken, 0f, 0.75f, 0.3f, null, 0f, EaseType.EaseOutSine);
    }

    public override void Exit( bool terminate = false )
    {
        base.Exit(terminate);
        // EndExit is the slide-down's completion callback, so the end delegate fires after the
        // panel is offscreen.
        SlideDown(Contents, kOffscreenShift, 0.5f, EndExit, 0f, EaseType.EaseInQuart);
        Fade(Darken, 0.75f, 0f, 0.5f, null, 0f, EaseType.EaseInQuart);
    }

    public void EndExit()
    {
        if(mEndDelegate != null)
        {
            mEndDelegate();
        }

        base.Exited();
    }
    #endregion

    /// <summary>
    /// Flags are checked in priority order: PreRequest first, then FromRedServer, then everything
    /// else. Within each case the result picks the body text, and any result not listed keeps that
    /// case's default body.
    /// </summary>
    public void SetData(System.Action endDelegate, PurchaseRequestResult result, PurchaseRequestFlags flags)
    {
        mEndDelegate = endDelegate;

        // defaults
        string header = CSVManager.Get("GameText", "purchase_error_processing", CSVManager.Language);
        string body = string.Empty;

        if((flags & PurchaseRequestFlags.PreRequest) != 0)
        {
            header = CSVManager.Get("GameText", "purchase_error_start", CSVManager.Language);
            body = CSVManager.Get("GameText", "purchase_error_msg_1", CSVManager.Language);

            if(result == PurchaseRequestResult.DifferentPurchaseInProgress)
            {
                body = CSVManager.Get("GameText", "purchase_error_msg_2", CSVManager.Language);
            } else if(result == PurchaseRequestResult.NetworkUnavailable)
            {
                body = CSVManager.Get("GameText", "purchase_error_msg_3", CSVManager.Language);                
            } else if(result == PurchaseRequestResult.ProductUnavailable)
            {
                body = CSVManager.Get("GameText", "purchase_error_msg_4", CSVManager.Language);
            } else if(result == PurchaseRequestResult.ExistingPurchasePending)
            {
                body = CSVManager.Get("GameText", "purchase_error_msg_5", CSVManager.Language);

                // WillRetry here swaps the header and appends a second sentence: the
                // purchase_error_msg_5 text, a space, then the purchase_error_msg_6 text.
                if((flags & PurchaseRequestFlags.WillRetry) != 0)
                {
                    header = CSVManager.Get("GameText", "purchase_error_already_started", CSVManager.Language);
                    body = body + " " + CSVManager.Get("GameText", "purchase_error_msg_6", CSVManager.Language);
                }
            }
        } else if((flags & PurchaseRequestFlags.FromRedServer) != 0)
        {
            header = CSVManager.Get("GameText", "purchase_error_validation", CSVManager.Language);
            body = CSVManager.Get("GameText", "purchase_error_contact_support", CSVManager.Language);

            // With WillRetry the contact-support body is replaced, not appended to.
            if((flags & PurchaseRequestFlags.WillRetry) != 0)
            {
                body = CSVManager.Get("GameText", "purchase_error_msg_7", CSVManager.Language);
            }
        } else
        {
            header = CSVManager.Get("GameText", "purchase_error_processing", CSVManager.Language);
            body = CSVManager.Get("GameText", "purchase_error_try_again", CSVManager.Language);

            if(result == PurchaseRequestResult.NetworkUnavailable)
            {
                body = CSVManager.Get("GameText", "purchase_error_msg_8", CSVManager.Language);                
            } else if(result == PurchaseRequestResult.ProductUnavailable)
            {
                body = CSVManager.Get("GameText", "purchase_error_msg_4", CSVManager.Language);
            } else if(result == PurchaseRequestResult.ExistingPurchasePending)
            {
                body = CSVManager.Get("GameText", "purchase_error_msg_5", CSVManager.Language);
            } else if(result == PurchaseRequestResult.PaymentDeclined)
            {
                body = CSVManager.Get("GameText", "purchase_error_declined", CSVManager.Language);
            }
        }

        // A missing Text component evaluates false here, so that label is skipped.
        if(mHeaderText)
        {
            mHeaderText.text = header;
        }

        if(mDetailsText)
        {
            mDetailsText.text = body;
        }
    }

    public void Close()
    {
        DialogManager.Instance.Remove("PurchaseErrorDialog");
    }
}
