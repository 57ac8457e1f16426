/*
 * Shows a banner for a guessed letter and sends a copy of the letter to each matching tile. Play
 * places the banner over a game-space point and then branches. With tiles, the banner scales in
 * with a multiplier, and EndEnter scales it out and dispatches flying letters. With no tiles, it
 * shows an X sprite in the wrong-letter color and EndFail scales it out. EndBanner reports a miss
 * to the current quote and destroys the banner.
 */
using System.Collections.Generic;
using UnityEngine;

public class LetterBanner : MonoBehaviour
{
    public GameObject Background;
    public GameObject Letter;

    public GameObject Multiplier;
    public TextMesh MultiplierText;
    List<LetterTile> mTiles;

    LetterType type;
    bool mSuccess = true;

    Color mLetterColor = Utils.PSDColor(127, 41, 150, 255);
    Color mWrongLetterColor = Utils.PSDColor(236, 192, 192, 255);

	void Start () 
    {
	}

    public void SetLetter(LetterType letter)
    {
        // The background starts at zero scale so the fly-in tween grows it from nothing; the
        // multiplier stays hidden until its own tween starts.
        Background.transform.localScale = Vector3.zero;
        Multiplier.SetActive(false);
        type = letter;
        TextMesh mesh = Letter.GetComponent<TextMesh>();
        mesh.color = mLetterColor;
        mesh.text = letter.ToString();   
    }

	void Update () {}

	public void Play(List<LetterTile> tiles, Vector3 pos, float delay = 0.0f)
    {
        mTiles = tiles;

        // pos is in the Game camera's world space. Converting it through viewport coordinates puts
        // the banner at the same screen spot in the Alert camera's space.
        Vector3 vp = CameraManager.Instance.GetCamera("Game").WorldToViewportPoint(pos);
        Vector3 tar = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(vp);

        this.gameObject.transform.position = tar;
        
		TweenComp animComp = Tween.CreateComp(typeof(LetterBanner).Name);
        
        if (mTiles.Count > 0)
        {
            // For example, three matching tiles show as "x3".
            MultiplierText.text = "x" + tiles.Count.ToString();
            mSuccess = true;
            TweenSequence flyIn = animComp.AddSequence(Background, EndEnter, delay);
            flyIn.AddClip(Tween.ScaleTo(Vector3.one, 0.75f, EaseType.EaseOutElastic, 0.0f).SetOnStart(() => { AudioManager.Instance.PlayCue("Audio/Cues/ReactionMatchLetter"); })).Play();
           
            // The multiplier's 0.35 second delay counts from this call and does not include the
            // banner's delay.
            PlayMultiplier(0.35f);
        }
        else
        {
            Logger.Log("Letter Fail: There are no " + type.ToString() + "'s in the phrase.", 2, LogTag.Default);
            mSuccess = false;
            Background.GetComponent<SpriteRenderer>().sprite = ResourceManager.GetSprite("X_Out");
            TextMesh mesh = Letter.GetComponent<TextMesh>();
            mesh.color = mWrongLetterColor;
            TweenSequence flyIn = animComp.AddSequence(Background, EndFail, delay);
            flyIn.AddClip(Tween.ScaleTo(Vector3.one, 0.45f, EaseType.EaseOutBack, 0.0f).SetOnStart(() => { AudioManager.Instance.PlayCue("Audio/Cues/ReactionMatchLetterWrong"); })).Play();
        }

        animComp.Play();
    }

    void Destroy()
    {
        Game.Instance.RemoveRemoveableObject(this.gameObject);
        Logger.Log("Im Finished!");
    }

    void EndFail()
    {
        TweenSequence end = Tween.CreateSequence("end", Background, EndBanner, 0.15f);
        end.AddClip(Tween.ScaleTo(Vector3.zero, 0.35f, EaseType.EaseInBack)).Play();
    }

    public void PlayMultiplier(float delay)
    {
        // The multiplier starts at double size and bounces down to 0.6. It is made visible only
        // when the tween starts, so nothing shows during the delay.
        Multiplier.transform.localScale = new Vector3(2f, 2f, 2f);
        TweenSequence seq = Tween.CreateSequence("mult", Multiplier, null, delay);
        seq.AddClip(Tween.ScaleTo(Vector3.one * 0.6f, 0.5f, EaseType.EaseOutBounce, 0.0f).SetOnStart(() => { Multiplier.SetActive(true); })).Play();
    }

    public void EndEnter()
    {
        // Reparenting keeps the multiplier's world position but makes it shrink together with the
        // background.
        Multiplier.transform.SetParent(Background.transform, true);

        TweenSequence end = Tween.CreateSequence("end", Background, EndBanner, 0.25f);
        end.AddClip(Tween.ScaleTo(Vector3.zero, 0.55f, EaseType.EaseInBack)).Play();

        DistributeLetters();
    }

    /// <summary>
    /// For each tile, converts the tile's Game-camera position into Alert-camera space. It spawns a
    /// Letter at the banner's letter and flies it there over 0.6 seconds while scaling it to 0.85.
    /// On completion the comp calls the flyer's MoveComplete. This method relies on mTiles having
    /// been set by Play.
    /// </summary>
    public void DistributeLetters()
    {
        for(int i = 0; i < mTiles.Count; i++)
        {
            LetterTile tile = mTiles[i];

            Vector3 pos = tile.GO.transform.position;
            Vector3 vp = CameraManager.Instance.GetCamera("Game").WorldToViewportPoint(pos);
            Vector3 tar = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(vp);

            GameObject go = ResourceManager.Create("Letter");
            FlyingLetter flyer = go.GetComponent<FlyingLetter>();
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.transform.position = this.Letter.transform.position;
            flyer.Tile = tile;

            TextMesh mesh = go.transform.GetChild(0).gameObject.GetComponent<TextMesh>();
            mesh.text = type.ToString();
            mesh.color = mLetterColor;



            TweenComp comp = Tween.CreateComp("letter");
            TweenSequence fly = comp.AddSequence(go).AddClip(Tween.MoveTo(tar, 0.6f, EaseType.EaseInQuad, 0f, false));
            TweenSequence scale = comp.AddSequence(go).AddClip(Tween.ScaleTo(Vector3.one * 0.85f, 0.5f, EaseType.EaseInQuad, 0f));


            comp.OnComplete = flyer.MoveComplete;

            comp.Play();
        }
    }

    public void EndBanner()
    {
        if (!mSuccess)
        {
            // Only a miss is reported here; each hit is signalled as its flyer arrives.
            Game.Instance.CurrentLevel.Quote.HandleLetterFail(type);
        }
        Destroy(this.gameObject);
    }
}
