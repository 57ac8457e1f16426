using UnityEngine;

/// <summary>
/// Keeps the score and stars of the level being played.
/// </summary>
public class ScoreKeeper
{
    const int kPointsPerTile = 20;
    const int kPointsPerStarFall = 500;

    int mTotalScore;
    int mStarScore;
    int mMoves;
    int mValidMoves;

    public int TotalScore
    {
        get { return mTotalScore; }
    }

    public int StarScore
    {
        get { return mStarScore; }
    }

    public void Initialize()
    {
        mTotalScore = 0;
        mStarScore = 0;
        mMoves = 0;
        mValidMoves = 0;
        Signal.AddListener<Boost>(SigType.Boost, ScoreBoost, true);
    }

    public void Terminate()
    {
        Signal.RemoveListener<Boost>(SigType.Boost, ScoreBoost);
    }

    public void LogMove(Move m)
    {
        mMoves++;
        if (m.ValidMove)
        {
            mValidMoves++;
        }
    }

    /// <summary>
    /// A match scores per tile, multiplied by how deep into a cascade chain it came.
    /// </summary>
    public void ScoreMatch(MatchGroup match)
    {
        int chain = Mathf.Max(1, Globals.Board.MatchRunCount);
        AddScore(match.Indices.Count * kPointsPerTile * chain);
    }

    /// <summary>
    /// The tiles a booster tile or combo cleared (their removal sends SigType.Boost) score as matched tiles.
    /// </summary>
    void ScoreBoost(Boost boost)
    {
        AddScore(boost.Indices.Count * kPointsPerTile);
    }

    public void ScoreStarFallBonus(int stars, Vector3 pos)
    {
        AddScore(stars * kPointsPerStarFall);
    }

    public void SetStars(int stars)
    {
        if (stars > mStarScore)
        {
            mStarScore = stars;
        }
    }

    public void LogFinalResults()
    {
        Logger.Log("Level Score: " + mTotalScore + " Stars: " + mStarScore + " Moves: " + mMoves + " (" + mValidMoves + " valid)", 1, LogTag.Default);
    }

    void AddScore(int points)
    {
        mTotalScore += points;
        if (Globals.Level != null)
        {
            Globals.Level.Goals.ProcessStarAchievments();
        }
    }
}
