/*
 * Holds one episode's settings as a serializable DataFile: its id, name, type, lessons, levels
 * pack, prizes, a set of color strings for panels, banners, text, buttons and solve effects, and
 * notification text looked up by string key.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class EpisodeDetailsData : DataFile
{
    public int ID;
    public string Name;
    public EpisodeType Type;
    public string Settings;
    public List<LessonType> Lessons = new List<LessonType>();
    public string LevelsPack;
    public RetentionReward Prizes;

    public string InnerPanelGradientHex;
    public string OuterPanelGradientHex;
    public string InnerBannerGradientHex;
    public string OuterBannerGradientHex;
    public string UpperTextColor;
    public string ScoreColor;
    public string MidTextColor;
    public string ButtonColor;
    public string PlayIconColor;
    public string ObjectiveCountColor;
    public string SolveBase;
    public string SolveFlare;
    public string SolveGradient;

    public Dictionary<string, string> NotificationText;

    /// <summary>
    /// Sets Version to 1 along with the defaults below; Lessons is already an empty list from its
    /// initializer, while NotificationText and every color string stay null until filled.
    /// </summary>
    public EpisodeDetailsData(int id) {
        ID = id;
        Version = 1;
        Type = EpisodeType.Completion;
        Name = "Untitled";
    }

    public EpisodeDetailsData() {
    }
}
