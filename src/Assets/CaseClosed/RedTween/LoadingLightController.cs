/*
 * Lighter loading overlay with an optional dark backdrop and caller-supplied text. SetUp is meant
 * to run before Enter: with startOn set, the text is fully visible and Enter reports Entered at
 * once; otherwise Enter fades the text in over 0.5 s. Update drives the same staggered dot pulse
 * as the full load screen, bringing the dots in one by one, and stops once Exit clears mActive.
 * Exit fades the text and backdrop from the last fade-in alpha, shrinks the dots, and reports
 * Exited when the fade finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingLightController : DialogController 
{
    public Image[] Dots;
    public Text Loading;
	public Image Darken;

    private float mLastFadeVal = 0;
    private bool mActive = true;

	private TweenSequence mFadeSeq = null;
	private float timeLoop = 1.6f;
    private float time = 0;
    /// <summary>
    /// Number of dots allowed to animate; it grows with elapsed time, so dots join 0.2 s apart.
    /// </summary>
    private int loopLimit = 0;

	/// <summary>
	/// Set by SetUp; chooses between entering immediately and fading in.
	/// </summary>
	private bool mStartOn = false;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		for(int i = 0; i < Dots.Length; i++)
        {
            Dots[i].transform.localScale = Vector3.zero;
            Dots[i].color = new Color(1, 1, 1, 0);
        }

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		Logger.Log("ENTER LOADING LIGHT", 2, LogTag.Dialogs);
		base.Enter();
		if(mStartOn == false)
		{
			mFadeSeq = Tween.CreateSequence("Fade in",gameObject,() => 
			{
				Entered();
				mFadeSeq = null;
			},0);
			mFadeSeq.AddClip(Tween.OnUpdate(FadeInDialog,.5f));
			mFadeSeq.Play();
		}
		else
		{
			Entered();
		}
	}

	public override void Exit(bool terminate)
	{
		Logger.Log("EXIT LOADING LIGHT", 2, LogTag.Dialogs);
		base.Exit(terminate);
		
        // Stops Update so the dots are left to the shrink tween below.
        mActive = false;

		if(mFadeSeq != null)
		{
			mFadeSeq.ForceKill();
			mFadeSeq = null;
		}
		TweenSequence end = Tween.CreateSequence("FadeLoadScreen",gameObject,Exited,0);
		end.AddClip(Tween.OnUpdate(FadeOutDialog,.4f));
		end.Play();

		TweenComp dotsTween = Tween.CreateComp("dots");
		for(int i = 0; i < Dots.Length; i++)
		{
			TweenSequence seq = dotsTween.AddSequence(Dots[i].gameObject,null,0);
			seq.AddClip(Tween.ScaleTo(Vector3.zero,.4f));
		}
		dotsTween.Play();
	}

	public void BlockInputs()
	{
	}

	public void SetUp(bool showDarken, bool startOn, string text)
	{
   		mStartOn = startOn;
		Destroy(Loading.GetComponent<TextTranslator>());
		Loading.text = text;
		if(showDarken)
		{
			Darken.gameObject.SetActive(true);
			// The backdrop starts at 75% black; FadeOutDialog later overwrites it with black at
			// the lerped alpha, so the backdrop fades out with the text.
			Darken.color = new Color(0,0,0,.75f);
		}

		if(startOn == true)
		{
			// With startOn there is no fade-in to record an alpha, so the fade-out is told to
			// start from full.
			mLastFadeVal = 1;
			Color col = Loading.color;
			col.a = 1;
			Loading.color = col;
		}
		else
		{
			Color col = Loading.color;
			col.a = 0;
			Loading.color = col;
		}
	}

    private void Update()
    {
		if(mActive == false)
			return;
        
        time += Time.unscaledDeltaTime;

        // loopLimit is floor(time / 0.2) until it reaches 8 (for example, 0.45 s gives 2 animating
        // dots), and it is capped by the number of dots.
        if(loopLimit < 8)
        loopLimit = (int)(time / .2f);

        if(loopLimit > Dots.Length)
            loopLimit = Dots.Length;

        if(time >= timeLoop)
        {           
            time -= timeLoop;
        }

        for(int i = 0; i < loopLimit; i++)
        {
            // Same 0.2 s stagger and 1.6 s wrap as the full load screen.
            float curTime = time - (i * .2f);
            if(curTime < 0)
                curTime += 1.6f;

            float scaleTime = curTime * 2;
            float fadeTime = (curTime - .5f) * (1 / (timeLoop - .5f));
            float col = Easing.EaseFunction(EaseType.Linear)(0,1,curTime / 1.6f);
            float col1 = (100 + (75 * col)) / 255;
            float col2 = (200 + (-100 * col)) / 255;

            if (curTime < .5f)
            {
                float scale = Easing.EaseFunction(EaseType.EaseOutBack)(0, 1, scaleTime);
                Dots[i].transform.localScale = Vector3.one * scale;
                Dots[i].color = new Color(col1, col2, 1, scale);
            }
            else
            {
                float scale = Easing.EaseFunction(EaseType.EaseInQuad)(1, 0, fadeTime);
                Dots[i].transform.localScale = Vector3.one * scale;
                Dots[i].color = new Color(col1, col2, 1, scale);
            }
        }
    }
    
    public void FadeOutDialog(float val)
    {
        Color col =  Loading.color;
        // The backdrop is forced to black at the same faded alpha as the text.
        float f = Mathf.Lerp(mLastFadeVal,0,val);
        col.a = f;
        Loading.color = col;
        Darken.color = new Color(0,0,0,f);
    }

    public void FadeInDialog(float val)
    {
        // Saves the current alpha as the starting point for a later fade-out.
        mLastFadeVal = val;
        Color col =  Loading.color;
        col.a = val;
        Loading.color = col;
    }
}
