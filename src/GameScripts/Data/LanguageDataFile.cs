using System;

/// <summary>
/// DataType.Language file; one per language ("LanguageData_[language].txt").
/// </summary>
[Serializable]
public class LanguageDataFile : DataFile
{
}
