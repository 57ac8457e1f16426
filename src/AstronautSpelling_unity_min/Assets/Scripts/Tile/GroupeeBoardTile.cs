/*
 * A board obstacle standing for one cell of a tile group. Near and boost damage go to the group
 * found by index on the current level, and direct damage does nothing. Its settings hold the group
 * type, the index and a key flag.
 */
using UnityEngine;
using System.Text;

public class GroupeeBoardTile : ObstacleTile
{
	private int mGroupIndex;
	private TileGroupType mGroupType;

	//-----------------------------------------------------------------/
	public int GroupIndex { get { return mGroupIndex; } }
	/// <summary>
	/// Looked up on every access; when the lookup returns null, both damage handlers return early.
	/// </summary>
	public BaseTileGroup Group { get { return Game.Instance.CurrentLevel.GetGroup(mGroupIndex); } }
	public TileGroupType GroupType { get { return mGroupType; } }

	public bool IsKey { get; set; }

    //-----------------------------------------------------------------/
    // Lifecycle Functions
	public override void Initialize(GameTileData data)
	{
		base.Initialize(data);
		// Replaces the type set by base.Initialize with the board type from the data.
		mType = data.Board;
		Intrusive = true;
	}

    public override void SetSprite()
    {
		// Only KoiPond and Volcano have thumbnails; other group types keep the current sprite.
		if (mGroupType == TileGroupType.KoiPond) {
			ObjectSprite.sprite = ResourceManager.GetSprite( "Group_KoiPondThumb" );
		} else if ( mGroupType == TileGroupType.Volcano ) {
            ObjectSprite.sprite = ResourceManager.GetSprite("Group_VolcanoThumb");
        }
    }

    //-----------------------------------------------------------------/
    // Callbacks
    public override void NearDamage(int amount, GameTileType color, ActionSet set)
    {
		if (Group == null) { return; }
		// Adjacent damage passes the matched colour, while boost damage below passes None.
		Group.Damage(DamageType.Adjacent, amount, color);
    }

	public override void BoostDamage(ActionSet set, int amount = 1)
	{
		if (Group == null) { return; }
		Group.Damage(DamageType.Boost, amount, GameTileType.None);
	}

	public override void DirectDamage(ActionSet set, int amount = 1)
	{
	}


    //-----------------------------------------------------------------/
    // Persistence Functions
	///-------------------------------------------------------------------/
	public void SetSettings(string[] settingsArray)
	{
		IsKey = false;
		// Three fields include IsKey, and two fields leave it false. Anything else falls back to
		// KoiPond with index -1. GetSettingsData always writes three fields, so saved data is read
		// back with the key flag.
		if (settingsArray.Length == 3) {
			mGroupType = Utils.ParseEnum<TileGroupType>( settingsArray[0] );
			mGroupIndex = int.Parse( settingsArray[1] );
			IsKey = bool.Parse( settingsArray[2] );
		} else if (settingsArray.Length == 2) {
			mGroupType = Utils.ParseEnum<TileGroupType>( settingsArray[0] );
			mGroupIndex = int.Parse( settingsArray[1] );
		} else {
			mGroupType = TileGroupType.KoiPond;
			mGroupIndex = -1;
		}
	}

	///-------------------------------------------------------------------/
	public override string GetSettingsData()
	{
		StringBuilder sb = StringUtils.GetStringBuilder();
		sb.Append( mGroupType.ToString() + "," );
		sb.Append( mGroupIndex.ToString() + "," );
		sb.Append( IsKey.ToString() );

        return sb.ToString();
	}

	public void SetOverlay(string spriteName)
	{
	}
}
