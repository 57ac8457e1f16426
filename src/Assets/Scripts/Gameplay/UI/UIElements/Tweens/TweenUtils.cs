/*
 * Static helpers that animate UI GameObjects through named tween sequences. Each animated helper
 * first checks for a null object and then calls the completion action right away, so a chain of
 * dialog steps built on these callbacks keeps moving. The slide helpers move a RectTransform by a
 * signed amount: positive amounts go up or right, and Down and Left negate them. The fade helpers
 * tween alpha on one Graphic or on every Graphic under the object. UIAlphaContentsInstant sets
 * that alpha at once instead.
 */
using UnityEngine;
using UnityEngine.UI;

public static class TweenUtils 
{
    #region UI

    public static void UIMoveInstant(GameObject panel, Vector3 amount)
    {
		// Multiplies by UIScale so the amount is in unscaled UI units, e.g. 100 at scale 0.5 moves
		// 50.
		panel.transform.Translate(amount * DialogManager.Instance.UIScale);
    }

    public static void UISlideUp(GameObject go, float amount, float time, System.Action endAnimationAction = null, float delay = 0f, EaseType easeType = EaseType.EaseOutQuart)
    {
        // Calls the callback immediately when the object is missing, so the caller's flow still
        // completes.
        if (go == null)
        {
            if (endAnimationAction != null)
            {
                endAnimationAction();
            }
            return;
        }

        // The sequence applies the delay and invokes endAnimationAction when it finishes.
        TweenSequence seq = Tween.CreateSequence("UISlideUp", go, endAnimationAction, delay);
        RectTransform rTrans = go.GetComponent<RectTransform>();
		seq.AddClip(Tween.UIMoveBy(rTrans, new Vector3(0f, amount, 0f), time, easeType, 0));
        seq.Play();
    }

    public static void UISlideDown(GameObject go, float amount, float time, System.Action endAnimationAction = null, float delay = 0f, EaseType easeType = EaseType.EaseOutQuad)
    {
		if (go == null)
        {
            if (endAnimationAction != null)
            {
                endAnimationAction();
            }
            return;
        }

        TweenSequence seq = Tween.CreateSequence("UISlideDown", go, endAnimationAction, delay);
        RectTransform rTrans = go.GetComponent<RectTransform>();
		// The amount is negated, so a positive amount moves the element down.
		seq.AddClip(Tween.UIMoveBy(rTrans, new Vector3(0f, -amount, 0f), time, easeType, 0f));
        seq.Play();
    }

	public static void UISlideLeft(GameObject go, float amount, float time, System.Action endAnimationAction = null, float delay = 0f, EaseType easeType = EaseType.EaseOutQuart)
	{
		if (go == null)
		{
			if (endAnimationAction != null)
			{
				endAnimationAction();
			}
			return;
		}
		
		TweenSequence seq = Tween.CreateSequence("UISlideDown", go, endAnimationAction, delay);
		RectTransform rTrans = go.GetComponent<RectTransform>();
		// Negated on x, so a positive amount moves left.
		seq.AddClip(Tween.UIMoveBy(rTrans, new Vector3(-amount, 0f, 0f), time, easeType, 0f));
		seq.Play();
	}
	
	public static void UISlideRight(GameObject go, float amount, float time, System.Action endAnimationAction = null, float delay = 0f, EaseType easeType = EaseType.EaseOutQuart)
	{
		if (go == null)
		{
			if (endAnimationAction != null)
			{
				endAnimationAction();
			}
			return;
		}
		
		TweenSequence seq = Tween.CreateSequence("UISlideDown", go, endAnimationAction, delay);
		RectTransform rTrans = go.GetComponent<RectTransform>();
		// A positive x amount moves right.
		seq.AddClip(Tween.UIMoveBy(rTrans, new Vector3(amount, 0f, 0f), time, easeType, 0f));
		seq.Play();
	}

    public static void UIFade(GameObject go, float from, float to, float time, System.Action endAnimationAction = null, float delay = 0f, EaseType easeType = EaseType.EaseOutQuad)
    {
		if (go == null)
        {
            if (endAnimationAction != null)
            {
                endAnimationAction();
            }
            return;
        }
		
		TweenSequence seq = Tween.CreateSequence("UIFade", go, endAnimationAction, delay);
		
		// Only the Graphic on this object itself is faded, not its children.
		Graphic uiElem = go.GetComponent<Graphic>();
		seq.AddClip(Tween.UIFadeTo(uiElem, to, time, easeType, 0));
		seq.Play();
    }

    public static void UIFadeContents(GameObject go, float from, float to, float time, System.Action endAnimationAction = null, float delay = 0f, EaseType easeType = EaseType.EaseOutQuart)
    {
		if (go == null)
		{
			if (endAnimationAction != null)
			{
				endAnimationAction();
			}
			return;
		}
		
		// GetComponentsInChildren includes the object's own Graphic, so the parent fades too.
		Graphic[] comps = go.GetComponentsInChildren<Graphic>();
		
		TweenSequence widgets = Tween.CreateSequence("UITextFade", go, endAnimationAction, delay);
		// All graphics share one clip, so they fade together and trigger one callback.
		widgets.AddClip(Tween.UIFadeTo(comps, to, time, easeType, 0f));
		widgets.Play();
    }

    public static void UIAlphaContentsInstant(GameObject go, float alpha)
    {
		Graphic[] comps = go.GetComponentsInChildren<Graphic>();

		for(int i = 0; i < comps.Length; ++i)
		{
			Color col = comps[i].color;
			// Keeps each RGB and replaces only alpha, with no tween or callback.
			comps[i].color = new Color(col.r, col.g, col.b, alpha);
		}
    }
	
	#endregion
}
