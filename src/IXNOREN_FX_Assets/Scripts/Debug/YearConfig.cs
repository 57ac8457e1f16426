// Server folders of the yearly quote-card content.
public static class YearConfig
{
    public const string Quotes2018Path = "Quotes/2018/";
}
