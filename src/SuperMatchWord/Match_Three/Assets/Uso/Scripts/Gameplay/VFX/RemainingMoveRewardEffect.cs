/*
 * Flies the effect to a target in 0.4 seconds, while a second sequence on the same object adds two
 * 0.2-second moves by (0,3,0) and (0,-3,0). When the flight sequence completes, it runs the
 * caller's callback and destroys itself.
 */
using UnityEngine;

public class RemainingMoveRewardEffect : MonoBehaviour 
{
	public ParticleSystem SmokeParticles;
	public ParticleSystem SparkleParticles;
	public ParticleSystem SourceParticles;

    private System.Action mEndAction;

    void Start () 
    {
	
	}
	

	void Update () 
    {
	
	}

    public void Initialize(Vector3 target, System.Action endAction)
    {
        mEndAction = endAction;
        TweenComp tw = Tween.CreateComp("moveReward");
        TweenSequence seq = tw.AddSequence(this.gameObject, End);
        seq.AddClip(Tween.MoveTo(target,0.4f,relative: false));
        TweenSequence seq2 = tw.AddSequence(this.gameObject);
        seq2.AddClip(Tween.MoveTo(new Vector3(0,3,0),0.2f,EaseType.EaseOutCubic));
        seq2.AddClip(Tween.MoveTo(new Vector3(0, -3, 0), 0.2f, EaseType.EaseInCubic));

        tw.Play();

    }

    /// <summary>
    /// This is the first sequence's completion callback. endAction must be non-null, since it is
    /// invoked before the object is destroyed.
    /// </summary>
    public void End()
    {
        mEndAction();
        Destroy(gameObject);
    }
}
