/*
 * Lays out a text string inside a rectangular frame as scaled letter objects under one container
 * GameObject, then fades, moves or destroys them. Setting Text and Frame prepares the state. The
 * Frame setter creates the container at the frame center. SetType then measures the string with a
 * per-character width table. It either builds one text box for the whole string or one letter
 * object per character, keyed by character index in Letters. RevealQuote and HideQuote drive alpha
 * through tween callbacks, and the hide ends in Terminate, which destroys the letters and the
 * container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A '^' in the text marks a line break for both layout paths. Widths are measured in units of one
/// letter height, so a table value is a character's width-to-height ratio.
/// </summary>
public class TypeSetter
{
    // =========================================================================
    // Properties
    // =========================================================================
    public float LineSpacing
    {
        get
        {
            return mLineSpacing;
        }
        set
        {
            // Held in units of one letter height until PlaceLetters multiplies it by its fit
            // scale; after that it holds the world-space gap.
            mLineSpacing = value;
            ResetType();
        }
    }

    public float Tracking
    {
        get
        {
            return mTracking;
        }
        set
        {
            // Extra space added after every character, in the same units as LineSpacing, and
            // rescaled by PlaceLetters along with it.
            mTracking = value;
            ResetType();
        }
    }

    public GameObject Container
    {
        get
        {
            // Null until Frame is set; the parameterless constructor never creates it.
            return mFrameObject;
        }
    }

    public Dictionary<int, BaseLetter> Letters
    {
        get
        {
            // Keys are character indices into the text. '^' positions get no entry, and the
            // SimpleTextBox style stores its single object at key 0.
            return mLetters;
        }
    }

    public int Length
    {
        get
        {
            return mCharacters.Length;
        }
    }

    // =========================================================================
    // Accessors and Mutators
    // =========================================================================
    public string Text
    {
        get
        {
            return mText;
        }
        set
        {
            // mName, which SetFrame gives to the container, keeps at most the first 15 characters;
            // a 40-character quote gives a 15-character name. Letters already placed are not
            // rebuilt.
            mText = value;
            int length = Mathf.Min(15, mText.Length);
            mName = mText.Substring(0, length);
            mCharacters = mText.ToCharArray();
        }
    }

    public Rect Frame
    {
        get
        {
            return mFrame;
        }
        set
        {
            // Replacing the frame destroys the old container and builds a new one at mFrameCenter,
            // so mFrameCenter must be set before this.
            mFrame = value;
            SetFrame();
        }
    }

    public Vector2 WorldPos
    {
        get
        {
            // Frame.position is an offset from the container, so adding the container's world
            // position gives the frame's world location.
            return Frame.position + (UnityEngine.Vector2)mFrameObject.transform.position;
        }
    }

    /// <summary>
    /// Width of each character relative to a letter height of 1, filled by AssignFontDims; unlisted
    /// characters fall back to DefaultLetterAspect in GetCharWidth.
    /// </summary>
    private Dictionary<char, float> mFontDims = new Dictionary<char, float>();

    public BaseLetter GetLetterAt( int index )
    {
        // Returns null for indices without a letter, such as '^' positions or any index other than
        // 0 in the SimpleTextBox style.
        if( mLetters.ContainsKey( index ) )
        {
            return mLetters[index];
        }
        else
        {
            return null;
        }
    }

    // =========================================================================
    // Constructor and Destructor
    // =========================================================================
    public TypeSetter()
    {
        // Only fills the width table; Text and Frame must still be assigned before SetType can lay
        // anything out.
        Initialize();
    }

    public TypeSetter( string text, Rect frame, Vector3 frameCenter, Color c, float lineSpace = 0.0f, float tracking = 0.0f )
    {
        mColor = c;
        // Order matters: Text supplies mName, and mFrameCenter supplies the position that the
        // Frame setter uses when it builds the container.
        Text = text;
        mFrameCenter = frameCenter;
        Frame = frame;
        LineSpacing = lineSpace;
        Tracking = tracking;
        Initialize();
    }

    // =========================================================================
    // Functions
    // =========================================================================
    public bool Initialize()
    {
        // Always reports success.
        AssignFontDims();
        return true;
    }

    public void Terminate()
    {
        // Destroy the mLetters
        for( int i = 0; i < mCharacters.Length; i++ )
        {
            // Skips indices with no letter, such as '^' positions.
            if( !mLetters.ContainsKey( i ) )
            {
                continue;
            }

            BaseLetter letter = mLetters[i];
            // Each letter goes back through ResourceManager under the tag it carries.
            ResourceManager.Destroy( letter.gameObject, letter.ResourceTag );
        }
        mLetters.Clear();

        // Destroy the main Container Object
        UnityEngine.Object.Destroy( Container );
    }

    public void ResetType()
    {
    }

    /// <summary>
    /// Needs a frame with positive width and height and non-empty text, or it only logs a warning.
    /// Stores the style for PlaceLetters and RevealQuote. Because mLetters.Add throws on an
    /// existing key, a second call on the same object needs the earlier letters cleared first.
    /// </summary>
    public void SetType( bool fixedWidth, TypeSetterStyle style, bool visible )
    {
        // Verify that all conditions are met
        if( mFrame.width <= 0 || mFrame.height <= 0 || mText == null || mText == string.Empty )
        {
            Logger.Log("Type cannot be arranged. Frame and Text are not properly initialized.", Logger.Level.WARN);
            return;
        }

        mLetterStyle = style;
        // SimpleTextBox makes one object for the whole string. Every other style goes to
        // PlaceLetters, which picks the prefab by style.
        if( style == TypeSetterStyle.SimpleTextBox )
        {
            PlaceFullText( visible );
        }
        else
        {
            PlaceLetters( fixedWidth: fixedWidth, visible: visible );
        }
    }

    private void SetFrame()
    {
        // Destroy Frame if it already exists
        if( mFrameObject != null )
        {
            // Destroying the old container also destroys any letters parented to it.
            UnityEngine.Object.Destroy( mFrameObject );
            mFrameObject = null;
        }

        // Create the new Frame Object
        mFrameObject = new GameObject( mName );
        
        // Add to Scene
        SceneManager.Instance.MoveToScene( mFrameObject, "Game" );

        // Set the Wrold Position
        mFrameObject.transform.position = mFrameCenter;
    }

    public void SetSortingOrder( int baseOrder )
    {
        SpriteRenderer[] spriteRenderers = Container.GetComponentsInChildren< SpriteRenderer >();
        MeshRenderer[] meshRenderers = Container.GetComponentsInChildren<MeshRenderer>();

        for( int i = 0; i < spriteRenderers.Length; ++i )
        {
            spriteRenderers[i].sortingOrder = baseOrder;
        }

        // Mesh renderers get one order above the sprites, so they draw over them within the same
        // sorting layer.
        for( int i = 0; i < meshRenderers.Length; ++i )
        {
            meshRenderers[i].sortingOrder = baseOrder + 1;
        }
    }

    public void ResetSortingOrder()
    {
        SetSortingOrder( 650 );
    }

    public void ShowFrame()
    {
        // Draws a quad matching the frame rectangle at the frame offset inside the container. Its
        // sorting order of 800 is above the 650 that ResetSortingOrder gives the text.
        GameObject frame = GameObject.CreatePrimitive( PrimitiveType.Quad );
        frame.name = "Type Setter Frame";
        frame.transform.SetParent( mFrameObject.transform, false );
        frame.transform.localScale = new Vector3( mFrame.width, mFrame.height, 1 );
        frame.transform.localPosition = (UnityEngine.Vector2)mFrame.position;
        frame.GetComponent< MeshRenderer >().material = Resources.Load( "Game/WorldMap/Materials/Edges/Edge0" ) as Material;

        frame.GetComponent< MeshRenderer >().sortingOrder = 800;
    }

    /// <summary>
    /// Chooses line breaks at spaces so the wrapped block approaches the frame's aspect. It writes
    /// '/' into mCharacters at each chosen index and returns that same array, or null when no text
    /// has been set.
    /// </summary>
    private char[] BreakUpPhrase( bool fixedWidth = false )
    {
        // Store the string in an array
        if( mCharacters == null )
        {
            Logger.Log( "There is no phrase to BreakUp.", Logger.Level.ERROR );
            return null;
        }

        Vector2 frameSize = mFrame.size;
        for (int i = 0; i < mCharacters.Length; i++)
        {
            Logger.Log( mCharacters[i].ToString() );
        }

        // Calcualte Useful Values
        float frameAspect = frameSize.x / frameSize.y;
        // With line height 1, n lines of width w satisfy n*w = originWidth and w/n = frameAspect,
        // so n = sqrt(originWidth/frameAspect). For example, originWidth 18 in a 4x2 frame (aspect
        // 2) gives targetHeight 3 and targetWidth 6.
        float originWidth = GetLineWidth (mCharacters, fixedWidth);
        float targetHeight = Mathf.Sqrt (originWidth / frameAspect);
        float targetWidth = originWidth / targetHeight;
        // maxWidth grows to the widest line accepted so far. width2HeightRatio =
        // targetWidth/maxWidth then lowers the weight given to the shortfall at the previous gap.
        float maxWidth = targetWidth;
        float width2HeightRatio = 1.0f;
        

        Logger.Log( "Original Phrase Width: " + originWidth + "\n" + "Container Aspect Ratio: " + frameAspect + "\n" + "Target Height: " + targetHeight + "\n" + "Target Width: " + targetWidth + "\n" + "Target AspectRatio: " + targetWidth / targetHeight );

        // Find Indices for Line Breaking
        List<int> lineBreaks = new List<int>();
        int lastBreakIndex = 0;
        float currentLineWidth = 0;
        float lastLineWidth = 0;
        for (int i = 0; i < mCharacters.Length; i++)
        {
            currentLineWidth += GetCharWidth (mCharacters [i], fixedWidth);

            // Decisions happen only at spaces and at the final character, and the width already
            // includes the space itself.
            if (mCharacters [i] == ' ' || i == mCharacters.Length - 1) 
            {   // Found a Break
                Logger.Log("space at " + i);
                if (currentLineWidth > targetWidth)
                {
                    Logger.Log( "Width at this Gap: " + currentLineWidth + "\n Width at Last Gap: " + lastLineWidth + "\n Target: " + targetWidth + "\n Max: " + maxWidth + "\n -- Take the Lesser of... --\n This Gap Value: " + (currentLineWidth-targetWidth) + "\n Last Gap Value: " + (targetWidth-lastLineWidth)*width2HeightRatio);
                    // Break here if the line still fits within maxWidth, or if the overshoot is
                    // smaller than the weighted shortfall at the previous gap. Example: target 6,
                    // last gap at 5, this gap at 6.8, ratio 1. The overshoot 0.8 is less than the
                    // shortfall 1, so the break goes here, maxWidth becomes 6.8 and the ratio
                    // about 0.88.
                    if( currentLineWidth <= maxWidth || (currentLineWidth-targetWidth) < (targetWidth-lastLineWidth)*width2HeightRatio  )
                    {
                        Logger.Log( "Break at this Gap" );
                        maxWidth = currentLineWidth;
                        width2HeightRatio = targetWidth / maxWidth;
                        
                        // The final character never gets a break, since nothing follows it.
                        if( i != mCharacters.Length-1 )
                        {
                            lineBreaks.Add( i );
                            currentLineWidth = 0;
                        }
                    }
                    else if( lastBreakIndex != 0 )
                    {
                        // Breaking at the previous gap carries over only the width measured after
                        // that space.
                        Logger.Log( "Break at the Last Gap" );
                        lineBreaks.Add( lastBreakIndex );
                        currentLineWidth -= lastLineWidth;
                    }
                    else
                    {
                        // When the previous gap is at index 0, or there is none, it counts as the
                        // beginning, so the break is taken here.
                        Logger.Log( "Break at this Gap because the Last gap is The Begining" );
                        lineBreaks.Add( i );
                        currentLineWidth = 0;
                    }
                }

                // Every gap, broken or not, becomes the reference for the next decision.
                lastBreakIndex = i;
                lastLineWidth = currentLineWidth;
            }
        }
        string linebreaksString = "Line Breaks at  indices: ";
        for( int i = 0; i < lineBreaks.Count; i++ )
        {
            linebreaksString += lineBreaks[i].ToString () + ", ";
        }
        Logger.Log( linebreaksString );

        // Add Line Breaks
        for( int i = 0; i < lineBreaks.Count; i++ )
        {
            //insert line break
            mCharacters[lineBreaks[i]] = '/';
        }

        // Return the Phrase broken up into lines
        string p = "Phrase: ";
        for( int i = 0; i < mCharacters.Length; i++ )
        {
            p += mCharacters[i];
        }
        Logger.Log( p );
        // mCharacters is changed in place, so after this call it no longer matches Text.
        return mCharacters;
    }

    /// <summary>
    /// Builds one SimpleLetter holding the whole text with '^' turned into newlines. It is scaled
    /// uniformly so the block fits the frame's limiting side.
    /// </summary>
    void PlaceFullText(bool visible)
    {
        var st = new System.Text.StringBuilder(Text);

        // Find the number of Lines (Same as number of newline chars)
        float fLines = 1;
        for (int i = 0; i < st.Length; i++)
        {
            if (st[i] == '^')
                fLines++;
        }

        // convert to newlines
        st.Replace("^", "\n");

        // Find the width and Height of phrase (uses just lines, no tracking)
        float phraseHeight = fLines + (fLines - 1) * LineSpacing;
        // Widest line using proportional widths plus Tracking, with each line taken as height 1
        // before scaling.
        float phraseWidth = GetPhraseWidth(false);
        // Height to width (assuming each line is  height 1 and width 1)
        float heightToWidthRatio = phraseHeight / phraseWidth;
        float frameHeightToWidth = mFrame.size.y / mFrame.size.x;

        // scale (only height will be used)
        float scale = 1;
        // Example: 2 lines with LineSpacing 0.5 give height 2.5. With width 10 the ratio is 0.25,
        // below a 4x2 frame's 0.5, so width limits and scale = 4/10 = 0.4.
        if (heightToWidthRatio > frameHeightToWidth)
        {
            scale = mFrame.size.y / phraseHeight;
        }
        else
        {
            scale = mFrame.size.x / phraseWidth;
        }

        // The position is world-space: the frame offset plus mFrameCenter, where SetFrame placed
        // the container. Only scale.y reaches SetSize.
        var simpleLetter = CreateSimpleTextBox(mFrame.position + new Vector2(mFrameCenter.x,mFrameCenter.y), new Vector2(scale,scale),st.ToString());
        // Key 0 is also where HideQuote reads its starting alpha.
        mLetters.Add(0,simpleLetter);
        simpleLetter.SetActive(visible);
    }

    /// <summary>
    /// Measures each line, fits the block into the frame with one uniform scale, then creates a
    /// letter object for each non-'^' character, centering the lines both ways inside the frame.
    /// </summary>
    void PlaceLetters( bool fixedWidth = false, bool visible = true )
    {
        // cAlulcate aspect of each letter
        Vector2 frameSize = mFrame.size;
        // World center of the frame: container position plus frame offset, with depth taken from
        // mFrameCenter.
        Vector3 frameCenter = new Vector3(mFrameObject.transform.position.x + mFrame.position.x, mFrameObject.transform.position.y + mFrame.position.y, mFrameCenter.z);

        // Find the width Height of phrase
        float phraseWidth = 0;
        float phraseHeight = 0;
        int phraseLines = 1;
        List<float> lineWidths = new List<float>();

        for( int i = 0; i < mCharacters.Length; i++ )
        {
            // phraseHeight holds the running width of the current line, adding char width plus
            // Tracking per character. A '^' is added and then removed, so it takes no width.
            phraseHeight += GetCharWidth( mCharacters[i], fixedWidth ) + Tracking;

            if( mCharacters[i] == '^' ) // Go to the next Line
            {
                phraseHeight -= GetCharWidth( mCharacters[i], fixedWidth ) + Tracking;
                ++phraseLines;
                lineWidths.Add( phraseHeight );
                if( phraseHeight > phraseWidth )
                {
                    phraseWidth = phraseHeight;
                }
                phraseHeight = 0;
            }

            // The last line is recorded at the final character, so a text ending in '^' records an
            // extra empty line.
            if( i == mCharacters.Length-1 )
            {
                lineWidths.Add( phraseHeight );
                if( phraseHeight > phraseWidth )
                {
                    phraseWidth = phraseHeight;
                }
            }
        }

        // The phrase height is its line count plus the gaps between lines, all in letter-height
        // units.
        float phraseAspectRatio = phraseWidth / (phraseLines + (phraseLines-1)*LineSpacing);
        float frameAspectRatio = frameSize.x / frameSize.y;

        Logger.Log("Phrase Width: " + phraseWidth.ToString("F2") + "\n" +
                 "Phrase Height: " + (phraseLines + (phraseLines - 1) * LineSpacing).ToString("F2") + "\n" + "Phrase Aspect: " + phraseAspectRatio.ToString("F2") + "\n" +
                 "Frame Width: " + frameSize.x.ToString("F2") + "\n" + "Frame Height: " + frameSize.y.ToString("F2") + "\n" + "Frame Center: " + frameCenter.ToString("F2") + "\n" +
                 "Frame Aspect: " + frameAspectRatio.ToString("F2"));

        Vector2 phraseSize = new Vector2(phraseWidth, (phraseLines + (phraseLines - 1) * LineSpacing));

        // Scale factor
        float scale = 0;

        // scale letter size to phrase size
        if (phraseAspectRatio > frameAspectRatio)
        {
            // The phrase is relatively wider than the frame, so width limits the scale; otherwise
            // height does.
            scale = frameSize.x / phraseWidth; // apply scaling to font (lineSpacing and tracking) so that relative positions of text intact
            phraseSize *= scale;
            Logger.Log("Constrain Width - Scale: " + scale + " New Size: " + phraseSize);
        }
        else
        {
            scale = frameSize.y / (phraseLines + (phraseLines - 1) * LineSpacing);
            phraseSize *= scale;
        }

        // These property writes persist, so laying out again starts from the already scaled
        // spacing and tracking.
        LineSpacing *= scale;
        Tracking *= scale;
        // This equals scale itself. For example, 2 lines, LineSpacing 0.5 and scale 0.4 give
        // phraseSize.y 1.0, LineSpacing 0.2 and letterHeight (1.0 - 0.2) / 2 = 0.4.
        float letterHeight = (phraseSize.y - (phraseLines - 1) * LineSpacing) / phraseLines;

        Logger.Log("Letter Height: " + letterHeight.ToString("F2") + "\n" + "Phrase Lines: " + phraseLines + "\n" +
                 "Phrase Width: " + phraseSize.x.ToString("F2") + "\n" + "Phrase Height: " + phraseSize.y.ToString("F2"));

        // Place the Letters
        int line = 0;
        float totalWidth = 0;
        // Half the unused frame height, which centers the block vertically.
        float startHeight = (frameSize.y - phraseSize.y) * 0.5f;
        for (int i = 0; i < mCharacters.Length; i++ ) 
        {
            if( mCharacters[i] == '^' )
            {
                ++line;
                totalWidth = 0;
            }
            else
            {
                float startWidth = 0;
                // Centers each line horizontally by its own scaled width.
                if (lineWidths.Count > line)
                    startWidth = (frameSize.x - lineWidths[line] * scale) * 0.5f;
                float actualCharWidth = letterHeight * GetCharWidth(mCharacters[i], fixedWidth);
                // totalWidth advances by Tracking plus half the character to reach its center,
                // then by the other half after placement, so characters sit Tracking apart.
                totalWidth += Tracking + actualCharWidth * 0.5f;
                float posX = frameCenter.x - frameSize.x * 0.5f + totalWidth + startWidth;
                // The top edge minus half a letter gives the first line's center. Each later line
                // drops by letterHeight plus the scaled LineSpacing, and startHeight applies the
                // vertical centering.
                float posY = frameCenter.y + frameSize.y * 0.5f - letterHeight * 0.5f - line * letterHeight - line * LineSpacing - startHeight;
                float posZ = frameCenter.z;
                Vector3 position = new Vector3(posX, posY, posZ);

                // Create the Letter at the calculated position
                if (mLetterStyle == TypeSetterStyle.LetterTile)
                {
                    // Tiles get the full width-and-height size and a white tint; simple letters
                    // get only the height and take mColor.
                    var letterTile = CreateLetterTile(position, new Vector2(actualCharWidth, letterHeight), mCharacters[i],i);
                    letterTile.SetActive(visible);
                    letterTile.SetColor(new Color(1, 1, 1, 1));
                    mLetters.Add(i, letterTile);
                }
                else
                {
                    var simpleLetter = CreateSimpleLetter(position, new Vector2(actualCharWidth, letterHeight), mCharacters[i],i);
                    simpleLetter.SetActive(visible);
                    mLetters.Add(i, simpleLetter);
                }

                totalWidth += actualCharWidth * 0.5f;
            }
        }
    }

    /// <summary>
    /// Instantiates the SimpleLetter resource under the container. The world position is set after
    /// parenting, so the container's offset is not added again.
    /// </summary>
    SimpleLetter CreateSimpleLetter(Vector3 pos, Vector2 scale, char letter,int index)
    {
        // Create
        GameObject letterObject = ResourceManager.Create("SimpleLetter");
        letterObject.transform.SetParent(mFrameObject.transform, false);
        letterObject.transform.position = pos;

        // Initialize
        SimpleLetter letterScript   = letterObject.GetComponent<SimpleLetter>();
        letterScript.Initialize();
        letterScript.SetSize(scale.y);
        letterScript.SetLetter(letter.ToString());
        letterScript.SetColor(mColor);

        return letterScript;
    }


    /// <summary>
    /// Tags the tile "LetterTile" so Terminate can hand it back to ResourceManager under that tag,
    /// and stores its character index.
    /// </summary>
    LetterTile CreateLetterTile(Vector3 pos, Vector2 scale, char letter, int index) {
        // Create
        GameObject letterTile = ResourceManager.Create("LetterTile");
        letterTile.transform.SetParent(mFrameObject.transform, false);
        letterTile.name = "Letter_" + letter.ToString();
        letterTile.transform.position = pos;

        // Initialize
        LetterTile tileScript = letterTile.GetComponent<LetterTile>();
        tileScript.SetSize(scale);
        tileScript.Index = index;
        tileScript.ResourceTag = "LetterTile";
        tileScript.SetLetter(letter.ToString());

        return tileScript;
    }

    /// <summary>
    /// Same setup as CreateSimpleLetter, but the letter text is the whole multi-line string.
    /// </summary>
    SimpleLetter CreateSimpleTextBox(Vector3 pos, Vector2 scale, string text)
    {
        // Create
        GameObject simpleText = ResourceManager.Create("SimpleLetter");
        simpleText.transform.SetParent(mFrameObject.transform, false);
        simpleText.transform.position = pos;

        // Initialize
        SimpleLetter simpleTextScript = simpleText.GetComponent<SimpleLetter>();
        simpleTextScript.Initialize();
        simpleTextScript.SetSize(scale.y);
        simpleTextScript.SetLetter(text);
        simpleTextScript.SetColor(mColor);

        return simpleTextScript;
    }
    // =========================================================================
    float GetPhraseWidth( bool fixedWidth )
    {
        // Separate the string into lines
        string[] lines	= mText.Split (new char[]{'^'});

        // Find the largest line
        float width = 0;
        // Width of the widest '^'-separated line of mText; text without '^' is one line, and empty
        // text gives 0.
        for (int i=0; i<lines.Length; i++) 
        {
            char[] chars = lines[i].ToCharArray();
            float w = GetLineWidth(chars, fixedWidth);
            if (w > width) 
            {
                width = w;
            }
        }

        return width;
    }

    /// <summary>
    /// Adds Tracking after every character, the last included: "Hi" with Tracking 0.1 gives 0.77 +
    /// 0.18 + 0.2 = 1.15.
    /// </summary>
    float GetLineWidth( char[] s, bool fixedWidth )
    {
        float width = 0.0f;

        for( int i = 0; i < s.Length; i++ )
        {
            width += GetCharWidth( s[i], fixedWidth ) + Tracking;
        }

        return width;
    }

    /// <summary>
    /// With fixedWidth every character gets DefaultLetterAspect. Otherwise a character missing from
    /// the table, '^' included, logs a warning and uses the same default.
    /// </summary>
    float GetCharWidth( char c, bool fixedWidth )
    {
        if( fixedWidth )
        {
            return DefaultLetterAspect;
        }
        else
        {
            if( mFontDims.ContainsKey( c ) )
            {
                return mFontDims[c];
            }
            else
            {
                Logger.Log( "Character " + c.ToString () + " is not Found!", Logger.Level.WARN );
                return DefaultLetterAspect;
            }
        }
    }

    // =======================================================
    // Reveal and Hide Functions for Quotes
    // =======================================================
    public void RevealQuote( float delay, float time )
    {
        // Initialize the Alpha of all the letters to zero
        for( int i = 0; i < mCharacters.Length; i++ )
        {
            // Every letter starts active, fully transparent white and not Visible, so UpdateReveal
            // fades them all.
            if (!mLetters.ContainsKey(i))
            {
                continue;
            }

            mLetters[i].SetActive(true);
            mLetters[i].SetColor(new Color(1, 1, 1, 0));
            mLetters[i].Visible = false;
        }
        // A reveal always fades up from zero.
        mLastAlpha = 0;

        // Create the Sequence
        TweenSequence seq = Tween.CreateSequence( "ShowLetters: " + mLetterStyle, Container, FinishReveal, 0 );
        // UpdateReveal runs for time seconds after delay with a linear ease, and FinishReveal runs
        // when the sequence ends.
        seq.AddClip(Tween.OnUpdate( UpdateReveal, time, EaseType.Linear, delay ) );

        // Play the Animation
        seq.Play();
    }

    public void UpdateReveal(float val)
    {
        // val is the lerp fraction, clamped to 0..1 by Mathf.Lerp; letters already Visible are
        // left unchanged.
        float alpha = Mathf.Lerp (mLastAlpha, 1, val);
        Color newAlpha = new Color( 1, 1, 1, alpha );
        for( int i = 0; i < mCharacters.Length; i++ )
        {
            if (!mLetters.ContainsKey(i))
            {
                continue;
            }
            if( mLetters[i].Visible )
            {
                continue;
            }

            mLetters[i].SetColor( newAlpha );
        }
    }

    public void FinishReveal()
    {
        Logger.Log( "RevealComplete" );
        for( int i = 0; i < mCharacters.Length; i++ )
        {
            if (!mLetters.ContainsKey(i))
            {
                continue;
            }
            // Once marked Visible, letters are skipped by UpdateReveal and faded by UpdateHide.
            mLetters[i].Visible = true;
        }
    }

    /// <summary>
    /// The starting alpha comes from the letter at key 0. The Dictionary indexer throws when there
    /// is none, for example when the text begins with '^' or nothing was placed.
    /// </summary>
    public void HideQuote( float delay, float time, bool destroy = false )
    {
        // Set the Value of Alpha to Zero
        mLastAlpha = mLetters[0].LetterMesh.color.a;

        // Create the Sequence
        TweenSequence seq = Tween.CreateSequence( "HideLetters", Container, FinishHide, 0 );
        seq.AddClip( Tween.OnUpdate( UpdateHide, time, EaseType.Linear, delay ) );

        // Play the Animation
        seq.Play();
    }

    public void UpdateHide(float val)
    {
        // Fades from the captured alpha to 0, changing only Visible letters.
        float alpha = Mathf.Lerp (mLastAlpha, 0, val);
        Color newAlpha = new Color( 1, 1, 1, alpha );
        for( int i = 0; i < mCharacters.Length; i++ )
        {
            if (!mLetters.ContainsKey(i))
            {
                continue;
            }
            if( !mLetters[i].Visible )
            {
                continue;
            }

            mLetters[i].SetColor( newAlpha );
        }
    }

    public void FinishHide()
    {
        Logger.Log( "RevealComplete" );
        for( int i = 0; i < mCharacters.Length; i++ )
        {
            if ( !mLetters.ContainsKey(i) )
            {
                continue;
            }

            mLetters[i].Visible = false;
        }

        // Hiding ends by destroying every letter and the container, so this object needs a new
        // Frame and SetType before it can show text again.
        Terminate();
    }

    public void MoveQuote( Vector3 moveBy, float time, EaseType easeType = EaseType.EaseInOutQuad, float delay = 0 )
    {
        // Moves the container, and every letter with it, by moveBy from its local position at call
        // time, with no completion callback.
        Vector3 endPosition = Container.transform.localPosition + moveBy;
        Tween.CreateSequence( "MoveQuote", Container, null, delay ).AddClip( Tween.MoveTo( endPosition, time, easeType ) ).Play();
    }

    // =========================================================================
    // Data
    // =========================================================================
    private Rect mFrame;
    private string mText;
    private char[] mCharacters;
    private GameObject mFrameObject;

    /// <summary>
    /// Width for characters missing from mFontDims and for fixed-width layout.
    /// </summary>
    private float DefaultLetterAspect = 1.0f;
    private string mName = "Type Setter";
    private float mLineSpacing = 0;
    private float mTracking	= 0;
    private TypeSetterStyle mLetterStyle;
    /// <summary>
    /// World position that SetFrame gives the container.
    /// </summary>
    private Vector3 mFrameCenter = new Vector3();
    private Dictionary<int, BaseLetter> mLetters = new Dictionary< int, BaseLetter >();
    private Color mColor;
    private bool mDestroyOnHide = false;
    private int mShowHideCount = 0;
    /// <summary>
    /// Alpha a fade starts from: 0 for reveals, the key-0 letter's alpha for hides.
    /// </summary>
    private float mLastAlpha = 0;

    // =========================================================================
    private void AssignFontDims()
    {
        // Rebuilt from scratch on each call. It covers A-Z, a-z, space and a few punctuation
        // marks, so digits and other symbols use DefaultLetterAspect.
        mFontDims.Clear();

        mFontDims	[ 'A' ]		= 0.95f;
        mFontDims	[ 'B' ]		= 0.67f;
        mFontDims	[ 'C' ]		= 0.88f;
        mFontDims	[ 'D' ]		= 0.88f;
        mFontDims	[ 'E' ]		= 0.63f;
        mFontDims	[ 'F' ]		= 0.6f;
        mFontDims	[ 'G' ]		= 0.9f;
        mFontDims	[ 'H' ]		= 0.77f;
        mFontDims	[ 'I' ]		= 0.18f;
        mFontDims	[ 'J' ]		= 0.6f;
        mFontDims	[ 'K' ]		= 0.75f;
        mFontDims	[ 'L' ]		= 0.55f;
        mFontDims	[ 'M' ]		= 1.0f;
        mFontDims	[ 'N' ]		= 0.82f;
        mFontDims	[ 'O' ]		= 1.05f;
        mFontDims	[ 'P' ]		= 0.62f;
        mFontDims	[ 'Q' ]		= 1.08f;
        mFontDims	[ 'R' ]		= 0.66f;
        mFontDims	[ 'S' ]		= 0.64f;
        mFontDims	[ 'T' ]		= 0.77f;
        mFontDims	[ 'U' ]		= 0.73f;
        mFontDims	[ 'V' ]		= 0.88f;
        mFontDims	[ 'W' ]		= 1.3f;
        mFontDims	[ 'X' ]		= 0.85f;
        mFontDims	[ 'Y' ]		= 0.85f;
        mFontDims	[ 'Z' ]		= 0.72f;

        mFontDims   [ 'a' ]     = 0.58f;
        mFontDims   [ 'b' ]     = 0.7f;
        mFontDims   [ 'c' ]     = 0.6f;
        mFontDims   [ 'd' ]     = 0.7f;
        mFontDims   [ 'e' ]     = 0.65f;
        mFontDims   [ 'f' ]     = 0.41f;
        mFontDims   [ 'g' ]     = 0.7f;
        mFontDims   [ 'h' ]     = 0.57f;
        mFontDims   [ 'i' ]     = 0.18f;
        mFontDims   [ 'j' ]     = 0.3f;
        mFontDims   [ 'k' ]     = 0.57f;
        mFontDims   [ 'l' ]     = 0.16f;
        mFontDims   [ 'm' ]     = 1f;
        mFontDims   [ 'n' ]     = 0.55f;
        mFontDims   [ 'o' ]     = 0.72f;
        mFontDims   [ 'p' ]     = 0.7f;
        mFontDims   [ 'q' ]     = 0.7f;
        mFontDims   [ 'r' ]     = 0.45f;
        mFontDims   [ 's' ]     = 0.52f;
        mFontDims   [ 't' ]     = 0.46f;
        mFontDims   [ 'u' ]     = 0.55f;
        mFontDims   [ 'v' ]     = 0.66f;
        mFontDims   [ 'w' ]     = 1f;
        mFontDims   [ 'x' ]     = 0.66f;
        mFontDims   [ 'y' ]     = 0.62f;
        mFontDims   [ 'z' ]     = 0.5f;

        mFontDims   [ ',' ]     = 0.2f;
        mFontDims   [ '\'' ]     = 0.3f;
        mFontDims   [ '.' ]     = 0.2f;
        mFontDims   [ ' ' ]     = 0.5f;
        mFontDims   [ '/' ]     = 0.5f;
        mFontDims   [ '-' ]     = 0.5f;
        mFontDims   [ ':' ]     = 0.5f;
    }
}
