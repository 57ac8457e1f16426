/*
 * Cross-fades two sprites in a repeating cycle. A timer counts up to the reverse rate, wraps, and
 * swaps the roles of the two ripples: one fades in while moving back from z 0 to one step, the
 * other fades out while moving from one step to two, so the pair seems to drift back without end.
 */
using UnityEngine;

public class RippleAnimationEffect : MonoBehaviour {

	public SpriteRenderer RippleA;
	public SpriteRenderer RippleB;

    public float mForwardSpeed = 1;
	public float TimeOffset;
	bool mReverse;
	float mTime;
	public Color RippleColor = Utils.PSDColor(135,245,255,255);
	float mRippleReverseRate = 1;
	// Use this for initialization
	void Start () {
		// Starting the timer at TimeOffset lets several ripples run out of phase.
		mTime = TimeOffset;
	}
	
	// Update is called once per frame
	void Update () {
		mTime += Time.deltaTime;
		if(mTime > mRippleReverseRate)
		{
			mReverse = !mReverse;
			// Subtracting keeps the leftover time: with a rate of 1, a step from 0.98 to 1.03
			// flips direction and leaves 0.03, so the cycle does not drift.
			mTime -= mRippleReverseRate;
		}
		float pct = mTime/mRippleReverseRate;
		if(mReverse)
		{
			RippleA.color = new Color(RippleColor.r,RippleColor.g,RippleColor.b,pct);
			RippleA.transform.localPosition = new Vector3(0,0,-pct*mForwardSpeed);
			RippleB.color = new Color(RippleColor.r,RippleColor.g,RippleColor.b,1-pct);
			RippleB.transform.localPosition = new Vector3(0,0,-mForwardSpeed-pct*mForwardSpeed);
		}
		else
		{
			RippleA.color = new Color(RippleColor.r,RippleColor.g,RippleColor.b,1-pct);
			RippleA.transform.localPosition = new Vector3(0,0,-mForwardSpeed-pct*mForwardSpeed);
			
			RippleB.color = new Color(RippleColor.r,RippleColor.g,RippleColor.b,pct);
			RippleB.transform.localPosition = new Vector3(0,0,-pct*mForwardSpeed);
		}
	}
}
