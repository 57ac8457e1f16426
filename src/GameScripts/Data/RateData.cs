using System;

/// <summary>
/// DataType.Rate file (rate-the-app prompt settings).
/// </summary>
[Serializable]
public class RateData : DataFile
{
    public int FirstPromptLevel = 12;
    public int LevelsBetweenPrompts = 20;
    public int HoursBetweenPrompts = 72;
    public int QuoteBrowserVisits = 3;
}
