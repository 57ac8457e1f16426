/*
 * Drives a full-screen background effect tinted by LifeFocusType. Initialize hides the circle
 * transition and sparks, resets fill, gradients, glow and rays to a start state sized to the
 * camera view, centers on the game camera and applies the type's colors. Play tweens the object
 * from a start point toward the camera, slides the gradients in, fades rays and glow up and sets
 * Active so Update spins the ray pivots. Terminate stops new sparks, fades everything out and,
 * when its ray fade ends, destroys the object and then runs the stored callback.
 */
using UnityEngine;
using System;

public class SliceCompleteBackgroundEffect : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Rays spin only after Play sets Active; Initialize clears it again.
        if (Active)
        {
            UpdateRayPivots();
        }
    }

    public float EmberRotationSpeed;
    private LifeFocusType mType;
    private float mDeviceScale;

    public GameObject CircleTransition;

    public SpriteRenderer Fill;
    public SpriteRenderer Fill50;
    public SpriteRenderer Fill25;
    public SpriteRenderer Fill10;
    public SpriteRenderer GradientTop;
    public SpriteRenderer GradientBot;
    public SpriteRenderer Glow;
    /// <summary>
    /// Set to values from 11 down to 1 by the ray fade-in, and to 0.5 by TerminateEffects.
    /// </summary>
    private float mRayRotationMultiplier = 1;
    public SpriteRenderer[] Rays;
    public ParticleSystem Sparks;
    /// <summary>
    /// Degrees per second for each ray pivot, read by index in step with Rays, so it needs at least
    /// as many entries as Rays.
    /// </summary>
    public float[] RaySpeeds;
    /// <summary>
    /// Stored by Terminate and run by TerminateComplete after the destroy request.
    /// </summary>
    private Action mEnd;
    bool Active = false;
    public void Initialize(LifeFocusType type, Vector2 Pos)
    {
        Active = false;
        CircleTransition.SetActive(false);
        Sparks.gameObject.SetActive(false);
        SetInitialPositions();
        mType = type;
        Vector3 cameraPos = CameraManager.Instance.GetCamera("Game").gameObject.transform.position;
        // Centers on the game camera in x and y with z set to 0.
        gameObject.transform.position = new Vector3(cameraPos.x, cameraPos.y, 0);
        TintToType();
    }

    public void Play(Vector3 startPos, Action endAction)
    {
        Vector3 camPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        // The object travels to the camera's x and y at z 20.
        Vector3 endPos = new Vector3(camPos.x, camPos.y, 20);

        this.gameObject.transform.position = startPos;
        // endAction runs when this 0.75-second move finishes, not when the whole effect ends.
        TweenSequence moveSeq = Tween.CreateSequence("move", this.gameObject, endAction);
        moveSeq.AddClip(Tween.MoveTo(endPos, 0.75f, EaseType.EaseInQuad, 0f, false));
        moveSeq.Play();

        TweenSequence transTopSeq = Tween.CreateSequence("grad", GradientTop.gameObject, null);
        transTopSeq.AddClip(Tween.LocalMoveTo(new Vector3(0, 3.3f, 0), 0.5f, EaseType.EaseOutQuad, 0.5f));
        transTopSeq.Play();

        TweenSequence transBottomSeq = Tween.CreateSequence("grad", GradientBot.gameObject, null);
        transBottomSeq.AddClip(Tween.LocalMoveTo(new Vector3(0, -3.3f, 0), 0.5f, EaseType.EaseOutQuad, 0.5f));
        transBottomSeq.Play();

        TweenSequence fillRays = Tween.CreateSequence("rays", Fill.gameObject, null);
        // Feeds eased progress from 0 to 1 into UpdateFadeInRays over 2.5 seconds.
        fillRays.AddClip(Tween.OnUpdate(UpdateFadeInRays, 2.5f, EaseType.EaseOutCubic));
        fillRays.Play();

        CircleTransition.SetActive(true);
        Sparks.gameObject.SetActive(true);

        Active = true;
    }

    public void Terminate(Action endAction)
    {
        mEnd = endAction;
        TerminateEffects();

        // This 2-second ray fade is the longest tween started here, and its completion destroys
        // the object and runs mEnd.
        TweenSequence fillRays = Tween.CreateSequence("rays", Fill.gameObject, TerminateComplete);
        fillRays.AddClip(Tween.OnUpdate(UpdateFadeOutRays, 2, EaseType.EaseOutCubic));
        fillRays.Play();

        TweenSequence transTopSeq = Tween.CreateSequence("grad", GradientTop.gameObject, null);
        transTopSeq.AddClip(Tween.LocalMoveTo(new Vector3(0, 14, 0), 0.5f, EaseType.EaseOutQuad, 0.5f));
        transTopSeq.Play();

        TweenSequence fadeOut = Tween.CreateSequence("fade", Fill.gameObject, null);
        fadeOut.AddClip(Tween.OnUpdate(FadeFillUpdate, 1f, EaseType.EaseInQuad));
        fadeOut.Play();
    }

    /// <summary>
    /// Eased val from 0 to 1 takes Fill and both gradients from alpha 1 to 0 over one second. Both
    /// gradients get the top gradient's RGB, which TintToType made the same as the bottom's.
    /// </summary>
    public void FadeFillUpdate(float val)
    {
        float a = Mathf.Lerp(1f, 0f, val);
        Color c = Fill.color;
        Fill.color = new Color(c.r, c.g, c.b, a);

        float b = Mathf.Lerp(1f, 0f, val);
        Color d = GradientTop.color;
        GradientTop.color = new Color(d.r, d.g, d.b, b);
        GradientBot.color = new Color(d.r, d.g, d.b, b);

    }

    private void TerminateComplete()
    {
        ResourceManager.Destroy(this.gameObject);
        if (mEnd != null)
            mEnd();
    }

    public void TerminateEffects()
    {
        // A new curve with constantMax 0 replaces the sparks' emission rate, so no new sparks are
        // emitted.
        ParticleSystem.MinMaxCurve rate = new ParticleSystem.MinMaxCurve();
        rate.constantMax = 0;
        ParticleSystem.EmissionModule emission = Sparks.emission;
        emission.rate = rate;
        mRayRotationMultiplier = 0.5f;
        // Disabling the Animator freezes the circle transition in its current pose.
        CircleTransition.GetComponent<Animator>().enabled = false;
    }

    public void UpdateFadeInRays(float val)
    {
        // Worked values: val 0 gives multiplier 11, val 0.5 gives 6, val 1 gives 1. Ray alpha
        // rises to 0.065 and glow alpha to 0.5.
        mRayRotationMultiplier = (1 - val) * 10 + 1;
        Color rayColor = new Color(1, 1, 1, val * 0.065f);
        for (int i = 0; i < Rays.Length; i++)
        {
            Rays[i].color = rayColor;
        }
        Glow.color = new Color(1, 1, 1, val * 0.5f);
    }

    public void UpdateFadeOutRays(float val)
    {
        // Mirror of the fade-in: at val 1 rays and glow are fully transparent.
        Color rayColor = new Color(1, 1, 1, (1 - val) * 0.065f);
        for (int i = 0; i < Rays.Length; i++)
        {
            Rays[i].color = rayColor;
        }
        Glow.color = new Color(1, 1, 1, (1 - val) * 0.5f);
    }

    private void FillComplete()
    {
    }

    private void RotateEmbers()
    {
    }

    private void UpdateRayPivots()
    {
        float dT = Time.deltaTime;
        for (int i = 0; i < Rays.Length; i++)
        {
            // Rotating the parent swings each ray around its pivot; scaling by deltaTime makes
            // RaySpeeds degrees per second regardless of frame rate.
            Rays[i].transform.parent.Rotate(new Vector3(0, 0, RaySpeeds[i] * dT));
        }
    }

    private void SetInitialPositions()
    {
        // A view size of 8 gives a scale of 1 and a view size of 12 gives 1.5, so the gradient
        // offsets and sizes below follow the camera.
        mDeviceScale = CameraManager.Instance.OrthographicViewSize / 8;

        Fill.transform.localScale = Vector3.zero;
        GradientTop.transform.localPosition = new Vector3(0, 14 * mDeviceScale, 0);
        // The negative y scale flips the top gradient so it mirrors the bottom one.
        GradientTop.transform.localScale = new Vector3(2000, -3.5f, 1) * mDeviceScale;
        GradientBot.transform.localPosition = new Vector3(0, -10 * mDeviceScale, 0);
        GradientBot.transform.localScale = new Vector3(2000, 3.5f, 1) * mDeviceScale;

        Color clear = new Color(1, 1, 1, 0);
        Glow.color = clear;
        for (int i = 0; i < Rays.Length; i++)
        {
            Rays[i].color = clear;
        }
    }

    private void TintToType()
    {
        Color soft = GetSoftColor(mType);
        Color deep = new Color(soft.r, soft.g, soft.b, 1);

        // Fill takes the soft color at full alpha, and Fill50, Fill25 and Fill10 take the same hue
        // at alpha 0.5, 0.25 and 0.1.
        Fill.color = soft;
        Color prev = new Color(soft.r, soft.g, soft.b, 0.5f);
        Fill50.color = prev;
        Color prev2 = new Color(soft.r, soft.g, soft.b, 0.25f);
        Fill25.color = prev2;
        Color prev3 = new Color(soft.r, soft.g, soft.b, 0.1f);
        Fill10.color = prev3;

        GradientTop.color = GetDeepColor(mType);
        GradientBot.color = GetDeepColor(mType);

    }


    /// <summary>
    /// Light color per focus type; any type not listed gets light gray.
    /// </summary>
    private Color GetSoftColor(LifeFocusType t)
    {
        switch (t)
        {
            case LifeFocusType.Love:
                return Utils.PSDColor(255, 100, 72, 255);
            case LifeFocusType.Knowledge:
                return Utils.PSDColor(144, 121, 255, 255);
            case LifeFocusType.Wellness:
                return Utils.PSDColor(254, 127, 233, 255);
            case LifeFocusType.Nature:
                return Utils.PSDColor(101, 255, 190, 255);
            case LifeFocusType.Spirituality:
                return Utils.PSDColor(0, 200, 255, 255);
            case LifeFocusType.Creativity:
                return Utils.PSDColor(240, 210, 70, 255);
            default:
                return Utils.PSDColor(200, 200, 200, 255);
        }
    }

    /// <summary>
    /// Darker color per focus type used on the gradients; any type not listed gets dark gray.
    /// </summary>
    private Color GetDeepColor(LifeFocusType t)
    {
        switch (t)
        {
            case LifeFocusType.Love:
                return Utils.PSDColor(195, 25, 25, 255);
            case LifeFocusType.Knowledge:
                return Utils.PSDColor(127, 12, 242, 255);
            case LifeFocusType.Wellness:
                return Utils.PSDColor(182, 28, 156, 255);
            case LifeFocusType.Nature:
                return Utils.PSDColor(1, 166, 70, 255);
            case LifeFocusType.Spirituality:
                return Utils.PSDColor(0, 135, 255, 255);
            case LifeFocusType.Creativity:
                return Utils.PSDColor(240, 162, 11, 255);
            default:
                return Utils.PSDColor(100, 100, 100, 255);
        }
    }


}
