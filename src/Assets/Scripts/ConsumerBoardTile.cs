/*
 * Counts consumed units toward a fill target. Each time the target is reached, it asks the current
 * level for a guess with MakeGuess(false) and restarts the count. Its two settings are read from a
 * "type,target" string array and written back in that same form.
 */
using System;
using System.Text;

public class ConsumerBoardTile : BoardTile
{
    public GameTileType ConsumeType;
    public int FillTarget;
    public int CurrentFill;
    public RewardType Reward;

    public void SetSettings(string[] settingsArray)
    {
        // Only a pair of type and target is parsed. Any other length falls back to Water with a
        // target of 1.
        if (settingsArray.Length == 2)
        {
            ConsumeType = Utils.ParseEnum<GameTileType>(settingsArray[0], true);
            FillTarget = int.Parse(settingsArray[1]);
        }
        else
        {
            ConsumeType = GameTileType.Water;
            FillTarget = 1;
        }
        SetSprite();
    } 

    public void Consume(int amount)
    {
        CurrentFill++;

        // With FillTarget 3, the third call meets the target, triggers MakeGuess(false) and sets
        // CurrentFill back to 0, so the cycle repeats.
        if (CurrentFill >= FillTarget)
        {
            Game.Instance.CurrentLevel.MakeGuess(false);
            CurrentFill = 0;
        }
        SetSprite();
    }

    public override void SetSprite()
    {
        Direction d = Game.Instance.CurrentLevel.Board.Grid.GetDirectionAt(Index);
        // Hides the foreground when the grid direction's x and y share parity, for example (1,3)
        // or (2,0).
        if (d.y % 2 == d.x % 2)
        {
            ForegroundSprite.gameObject.SetActive(false);
        }
        BaseSprite.sprite = ResourceManager.GetSprite("BoardBaseWhite");
    }

    public override string GetSettingsData()
    {
        StringBuilder sb = StringUtils.GetStringBuilder();
        // Produces text such as "Water,1", the two-entry form that SetSettings reads back.
        sb.Append(ConsumeType.ToString() +",");
        sb.Append(FillTarget);
        return sb.ToString();
    }
    #region Board Events 
     public override void NearDamage(int amount, GameTileType color, ActionSet set)
    {
    } 

    public override void DirectDamage(ActionSet set, int amount = 1)
    {
    } 

    public override void BoostDamage(ActionSet set, int amount = 1)
    {
    } 
    #endregion

   
}
