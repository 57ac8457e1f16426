/*
 * Plays the particle burst for a removed tile and destroys itself after a delay. The base
 * Initialize maps None and Wild to Blue, randomizes particle cycles and speed, loads a color
 * material and, for a quick removal, zeroes start delays. If the level has an objective for that
 * color, it activates the collection handler on the post particles and waits longer. The splash
 * subclass skips coloring and playback setup and only does the objective check, timing its destroy
 * from particle lifetime.
 */
using UnityEngine;

public class TileRemoveEffect : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    public ParticleSystem Particles;
    public ParticleSystem PostParticles;
    public GameObject SpriteAnimation;

    protected GameTileType mColor;

    public virtual void Initialize(GameTileType color, bool quick)
    {
        // None and Wild become Blue so the material name and the objective lookup use a real
        // color.
        if (color == GameTileType.None || color == GameTileType.Wild)
        {
            mColor = GameTileType.Blue;
        }
        else
        {
            mColor = color;
        }

        SetColor();

        if (quick)
        {
            PlayQuick();
        }
        else
        {
            PlayNormal();
        }

        // To add collection effect delay
        float delay = 1.25f;

        // The objective check uses the mapped color, so a Wild tile is checked as Blue.
        ObjectiveType type = Globals.Level.Goals.GetObjectiveTypeForGameTileType(mColor);
        bool has = Globals.Level.Goals.HasObjective(type);
        if (has)
        {
            if (PostParticles != null)
            {
                PostParticles.gameObject.GetComponent<ObjectiveCollectionHandler>().Activate(type);
            }

            // A matching objective keeps the effect alive 3.25 seconds instead of 1.25 so the
            // collection effect can play.
            delay = 3.25f;
        }

        Wait.For(delay, Terminate);
    }

    protected void Terminate()
    {
        if (this == null)
            return;

        Game.Instance.RemoveRemoveableObject(this.gameObject);
        Destroy(this.gameObject);
    }

    private void PlayQuick()
    {
        // Quick removal zeroes the start delays so particles emit at once, and hides the sprite
        // animation.
        Particles.startDelay = 0;
        if (PostParticles != null)
        {
            PostParticles.startDelay = 0;
        }

        if (SpriteAnimation != null)
        {
            SpriteAnimation.SetActive(false);
        }
    }

    private void PlayNormal()
    {
    }

    private void SetColor()
    {
        // Randomize the sprite sheet a little by tweaking cycle count
        ParticleSystem.TextureSheetAnimationModule particleTexture = Particles.textureSheetAnimation;
        // The integer range gives 2 to 7 cycles; the float range gives speeds from 10 to 15.
        particleTexture.cycleCount = Random.Range(2, 8);
        Particles.startSpeed = Random.Range(10f, 15f);

        ParticleSystemRenderer renderer = Particles.gameObject.GetComponent<ParticleSystemRenderer>();
        // The path is built from the color's name; a failed load or a non-material asset leaves
        // the material null through as.
        renderer.material = Resources.Load("VFX/Materials/Multi" + mColor.ToString() + "StarMaterial") as Material;

        if (PostParticles != null)
        {
            ParticleSystem.TextureSheetAnimationModule anim = PostParticles.textureSheetAnimation;
            anim.cycleCount = UnityEngine.Random.Range(2, 8);

            PostParticles.startSpeed = UnityEngine.Random.Range(10f, 15f);

            ParticleSystemRenderer postRenderer = PostParticles.gameObject.GetComponent<ParticleSystemRenderer>();
            postRenderer.material = Resources.Load("VFX/Materials/Multi" + mColor.ToString() + "StarMaterial") as Material;
        }
    }
}

public class TileRemoveEffectSplash : TileRemoveEffect
{
    /// <summary>
    /// Does not call the base version, so no recoloring, quick setup or None and Wild remapping
    /// happens here.
    /// </summary>
    public override void Initialize(GameTileType color, bool quick)
    {
        // To add collection effect delay
        float delay = Particles.startLifetime;

        ObjectiveType type = Globals.Level.Goals.GetObjectiveTypeForGameTileType(color);
        bool has = Globals.Level.Goals.HasObjective(type);
        if (has)
        {
            if (PostParticles != null)
            {
                PostParticles.gameObject.GetComponent<ObjectiveCollectionHandler>().Activate(type);
            }

            delay = 3.25f;
        }

        Wait.For(delay, Terminate);
    }
}
