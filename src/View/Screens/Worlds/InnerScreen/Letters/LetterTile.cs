/*
 * Drives one on-screen letter card. SetLetter decides from a string whether the tile is a hidden
 * blank, a pre-filled punctuation mark or an empty slot, and SetFilled then shows or clears the
 * character. Update runs two timed fades each frame: the highlight glow after a fill and the card
 * background after HideCard. When a word is done, AnimateTo moves and rescales the tile onto a
 * destination letter, and iTween calls EndAction by name on arrival, which hands off to that
 * letter and deactivates the tile. Showcase swaps the font and spawns a colour effect after a
 * delay.
 */
using UnityEngine;
using System;

public class LetterTile : BaseLetter
{
    public GameObject CardObj;
    public SpriteRenderer CardBackground;
    public SpriteRenderer CardHighlight;

    [HideInInspector]
    public int Index;
    [HideInInspector]
    public int Row;

    private LetterType mLetter;
    private bool mFilled;
    private bool mActive;
    private bool mLocked;

    private SpriteRenderer  mGlow;
    private bool          mShowGlow;
    private bool          mShowHighlight;
    private float         mGlowTicker;
    /// <summary>
    /// Seconds the highlight takes to fade from full to zero alpha after a glowing fill.
    /// </summary>
    private float         mGlowDurration = 2f;

    private BaseLetter        mDestLetter;

    private bool mHideCard = false;
    /// <summary>
    /// Default fade time; HideCard overwrites it before the fade starts.
    /// </summary>
    private float mHideCardTime = 1;
    private float mHideCardTicker = 0;

    public LetterTile()
    {

    }

    // ----------------------------------------------------
    // Initialise
    // ----------------------------------------------------
    public LetterTile( string l, int i )
    {
        // A single space becomes the blank type, and anything else is upper-cased and parsed as a
        // letter type, ignoring case.
        if (l == " ")
        {
            mLetter = LetterType.None;
        }
        else
        {
            mLetter = Utils.ParseEnum<LetterType>(l.ToUpper(), true);
        }

        Index = i;
        mFilled = false;
       
        mGlow = CardHighlight.GetComponent<SpriteRenderer>();

        CardHighlight.gameObject.SetActive( false );
        LetterObj.SetActive( false );

        ResourceTag = "LetterTile";
    }

    public LetterType Letter
    {
        get { return mLetter; }
    }

    public bool Filled
    {
        get { return mFilled; }
    }

    public bool Active
    {
        get { return mActive; }
    }

    public bool Locked
    {
        get { return mLocked; }
    }

    public GameObject GO
    {
        get { return this.gameObject; }
    }

    void Update()
    {
        if ( mShowGlow )
        {
            mGlowTicker += Time.deltaTime;

            // Alpha falls linearly from 1 to 0 over the duration; after 0.5 s of the 2 s glow it
            // is (2 - 0.5) / 2 = 0.75.
            float alpha = (mGlowDurration - mGlowTicker) / mGlowDurration;

            CardHighlight.color = new Color( 1, 1, 1, alpha );

            if ( mGlowTicker >= mGlowDurration )
            {
                CardHighlight.gameObject.SetActive( false );
                mShowGlow = false;
            }
        }

        if(mHideCard)
        {
            mHideCardTicker += Time.deltaTime;

            // Starts at 0.5, matching the half alpha SetColor gives the background, and reaches 0
            // at mHideCardTime; with t = 1, after 0.5 s alpha is (1 - 0.5) * 0.5 = 0.25.
            float alpha = (1f - mHideCardTicker / mHideCardTime) * 0.5f;

            CardBackground.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, alpha);

            if (alpha <= 0f)
            {
                mHideCard = false;
                CardBackground.gameObject.SetActive(false);
            }
        }
    }
    
    public override void SetLetter( string letter )
    {
        if (letter == " ")
        {
            mLetter = LetterType.None;
            _character = ' ';
            _letter = " ";

            gameObject.SetActive(false);
            mActive = false;
            SetFilled(true);
        }
        else if ( letter == "," || letter == "'" || letter == ".")
        {
            // Comma, apostrophe and full stop all share the Comma type but keep their own
            // character for display, and they are pre-filled without the glow.
            mLetter = LetterType.Comma;
            _character = letter == "'" ? '\'' : letter == "," ? ',' : '.';
            _letter = _character.ToString();
            mActive = true;
            SetFilled(true, false);
        }
        else
        {
            mLetter = Utils.ParseEnum<LetterType>( letter.ToUpper(), true );
            _letter = letter.ToUpper();
            // The displayed character is the first character of the upper-cased string; the tile
            // starts empty until SetFilled(true) is called.
            _character = letter.ToUpper().ToCharArray( 0, 1 )[0];
            mActive = true;
            SetFilled(false);
        }
    }

    public void SetSize(Vector2 size)
    {
        // The card scales independently in x and y, while the letter scales uniformly by the x
        // size only.
        CardObj.transform.localScale = new Vector3(size.x, size.y, 1);
        LetterObj.transform.localScale = Vector3.one * size.x;
    }

    public override void SetColor( Color c )
    {
        // The background is always black at half the given alpha, so a fully opaque colour gives a
        // 0.5-alpha card.
        CardBackground.color = new Color( 0,0,0,c.a * 0.5f );
        LetterMesh.color = c;
    }

    public void SetFilled( bool filled, bool glow = true)
    {
        mFilled = filled;

        if ( filled )
        {
            // Filling a blank hides the whole tile instead of showing text.
            if ( mLetter == LetterType.None )
            {
                gameObject.SetActive( false );
            }
            else
            {
                LetterMesh.text = _character.ToString();
                LetterObj.SetActive( true );

                // The highlight object and the flag that Update's fade reads are switched
                // together, so the fade only runs when the highlight is visible.
                CardHighlight.gameObject.SetActive( glow );
                mShowGlow = glow;
            }
        }
        else
        {
            LetterMesh.text = string.Empty;
            CardHighlight.gameObject.SetActive( false );
            LetterObj.SetActive( false );
            mShowGlow = false;
        }
    }

    public override void SetActive( bool visible )
    {
        // Only the child card, background and letter objects are toggled; the tile's own
        // GameObject stays as it is.
        CardObj.SetActive( visible );
        CardBackground.gameObject.SetActive( visible );
        LetterObj.SetActive( visible );
    }

    public void TweenOnUpdateCallBack( float val )
    {
        // Returns early when the glow renderer was never assigned, so a tween update does nothing
        // in that case.
        if ( mGlow == null )
        {
            return;
        }

        mGlow.color = new Color( 1,1,1, val );
    }

    public void Lock()
    {
        mLocked = true;
    }

    public void Unlock()
    {
        mLocked = false;
    }

    public void AnimateTo( BaseLetter destLetter, int i )
    {
        mDestLetter = destLetter;

        Vector3 pos = destLetter.gameObject.transform.position;
        Vector3 scale = destLetter.gameObject.transform.localScale * 0.5f;

        // Takes the larger of half the destination scale and the letter's current scale, so the
        // pop below always grows at least 1.5 times past the bigger of the two.
        float compareVal = scale.x > LetterObj.transform.localScale.x ? scale.x : LetterObj.transform.localScale.x;

        // Each tile's move is staggered by its index; for i = 2 it starts after 0.1 s and lasts
        // 0.8 s, and EndAction runs when it finishes.
        iTween.MoveTo( this.gameObject, iTween.Hash(
            "position", pos,
            "time", 0.8f,
            "delay", ( i * 0.05f ), 
            "easeType", "easeInOutQuad",
            "onComplete", "EndAction" ) );

        // First scale pass pops the letter up; for i = 2 it starts at 0.12 s and runs 0.4 s.
        iTween.ScaleTo( LetterObj, iTween.Hash(
            "scale", Vector3.one *  compareVal * 1.5f,
            "time", 0.4f,
            "delay", ( i * 0.06f ), 
            "easeType", "easeOutCubic" ) );

        // Second pass shrinks the letter to half the destination scale; its 0.35 s offset makes it
        // start 0.05 s before the pop ends, for i = 2 at 0.47 s.
        iTween.ScaleTo( LetterObj, iTween.Hash(
            "scale", scale,
            "time", 0.5f,
            "delay", ( 0.35f + i * 0.06f ), 
            "easeType", "easeInCubic" ) );
    }

    public void Showcase( float delay )
    {
        Wait.For( delay, delegate()
        {
            ShowcaseInternal();
        }, true );
    }

    // ----------------------------------------------------
    // The animation for when the word is completed 
    // ----------------------------------------------------
    public void ShowcaseInternal()
    {
        // The font is loaded immediately but applied only after 0.3 s, when the card is also
        // hidden, while the colour effect below starts at once.
        Font f = Resources.Load("Fonts/GOTHMBOL") as Font;

        Wait.For( 0.3f, delegate()
        {
            LetterMesh.font = f;
            // The mesh renderer's material is replaced with the font's material along with the
            // font itself.
            LetterObj.GetComponent<MeshRenderer>().material = f.material;
            CardObj.SetActive( false );
        }, true );

        GameObject colorEffect = ResourceManager.Create( "ColorChangeEffect" );
        ColorChangeEffect c = colorEffect.GetComponent<ColorChangeEffect>();
        
        // The effect is placed at the letter's current world position; no callback is passed.
        c.Initialize( LetterObj.transform.position, null );
    }

    // ----------------------------------------------------
    // Fades out the card background over the given time
    // ----------------------------------------------------
    public void HideCard( float t )
    {
        mHideCardTime = t;
        mHideCard = true;
    }

    /// <summary>
    /// Called by name through iTween's onComplete, so renaming it would silently stop the hand-off
    /// to the destination letter.
    /// </summary>
    public void EndAction()
    {
        // The destination is treated as a SimpleLetter; it is shown and revealed with zero values,
        // then this tile is deactivated.
        var letter = mDestLetter as SimpleLetter;
        letter.Showcase();
        letter.Reveal( true, 0f, 0f );

        this.gameObject.SetActive( false );
    }

    public void Highlight( bool show )
    {
    }
}
