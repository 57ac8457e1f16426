/*
 * Shows a floating score number. Initialize picks a pop size and lifetime from the bonus, places
 * the effect above the given point, colors the text by tile type, then floats the star container,
 * pops its scale and fades the text near the end. When the float finishes, Terminate unregisters
 * the object from the game and destroys it.
 */
using UnityEngine;

public class StarDustCountEffect : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public UnityEngine.TextMesh Text;
    public UnityEngine.TextMesh TextShadow;
    public GameObject StarContainer;

	public void Initialize(int bonus, Vector3 pos, GameTileType color)
    {
        float scale = 0;
        float duration = 0;

        // Item tiles always use the smallest tier. Otherwise the bonus picks the tier: 650 gives
        // scale 1.4 and 1 second, and 2000 or more gives scale 2 and 1.5 seconds.
        if (color == GameTileType.Item)
        {
            scale = 1;
            duration = 0.60f;
        }
        else if (bonus < 301)
        {
            scale = 1f;
            duration = 0.6f;
        }
        else if (bonus < 501)
        {
            scale = 1.2f;
            duration = 0.8f;
        }
        else if (bonus < 800)
        {
            scale = 1.4f;
            duration = 1f;
        }
        else if (bonus < 1200)
        {
            scale = 1.6f;
            duration = 1.25f;
        }
        else if (bonus < 2000)
        {
            scale = 1.8f;
            duration = 1.5f;
        }
        else
        {
            scale = 2f;
            duration = 1.5f;
        }

        StarContainer.transform.localScale = Vector3.one*0.35f;
        // Starts above pos by a fifth of the grid's y dimension.
        Vector3 start = pos + new Vector3(0.0f, 1.0f * Game.Instance.GridDimensions.y * 0.2f, 0.0f);
        this.gameObject.transform.position = start;
        // The container starts at 0.25 so the pop tween grows it to the tier scale.
        StarContainer.transform.localScale = Vector3.one * 0.25f;
        Text.text = bonus.ToString();
        TextShadow.text = bonus.ToString();

        if (color == GameTileType.ColorPurge || color == GameTileType.Item)
        {
            Text.color = Utils.GetSoftColorForGameTileType(GameTileType.Purple);
        }
        else
        {
            Text.color = Utils.GetDeepColorForGameTileType(color);
        }

        TextShadow.color = Color.white;

        TweenSequence moveSeq = Tween.CreateSequence("ScoreMove", this.StarContainer, Terminate);
        // Moves toward (0, duration, 0) over duration seconds, so bigger bonuses float longer; its
        // end calls Terminate.
        moveSeq.AddClip(Tween.MoveTo(new Vector3(0, duration, 0), duration, EaseType.Linear, 0, true));
        moveSeq.Play();

        TweenComp indicator = Tween.CreateComp("ScoreIndicator");
        TweenSequence scaleSeq = indicator.AddSequence(this.StarContainer);
        scaleSeq.AddClip(Tween.ScaleTo(Vector3.one*scale, .25f, EaseType.EaseOutBack));
        TweenSequence fadeSeq = indicator.AddSequence(this.StarContainer);
        // duration minus 0.26 times the 0.25-second fade to end just before the float does: with a
        // duration of 1 it runs from 0.74 to 0.99 seconds.
        fadeSeq.AddClip(Tween.OnUpdate(Fade, .25f, EaseType.Linear, duration-.26f));
        indicator.Play();
    }

    public void Fade(float val)
    {
        Color c = Text.color;
        Text.color = new Color(c.r, c.g, c.b, 1-val);
        TextShadow.color = new Color(1, 1, 1, 1 - val);
    }

    public void Terminate()
    {
        // Unity's overloaded == is true for a destroyed object, so a late callback returns here.
        if (this == null)
            return;

        Game.Instance.RemoveRemoveableObject(this.gameObject);
        Destroy(this.gameObject);
    }
}
