using System.Collections.Generic;

/// <summary>
/// Puts the quote's letters on colour tiles of the board and keeps track of the tiles carrying them.
/// </summary>
public class LetterTileManager
{
    const int kMaxColorLetters = 3;

    private Level mLevel { get { return Globals.Level; } }
    private PhraseData mPhrase;
    private List<GameTile> mLetterTiles = new List<GameTile>();
    private bool mActive = false;

    public void Initialize(LevelData level, PhraseData phrase)
    {
        mPhrase = phrase;
        mLetterTiles.Clear();
        mActive = true;
    }

    public void Terminate()
    {
        mLetterTiles.Clear();
        mActive = false;
    }

    public void Deactivate()
    {
        mActive = false;
    }

    /// <summary>
    /// Gives the tile a letter of the quote the player has not found yet.
    /// </summary>
    public void AssignLetterToTile(GameTile tile, DistributionListType list)
    {
        if (!mActive || tile == null || mLevel == null)
        {
            return;
        }

        LetterType letter = mLevel.Quote.GetRandomAvailableLetter(true);
        if (list == DistributionListType.Bad)
        {
            letter = mLevel.Quote.GetRandomAvailableLetter(false);
        }
        // a wild letter ("?") as often as the level's LetterSpawnWildChance (percent) says: collected, it opens the guess
        int wildChance = mLevel.GamePlay.LetterSpawnWildChance;
        if (letter != LetterType.None && wildChance > 0 && UnityEngine.Random.Range(0, 100) < wildChance)
        {
            letter = LetterType.Wild;
        }
        if (letter == LetterType.None)
        {
            return;
        }

        tile.SetLetter(letter, list == DistributionListType.Drop || list == DistributionListType.Strong);
        if (!mLetterTiles.Contains(tile))
        {
            mLetterTiles.Add(tile);
        }
    }

    /// <summary>
    /// May another colour letter drop onto the board?
    /// </summary>
    public bool CheckDropColorLetter()
    {
        Prune();
        return mActive && mLevel.Quote.CorrectGuessableLettersCount > mLetterTiles.Count && mLetterTiles.Count < kMaxColorLetters;
    }

    /// <summary>
    /// May a hint letter drop? Only when no letter is on the board and the quote still needs some.
    /// </summary>
    public bool CheckDropHint()
    {
        Prune();
        return mActive && mLetterTiles.Count == 0 && mLevel.Quote.CorrectGuessableLettersCount > 0;
    }

    public void CollectLetterTile(GameTile tile)
    {
        mLetterTiles.Remove(tile);
    }

    public void ClearAllLetterTiles()
    {
        Prune();
        for (int i = 0; i < mLetterTiles.Count; i++)
        {
            mLetterTiles[i].SetLetter(LetterType.None);
        }
        mLetterTiles.Clear();
    }

    /// <summary>
    /// The solve button is open: no more letters drop, the ones on the board go.
    /// </summary>
    public void HandleActivateSolve()
    {
        ClearAllLetterTiles();
        Deactivate();
    }

    /// <summary>
    /// After the board settles: forget tiles that are gone and pick up letter tiles that dropped in.
    /// </summary>
    public void RefreshColorLetters()
    {
        Prune();
        Grid grid = Globals.Grid;
        for (int i = 0; i < grid.Size; i++)
        {
            GameTile tile = grid.GetGameTileAt(i);
            if (tile != null && tile.IsColorTile && tile.Letter != LetterType.None && !mLetterTiles.Contains(tile))
            {
                mLetterTiles.Add(tile);
            }
        }
    }

    /// <summary>
    /// After a move: letters the player has meanwhile found elsewhere come off their tiles.
    /// </summary>
    public void UpdateColorLetters()
    {
        Prune();
        for (int i = mLetterTiles.Count - 1; i >= 0; i--)
        {
            LetterType letter = mLetterTiles[i].Letter;
            if (letter != LetterType.Wild && !mLevel.Quote.IsUntried(letter))
            {
                mLetterTiles[i].SetLetter(LetterType.None);
                mLetterTiles.RemoveAt(i);
            }
        }
    }

    void Prune()
    {
        for (int i = mLetterTiles.Count - 1; i >= 0; i--)
        {
            if (mLetterTiles[i] == null || mLetterTiles[i].Letter == LetterType.None)
            {
                mLetterTiles.RemoveAt(i);
            }
        }
    }
}
