/*
 * Builds a catalogue of quotes from the phrases and likes data, then uses level save scores to
 * work out which quotes the player has revealed and under which theme. StartUp must run first. It
 * fills the id-keyed quote table and calls RefreshQuotes, which rebuilds the ordered revealed
 * list, and RefreshQuotes can be called again when progress changes. Lookups by quote or level id
 * read the table and hand back an empty placeholder for an unknown id. GetQuoteIds filters either
 * the revealed list or the whole table by theme and favourite, and each Quote writes its favourite
 * flag to the save when it changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quotes (PhrasesData) as the player knows them: which level reveals which quote, its theme,
/// the player's favourites (saved) and how many players like it (LikesData).
/// </summary>
public class QuoteManager
{
    public class Quote
    {
        public PhraseData Data;
        public LifeFocusType Theme;
        /// <summary>
        /// How many other players like the quote (LikesData); the player's own like is the saved favourite, which the
        /// quote browser adds (a thumbnail for a favourite, the detail view when the heart is toggled).
        /// </summary>
        public int Likes;
        private bool mFavorite;

        public Quote(PhraseData data)
        {
            Data = data;
            mFavorite = SaveUtils.GetQuoteFavorite(data.UniqueID);
        }

        public bool Favorite
        {
            get { return mFavorite; }
            set
            {
                // Setting the same value returns early, so a no-op touches neither the save nor
                // telemetry.
                if (mFavorite == value) return;
                mFavorite = value;
                SaveUtils.SaveQuoteFavorite(Data.UniqueID, value);
                TelemetryManager.ProcessFavoriteQuote(Data.UniqueID, value);
            }
        }

        public string NaturalTheme
        {
            get { return GameUtils.GetNaturalThemeName(Theme); }
        }
    }

    private static QuoteManager _instance;
    /// <summary>
    /// Keyed by PhraseData.UniqueID and filled by StartUp; a later phrase with a repeated id
    /// replaces the earlier one.
    /// </summary>
    private Dictionary<long, Quote> mQuotes = new Dictionary<long, Quote>();
    // Quotes the player has revealed, in the order of the levels that revealed them.
    private List<long> mUnlocked = new List<long>();

    public static QuoteManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new QuoteManager();
            }
            return _instance;
        }
    }

    public bool StartUp()
    {
        try
        {
            mQuotes.Clear();
            PhrasesData phrases = DataManager.Instance.GetData<PhrasesData>(DataType.Phrases, AccessLevel.StartAtServer);
            LikesData likes = DataManager.Instance.GetData<LikesData>(DataType.Likes, AccessLevel.StartAtServer);
            if (phrases != null && phrases.Phrases != null)
            {
                for (int i = 0; i < phrases.Phrases.Count; i++)
                {
                    Quote quote = new Quote(phrases.Phrases[i]);
                    int count;
                    // Likes are keyed by the id's string form, so quote 42 reads the entry "42"; a
                    // missing entry leaves Likes at 0.
                    if (likes != null && likes.Likes != null && likes.Likes.TryGetValue(quote.Data.UniqueID.ToString(), out count))
                    {
                        quote.Likes = count;
                    }
                    mQuotes[quote.Data.UniqueID] = quote;
                }
            }
            RefreshQuotes();
        }
        catch (Exception e)
        {
            Logger.Log("[QuoteManager]: Start up failed: " + e.Message, 3, LogTag.Init);
            return false;
        }
        // A load that ran without error but found no phrases also reports failure.
        return mQuotes.Count > 0;
    }

    /// <summary>
    /// Re-reads which quotes the player has revealed (beaten levels and episode levels) and their themes.
    /// </summary>
    public void RefreshQuotes()
    {
        mUnlocked.Clear();
        List<long> sequence = Game.Instance.LevelSequence;
        for (int i = 0; i < sequence.Count; i++)
        {
            // A level counts as revealing its quote only with a positive saved score.
            if (SaveUtils.GetLevelSaveData(sequence[i]).Score <= 0) continue;
            Unlock(Game.Instance.Progress.GetLevelPhrase(sequence[i]), Game.Instance.Progress.GetThemeOfLevel(sequence[i]));
        }
        EpisodesData episodes = DataManager.Instance.GetData<EpisodesData>(DataType.Episodes, AccessLevel.StartAtServer);
        if (episodes != null && episodes.Pairs != null && episodes.Calendar != null)
        {
            for (int i = 0; i < episodes.Pairs.Count; i++)
            {
                EpisodeQuotePairing pair = episodes.Pairs[i];
                for (int c = 0; c < episodes.Calendar.Count; c++)
                {
                    // An episode level's index is its calendar entry's offset plus the pair's
                    // index, so offset 100 and index 3 read level 103; the first matching beaten
                    // entry is enough.
                    if (episodes.Calendar[c].EventID == pair.EventId && SaveUtils.GetLevelSaveData(episodes.Calendar[c].LevelIndexOffset + pair.LevelIndex).Score > 0)
                    {
                        Unlock(pair.QuoteId, LifeFocusType.Event);
                        break;
                    }
                }
            }
        }
    }

    private void Unlock(long id, LifeFocusType theme)
    {
        Quote quote;
        // Unknown ids are ignored, and a quote already revealed in this pass keeps its first
        // theme, so a level's theme wins over Event for a quote that both reveal.
        if (!mQuotes.TryGetValue(id, out quote) || mUnlocked.Contains(id)) return;
        quote.Theme = theme;
        mUnlocked.Add(id);
    }

    public Quote GetQuoteById(long id)
    {
        Quote quote;
        if (!mQuotes.TryGetValue(id, out quote))
        {
            // The placeholder is built fresh on every call and is not stored, so a later call for
            // the same id builds another one.
            PhraseData data = new PhraseData();
            data.UniqueID = id;
            data.Phrase = string.Empty;
            data.Full = string.Empty;
            data.Source = string.Empty;
            quote = new Quote(data);
            Logger.Log("[QuoteManager]: No quote with id " + id, 2, LogTag.Data);
        }
        return quote;
    }

    public Quote GetQuoteForLevelId(long levelId)
    {
        long quoteId;
        // A positive order marks a level of the main sequence; otherwise the current challenge and
        // then the episodes are tried.
        if (Game.Instance.GetUltimateLevelOrder(levelId) > 0)
        {
            quoteId = Game.Instance.Progress.GetLevelPhrase(levelId);
        }
        else if (ChallengeManager.Level != null && ChallengeManager.Level.ID == levelId)
        {
            quoteId = ChallengeManager.PhraseID;
        }
        else
        {
            quoteId = EpisodeManager.Instance.GetQuoteForLevelId(levelId);
        }
        Quote quote = GetQuoteById(quoteId);
        // A quote with no theme yet, such as one not revealed, takes the level's theme; for a
        // stored quote this change stays in the table.
        if (quote.Theme == LifeFocusType.None)
        {
            quote.Theme = Game.Instance.Progress.GetThemeOfLevel(levelId);
        }
        return quote;
    }

    /// <summary>
    /// The revealed quotes of a theme (None = every theme but the excluded one), filtered by favourite.
    /// </summary>
    public List<long> GetQuoteIds(LifeFocusType theme, LifeFocusType exclude, FavoriteFilter filter, bool includeHidden)
    {
        List<long> ids = new List<long>();
        // Hidden quotes come in the table's order, while revealed ones keep the order of the
        // levels that revealed them.
        IEnumerable<long> source = includeHidden ? mQuotes.Keys : mUnlocked;
        foreach (long id in source)
        {
            Quote quote = mQuotes[id];
            // For example, theme None with exclude Event keeps every revealed quote whose theme
            // isn't Event; any filter value besides the two favourite ones keeps both kinds.
            if (theme != LifeFocusType.None && quote.Theme != theme) continue;
            if (exclude != LifeFocusType.None && quote.Theme == exclude) continue;
            if (filter == FavoriteFilter.OnlyFavorites && !quote.Favorite) continue;
            if (filter == FavoriteFilter.OnlyNotFavorites && quote.Favorite) continue;
            ids.Add(id);
        }
        return ids;
    }
}
