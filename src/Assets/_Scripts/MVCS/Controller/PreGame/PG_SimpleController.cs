/*
 * Loops a small animated demo with two sets of three tiles that take turns on screen. Play fills
 * the caches once through SetData and then starts FadeToSet1. Each fade step re-randomizes the
 * incoming set, fades the other set out, then fades the incoming set in. The tween for the fade-in
 * is given the opposite fade method as its callback, so the two methods keep calling each other
 * until Kill stops the current tween. SetSprites makes sure the incoming set's letter tile and
 * color both differ from those of the outgoing set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PG_SimpleController : DialogController
{
    /// <summary>
    /// Index 0 is the arrow for set 0 and index 1 is the arrow for set 1.
    /// </summary>
    public List<Image> ArrowSets;
    /// <summary>
    /// Each tile list needs at least three entries, because letter indices run from 0 to 2. The
    /// matching text list must be at least as long as its tile list.
    /// </summary>
    public List<Image> TileSet0;
    public List<Image> TileSet1;
    public List<Text> TextSet0;
    public List<Text> TextSet1;

    private List<List<Image>> mTileSets = new List<List<Image>>();
    private List<List<Text>> mTextSets = new List<List<Text>>();
    /// <summary>
    /// Holds the candidate letter-tile indices {0,1,2}. GetRandomIndex takes one out and puts it
    /// back, so the pool keeps its contents.
    /// </summary>
    private List<int> mLetterPositions = new List<int>();
    /// <summary>
    /// The current letter-tile index for each set.
    /// </summary>
    private List<int> mLetterIndex = new List<int>();
    private List<LetterType> mLetters = new List<LetterType>();
    /// <summary>
    /// Holds the six candidate colors. GetRandomColor temporarily removes the previous color from
    /// this pool.
    /// </summary>
    private List<GameTileType> mColors = new List<GameTileType>();
    /// <summary>
    /// The current color for each set.
    /// </summary>
    private List<GameTileType> mSetColors = new List<GameTileType>();
    private List<List<RectTransform>> mTilePositions = new List<List<RectTransform>>();
    private List<List<RectTransform>> mTextPositions = new List<List<RectTransform>>();
    private List<RectTransform> mArrowPositions = new List<RectTransform>();

    /// <summary>
    /// Seconds each sequence waits before its fade starts.
    /// </summary>
    private float mDelay = 1.5f;

    /// <summary>
    /// Makes Play run SetData only once. SetData appends to the position lists without clearing
    /// them.
    /// </summary>
    private bool mInitialized;

    /// <summary>
    /// Holds the most recently created tween, so Kill can stop whichever cycle is running.
    /// </summary>
    private TweenComp mCurrentComp;

    public void Play(PreGameController parent)
    {
        if(!mInitialized)
        {
            SetData(parent);
        }
        FadeToSet1();
    }

    public void Kill()
    {
        if(mCurrentComp != null)
        {
            // Stops only the current tween. Before the first Play this is null and nothing
            // happens.
            mCurrentComp.Stop();
        }
    }

    public void SetData(PreGameController parent)
    {
        mTileSets.Clear();
        mTileSets.Add(TileSet0);
        mTileSets.Add(TileSet1);

        mTextSets.Clear();
        mTextSets.Add(TextSet0);
        mTextSets.Add(TextSet1);

        for(int i = 0; i < mTileSets.Count; i++)
        {
            mTilePositions.Add(new List<RectTransform>());
            mTextPositions.Add(new List<RectTransform>());
            for(int j = 0; j < mTileSets[i].Count; j++)
            {
                mTilePositions[i].Add(mTileSets[i][j].GetComponent<RectTransform>());
                // Tile and text transforms are cached at the same index, so a text moves with its
                // tile.
                mTextPositions[i].Add(mTextSets[i][j].GetComponent<RectTransform>());
            }
        }

        for(int i = 0; i < ArrowSets.Count; i++)
        {
            mArrowPositions.Add(ArrowSets[i].GetComponent<RectTransform>());
        }

        mColors.Clear();
        mColors.Add(GameTileType.Blue);
        mColors.Add(GameTileType.Yellow);
        mColors.Add(GameTileType.Red);
        mColors.Add(GameTileType.Green);
        mColors.Add(GameTileType.Purple);
        mColors.Add(GameTileType.Pink);

        mSetColors.Clear();
        // Both sets start blue and red. The first SetSprites(1) therefore picks any of the five
        // colors other than blue.
        mSetColors.Add(GameTileType.Blue);
        mSetColors.Add(GameTileType.Red);

        mLetterPositions.Clear();
        for(int j = 0; j < 3; j++)
        {
            mLetterPositions.Add(j);
        }

        mLetterIndex.Clear();
        // Both sets start with letter index 0, so set 1's first letter lands on tile 1 or tile 2.
        mLetterIndex.Add(0);
        mLetterIndex.Add(0);

        LetterType[] values = Utils.GetEnumArray<LetterType>();
        for(int i = 0; i < values.Length; i++)
        {
            // Leaves only the letter values, so punctuation, None, Dash and Wild never appear on a
            // tile.
            if(values[i] != LetterType.Apostrophe && values[i] != LetterType.Comma && values[i] != LetterType.Period && values[i] != LetterType.None && values[i] != LetterType.Dash && values[i] != LetterType.Wild)
            {
                mLetters.Add(values[i]);
            }

        }

        // Gives set 0 a starting layout with a raised middle tile. Set 0 is not passed through
        // SetTilePositions before its first fade-out.
        mTilePositions[0][1].anchoredPosition = new Vector2(0, 75);

        mInitialized = true;
    }

    public void FadeToSet1()
    {
        // Set 1 is randomized first. After mDelay, set 0 fades out over 0.5 s. After mDelay + 0.2,
        // set 1 fades in over 0.5 s, and this second sequence calls FadeToSet0 to start the next
        // cycle.
        SetSprites(1);
        mCurrentComp = Tween.CreateComp("Set0");
        mCurrentComp.AddSequence(gameObject, null, mDelay).AddClip(Tween.OnUpdate(FadeOutSet0, .5f, EaseType.Linear, 0));
        mCurrentComp.AddSequence(gameObject, FadeToSet0, mDelay + 0.2f).AddClip(Tween.OnUpdate(FadeInSet1, .5f, EaseType.Linear, 0));
        mCurrentComp.Play();
    }

    public void FadeToSet0()
    {
        // Mirrors FadeToSet1 with the two sets swapped, and hands control back to FadeToSet1.
        SetSprites(0);
        mCurrentComp = Tween.CreateComp("Set0");
        mCurrentComp.AddSequence(gameObject, null, mDelay).AddClip(Tween.OnUpdate(FadeOutSet1, .5f, EaseType.Linear, 0));
        mCurrentComp.AddSequence(gameObject, FadeToSet1, mDelay + 0.2f).AddClip(Tween.OnUpdate(FadeInSet0, .5f, EaseType.Linear, 0));
        mCurrentComp.Play();
    }

    GameTileType GetRandomColor(GameTileType prevColor)
    {
        // Excluding the previous color means the result never equals it. For example, with
        // prevColor Blue, Range(0,5) picks among Yellow, Red, Green, Purple and Pink. Blue is then
        // re-added at the end, so the pool is always back to six colors.
        mColors.Remove(prevColor);
        int randomIndex = UnityEngine.Random.Range(0, mColors.Count);

        GameTileType color = mColors[randomIndex];
        mColors.Add(prevColor);
        return color;
    }

    int GetRandomIndex(int prevIndex)
    {
        // Works the same way as GetRandomColor. With prevIndex 0 the result is 1 or 2, and the
        // pool is restored to {0,1,2}.
        mLetterPositions.Remove(prevIndex);
        int randomIndex = UnityEngine.Random.Range(0, mLetterPositions.Count);

        int pos = mLetterPositions[randomIndex];
        mLetterPositions.Add(prevIndex);
        return pos;
    }

    public LetterType GetRandomLetter()
    {
        // The integer Range excludes its upper bound, so every filtered letter can be picked.
        int randomIndex = UnityEngine.Random.Range(0, mLetters.Count);

        return mLetters[randomIndex];
    }

    public void SetSprites(int setNumber)
    {
        int otherSetNumber = setNumber == 0 ? 1 : 0;

        // The letter index and color are chosen against the other set's values, so two consecutive
        // sets never share a letter position or a color.
        mLetterIndex[setNumber] = GetRandomIndex(mLetterIndex[otherSetNumber]);
        mSetColors[setNumber] = GetRandomColor(mSetColors[otherSetNumber]);
        for(int i = 0; i < mTileSets[setNumber].Count; i++)
        {
            if(i == mLetterIndex[setNumber])
            {
                continue;
            }
            // Non-letter tiles use the color's enum name plus the normal-tile suffix. The letter
            // tile below uses the color name plus "_Letter".
            mTileSets[setNumber][i].sprite = ResourceManager.GetSprite(mSetColors[setNumber] + Globals.NormalTileSuffix);
        }

        mTileSets[setNumber][mLetterIndex[setNumber]].sprite = ResourceManager.GetSprite(mSetColors[setNumber] + "_Letter");

        // The enum name itself is the text shown on the letter tile.
        string letter = GetRandomLetter().ToString();
        mTextSets[setNumber][mLetterIndex[setNumber]].text = letter;

        SetTilePositions(setNumber);
    }

    public void SetTilePositions(int setNumber)
    {
        // Range(0,6) yields 0 to 5. Cases 0 to 2 raise tile 0, 1 or 2 by 75 and put an arrow
        // rotated 90 at x -75, 0 or 75 under that tile. Cases 3 to 5 raise two tiles and put an
        // arrow rotated 270 at y 75 above the tile left low. Text transforms always copy the tile
        // offsets.
        switch(UnityEngine.Random.Range(0,6))
        {
            case 0:
                mTilePositions[setNumber][0].anchoredPosition = new Vector2(0, 75);
                mTilePositions[setNumber][1].anchoredPosition = new Vector2(0, 0);
                mTilePositions[setNumber][2].anchoredPosition = new Vector2(0, 0);
                mTextPositions[setNumber][0].anchoredPosition = new Vector2(0, 75);
                mTextPositions[setNumber][1].anchoredPosition = new Vector2(0, 0);
                mTextPositions[setNumber][2].anchoredPosition = new Vector2(0, 0);

                mArrowPositions[setNumber].anchoredPosition = new Vector2(-75, 0);
                mArrowPositions[setNumber].eulerAngles = new Vector3(0, 0, 90);
                break;
            case 1:
                mTilePositions[setNumber][0].anchoredPosition = new Vector2(0, 0);
                mTilePositions[setNumber][1].anchoredPosition = new Vector2(0, 75);
                mTilePositions[setNumber][2].anchoredPosition = new Vector2(0, 0);
                mTextPositions[setNumber][0].anchoredPosition = new Vector2(0, 0);
                mTextPositions[setNumber][1].anchoredPosition = new Vector2(0, 75);
                mTextPositions[setNumber][2].anchoredPosition = new Vector2(0, 0);

                mArrowPositions[setNumber].anchoredPosition = new Vector2(0, 0);
                mArrowPositions[setNumber].eulerAngles = new Vector3(0, 0, 90);
                break;
            case 2:
                mTilePositions[setNumber][0].anchoredPosition = new Vector2(0, 0);
                mTilePositions[setNumber][1].anchoredPosition = new Vector2(0, 0);
                mTilePositions[setNumber][2].anchoredPosition = new Vector2(0, 75);
                mTextPositions[setNumber][0].anchoredPosition = new Vector2(0, 0);
                mTextPositions[setNumber][1].anchoredPosition = new Vector2(0, 0);
                mTextPositions[setNumber][2].anchoredPosition = new Vector2(0, 75);

                mArrowPositions[setNumber].anchoredPosition = new Vector2(75, 0);
                mArrowPositions[setNumber].eulerAngles = new Vector3(0, 0, 90);
                break;
            case 3:
                mTilePositions[setNumber][0].anchoredPosition = new Vector2(0, 0);
                mTilePositions[setNumber][1].anchoredPosition = new Vector2(0, 75);
                mTilePositions[setNumber][2].anchoredPosition = new Vector2(0, 75);
                mTextPositions[setNumber][0].anchoredPosition = new Vector2(0, 0);
                mTextPositions[setNumber][1].anchoredPosition = new Vector2(0, 75);
                mTextPositions[setNumber][2].anchoredPosition = new Vector2(0,75);

                mArrowPositions[setNumber].anchoredPosition = new Vector2(-75, 75);
                mArrowPositions[setNumber].eulerAngles = new Vector3(0, 0, 270);
                break;
            case 4:
                mTilePositions[setNumber][0].anchoredPosition = new Vector2(0, 75);
                mTilePositions[setNumber][1].anchoredPosition = new Vector2(0, 0);
                mTilePositions[setNumber][2].anchoredPosition = new Vector2(0, 75);
                mTextPositions[setNumber][0].anchoredPosition = new Vector2(0, 75);
                mTextPositions[setNumber][1].anchoredPosition = new Vector2(0, 0);
                mTextPositions[setNumber][2].anchoredPosition = new Vector2(0, 75);

                mArrowPositions[setNumber].anchoredPosition = new Vector2(0, 75);
                mArrowPositions[setNumber].eulerAngles = new Vector3(0, 0, 270);
                break;
            case 5:
                mTilePositions[setNumber][0].anchoredPosition = new Vector2(0, 75);
                mTilePositions[setNumber][1].anchoredPosition = new Vector2(0, 75);
                mTilePositions[setNumber][2].anchoredPosition = new Vector2(0, 0);
                mTextPositions[setNumber][0].anchoredPosition = new Vector2(0, 75);
                mTextPositions[setNumber][1].anchoredPosition = new Vector2(0, 75);
                mTextPositions[setNumber][2].anchoredPosition = new Vector2(0, 0);
                
                mArrowPositions[setNumber].anchoredPosition = new Vector2(75, 75);
                mArrowPositions[setNumber].eulerAngles = new Vector3(0, 0, 270);
                break;
        }


    }

    public void FadeInSet0(float f)
    {
        // f is the tween's progress from 0 to 1, used directly as alpha. Tiles and the arrow keep
        // a white tint, while the letter text takes its color from the set's tile color.
        Color newColor = new Color(1, 1, 1, f);
        Color letterColor = Utils.GetTextColorForColorLetter(mSetColors[0]);
        Color newTextColor = new Color(letterColor.r, letterColor.g, letterColor.b, f);
        for (int i = 0; i < TileSet0.Count; i++)
        {
            TileSet0[i].color = newColor;
        }

        ArrowSets[0].color = newColor;
        // Only the letter tile's text is faded. Any other text in the set keeps its own color.
        TextSet0[mLetterIndex[0]].color = newTextColor;
    }
    public void FadeInSet1(float f)
    {
        Color newColor = new Color(1, 1, 1, f);
        Color letterColor = Utils.GetTextColorForColorLetter(mSetColors[1]);
        Color newTextColor = new Color(letterColor.r, letterColor.g, letterColor.b, f);
        for (int i = 0; i < TileSet1.Count; i++)
        {
            TileSet1[i].color = newColor;
        }

        ArrowSets[1].color = newColor;
        TextSet1[mLetterIndex[1]].color = newTextColor;
    }

    public void FadeOutSet0(float f)
    {
        // The alpha runs opposite to f. For example, f = 0.25 gives alpha 0.75, so the set is
        // fully hidden when f reaches 1.
        Color newColor = new Color(1, 1, 1, 1-f);
        Color letterColor = Utils.GetTextColorForColorLetter(mSetColors[0]);
        Color newTextColor = new Color(letterColor.r, letterColor.g, letterColor.b, 1 - f);
        for (int i = 0; i < TileSet0.Count; i++)
        {
            TileSet0[i].color = newColor;
        }

        ArrowSets[0].color = newColor;
        TextSet0[mLetterIndex[0]].color = newTextColor;
    }
    public void FadeOutSet1(float f)
    {
        Color newColor = new Color(1, 1, 1, 1 - f);
        Color letterColor = Utils.GetTextColorForColorLetter(mSetColors[1]);
        Color newTextColor = new Color(letterColor.r, letterColor.g, letterColor.b, 1 - f);
        for (int i = 0; i < TileSet1.Count; i++)
        {
            TileSet1[i].color = newColor;
        }

        ArrowSets[1].color = newColor;
        TextSet1[mLetterIndex[1]].color = newTextColor;
    }
}
