/*
 * Plays a comet striking a target point. Initialize stores the target and callback, tints
 * particles, beam and star by tile type, puts the trail at the target's mirror of a point 16 units
 * below the game camera, and turns the light lead along that line. Illuminate fades the beam in
 * and out and, after 0.5 seconds, Fall turns emission on and moves the trail to the target in 0.35
 * seconds. The star sequence, delayed by the same 0.35 seconds, runs Burst for the impact and
 * callback. When the trail arrives, Stop cuts emission and destroys the object 2.5 seconds later.
 */
using UnityEngine;
using System;

public class StarCometEffect : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{

	}

    public GameObject Trail;
    public ParticleSystem SmokeParticles;
    public ParticleSystem SparkleParticles;

    public ParticleSystem SourceParticles;
    public ParticleSystem BurstParticles;
    public GameObject LightLead;
    public SpriteRenderer LightBeam;
    public SpriteRenderer StarNormal;
    public SpriteRenderer StarAdd;
    public SpriteRenderer StarGlow;
    public GameObject Star;

    public Color mBeamColor;
    bool mEndStar = false;
    Action mEndAction;
    Vector3 mTarget;

    private const int kNumFallSounds = 3;
    private const int kNumImpactSounds = 7;

    public void Initialize(Vector2 target, GameTileType type, Action endAction, bool endStar = false)
    {
        mEndStar = endStar;
        mEndAction = endAction;
        mTarget = target;
        Vector2 start = CameraManager.Instance.GetCameraObject("Game").transform.position + new Vector3(0f, -16f, 0f);
        Vector2 dirTraj = target - start;
        // The trail starts at start reflected through target. With the camera at (0,0) and target
        // (2,3): start is (0,-16), dirTraj is (2,19) and the trail starts at (4,22).
        Vector2 trail = target + dirTraj;

        Star.SetActive(false);

        // Vector2.Angle gives an unsigned angle from straight up, so the sign is flipped when
        // dirTraj points right; for (2,19) it is about 6 degrees, passed as -6.
        float angle = Vector2.Angle(new Vector2(0, 1), dirTraj);

        Colorize(type);
        Reset (trail, dirTraj.x > 0 ? -angle : angle, 1);
        Illuminate();
    }

    public void Terminate()
    {
        if (this == null)
            return;

        Game.Instance.RemoveRemoveableObject(this.gameObject);
        Destroy(this.gameObject);
    }

    private void Colorize(GameTileType color)
    {
        Color c1 = Utils.GetDeepColorForGameTileType(color);
        Color c2 = Utils.GetSoftColorForGameTileType(color);

        mBeamColor = Utils.GetSoftColorForGameTileType(color);

        ParticleSystem.ColorOverLifetimeModule col = SmokeParticles.colorOverLifetime;
        Gradient gradient = new Gradient();
        // Smoke shifts from the soft to the deep color while its alpha drops from 0.5 to 0.15 at
        // mid-life and to 0 at the end.
        gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(c2, 0.0f), new GradientColorKey(c1, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0.0f), new GradientAlphaKey(0.15f, 0.5f), new GradientAlphaKey(0f, 1.0f) });
        col.color = gradient;

        Material multiStar;
        // The material name is built from the tile type's name, and the one material is shared by
        // all three particle renderers.
        multiStar = ResourceManager.GetMaterial("SparkleStar" + color.ToString());

        ParticleSystemRenderer render = SourceParticles.gameObject.GetComponent<ParticleSystemRenderer>();
        render.material = multiStar;

        ParticleSystemRenderer render2 = SparkleParticles.gameObject.GetComponent<ParticleSystemRenderer>();
        render2.material = multiStar;

        ParticleSystemRenderer render3 = BurstParticles.gameObject.GetComponent<ParticleSystemRenderer>();
        render3.material = multiStar;

        StarNormal.color = new Color(c1.r, c1.g, c1.b, .5f);
        StarAdd.color = c1;
        StarGlow.color = c2;
    }

    private void Illuminate()
    {
        TweenSequence beamSeq = Tween.CreateSequence("LightBeam", this.gameObject, null);
        beamSeq.AddClip(Tween.OnUpdate(LightBeamIn, 0.6f, EaseType.Linear));
        beamSeq.AddClip(Tween.OnUpdate(LightBeamOut, .5f, EaseType.EaseOutQuad));
        beamSeq.Play();

        // Fall begins 0.5 seconds in, while the 0.6-second beam fade-in is still running.
        Wait.For(0.5f, Fall);
    }

    private void Fall()
    {
        ParticleSystem.EmissionModule emission = SmokeParticles.emission;
        emission.rate = new ParticleSystem.MinMaxCurve(200);

        ParticleSystem.EmissionModule emission2 = SparkleParticles.emission;
        emission2.rate = new ParticleSystem.MinMaxCurve(600);

        ParticleSystem.EmissionModule emission3 = SourceParticles.emission;
        emission3.rate = new ParticleSystem.MinMaxCurve(300);

        TweenSequence fallSeq = Tween.CreateSequence("fall", this.Trail, Stop);
        fallSeq.AddClip(Tween.MoveTo(mTarget, .35f, EaseType.Linear));
        fallSeq.Play();

        // An end star swaps the additive layer to the faded sprite and hides the normal layer.
        if (mEndStar)
        {
            StarAdd.sprite = ResourceManager.GetSprite("FadedStar");
            StarNormal.gameObject.SetActive(false);
        }

        // The 0.35-second delay equals the fall time, so the star bursts as the trail reaches the
        // target.
        TweenSequence starSeq = Tween.CreateSequence("Star", this.Star, null, .35f);
        // SetOnStart runs Burst when the grow begins, so the callback fires at impact, before the
        // star shrinks and before the object is destroyed.
        TweenClip burstInto = Tween.ScaleTo(new Vector3(4f, 4f, 4f), .25f, EaseType.EaseOutCubic).SetOnStart(Burst);
        starSeq.AddClip(burstInto);
        starSeq.AddClip(Tween.ScaleTo(new Vector3(0, 0, 0), .15f, EaseType.EaseInCubic));
        starSeq.Play();

        // Integer Random.Range excludes its upper bound, so fall cues are numbered 1 to 3 and
        // impact cues 1 to 7.
        int fallClip = UnityEngine.Random.Range(0, kNumFallSounds) + 1;
        string fallSound = "Audio/Cues/CometFall" + fallClip;
        AudioManager.Instance.PlayCue(fallSound);
    }

    private void Burst()
    {
        BurstParticles.Play();
        Star.SetActive(true);

        int impactClipIdx = UnityEngine.Random.Range(0, kNumImpactSounds) + 1;
        string impactSound = "Audio/Cues/CometImpact" + impactClipIdx;
        AudioManager.Instance.PlayCue(impactSound);

        if (mEndAction != null)
            mEndAction();
    }

    private void Reset(Vector3 startPos, float startAngle, float startScale)
    {
        Trail.transform.position = startPos;
        LightLead.transform.position = mTarget;
        Star.transform.position = mTarget;

        LightBeam.color = new Color(1, 1, 1, 0);

        // Rotate adds to the lead's current rotation rather than setting it.
        LightLead.transform.Rotate(new Vector3(0, 0, startAngle));

        BurstParticles.gameObject.transform.parent.position = mTarget;

        // All three emitters start at zero so nothing is emitted until Fall.
        ParticleSystem.EmissionModule emission = SmokeParticles.emission;
        emission.rate = new ParticleSystem.MinMaxCurve(0);

        ParticleSystem.EmissionModule emission2 = SourceParticles.emission;
        emission2.rate = new ParticleSystem.MinMaxCurve(0);

        ParticleSystem.EmissionModule emission3 = SparkleParticles.emission;
        emission3.rate = new ParticleSystem.MinMaxCurve(0);

    }

    private void Stop()
    {
        ParticleSystem.EmissionModule emission = SmokeParticles.emission;
        emission.rate = new ParticleSystem.MinMaxCurve(0);

        ParticleSystem.EmissionModule emission2 = SourceParticles.emission;
        emission2.rate = new ParticleSystem.MinMaxCurve(0);

        ParticleSystem.EmissionModule emission3 = SparkleParticles.emission;
        emission3.rate = new ParticleSystem.MinMaxCurve(0);

        // The 2.5-second wait gives the particles already emitted time to play out before the
        // object is destroyed.
        Wait.For(2.5f, Terminate);
    }

    private void LightBeamIn(float val)
    {
        // The beam reaches alpha 0.75 at the end of the fade-in.
        LightBeam.color = new Color(mBeamColor.r, mBeamColor.g, mBeamColor.b, val * 0.75f);
    }

    private void LightBeamOut(float val)
    {
        LightBeam.color = new Color(mBeamColor.r, mBeamColor.g, mBeamColor.b, 1f - val);
    }
}
