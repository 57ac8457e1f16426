/*
 * Gives a Button a press animation: pointer down shrinks its target graphic to 92% of the scale it
 * had at Start, and pointer up springs it back. An optional sound cue plays on press. Both tweens
 * run only while the button is interactable, and each kills the one before it so they never run
 * together.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

public class ButtonFeedback : MonoBehaviour 
{
    public bool UseSound = true;

	private Button mButton;
	private Vector3 mScale;
    private TweenSequence mButtonTransition;
    private GameObject mImage;
	
	// Use this for initialization
	void Start () 
	{
		mButton = this.gameObject.GetComponent<Button>();
        if(mButton == null)
        {
            Logger.Log("ButtonFeedback is being called on a component without a button!", 1, LogTag.Default);
            return;
        }
        else if(mButton.targetGraphic == null)
        {
            Logger.Log("ButtonFeedback is being called on a Button script with no declared target graphic!", 1, LogTag.Default);
            return;
        }

        // The baseline scale is captured once here and both tweens scale relative to it; for
        // example, (1,1,1) shrinks to (0.92,0.92,0.92).
        mImage = mButton.targetGraphic.gameObject;
		mScale = mImage.transform.localScale;

		// Triggers are added only when a Button with a target graphic was found; the early returns
		// above skip this step.
		EventTrigger trigger = this.gameObject.AddComponent<EventTrigger>();
        var pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.AddListener((eventData) => { Shrink(); });

        var pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.AddListener((eventData) => { Unshrink(); });

        trigger.triggers.Add(pointerDown);
        trigger.triggers.Add(pointerUp);
	}

	public void Shrink()
	{
		if(mButton.interactable)
		{
            if(mButtonTransition != null)
            {
                mButtonTransition.ForceKill();
            }

            mButtonTransition = Tween.CreateComp("ButtonScale")
                .AddSequence(mImage, null, 0f);

            mButtonTransition.AddClip(Tween.ScaleTo(mScale * 0.92f, 0.1f, EaseType.Linear, 0f));

            mButtonTransition.Play();

			if(UseSound)
			{
                string cue = "Audio/Cues/ButtonSmall";
                AudioManager.Instance.PlayCue(cue, 0, null, true);
			}
		}
	}

	public void Unshrink()
	{
		if(mButton.interactable)
		{
            if(mButtonTransition != null)
            {
                mButtonTransition.ForceKill();
            }

            mButtonTransition = Tween.CreateComp("ButtonScale")
                .AddSequence(mImage, null, 0f);

            mButtonTransition.AddClip(Tween.ScaleTo(mScale, 0.5f, EaseType.EaseOutElastic, 0f));

            mButtonTransition.Play();
		}
	}

    public void ForceKill(DialogController blank)
    {
    }

    /// <summary>
    /// Stops any running tween when this component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if(mButtonTransition != null)
        {
            mButtonTransition.ForceKill();
        }
    }
}
