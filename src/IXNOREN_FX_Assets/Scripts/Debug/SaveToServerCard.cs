// A ServerCard whose images point at the card's folder on the server, where SaveCard uploads them.
public class SaveToServerCard : ServerCard
{
    public SaveToServerCard(CardGeneratorManager cardGen) : base(cardGen)
    {
    }

    protected override string ImageUrl(CardGeneratorManager cardGen, string imageName, bool background)
    {
        return YearConfig.Quotes2018Path + cardGen.QuoteID + "/" + (background ? "background.png" : imageName);
    }
}
