using UnityEngine;

/// <summary>
/// The world-space backdrop behind the board while the solve HUD is up: fades in on Enter,
/// fades out on Exit and then returns itself to the ResourceManager.
/// </summary>
public class SolveBackgroundControl : MonoBehaviour
{
	public float FadeTime = 0.3f;

	private SpriteRenderer[] mRenderers;
	private float[] mAlphas;

	private void Awake()
	{
		mRenderers = GetComponentsInChildren<SpriteRenderer>(true);
		mAlphas = new float[mRenderers.Length];
		for (int i = 0; i < mRenderers.Length; ++i)
		{
			mAlphas[i] = mRenderers[i].color.a;
		}
	}

	public void Enter()
	{
		gameObject.SetActive(true);
		SetFade(0f);
		RedTween.StepFunction(SetFade, FadeTime, EaseType.EaseOutSine, null, 0f);
	}

	public void Exit()
	{
		RedTween.StepFunction(delegate(float t) { SetFade(1f - t); }, FadeTime, EaseType.EaseInSine, delegate
		{
			ResourceManager.Destroy(gameObject);
		}, 0f);
	}

	private void SetFade(float f)
	{
		if (this == null)
		{
			return;
		}
		for (int i = 0; i < mRenderers.Length; ++i)
		{
			Color c = mRenderers[i].color;
			mRenderers[i].color = new Color(c.r, c.g, c.b, mAlphas[i] * f);
		}
	}
}
