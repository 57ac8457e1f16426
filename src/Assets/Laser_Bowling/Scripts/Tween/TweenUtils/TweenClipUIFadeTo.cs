/*
 * Fades the alpha of one or more UI Graphics from the colours they have at activation to a target
 * opacity, keeping each graphic's RGB as captured. It bypasses the transform path of TweenClip:
 * activation only snapshots the colours. Update then eases alpha by mTicker / mTime until it
 * passes mTime, sets the target and calls CheckComplete.
 */
using System.Collections.Generic;
using UnityEngine;

public class TweenClipUIFadeTo : TweenClip
{
    private List<UnityEngine.UI.Graphic> Graphics = new List<UnityEngine.UI.Graphic>();
    /// <summary>
    /// Parallel to Graphics, with one captured colour per graphic at the same index.
    /// </summary>
    private List<Color> originColors = new List<Color>();
    private float targetOpacity;

    public TweenClipUIFadeTo(UnityEngine.UI.Graphic graphic, float target, float time, EaseType ease, float delay)
    {
        mFunction = Easing.EaseFunction(ease);
        Graphics.Add(graphic);
        targetOpacity = target;
        mTime = time;
        mTicker = 0.0f;
        mOffCenter = false;
        mLoop = TweenLoopType.None;
        mLoopCount = 0;
        Initialized = false;
        mComplete = false;
        mDelay = delay;
    }

    public TweenClipUIFadeTo(List<UnityEngine.UI.Graphic> graphics, float target, float time, EaseType ease, float delay)
    {
        mFunction = Easing.EaseFunction(ease);
        Graphics.AddRange(graphics);
        targetOpacity = target;
        mTime = time;
        mTicker = 0.0f;
        mOffCenter = false;
        mLoop = TweenLoopType.None;
        mLoopCount = 0;
        Initialized = false;
        mComplete = false;
        mDelay = delay;
    }

    public override void Update()
    {
        if (!Initialized)
        {
            return;
        }

        if(Graphics.Count == 0)
        {
            End();
        }
        else
        {
            mTicker += Time.deltaTime;
            EvaluateFade();
        }
    }

    protected override void ActivateInternal(Vector3 offset)
    {
        // With nothing to fade, the error is logged and the clip ends at once so the sequence
        // moves on.
        if(Graphics.Count == 0)
        {
            Logger.Log("Error, There are no graphics for this tween to fade.", 3, LogTag.Default);
            End();
            return;
        }

        mDelayTimer = null;
        
        mTicker = 0.0f;
        
        // Colours are recaptured on each activation, so a fade starts from the current alpha, not
        // the alpha at construction.
        originColors.Clear();
        
        for(int i = 0; i < Graphics.Count; ++i)
        {
            originColors.Add(Graphics[i].color);
        }

        Initialized = true;
    }

    public override void WrapUp()
    {

    }

    private void EvaluateFade()
    {
        if (mTicker > mTime)
        {
            for (int i = 0; i < Graphics.Count; ++i)
            {
                // Graphics destroyed during the fade are skipped; Unity's null comparison also
                // treats destroyed objects as null.
                if(Graphics[i] == null)
                {
                    continue;
                }
                Graphics[i].color = new Color(originColors[i].r, originColors[i].g, originColors[i].b, targetOpacity);
            }
            CheckComplete();
        }
        else
        {
            float factor = mTicker / mTime;

            for (int i = 0; i < Graphics.Count; ++i)
            {
                float value = mFunction(originColors[i].a, targetOpacity, factor);

                if(Graphics[i] != null)
                {
                    Graphics[i].color = new Color(originColors[i].r, originColors[i].g, originColors[i].b, value);
                }
            }            
        }
    }
}
