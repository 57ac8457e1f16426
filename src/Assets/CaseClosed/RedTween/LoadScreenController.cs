/*
 * Full loading screen. Enter fades the bar, rim, text and darkening image in over half a second
 * and reports Entered when that sequence finishes. While entered, Update pulses a row of staggered
 * dots. Exit kills any running fade-in, fades everything out and shrinks the dots, and reports
 * Exited only when the fade-out set completes. FadeInDialog records the last alpha in
 * mLastFadeVal, so FadeOutDialog can lerp down from wherever an interrupted fade-in stopped.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LoadScreenController : LoadingController
{
    public Text LoadingText;
    public Image LoadingRim; 
    public Image Darken;
    public List<Image> LoadingDots;

	private TweenSequence mFadeSeq = null;
    private float mLastFadeVal = 0;

	/// <summary>
	/// Length of one dot cycle in unscaled seconds; Update also hardcodes 1.6 and 0.2, so changing
	/// only this field puts the wrap out of step.
	/// </summary>
	protected float timeLoop = 1.6f;
    protected float time = 0;
    protected int loopLimit
    {
        get { return LoadingDots.Count; }
    }

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		for(int i = 0; i < LoadingDots.Count; i++)
        {
            // Dots start invisible and at zero scale until Update animates them.
            LoadingDots[i].transform.localScale = Vector3.zero;
            LoadingDots[i].color = new Color(1, 1, 1, 0);
        }
		// Starts at alpha 0, which also resets mLastFadeVal to 0.
		FadeInDialog(0);

		return true;
	}

	public override void Enter()
	{
		base.Enter();
	    mFadeSeq = Tween.CreateSequence("Fade in",gameObject, FinishEnter,.5f);
		mFadeSeq.AddClip(Tween.OnUpdate(FadeInDialog,.5f));
	    mFadeSeq.Play();
	}

    private void FinishEnter()
    {
        mFadeSeq = null;
        Entered();
    }

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		
		// A fade-in that is still running is killed so it cannot keep raising alpha during the
		// fade-out.
		if(mFadeSeq != null)
		{
			mFadeSeq.ForceKill();
            mFadeSeq = null;
		}
		RedTween.Set end = RedTween.CreateSet("FadeLoadScreen",FadeComplete);
		// Unscaled time lets the fade-out run even when the time scale is zero.
		end.UseUnscaledTime = true;
		end.Track(1,true).AddStepFunction(FadeOutDialog,.5f);
		end.Play();

		TweenComp dotsTween = Tween.CreateComp("dots");
		for(int i = 0; i < LoadingDots.Count; i++)
		{
			TweenSequence seq = dotsTween.AddSequence(LoadingDots[i].gameObject,null,0);
			seq.AddClip(Tween.ScaleTo(Vector3.zero,.4f));
		}
		dotsTween.Play();
	}

	public void FadeComplete()
	{
		Exited();
	}

	public override void SetText(string text)
    {
        LoadingText.text = text;
    }

    public void Update()
    {
        // Dots animate only between a finished Enter and the start of Exit.
        if (IsEntered == false || IsExiting == true)
            return;

        time += Time.unscaledDeltaTime;

        // Subtracting keeps the leftover time rather than zeroing it, so 1.65 becomes 0.05.
        if (time >= timeLoop)
        {
            time -= timeLoop;
        }

        for (int i = 0; i < loopLimit; i++)
        {
            if (i >= LoadingDots.Count || i < 0)
                continue;

            // Each dot lags the one before it by 0.2 s, and a negative offset wraps by the cycle
            // length: dot 3 at time 0.1 gives 0.1 - 0.6 + 1.6 = 1.1.
            float curTime = time - (i * .2f);
            if (curTime < 0)
                curTime += 1.6f;

            // The pop-in phase is the first 0.5 s of a dot's cycle, where scaleTime runs from 0 to
            // 1; fadeTime maps the remaining 0.5 to 1.6 s onto 0 to 1.
            float scaleTime = curTime * 2;
            float fadeTime = (curTime - .5f) * (1 / (timeLoop - .5f));
            float col = Easing.EaseFunction(EaseType.Linear)(0, 1, curTime / 1.6f);
            // The tint moves linearly over the cycle from RGB 100,200,255 to 175,100,255, with
            // each channel divided by 255.
            float col1 = (100 + (75 * col)) / 255;
            float col2 = (200 + (-100 * col)) / 255;

            if (curTime < .5f)
            {
                // Alpha follows scale, so each dot fades as it shrinks.
                float scale = Easing.EaseFunction(EaseType.EaseOutBack)(0, 1, scaleTime);
                LoadingDots[i].transform.localScale = Vector3.one * scale;
                LoadingDots[i].color = new Color(col1, col2, 1, scale);
            }
            else
            {
                float scale = Easing.EaseFunction(EaseType.EaseInQuad)(1, 0, fadeTime);
                LoadingDots[i].transform.localScale = Vector3.one * scale;
                LoadingDots[i].color = new Color(col1, col2, 1, scale);
            }
        }
    }
    
    public void FadeOutDialog(float val)
    {
        Color col =  LoadingBar.color;
        // Lerps from the last fade-in alpha, so a fade-in interrupted at 0.6 fades from 0.6 to 0
        // instead of jumping to 1 first.
        col.a = Mathf.Lerp(mLastFadeVal,0,val);
        LoadingBar.color = col;
        LoadingRim.color = col;
        
        Color col2 =  LoadingText.color;
        col2.a = Mathf.Lerp(mLastFadeVal,0,val);
        LoadingText.color = col2;

		Color col3 =  Darken.color;
        col3.a = Mathf.Lerp(mLastFadeVal,0,val);
        Darken.color = col3;
    }

    public void FadeInDialog(float val)
    {
        mLastFadeVal = val;
        Color col =  LoadingBar.color;
        col.a = val;
        LoadingBar.color = col;
        // The rim copies the bar's whole colour, RGB included, not just its alpha.
        LoadingRim.color = col;

        Color col2 =  LoadingText.color;
        col2.a = val;
        LoadingText.color = col2;

		Color col3 =  Darken.color;
        col3.a = val;
        Darken.color = col3;
    }
}
