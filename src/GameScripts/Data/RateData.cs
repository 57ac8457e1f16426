using System;

/// <summary>
/// DataType.Rate file (rate-the-app prompt settings).
/// </summary>
[Serializable]
public class RateData : DataFile
{
}
