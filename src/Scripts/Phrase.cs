/*
 * Tracks the level's quote: Initialize counts each A–Z letter in the phrase, StartPhrase lays the
 * phrase out above the board as letter tiles, and the letter methods mark letters tried, fill
 * their places and return unused ones. A found letter fills its places only after a wait, so
 * mPendingLetters counts fills still in flight. Each arrival checks whether every place is filled,
 * which solves the quote and reports it to the level's goals, and the last arrival sends
 * QuoteClear. The presentation methods raise, move or shrink the shown quote.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The level's quote: its letters, which of them the player has found or tried,
/// and the quote shown above the board (a TypeSetter of letter tiles).
/// </summary>
public class Phrase
{
    const float kLineHeight = 0.7f;
    const float kLineSpacing = 0.15f;
    const float kFlyTime = 0.6f;

    private PhraseData mData;
    /// <summary>
    /// One entry for each letter A to Z after Initialize, including letters with a count of zero,
    /// so GetLetter returns null only for other types.
    /// </summary>
    private Dictionary<LetterType, Letter> mLetters = new Dictionary<LetterType, Letter>();
    private TypeSetter mQuote;
    /// <summary>
    /// Found letters whose places have not yet been filled; AllClear is true once it is back to
    /// zero.
    /// </summary>
    private int mPendingLetters = 0;
    private bool mSolved = false;

    public LetterType IncomingGuess = LetterType.None;
    public GameObject CompleteQuote;

    #region Properties
    public PhraseData Data
    {
        get { return mData; }
    }

    public TypeSetter GameQuoteType
    {
        get { return mQuote; }
    }

    public bool Solved
    {
        get { return mSolved; }
    }

    /// <summary>
    /// Letter places in the quote that are still blank.
    /// </summary>
    public int MissingLetterCount
    {
        get
        {
            // Counts only active, unfilled LetterTile entries; with no quote laid out it reports
            // 0.
            int count = 0;
            if (mQuote == null)
            {
                return count;
            }
            foreach (BaseLetter l in mQuote.Letters.Values)
            {
                LetterTile tile = l as LetterTile;
                if (tile != null && tile.Active && !tile.Filled)
                {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Letters of the quote the player has not found or tried yet.
    /// </summary>
    public List<LetterType> CorrectGuessableLettersList
    {
        get
        {
            List<LetterType> list = new List<LetterType>();
            foreach (Letter l in mLetters.Values)
            {
                if (l.Useful && l.Untried)
                {
                    list.Add(l.Type);
                }
            }
            return list;
        }
    }

    public int CorrectGuessableLettersCount
    {
        get { return CorrectGuessableLettersList.Count; }
    }
    #endregion

    #region Initialize/Terminate
    public void Initialize(long levelId)
    {
        mData = QuoteManager.Instance.GetQuoteForLevelId(levelId).Data;
        mSolved = false;
        mPendingLetters = 0;
        IncomingGuess = LetterType.None;

        Dictionary<LetterType, int> counts = new Dictionary<LetterType, int>();
        // Upper-casing lets lower-case letters count; every character outside A–Z, including the
        // '^' line breaks, is skipped.
        string text = (mData != null && mData.Phrase != null) ? mData.Phrase.ToUpper() : string.Empty;
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] < 'A' || text[i] > 'Z')
            {
                continue;
            }
            // Relies on LetterType A to Z being consecutive: 'C' gives A + 2.
            LetterType lt = (LetterType)((int)LetterType.A + (text[i] - 'A'));
            counts[lt] = counts.ContainsKey(lt) ? counts[lt] + 1 : 1;
        }

        mLetters.Clear();
        for (LetterType lt = LetterType.A; lt <= LetterType.Z; lt++)
        {
            int count = counts.ContainsKey(lt) ? counts[lt] : 0;
            mLetters.Add(lt, new Letter(lt, count, count));
        }
    }

    /// <summary>
    /// Lays the quote out above the board, every letter still blank.
    /// </summary>
    public void StartPhrase()
    {
        // Terminates any earlier layout first, so calling this again replaces the quote.
        if (mQuote != null)
        {
            mQuote.Terminate();
        }

        Grid grid = Globals.Grid;
        Vector3 left = grid.GetPositionOf(0);
        Vector3 right = grid.GetPositionOf(grid.Width - 1);
        float height = CalculateQuoteHeight();
        // The quote's bottom edge sits half a square plus half a board gap above grid index 0,
        // horizontally midway between indices 0 and Width - 1; its centre is half the quote height
        // higher.
        float top = left.y + grid.SquareDimensions.y * 0.5f + Globals.Level.BoardGaps * 0.5f;
        Vector3 center = new Vector3((left.x + right.x) * 0.5f, top + height * 0.5f, 0f);
        Rect frame = new Rect(0f, 0f, grid.BoardDimensions.x, height);

        mQuote = new TypeSetter(mData.Phrase, frame, center, Color.white, kLineSpacing, 0.05f);
        mQuote.SetType(false, TypeSetterStyle.LetterTile, true);
        mQuote.ResetSortingOrder();
    }

    public void Terminate()
    {
        if (mQuote != null)
        {
            mQuote.Terminate();
            mQuote = null;
        }
        if (CompleteQuote != null)
        {
            UnityEngine.Object.Destroy(CompleteQuote);
            CompleteQuote = null;
        }
    }

    /// <summary>
    /// World height the quote needs above the board: one line per '^' break.
    /// </summary>
    public float CalculateQuoteHeight()
    {
        if (mData == null || mData.Phrase == null)
        {
            return 0f;
        }
        // Example: "A^B" splits into 2 lines, giving 2 * 0.7 + 0.15 = 1.55; a phrase with no '^'
        // is 1 line, 0.7.
        int lines = mData.Phrase.Split('^').Length;
        return lines * kLineHeight + (lines - 1) * kLineSpacing;
    }
    #endregion

    #region Letters
    public Letter GetLetter(LetterType type)
    {
        Letter l;
        if (mLetters.TryGetValue(type, out l))
        {
            return l;
        }
        return null;
    }

    public bool IsAvailable(LetterType type)
    {
        Letter l = GetLetter(type);
        return l != null && l.Available;
    }

    public bool IsInPhrase(LetterType type)
    {
        Letter l = GetLetter(type);
        return l != null && l.Useful;
    }

    public bool IsUntried(LetterType type)
    {
        Letter l = GetLetter(type);
        return l != null && l.Untried;
    }

    /// <summary>
    /// A random untried letter that is in the quote (correct) or is not (a wrong guess).
    /// </summary>
    public LetterType GetRandomAvailableLetter(bool correct)
    {
        List<LetterType> list = new List<LetterType>();
        foreach (Letter l in mLetters.Values)
        {
            // Locked letters never come up, and correct picks between letters in the quote and
            // letters outside it.
            if (l.Untried && l.Available && !l.Locked && l.Useful == correct)
            {
                list.Add(l.Type);
            }
        }
        if (list.Count == 0)
        {
            return LetterType.None;
        }
        // Random.Range with ints excludes the upper bound, so the index stays inside the list; an
        // empty list has already returned LetterType.None.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public List<LetterType> GetPlayableLetters()
    {
        List<LetterType> list = new List<LetterType>();
        foreach (Letter l in mLetters.Values)
        {
            if (l.Available && l.Untried)
            {
                list.Add(l.Type);
            }
        }
        return list;
    }

    public bool FillAllAvailableLetters(LetterType letter, Vector3 pos, float delay)
    {
        // Only whether the delay exceeds 0.001 matters; its value is not passed on as a time.
        return FillAllAvailableLetters(letter, pos, delay > 0.001f);
    }

    /// <summary>
    /// The player found a letter: it is tried, and every place of it in the quote fills in once
    /// the letter has flown up to it. Returns whether the letter is in the quote.
    /// </summary>
    public bool FillAllAvailableLetters(LetterType letter, Vector3 pos, bool delay)
    {
        Letter l = GetLetter(letter);
        // An already tried letter changes nothing and just reports whether it is in the quote.
        if (l == null || !l.Untried)
        {
            return l != null && l.Useful;
        }

        // Marks the letter tried and unavailable before the in-quote check, so a wrong letter is
        // used up as well.
        l.Untried = false;
        l.Available = false;
        if (!l.Useful)
        {
            return false;
        }

        List<LetterTile> places = GetLetterTiles(letter);
        // Counted before scheduling so AllClear is already false while the letter is in flight;
        // the places are collected now and filled when the callback runs, given kFlyTime when
        // delayed, else 0.05.
        mPendingLetters++;
        Wait.For(delay ? kFlyTime : 0.05f, () =>
        {
            for (int i = 0; i < places.Count; i++)
            {
                // A place that has become null by then is skipped.
                if (places[i] != null)
                {
                    places[i].SetFilled(true);
                }
            }
            LetterArrived();
        });
        return true;
    }

    /// <summary>
    /// A wrong guess: the letter can no longer be played.
    /// </summary>
    public void HandleLetterFail(LetterType type)
    {
        Letter l = GetLetter(type);
        if (l != null)
        {
            l.Untried = false;
            l.Available = false;
        }
    }

    /// <summary>
    /// A letter taken off the board without being used is playable again.
    /// </summary>
    public void ReturnLetter(LetterType type)
    {
        Letter l = GetLetter(type);
        // IsFilled looks only at the letter's first place, so a letter with no places in the quote
        // is always made playable again.
        if (l != null && !IsFilled(type))
        {
            l.Untried = true;
            l.Available = true;
        }
    }

    public bool AllClear()
    {
        return mPendingLetters <= 0;
    }

    void LetterArrived()
    {
        mPendingLetters--;
        // the last place filled: the quote is solved and the level won
        if (!mSolved && MissingLetterCount == 0)
        {
            mSolved = true;
            Globals.Level.Goals.PhraseComplete();
        }
        // Example: two letters found in quick succession make the count 2; the first arrival drops
        // it to 1 and sends nothing, the second drops it to 0, clears IncomingGuess and sends
        // QuoteClear.
        if (mPendingLetters <= 0)
        {
            mPendingLetters = 0;
            IncomingGuess = LetterType.None;
            Signal.Send(SigType.QuoteClear);
        }
    }

    bool IsFilled(LetterType type)
    {
        List<LetterTile> places = GetLetterTiles(type);
        return places.Count > 0 && places[0].Filled;
    }

    List<LetterTile> GetLetterTiles(LetterType type)
    {
        List<LetterTile> list = new List<LetterTile>();
        if (mQuote == null)
        {
            return list;
        }
        foreach (BaseLetter b in mQuote.Letters.Values)
        {
            LetterTile tile = b as LetterTile;
            if (tile != null && tile.Letter == type)
            {
                list.Add(tile);
            }
        }
        return list;
    }
    #endregion

    #region Presentation
    public void HighlightQuote(bool highlight)
    {
        if (mQuote == null)
        {
            return;
        }
        if (highlight)
        {
            mQuote.SetSortingOrder(800);
        }
        else
        {
            // Goes back through ResetSortingOrder, the same call StartPhrase makes after layout.
            mQuote.ResetSortingOrder();
        }
    }

    public void AnimateToQuoteCard(Vector3 cardPos, float time)
    {
        // Prefers the CompleteQuote object when one is set, otherwise the laid-out quote's
        // container; with neither, nothing animates.
        GameObject container = (CompleteQuote != null) ? CompleteQuote : (mQuote != null ? mQuote.Container : null);
        if (container == null)
        {
            return;
        }
        TweenSequence seq = Tween.CreateSequence("QuoteToCard", container, null, 0f);
        // Adds a move to cardPos over the given time and a shrink to zero over half that time.
        seq.AddClip(Tween.MoveTo(cardPos, time, EaseType.EaseInOutQuad, 0f, false));
        seq.AddClip(Tween.ScaleTo(Vector3.zero, time * 0.5f, EaseType.EaseInBack));
        seq.Play();
    }

    public void ShrinkQuote(Action onComplete)
    {
        GameObject container = (CompleteQuote != null) ? CompleteQuote : (mQuote != null ? mQuote.Container : null);
        if (container == null)
        {
            // With nothing to shrink, onComplete still runs at once so the caller's follow-up is
            // not lost.
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }
        TweenSequence seq = Tween.CreateSequence("ShrinkQuote", container, onComplete, 0f);
        seq.AddClip(Tween.ScaleTo(Vector3.one * 0.6f, 0.5f, EaseType.EaseInOutQuad));
        seq.Play();
    }
    #endregion
}
