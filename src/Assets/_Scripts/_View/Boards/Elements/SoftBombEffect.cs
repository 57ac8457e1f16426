/*
 * Plays a one-second ring burst after the given delay: the ring is shown when the clip starts,
 * grows and fades out, and the object destroys itself when the sequence ends.
 */
using UnityEngine;

public class SoftBombEffect : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public SpriteRenderer Ring;

    public void Initialize(float delay)
    {
        TweenSequence bombSeq = Tween.CreateSequence("RingBurst", this.Ring.gameObject, Terminate, delay);
        TweenClip burst = Tween.OnUpdate(Burst, 1, EaseType.EaseOutQuint);
        burst.OnStart = () =>
        {
            Ring.gameObject.SetActive(true);
        };
        bombSeq.AddClip(burst);
        bombSeq.Play();
    }

    public void Terminate()
    {
        Destroy(this.gameObject);
    }

    public void Burst(float val)
    {
        // Eased val from 0 to 1 takes the ring from alpha 1 to 0 while its scale goes from 1 to 6.
        Color c = new Color(1, 1, 1, 1 - val);
        Ring.color = c;
        Ring.gameObject.transform.localScale = Vector3.one * (val * 5 + 1);
    }
}
