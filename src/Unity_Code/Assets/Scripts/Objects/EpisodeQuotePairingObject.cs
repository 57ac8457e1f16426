/*
 * Pairs a level index within an event with a quote id, and formats the pair for logging.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class EpisodeQuotePairing
{
    public int LevelIndex;
    public long QuoteId;
    public int EventId;

    public EpisodeQuotePairing() { }
    /// <summary>
    /// The third argument is stored as EventId.
    /// </summary>
    public EpisodeQuotePairing(int index, long quote, int episode) {
        LevelIndex = index;
        QuoteId = quote;
        EventId = episode;
    }

    public override string ToString() {
        return string.Format("[Pair: EventID={0}, Level={1}, Quote={2}]", EventId, LevelIndex, QuoteId);
    }

}
