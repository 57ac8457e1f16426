/* To display the current device's information: ie ID, push tokens
 * */

using System.Text;

using UnityEngine;
using UnityEngine.UI;

public class AccountFieldController : DialogController
{
    public Image Darken;
    public Image Panel;
    public InputField Version;
    public InputField Account;
    public Text Notification;

    public Graphic ExitButton;

    public RectTransform MoreInfoPanel;
    public Text MoreInfoText;
    public InputField MoreInfoField;

    public GameObject SecretInfoPanel;
    public Text SecretInfoText;

    /// <summary>
    /// Seconds since the last ShowMoreInfo call, advanced in Update; two calls less than 0.5 s
    /// apart open the developer panel.
    /// </summary>
    private float doubleTapTicker = 0;

    private bool SecretLockA = false;
    /// <summary>
    /// Timer for the hidden A/B/C sequence: PressA sets it to -1, ReleaseB sets it to 0, and Update
    /// counts it up from there.
    /// </summary>
    private float secretDoubleTapTicker = 0;
    private bool SecretBActive = false;
    private bool SecretLockB = false;

    private Graphic[] mGraphics;

    public override bool Initialize(string name)
    {
        Darken.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        Panel.material = ColorUtils.GenericMaterial();

        base.Initialize(name);

        Account.text = GameUtils.AccountString();
        Version.text = GameUtils.VersionString();
        // A single space is shown when no push token is set.
        Notification.text = string.IsNullOrEmpty(Globals.PushNotesDeviceToken) ? " " : Globals.PushNotesDeviceToken;

        mGraphics = Panel.GetComponentsInChildren<Graphic>();

        // Both extra panels start hidden; only ShowMoreInfo and ShowSecretInfo turn them on.
        SecretInfoPanel.SetActive(false);
        MoreInfoPanel.gameObject.SetActive(false);

        return true;
    }

    private string GetMoreInfoText()
    {
        StringBuilder stringBuilder = new StringBuilder();

        stringBuilder.AppendLine("DEVELOPER DATA:\n");

        stringBuilder.AppendLine("PUSH TOKEN: " + Globals.PushNotesDeviceToken + "\n");

        stringBuilder.AppendLine(ManifestManager.Instance.ToString() + "\n");

        stringBuilder.AppendLine(RefreshManager.Instance.ToString() + "\n");

        return stringBuilder.ToString();
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        Tween.CreateSequence("FadeInAccountInfo", base.gameObject, Entered, 0.0f)
            .AddClip(Tween.OnUpdate(FadeIn, 0.5f, EaseType.EaseOutQuart, 0.0f))
            .Play();
            
    }

    void Update()
    {
        // Both timers run every frame whether or not any button is held.
        doubleTapTicker += Time.deltaTime;

        secretDoubleTapTicker += Time.deltaTime;
    }

    // private

    private void FadeOut(float f)
    {
        for (int i = 0; i < mGraphics.Length; ++i)
        {
            if (mGraphics[i] == ExitButton)
                continue;
            Color c = mGraphics[i].color;
            mGraphics[i].color = new Color(c.r, c.g, c.b, 1.0f - f);
        }

        Darken.color = new Color(0.0f, 0.0f, 0.0f, (1.0f - f) * 0.80f);
        Panel.material.SetFloat("_Alpha", 1.0f - f);
    }

    private void FadeIn(float f)
    {
        for (int i = 0; i < mGraphics.Length; ++i)
        {
            if (mGraphics[i] == ExitButton)
                continue;
            Color c = mGraphics[i].color;
            mGraphics[i].color = new Color(c.r, c.g, c.b, f);
        }

        Darken.color = new Color(0.0f, 0.0f, 0.0f, f * 0.80f);
        Panel.material.SetFloat("_Alpha", f);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Tween.CreateSequence("FadeOutRateApp", base.gameObject, Exited, 0.0f)
            .AddClip(Tween.OnUpdate(FadeOut, 0.5f, EaseType.EaseOutQuart, 0.0f))
            .Play();
    }

    public void HandleExit()
    {
        DialogManager.Instance.Remove("AccountFieldDialog");
    }

    public void HandleCopy()
    {
        // Copies the text currently in the Account field, which Initialize filled from the account
        // string.
        ClipboardHelper.clipBoard = Account.text;
    }

    public void ShowMoreInfo()
    {
        // The first tap only resets the timer; a second tap within 0.5 s builds the text and swaps
        // the panels.
        if (doubleTapTicker < 0.5f)
        {
            MoreInfoText.text = GetMoreInfoText();
            MoreInfoField.text = Globals.PushNotesDeviceToken;

            MoreInfoPanel.gameObject.SetActive(true);
            // Hides the main panel and the secret panel so only the developer info is visible.
            Panel.gameObject.SetActive(false);
            SecretInfoPanel.SetActive(false);
        }

        doubleTapTicker = 0.0f;
    }

    /// <summary>
    /// Starts the hidden sequence: hold A, tap B within one second of pressing A, release B, press
    /// B again within 0.5 s, and trigger C while B is still down; only then does EnterC find both
    /// locks set.
    /// </summary>
    public void PressA()
    {
        Logger.Log("Holding A", 1, LogTag.Default);
        SecretLockA = true;
        SecretBActive = false;
        secretDoubleTapTicker = -1.0f;
    }

    public void ReleaseA()
    {
        Logger.Log("Release A", 1, LogTag.Default);
        SecretLockA = false;
    }

    public void PressB()
    {
        Logger.Log("Touch B", 1, LogTag.Default);

        // Touching B without A held drops the sequence.
        if (SecretLockA == false)
        {
            SecretBActive = false;
            return;
        }

        // A negative timer means B is tapped for the first time since A went down; this branch
        // only records that.
        if (secretDoubleTapTicker < 0.0f)
        {
            Logger.Log("First Tap B", 0, LogTag.Default);
            SecretBActive = true;
        }
        else if (secretDoubleTapTicker < 0.5f)
        {
            Logger.Log("Second Tap B", 0, LogTag.Default);
            SecretLockB = true;
        }
    }

    public void ReleaseB()
    {
        Logger.Log("Release B", 1, LogTag.Default);
        // Restarts the timer so the next PressB counts as a second tap only within 0.5 s;
        // releasing also clears lock B, so C must come while B is still held.
        secretDoubleTapTicker = 0.0f;
        SecretLockB = false;
    }

    public void EnterC()
    {
        Logger.Log("Enter C", 1, LogTag.Default);
        if (SecretLockA == true && SecretLockB == true)
        {
            ShowSecretInfo();
        }

        // Both locks reset whether or not the panel opened, so a failed attempt starts again from
        // A.
        SecretLockA = false;
        SecretLockB = false;
    }

    /// <summary>
    /// Builds a text dump of notification subscriptions, one per line, followed by the string forms
    /// of the account, daily login and inventory managers.
    /// </summary>
    public void ShowSecretInfo()
    {
        Logger.Log("Show Info Panel", 1, LogTag.Default);

        StringBuilder stringBuilder = new StringBuilder();

        stringBuilder.AppendLine("PUSH NOTIFICATION SUBSCRIPTIONS");
        string[] subscriptions = NotificationManager.Instance.CurrentSubscriptions;
        for (int i = 0; i < subscriptions.Length; ++i)
        {
            stringBuilder.AppendLine(subscriptions[i]);
        }

        stringBuilder.AppendLine(string.Empty);

        stringBuilder.AppendLine(AccountManager.Instance.LoginHistoryString());

        stringBuilder.AppendLine("\n------------------------------------------------------");

        stringBuilder.AppendLine(DailyLoginManager.Instance.Details.ToString());

        stringBuilder.AppendLine("\n------------------------------------------------------");

        stringBuilder.AppendLine(Inventory.Instance.ToString());

        SecretInfoText.text = stringBuilder.ToString();
        SecretInfoPanel.SetActive(true);
    }
}
