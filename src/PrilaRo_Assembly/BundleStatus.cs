/// <summary>
/// State of the store bundle a shop dialog shows.
/// </summary>
public enum BundleStatus
{
    None = 0,
}
