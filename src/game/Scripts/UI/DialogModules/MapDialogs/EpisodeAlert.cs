using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The current episode's alert on the map HUD (loaded from the episode's asset bundle): its title, the time left,
/// a first-time entrance, the time until the next scheduled episode starts, and selecting it to go to the episode.
/// </summary>
public class EpisodeAlert : MonoBehaviour
{
    public Text Title;
    public GameObject NewBadge;
    public Text NextEpisode;

    private RectTransform mRect;
    private bool mSelected;

    public RectTransform Rect
    {
        get
        {
            if (mRect == null)
            {
                mRect = GetComponent<RectTransform>();
            }
            return mRect;
        }
    }

    public void Initialize()
    {
        mSelected = false;
        if (EpisodeManager.Instance.HasCurrentEpisode)
        {
            Title.text = EpisodeManager.Instance.Current.DisplayName.ToUpper();
        }
        NewBadge.SetActive(false);
        gameObject.SetActive(false);
    }

    public void Enter()
    {
        gameObject.SetActive(true);
        Rect.localScale = Vector3.one;
    }

    public void FirstTimeEnter()
    {
        Enter();
        NewBadge.SetActive(true);
    }

    private void Update()
    {
        Episode next = EpisodeManager.Instance.Upcomming;
        if (next == null)
        {
            NextEpisode.text = string.Empty;
            return;
        }
        TimeSpan left = next.TimeUntilStart;
        NextEpisode.text = "NEXT: " + next.Schedule.Name.ToUpper() + " IN " + string.Format("{0}D {1:D2}:{2:D2}:{3:D2}", left.Days, left.Hours, left.Minutes, left.Seconds);
    }

    public void Select(Action onSelected)
    {
        if (mSelected)
        {
            return;
        }
        mSelected = true;
        NewBadge.SetActive(false);
        AudioManager.Instance.PlayCue("Audio/Cues/UI_Button");
        Wait.For(0.2f, delegate
        {
            mSelected = false;
            if (onSelected != null) onSelected();
        });
    }
}
