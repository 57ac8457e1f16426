/*
 * A board cell that counts nearby hits and, once the count reaches FillTarget, asks the board to
 * activate it with GenerateType. Direct and boost damage are ignored. ResetGenerator sets the
 * count back to zero. Four settings round-trip through a comma-joined string.
 */
using UnityEngine;
using System.Text;

public class GeneratorBoardTile : BoardTile
{
	public GameTileType GenerateType;
	public bool AddLetter;
	public int GenerateQuantity;
	public int FillTarget;
	public int CurrentFill;

	//-----------------------------------------------------------------/
	// Callbacks
	public override void SetSprite()
	{
		Direction dir = Game.Instance.CurrentLevel.Board.Grid.GetDirectionAt(Index);
		// Hides the foreground when the direction's x and y have equal remainders mod 2, such as
		// (0,0) or (1,1); nothing here shows it again.
		if (dir.y % 2 == dir.x % 2) {
			ForegroundSprite.gameObject.SetActive(false);
		}
		BaseSprite.sprite = ResourceManager.GetSprite("BoardBaseWhite");
	}

	public override void NearDamage(int amount, GameTileType color, ActionSet set)
	{
		CurrentFill ++;
		// Because this uses >=, every hit after the target activates the generator again until
		// ResetGenerator sets CurrentFill to zero.
		if ( CurrentFill >= FillTarget )
		{
			Game.Instance.CurrentLevel.Board.HandleActivateGenerator(this, GenerateType);
		}
		SetSprite();
	}

	public override void DirectDamage(ActionSet set, int amount = 1)
	{
	}

	public override void BoostDamage(ActionSet set, int amount = 1)
	{
	}

	public void ResetGenerator()
	{
		CurrentFill = 0;
		SetSprite();
	}

	//-----------------------------------------------------------------/
	// Persistence Functions

	public void SetSettings(string[] settingsArray)
	{
		// Fields are read in the order GetSettingsData writes them; any other length falls back to
		// Blue, no letter, 1 and 1. AddLetter is true only for the exact text True.
		if (settingsArray.Length == 4) {
			GenerateType = Utils.ParseEnum<GameTileType>( settingsArray[0] );
			AddLetter = (settingsArray[1] == "True") ? true : false;
			FillTarget = int.Parse( settingsArray[2] );
			GenerateQuantity = int.Parse( settingsArray[3] );
		} else {
			GenerateType = GameTileType.Blue;
			AddLetter = false;
			FillTarget = 1;
			GenerateQuantity = 1;
		}

		SetSprite();
	}

	public override string GetSettingsData()
	{
		StringBuilder sb = StringUtils.GetStringBuilder();
		sb.Append( GenerateType.ToString() + "," );
		sb.Append( AddLetter.ToString() + "," );
		sb.Append( FillTarget + "," );
		sb.Append( GenerateQuantity );

        return sb.ToString();
	}
}
