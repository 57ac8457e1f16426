/*
 * Fades one letter in by alpha. Reveal either shows it at full opacity at once or starts a timed
 * fade, which UpdateLetter moves forward on each call and marks Visible when done. The colour goes
 * through the base SetColor and is also applied to LetterMesh. Fades keep the RGB of mColor and
 * change only the alpha.
 */
using UnityEngine;

/// <summary>
/// A plain letter (or a text box) of a TypeSetter quote, revealed by fading in.
/// </summary>
public class SimpleLetter : BaseLetter
{
    private float mRevealTime;
    private float mRevealTicker;
    private float mRevealDelay;
    private bool mRevealing = false;

    public override void SetColor(Color c)
    {
        base.SetColor(c);
        LetterMesh.color = c;
    }

    public override void SetActive(bool visible)
    {
        LetterObj.SetActive(visible);
    }

    public override void Reveal(bool instant, float delay, float time)
    {
        LetterObj.SetActive(true);
        // A time of zero or less would divide by zero in UpdateLetter, so it is treated as
        // instant.
        if (instant || time <= 0f)
        {
            mRevealing = false;
            Visible = true;
            SetColor(new Color(mColor.r, mColor.g, mColor.b, 1f));
            return;
        }
        mRevealDelay = delay;
        mRevealTime = time;
        mRevealTicker = 0f;
        mRevealing = true;
        SetColor(new Color(mColor.r, mColor.g, mColor.b, 0f));
    }

    public override void UpdateLetter()
    {
        if (!mRevealing)
        {
            return;
        }
        mRevealTicker += Time.deltaTime;
        // Alpha stays 0 through the delay. With delay 0.5 and time 1, t is 0.5 at 1.0 s.
        float t = Mathf.Clamp01((mRevealTicker - mRevealDelay) / mRevealTime);
        SetColor(new Color(mColor.r, mColor.g, mColor.b, t));
        if (t >= 1f)
        {
            mRevealing = false;
            Visible = true;
        }
    }

    /// <summary>
    /// The letter's arrival flourish: a short pop.
    /// </summary>
    public void Showcase()
    {
        Vector3 scale = LetterObj.transform.localScale;
        // Grows to 1.3 times the current scale in 0.15 s, then shrinks back over 0.2 s.
        TweenSequence seq = Tween.CreateSequence("Showcase", LetterObj, null, 0f);
        seq.AddClip(Tween.ScaleTo(scale * 1.3f, 0.15f, EaseType.EaseOutQuad));
        seq.AddClip(Tween.ScaleTo(scale, 0.2f, EaseType.EaseInQuad));
        seq.Play();
    }
}
