/*
 * Plays a colored beam across a cleared line in three tweened stages: a thin line fades in, a
 * thick beam grows while the particles speed up, then the beam collapses. Activate rotates the
 * effect for vertical lines, skins the sprites and particle materials through InitializeObjects,
 * and chains the stages into one sequence. The sequence's completion callback, End, destroys the
 * object a second later.
 */
using UnityEngine;

public class LineClearEffect : MonoBehaviour
{
    public ParticleSystem ParticlesTopLeft;
    public ParticleSystem ParticlesTopRight;
    public ParticleSystem ParticlesBotLeft;
    public ParticleSystem ParticlesBotRight;
    public GameObject ThinBeam;
    public GameObject ThickBeam;

    public GameObject SparkleGather;

    private SpriteRenderer SRthinLine;
    private SpriteRenderer SRthickLineCenter;
    private SpriteRenderer SRthickLineRight;
    private SpriteRenderer SRthickLineLeft;

    public void Activate(bool horz, Vector3 center, GameTileType color)
    {
        // A vertical line turns the whole effect 90 degrees; particle start rotation takes
        // radians, so 90 degrees is converted to match.
        if (horz == false) {
            gameObject.transform.localEulerAngles = new Vector3(0, 0, 90);
            ParticlesTopRight.startRotation = Mathf.Deg2Rad * 90.0f;
            ParticlesTopLeft.startRotation = Mathf.Deg2Rad * 90.0f;
            ParticlesBotRight.startRotation = Mathf.Deg2Rad * 90.0f;
            ParticlesBotLeft.startRotation = Mathf.Deg2Rad * 90.0f;
        }

        InitializeObjects(center, color);

        TweenSequence seq = Tween.CreateComp("FXtest").AddSequence(gameObject, End);

        //WHITE LINE FADES IN
        seq.AddClip(Tween.OnUpdate(ShowThinLine,0.25f, EaseType.EaseInQuad));
        // SetOnStart runs AdvanceToThickBeam as this clip begins, so the beam is visible and
        // transparent before ShowThickLine fades it in.
        seq.AddClip(Tween.OnUpdate(ShowThickLine, 0.2f,EaseType.EaseInQuad,0.2f).SetOnStart(AdvanceToThickBeam));

        seq.AddClip(Tween.OnUpdate(RemoveThickLine,0.2f,EaseType.EaseOutQuad,0.1f).SetOnStart(AdvanceToRemove));
        seq.Play();
    }

    private void End()
    {
        // The check runs after the delay because the object may already have been destroyed; Unity
        // reports destroyed objects as equal to null.
        Wait.For(1.0f, () => {
            if (this != null && gameObject != null) {
                Destroy(gameObject);
            }
        });
    }

    /// <summary>
    /// Expects ThickBeam's first child to hold the center, right and left sprites as its children
    /// 0, 1 and 2. Both end sprites use the same "BeamEnd" image.
    /// </summary>
    public void InitializeObjects(Vector3 center, GameTileType color)
    {
        SRthinLine = ThinBeam.GetComponent<SpriteRenderer>();
        SRthickLineCenter = ThickBeam.transform.GetChild(0).GetChild(0).gameObject.GetComponent<SpriteRenderer>();
        SRthickLineRight = ThickBeam.transform.GetChild(0).GetChild(1).gameObject.GetComponent<SpriteRenderer>();
        SRthickLineLeft = ThickBeam.transform.GetChild(0).GetChild(2).gameObject.GetComponent<SpriteRenderer>();
        
        // Sprite and material names are the tile color's enum name plus a suffix, so each color
        // needs matching assets.
        SRthinLine.sprite = ResourceManager.GetSprite(color.ToString() + "BeamThin");
        SRthickLineCenter.sprite = ResourceManager.GetSprite(color.ToString() + "Beam");
        SRthickLineLeft.sprite = ResourceManager.GetSprite(color.ToString() + "BeamEnd");
        SRthickLineRight.sprite = ResourceManager.GetSprite(color.ToString() + "BeamEnd");

        Material mat = Resources.Load("VFX/Materials/" + color.ToString() + "FlatParticle") as Material;

        ParticlesTopRight.gameObject.GetComponent<ParticleSystemRenderer>().material = mat;
        ParticlesTopLeft.gameObject.GetComponent<ParticleSystemRenderer>().material = mat;
        ParticlesBotRight.gameObject.GetComponent<ParticleSystemRenderer>().material = mat;
        ParticlesBotLeft.gameObject.GetComponent<ParticleSystemRenderer>().material = mat;

        // The thin line starts fully transparent so that ShowThinLine can fade it in from 0.
        SRthinLine.color = new Color(1, 1, 1, 0);

        ThinBeam.SetActive(true);
        ParticlesTopLeft.gameObject.SetActive(true);
        Vector3 oldPositionTopLeft = ParticlesTopLeft.gameObject.transform.localPosition;
        // The top particle emitters are reset to y 0 and given opposite horizontal speeds of -0.75
        // and 0.75, so they spread both ways along the line.
        ParticlesTopLeft.gameObject.transform.localPosition = new Vector3(oldPositionTopLeft.x, 0, oldPositionTopLeft.z);
        ParticleSystem.VelocityOverLifetimeModule ps = ParticlesTopLeft.velocityOverLifetime;
        ps.x = new ParticleSystem.MinMaxCurve(-0.75f);

        ParticlesTopRight.gameObject.SetActive(true);
        Vector3 oldPositionTopRight = ParticlesTopRight.gameObject.transform.localPosition;
        ParticlesTopRight.gameObject.transform.localPosition = new Vector3(oldPositionTopRight.x, 0, oldPositionTopRight.z);
        ParticleSystem.VelocityOverLifetimeModule ps2 = ParticlesTopRight.velocityOverLifetime;
        ps2.x = new ParticleSystem.MinMaxCurve(0.75f);


        ParticlesTopLeft.startLifetime = 0.4f;
        ParticlesTopRight.startLifetime = 0.4f;

        // The sparkle is placed at the center in world space, unlike the local offsets used for
        // the particle emitters.
        SparkleGather.transform.position = center;
    }


    /// <summary>
    /// Driven by the tween from 0 to 1. At 0.5, alpha is 0.5, x scale is 1.5 and particle size is
    /// 0.375; at 1, x scale is 2.5 and particle size is 0.75.
    /// </summary>
    public void ShowThinLine(float val)
    {
        SRthinLine.color = new Color(1, 1, 1, val);
        SRthinLine.gameObject.transform.localScale = new Vector3(0.5f + 2f * val, 0.75f, 1);
        ParticlesTopLeft.startSize = val * 0.75f;
        ParticlesTopRight.startSize = val * 0.75f;

    }

    public void AdvanceToThickBeam()
    {
        // The callback can fire after the object is destroyed, and the destroyed component then
        // compares equal to null.
        if (this == null) { return; }
        if(ParticlesTopLeft != null) {
            Vector3 oldpos = ParticlesTopLeft.gameObject.transform.localPosition;
            // The top emitters move up to y 0.35 and get much faster (±5), larger (size 4) and
            // longer-lived (0.8) particles than in the thin-line stage.
            ParticlesTopLeft.gameObject.transform.localPosition = new Vector3(oldpos.x, .35f, oldpos.z);
            ParticleSystem.VelocityOverLifetimeModule ps = ParticlesTopLeft.velocityOverLifetime;
            ps.x = new ParticleSystem.MinMaxCurve(-5.0f);
            ParticlesTopLeft.startSize = 4.0f;
            ParticlesTopLeft.startLifetime = 0.8f;

        }

        if (ParticlesTopRight != null) {
            Vector3 oldpos = ParticlesTopRight.gameObject.transform.localPosition;
            ParticlesTopRight.gameObject.transform.localPosition = new Vector3(oldpos.x, .35f, oldpos.z);
            ParticleSystem.VelocityOverLifetimeModule ps2 = ParticlesTopRight.velocityOverLifetime;
            ps2.x = new ParticleSystem.MinMaxCurve(5.0f);
            ParticlesTopRight.startSize = 4.0f;
            ParticlesTopRight.startLifetime = 0.8f;
        }
        if (ParticlesBotLeft != null) {
            ParticlesBotLeft.gameObject.SetActive(true);
            ParticlesBotLeft.startLifetime = 0.8f;
        }
        if (ParticlesBotRight != null) {
            ParticlesBotRight.gameObject.SetActive(true);
            ParticlesBotRight.startLifetime = 0.8f;
        }

        if (ThickBeam!=null) {
            ThickBeam.SetActive(true);
        }
        if (SRthickLineCenter != null) {
            SRthickLineCenter.color = new Color(1, 1, 1, 0);
        }
        if (SRthickLineRight != null) {
            SRthickLineRight.color = new Color(1, 1, 1, 0);
        }
        if (SRthickLineLeft != null) {
            SRthickLineLeft.color = new Color(1, 1, 1, 0);
        }

    }

    public void ShowThickLine(float val)
    {
        float thinLerp = Mathf.Min(0, 1 - (val * 10.0f));
        SRthinLine.color = new Color(1, 1, 1, thinLerp);

        // The beam widens from 0.1 to 1.0 across the tween; for example, 0.5 gives an x scale of
        // 0.55.
        ThickBeam.transform.localScale = new Vector3(0.1f + (val * 0.9f), 1.0f, 1.0f);
        SRthickLineCenter.color = new Color(1, 1, 1, val);
        SRthickLineRight.color = new Color(1, 1, 1, val);
        SRthickLineLeft.color = new Color(1, 1, 1, val);
    }

    /// <summary>
    /// Setting every emission rate to 0 stops new particles, while the existing ones live out their
    /// lifetime as the beam collapses.
    /// </summary>
    public void AdvanceToRemove()
    {

        ParticleSystem.EmissionModule e1 = ParticlesTopRight.emission;
        e1.rate = new ParticleSystem.MinMaxCurve(0.0f);

        ParticleSystem.EmissionModule e2 = ParticlesTopLeft.emission;
        e2.rate = new ParticleSystem.MinMaxCurve(0.0f);

        ParticleSystem.EmissionModule e3 = ParticlesBotRight.emission;
        e3.rate = new ParticleSystem.MinMaxCurve(0.0f);

        ParticleSystem.EmissionModule e4 = ParticlesBotLeft.emission;
        e4.rate = new ParticleSystem.MinMaxCurve(0.0f);
    }

    /// <summary>
    /// The tween value 0 to 1 flattens the beam's height from 1 to 0 and fades all three sprites
    /// out in step.
    /// </summary>
    public void RemoveThickLine(float val)
    {
        ThickBeam.transform.localScale = new Vector3(1.0f, 1.0f - val, 1.0f);
        SRthickLineCenter.color = new Color(1, 1, 1, 1.0f - val);
        SRthickLineRight.color = new Color(1, 1, 1, 1.0f - val);
        SRthickLineLeft.color = new Color(1, 1, 1, 1.0f - val);
    }
}
