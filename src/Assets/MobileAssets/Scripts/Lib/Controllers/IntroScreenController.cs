/*
 * Intro loading screen that fades its background in over half a second, then shows a loading bar.
 * Progress fills the bar from points accumulated out of 80, and SetPhase sets the caption text.
 * When the reference height exceeds 1136, Initialize widens the background to keep its proportion.
 * AllowInteractible hands off to a screen transition that removes this dialog and, once the map is
 * reached, may open the retention tutorial and then the menu panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroScreenController : DialogController
{
    public GameObject Preload;
    public GameObject LoadingContainer;
    public Image LoadingBar;
    public Image Background;
    public Text TextPercent;

    private float mProgressPoints = 0;
    private float mTotalPoints = 80;

    private float mAlphaTicker = 0;

    string mPhase;
    string mProgressTitle;
    private object mLock = new object();

    /**
     *  Methods
     *
     */
    public int GetProgress()
    {
        int p;
        p = Mathf.RoundToInt(mProgressPoints);
        return p;
    }

    void Update()
    {
        // While the dialog is entering, mAlphaTicker grows by the frame time: at 0.25 s the
        // background alpha is 0.5, and once 0.5 s has passed the loading container appears and
        // Entered is called.
        if(IsEntering)
        {
            mAlphaTicker += Time.deltaTime;
            float i = mAlphaTicker / 0.5f;
            if(mAlphaTicker < 0.5f)
            {
                // Fade in
                Background.color = new Color(1, 1, 1, i);
            }
            else
            {
                // Enable Loading bar
                LoadingContainer.SetActive(true);
                Entered();
            }
        }
    }

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        LoadingBar.fillAmount = 0;
        Preload.gameObject.SetActive(true);
        LoadingContainer.SetActive(false);
        Background.color = new Color(1, 1, 1, 0);

        var scaler = DialogManager.Instance.UIParent.GetComponent<CanvasScaler>();
        if (scaler != null)
        {
            if (scaler.referenceResolution.y > 1136) // iPhone X or greater! Add fail safe in case
            {
                // The background keeps an 852 by 1136 proportion, so a reference height of 2272
                // gives a width of 1704.
                int width = Mathf.RoundToInt((scaler.referenceResolution.y / 1136) * 852);
                RectTransform rect = Background.rectTransform;
                rect.sizeDelta = new Vector2(width, scaler.referenceResolution.y);
                Logger.Log("Resized the Intro background");
            }
        }

        return true;
    }

    public void Progress(float points)
    {
        float frac;
        // Points are summed and the fraction taken under mLock, so concurrent callers do not lose
        // increments; the UI writes come after, outside the lock.
        lock (mLock)
        {
            mProgressPoints += points;
            // With 40 points gained, frac is 40 / 80 = 0.5.
            frac = mProgressPoints / mTotalPoints;
        }
        TextPercent.text = mProgressTitle;

        // Before the entry fade ends, or while the dialog is exiting, the bar stays at 0 even
        // though points keep accumulating.
        if (IsEntered && !IsExiting)
        {
            LoadingBar.fillAmount = frac;
        }
        else
        {
            LoadingBar.fillAmount = 0;
        }
    }

    public void SetPhase(string phase)
    {
        mProgressTitle = phase;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
    }

    public override void Exit(bool terminate)
	{
		Logger.Log("Final Progress Points - " + mProgressPoints);
        base.Exit(terminate);
        // There is no exit animation; Exited follows base.Exit directly.
        Exited();
	}

    public void AllowInteractible()
    {
        // The transition's callback removes this intro dialog. If Show returns null, setting the
        // next state is skipped.
        var sct = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition", () =>
        {
            DialogManager.Instance.Remove("IntroScreenDialog");
        });
        if (sct != null)
        {
            sct.SetNextState(ScreenTransitionController.NextState.MapFromTitle, onComplete: () =>
            {
                // The follow-up chain runs only when this save check passes and a daily login
                // reward can be claimed.
                if (!SaveUtils.GetAlreadyBeat(5247610657952963504L)) return;
                if (DailyLoginManager.Instance.CanClaimReward)
                {
                    var retTut = DialogManager.Instance.Show<RetentionTutorialController>("RetentionTutorialDialog");
                    retTut.OnExit(() =>
                    {
                        // After the tutorial exits, the menu panel is shown with SpecialInitialize
                        // if it is not already active; in either case its close action is cleared.
                        if (!DialogManager.Instance.IsActiveUI("MenuPanelDialog"))
                        {
                            var mpCtrl = DialogManager.Instance.Show<MenuPanelController>("MenuPanelDialog",
                                ctrl => { ctrl.SpecialInitialize(); });
                            mpCtrl.SetOnCloseAction(null);
                        }
                        else
                        {
                            MenuPanelController ctrl =
                                DialogManager.Instance.GetActiveDialog<MenuPanelController>("MenuPanelDialog");
                            ctrl.SetOnCloseAction(null);
                        }
                    });
                }
            });
        }
    }
}
