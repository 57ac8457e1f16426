/*
 * An egg obstacle that counts hits of its own colour down from a health of 3 and then awards
 * tiles. A nearby match of its colour queues a HitGenerator action. When HandleDamage brings
 * health to zero, Award locks random colour tiles as targets and plays an award set and then a
 * ResetGenerator set. Its callback then reprocesses matches or cascades, unlocks the targets and
 * tallies an OpenEggs objective. Its settings are colour, reward name and amount.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GeneratorObstacle : ObstacleTile
{
	//-----------------------------------------------------------------/
	public int Health { get { return mHealth; } set { mHealth = value; } }
	public GameTileType Color { get { return mColor; } set { mColor = value; } }
	public string Reward { get { return mReward; } set { mReward = value; } }
	public int RewardAmount { get { return mRewardAmount; } set { mRewardAmount = value; } }

	//-----------------------------------------------------------------/
	private int mHealth;
	private GameTileType mColor;
	private string mReward;
	private int mRewardAmount;
	private List<int> mTargets;

	private int kBaseHealth = 3;

	//-----------------------------------------------------------------/
	// Initialization

	///-------------------------------------------------------------------/
	public override void Initialize(GameTileData data)
	{
		mType = BoardTileType.Generator;
		ParseSettings(data.ObstacleSettings);

		mActive = true;
		Intrusive = true;
		DeepIntrusive = true;
		Trap = false;

		mHealth = kBaseHealth;

		SetSprite();
	}

	///-------------------------------------------------------------------/
	public override void SetSprite()
	{
		Sprite newSprite = ResourceManager.GetSprite(mColor.ToString() + "Egg");
		ObjectSprite.sprite = newSprite;
	}

	public override void SetDepth()
	{
		// Example: row 2 without highlight gives 510 + 20 + 1 = 531; highlight adds 250.
		ObjectSprite.sortingOrder = 510 + Globals.Grid.GetRowOfIndex(Index) * 10 + 1 + (mHighlight ? 250 : 0);
	}

	//-----------------------------------------------------------------/
	// Callbacks
	public override void NearDamage(int amount, GameTileType color, ActionSet set)
	{
		// Only hits of the egg's own colour queue an action; amount is ignored.
		if (mColor == color) {
			ObstacleAction a = new ObstacleAction(Index, ObstacleAction.Type.HitGenerator, null);
			set.AddAction(a);
		}
	}
	//-----------------------------------------------------------------/
	// Persistence Functions

	///-------------------------------------------------------------------/
	private void ParseSettings(string settings)
	{
		// Example: "Red,BlueLetter,2" gives Color Red, Reward BlueLetter and RewardAmount 2. Any
		// other field count falls back to Blue, None and 0, and a None colour is forced to Blue.
		string[] elements = settings.Split(new char[] { ',' });
		if (elements.Length != 3) {
			Color = GameTileType.Blue;
			Reward = "None";
			RewardAmount = 0;
		} else {
			Color = Utils.ParseEnum<GameTileType>(elements[0]);
			if (Color == GameTileType.None) {
				Color = GameTileType.Blue;
			}

			Reward = elements[1];
			RewardAmount = Utils.StringToInt(elements[2]);
            SetSprite();
        }
	}

	///-------------------------------------------------------------------/
	private void ParseSettings(int settings)
	{
	}

	///-------------------------------------------------------------------/
	public override string GetSettingsData()
	{
		// Writes the same three fields in the order ParseSettings reads them.
		return Color + "," + Reward + "," + RewardAmount.ToString();
	}

	///-------------------------------------------------------------------/
	public void HandleDamage()
	{
		mHealth--;
		Logger.Log("Egg health = " + mHealth, Logger.Level.Debug, LogTag.Default);

		// Because this uses <=, further calls after health reaches zero award again until Reset
		// restores it.
		if (mHealth <= 0) {
			Award();
		}
	}

	///-------------------------------------------------------------------/
	private void Award()
	{
		// Sets are added to the back in order, so the award set comes before the reset set. A
		// Guess reward leaves the first set empty.
		ActionGroup awardGroup = Game.Instance.TileActions.CreateGroup("GeneratorReward");
		ActionSet set0 = awardGroup.AddActionSetToBack();
		Lock();

		if (mReward != "Guess") {
			GameTileType type;
			bool isLetter;
			FillTypeAndLetter(out type, out isLetter);
			mTargets = GetRewardTargets(type);
			GeneratorAwardAction awardTilesAction = new GeneratorAwardAction(this, mTargets, type, isLetter);
			set0.AddAction(awardTilesAction);
		}

		ActionSet set1 = awardGroup.AddActionSetToBack();
		ObstacleAction a = new ObstacleAction( Index, ObstacleAction.Type.ResetGenerator, null );
		set1.AddAction( a );


		awardGroup.SetCallback(() =>
		{
			if (GridEvaluator.EvaluateGrid()) {
				Globals.Board.ProcessMatches(null);
			} else {
				CascadeUtil.CascadeTiles();
			}

			// The targets were locked in GetRewardTargets, and they are unlocked and cleared here
			// in the group callback.
			if (mTargets != null) {
				for (int i = 0; i < mTargets.Count; i++) {
					Globals.Grid.GetGameTileAt(mTargets[i]).Unlock();
				}
				mTargets.Clear();
			}

			Globals.Level.Goals.TallyObjective(ObjectiveType.OpenEggs, 1);
		});

		awardGroup.Play();
	}

	///-------------------------------------------------------------------/
	public void Reset()
	{
		mHealth = kBaseHealth;
	}

	///-------------------------------------------------------------------/
	private void FillTypeAndLetter(out GameTileType type, out bool letter)
	{
		// BlueLetter sets letter to true and type to Blue by dropping the last six characters.
		// Item and ItemStrong also imply a letter. Any, or AnyLetter, maps to None.
		string reward = mReward;
		letter = false;

		if (mReward.Contains("Letter")) {
			letter = true;
			reward = mReward.Substring(0, mReward.Length - 6);
		} else if (mReward == "Item" || mReward == "ItemStrong") {
			letter = true;
		}

		if (reward == "Any") {
			type = GameTileType.None;
		} else {
			type = Utils.ParseEnum<GameTileType>(reward);
		}
	}

	///-------------------------------------------------------------------/
	private List<int> GetRewardTargets(GameTileType rewardType)
	{
		// Candidates are valid, unlocked and unblocked colour tiles that have no letter and are
		// not already of the reward type.
		List<int> tiles = new List<int>();
		for (int i = 0; i < Globals.Grid.Size; ++i) {
			if (Globals.Grid.IsValid(i)) {
				// Only allow color tiles
				if (!Game.Instance.Tiles.IsColor(Globals.Grid.GetGameTileAt(i).Type)) { continue; }

				// Only add target tiles that are not locked
				if (Globals.Grid.IsLockedOrBlocked(i)) { continue; }

				// Don't award a tile of the same color and type
				if (Globals.Grid.GetGameTileAt(i).Type == rewardType) { continue; }

				// Don't award over letter tiles
				if (Globals.Grid.GetGameTileAt(i).Letter != LetterType.None) { continue; }

				// Got this far, must be fine
				tiles.Add(i);
			}
		}

		List<int> targets = new List<int>();
		// Picks up to RewardAmount distinct tiles at random, removing each pick from the pool, and
		// returns fewer when candidates run out. Each pick is locked immediately.
		for (int i = 0; i < RewardAmount; ++i) {
			if (tiles.Count == 0) { break; }
			int index = UnityEngine.Random.Range(0, tiles.Count);
			Globals.Grid.GetGameTileAt(tiles[index]).Lock();
			targets.Add(tiles[index]);
			tiles.RemoveAt(index);
		}
		return targets;
	}
}
