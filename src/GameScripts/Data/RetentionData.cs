using System;

/// <summary>
/// DataType.Retention file (daily login calendar).
/// </summary>
[Serializable]
public class RetentionData : DataFile
{
}
