/*
 * Stores a list of phrases with their full text, source, tags and an optional more-info link, and
 * looks phrases up by either of two ids.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UI;

[Serializable]
public class PhrasesData : DataFile
{
    public List<PhraseData> Phrases;
    public int NextId;

    public PhrasesData() { }

    public void Initialize() {
        Phrases = new List<PhraseData>();
    }

    /// <summary>
    /// Linear search on ID; null when none matches.
    /// </summary>
    public PhraseData GetPhraseFromID(int ID)
    {
        for (int i = 0; i < Phrases.Count; i++)
            if (ID == Phrases[i].ID)
                return Phrases[i];

        return null;
    }

    /// <summary>
    /// A miss returns the first phrase instead of null, and with an empty list the Phrases[0]
    /// access throws ArgumentOutOfRangeException.
    /// </summary>
    public PhraseData GetPhraseFromUniqueID(long ID)
    {
        for (int i = 0; i < Phrases.Count; i++) {
            if (ID == Phrases[i].UniqueID)
                return Phrases[i];
        }

        return Phrases[0];
    }

    public void Print()
    {        
    }
}

[Serializable]
public class PhraseData
{
    public string Phrase;
    public string Full;
    public string Source;
    public int ID;
    public List<PhraseTag> Tags;

    public long UniqueID;
    public string DisplayText;
    public string DestinationURL;
    public MoreInfoType Type;

    public void Initialize()
    {
    }

    public PhraseData() { }
    /// <summary>
    /// This constructor leaves Tags null and UniqueID 0.
    /// </summary>
    public PhraseData(int id, string phrase, string full, string source)
    {
        Phrase = phrase;
        ID = id;
        Full = full;
        Source = source;
    }
}
