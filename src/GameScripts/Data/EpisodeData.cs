/*
 * Serializable episode scheduling data: a calendar, quote pairings, and each episode's latest
 * version and details name, keyed by the episode ID as a string, plus an ID counter.
 * InitializeLists resets every collection and sets the counter to 1.
 */
using System;
using System.Collections.Generic;
using System.Text;

[Serializable]
public class EpisodesData : DataFile
{
    public List<EpisodeSchedule> Calendar;
    public List<EpisodeQuotePairing> Pairs;
    /// <summary>
    /// Keys are episodeId.ToString(); the lookups below build them the same way.
    /// </summary>
    public Dictionary<string, int> LatestEpisodeVersions = new Dictionary<string, int>();
    public Dictionary<string, string> LatestEpisodeDetails = new Dictionary<string, string>();
    public int NextID;

    public EpisodesData()
    {
    }

    /// <summary>
    /// Returns the current value and then advances it, so after InitializeLists the first ID handed
    /// out is 1.
    /// </summary>
    public int GetNextId()
    {
        int id = this.NextID;
        ++this.NextID;

        return id;
    }

    public void InitializeLists()
    {
        this.Calendar = new List<EpisodeSchedule>();
        this.Pairs = new List<EpisodeQuotePairing>();
        this.LatestEpisodeVersions = new Dictionary<string, int>();
        this.LatestEpisodeDetails = new Dictionary<string, string>();
        this.NextID = 1;
    }

    /// <summary>
    /// Returns 1 when no version is stored for the episode.
    /// </summary>
    public int GetLatestEpisodeVersion(int episodeId)
    {
        if (this.LatestEpisodeVersions.ContainsKey(episodeId.ToString()))
            return this.LatestEpisodeVersions[episodeId.ToString()];
        else
            return 1;
    }

    /// <summary>
    /// Returns string.Empty when no details name is stored.
    /// </summary>
    public string GetLatestEpisodeDetailsName(int episodeId)
    {
        if (this.LatestEpisodeDetails.ContainsKey(episodeId.ToString()))
            return this.LatestEpisodeDetails[episodeId.ToString()];
        else
            return string.Empty;
    }

    /// <summary>
    /// Needs Calendar and Pairs to be non-null. Each entry is printed on its own line, indented by
    /// four spaces.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();

        sb.AppendLine("Episodes Data\n-----------------------------------\nCalendar:");

        for(int i = 0; i < this.Calendar.Count; ++i)
        {
            sb.AppendLine("    " + this.Calendar[i].ToString());
        }

        sb.AppendLine("\nQuote Pairs");

        for(int i = 0; i < this.Pairs.Count; ++i)
        {
            sb.AppendLine("    " + this.Pairs[i].ToString());
        }

        return sb.ToString();
    }
}
