// Editor options of a generator: the colour it needs and the reward it gives.
public class GeneratorOptionsController : DialogController
{
    private GeneratorObstacle mTile;

    private GameTileType mColor;
    public GameTileType Color
    {
        get { return mColor; }
        set { mColor = value; UIBindings.Instance.Refresh("Color"); }
    }

    private string mReward;
    public string Reward
    {
        get { return mReward; }
        set { mReward = value; UIBindings.Instance.Refresh("Reward"); }
    }

    private int mRewardAmount;
    public int RewardAmount
    {
        get { return mRewardAmount; }
        // Clamped at zero, so decreasing stops there.
        set { mRewardAmount = value < 0 ? 0 : value; UIBindings.Instance.Refresh("RewardAmount"); }
    }

    public void SetTile(ObstacleTile tile)
    {
        // The tile's values are copied in through the setters, so the dialog shows them at once.
        mTile = (GeneratorObstacle)tile;
        Color = mTile.Color;
        Reward = mTile.Reward;
        RewardAmount = mTile.RewardAmount;
    }

    public void HandleNextColor()
    {
        var colors = Game.Instance.Tiles.GetColors;
        // Moves to the colour after the current one and wraps. With four colours and the current
        // at position 3, index becomes 0. If the current colour is not listed, index stays 0 and
        // the first colour is chosen.
        int index = 0;
        for (int i = 0; i < colors.Count; ++i)
        {
            if (colors[i].Type == mColor)
            {
                index = (i + 1) % colors.Count;
            }
        }
        Color = colors[index].Type;
    }

    public void HandleRewardInput(string reward)
    {
        Reward = reward;
    }

    public void HandleIncreaseAmount()
    {
        RewardAmount++;
    }

    public void HandleDecreaseAmount()
    {
        RewardAmount--;
    }

    public void HandleConfirm()
    {
        // Nothing reaches the tile before this point, because the setters only refresh the dialog.
        // SetSprite then redraws the tile with the new values.
        mTile.Color = mColor;
        mTile.Reward = mReward;
        mTile.RewardAmount = mRewardAmount;
        mTile.SetSprite();
        DialogManager.Instance.Remove(Name);
    }
}
