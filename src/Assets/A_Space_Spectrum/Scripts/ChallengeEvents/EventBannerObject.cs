using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The banner announcing the open challenge event on the map HUD ("ChallengeEvent/ChallengeEventBanner"); fades in and out.
/// </summary>
public class EventBannerObject : MonoBehaviour
{
    public Text Title;
    public CanvasGroup Group;

    private float mTarget;
    private float mSpeed = 1f;

    public void Setup()
    {
        ChallengeEvent.EventInfo info = ChallengeManager.EventInfo;
        Title.text = info != null ? info.Name.ToUpper() : string.Empty;
        Group.alpha = 0f;
        gameObject.SetActive(false);
    }

    public void Show(float time)
    {
        gameObject.SetActive(true);
        mTarget = 1f;
        mSpeed = time > 0f ? 1f / time : float.MaxValue;
    }

    /// <summary>
    /// Tapping the banner opens the event screen.
    /// </summary>
    public void OpenEvent()
    {
        if (Group.alpha <= 0f)
        {
            return;
        }
        Hide();
        ChallengeManager.TransitionToEvent();
    }

    public void Hide()
    {
        mTarget = 0f;
    }

    private void Update()
    {
        Group.alpha = Mathf.MoveTowards(Group.alpha, mTarget, mSpeed * Time.deltaTime);
        if (mTarget == 0f && Group.alpha <= 0f)
        {
            gameObject.SetActive(false);
        }
    }
}
