/*
 * Plays the reveal of a single reward. ShowReward fills in the icon and count, then runs a tween
 * that lifts the reward object, settles it, holds it and scales it up, firing ShowBurst from the
 * first sequence. When the tween finishes, EndAnimations waits 0.8 seconds, hides the icon and
 * calls the stored callback. Remove is a separate teardown that hides the present and destroys the
 * object a second later.
 */
using UnityEngine;
using System;

public class RewardControl : MonoBehaviour
{
    public SpriteRenderer RewardIcon;
    public GameObject RewardObj;
    public GameObject RewardEffect;
    public GameObject PresentObj;
    public TextMesh Amount;

    /// <summary>
    /// Set by ShowReward and run after the end delay. If it is null, EndAnimations does nothing and
    /// the icon stays visible.
    /// </summary>
    public Action end;

    void Start()
    {
        RewardIcon.gameObject.SetActive(false);
    }

    public void ShowReward(RewardData reward, System.Action endAction)
    {
        end = endAction;
        RewardIcon.sortingOrder = 899;
        RewardIcon.gameObject.SetActive(true);
        string name = GameUtils.RCRIDToImageName(reward.Reward.ID);

        RewardIcon.sprite = ResourceManager.GetSprite(name);
        Amount.text = reward.Reward.Quantity.ToString();
        // Quantities of two or more digits switch to a smaller font; 12 does, 9 does not.
        if (reward.Reward.Quantity > 9)
            Amount.fontSize = 20;

        TweenComp tc = Tween.CreateComp("ShowReward");


        TweenSequence tSeq1 = tc.AddSequence(RewardObj, new Action(ShowBurst), 0.58f);
        tSeq1.AddClip(Tween.LocalMoveTo(new Vector3(0, 6.5f, 0), 0.4f, EaseType.EaseOutCubic, 0f));
        tSeq1.AddClip(Tween.LocalMoveTo(new Vector3(0, 5f, 0), 0.5f, EaseType.EaseInOutQuad, 0f));
        tSeq1.AddClip(Tween.Hold(Vector3.zero, 0.3f, true));

        TweenSequence tSeq2 = tc.AddSequence(RewardObj, null, 0.25f);
        tSeq2.AddClip(Tween.ScaleTo(Vector3.one * 1.25f, 0.65f, EaseType.EaseInOutQuad, 0f));
        tc.OnComplete = EndAnimations;
        tc.Play();
        AudioManager.Instance.PlayCue("Audio/Cues/PiePresentOpen");
    }

    public void ShowBurst()
    {
        // The reward is placed through the Game camera and the effect through the Alert camera.
        // The position passes through viewport space so the burst lands on the same screen spot,
        // and z is flattened to 0.
        Vector3 temp = CameraManager.Instance.GetCamera("Game").WorldToViewportPoint(RewardObj.transform.position);
        Vector3 pos = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(temp);
        RewardEffect.transform.position = new Vector3(pos.x, pos.y, 0);
        RewardEffect.SetActive(true);
        AudioManager.Instance.PlayCue("Audio/Cues/PieReward");
    }

    public void EndAnimations()
    {
        if (end != null)
            Wait.For( 0.8f, ()=>
            {
                RewardIcon.gameObject.SetActive(false);
                end();
            } );
    }

    public void Remove()
    {
        PresentObj.SetActive(false);
        Wait.For(1f, () =>
        {
            Destroy(this.gameObject);
        });
    }
}
