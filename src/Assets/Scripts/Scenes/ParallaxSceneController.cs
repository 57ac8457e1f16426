using UnityEngine;
using System;

/// <summary>
/// A background scene seen through its own perspective camera (ParallaxCam), so that its layers, set at
/// different depths, move at different speeds when the camera moves. It can fade itself out.
/// </summary>
public class ParallaxSceneController : MonoBehaviour
{
	public GameObject ParallaxCam;

	private SpriteRenderer[] mRenderers;
	private float[] mAlphas;

	public void Initialize()
	{
		if (ParallaxCam != null)
		{
			ParallaxCam.SetActive(true);
		}

		mRenderers = GetComponentsInChildren<SpriteRenderer>(true);
		mAlphas = new float[mRenderers.Length];
		for (int i = 0; i < mRenderers.Length; ++i)
		{
			mAlphas[i] = mRenderers[i].color.a;
		}
	}

	public void FadeOut(float time, Action onComplete)
	{
		if (mRenderers == null)
		{
			Initialize();
		}
		RedTween.StepFunction(delegate(float t) { SetFade(1f - t); }, time, EaseType.EaseOutQuad, onComplete, 0f);
	}

	private void SetFade(float f)
	{
		if (this == null)
		{
			return;
		}
		for (int i = 0; i < mRenderers.Length; ++i)
		{
			if (mRenderers[i] == null)
			{
				continue;
			}
			Color c = mRenderers[i].color;
			mRenderers[i].color = new Color(c.r, c.g, c.b, mAlphas[i] * f);
		}
	}
}
