/// <summary>
/// Marketing conversion milestones, each recorded once in the "Conversion" save record (SaveUtils.Get/SetConversion).
/// </summary>
public enum ConversionType
{
    None = 0,
}
