/*
 * Replaces or alters what sits at one grid index, with the work chosen by ReplaceType and, for
 * matches, by MatchType. Each constructor fills only the fields its kind reads. Start dispatches
 * to a handler that rebuilds the tile as a boosted tile, swaps its boost or color, or works on a
 * virus or rock obstacle. Handlers end the action themselves, at once, after 0.1 seconds, or from
 * an effect callback.
 */
#pragma warning disable 04

using System;
using UnityEngine;

public class ReplaceTileAction : BaseAction
{
	/// <summary>
	/// Kinds of replacement; Color has no case of its own in Start and reaches the default branch.
	/// </summary>
	public enum Type
	{
		Match,
		Boost,
		Color,
		Virus,
		RemoveVirus,
		DamageRock,
		ColorAndBoost
	}
	
	public int Index = -1;
	public MatchType Match = MatchType.VFour;
	public GameTileType FromType;
	public GameTileType ToType;
	public BoostType ToBoost;
	public Type ReplaceType = Type.Match;
	public GameObject Shaker = null;
	public float LastShake = 0;
			
	Easing.Function mEasingFunc = null;
	
	float mStartTime = 0;
	
	Vector3 mTileOrigin = Vector3.zero;

	/// <summary>
	/// Match constructor: MatchType.None turns it into a Boost replacement, otherwise the match
	/// shape picks the boosted tile; ToBoost is not assigned here.
	/// </summary>
	public ReplaceTileAction(int i, MatchType mt, GameTileType color, Action end = null)
	{
		EndCallback = end;
		Index = i;
		Match = mt;
		FromType = color;
		Tag = "ReplaceTile" + Index + "-" + Match;
		if(mt == MatchType.None)
			ReplaceType = Type.Boost;
		else
			ReplaceType = Type.Match;
	}

	/// <summary>
	/// The delay is kept in mStartTime, which HandleColorReplacement reads before changing the
	/// color.
	/// </summary>
	public ReplaceTileAction(int i, GameTileType toType, Action end = null, float delay = 0)
	{
		EndCallback = end;
		Index = i;
		ToType = toType;
		ReplaceType = Type.Color;
		mStartTime = delay;
	}

	public ReplaceTileAction(int i, BoostType boostType, Action end = null)
	{
		EndCallback = end;
		Index = i;
		ToBoost = boostType;
		ReplaceType = Type.Boost;
	}

	public ReplaceTileAction(int i, GameTileType toType, BoostType boostType, Action end = null)
	{
		EndCallback = end;
		Index = i;
		ToBoost = boostType;
		ToType = toType;
		ReplaceType = Type.ColorAndBoost;
	}

	public ReplaceTileAction(int index, Type type, Action end = null)
	{
		EndCallback = end;
		Index = index;
		ReplaceType = type;
		Tag = "ReplaceTile" + Index + "-" + ReplaceType;
	}
	
	public override bool Start()
	{
		base.Start();
		
		switch(ReplaceType)
		{
			case Type.Match:
			// Lines of five to nine become a color purge, an L shape a bomb, a T shape a cross
			// line clear, and a four line a stripe in the matched color FromType; a vertical four
			// gives a horizontal stripe and a horizontal four a vertical one.
			switch(Match)
			{
				case MatchType.VFive:
				case MatchType.HFive:
				case MatchType.HSix:
				case MatchType.HSeven:
				case MatchType.HEight:
				case MatchType.HNine:
				case MatchType.VSix:
				case MatchType.VSeven:
				case MatchType.VEight:
				case MatchType.VNine:
					HandleColorPurge();
					break;
				case MatchType.ShapeL:
					HandleBomb();
					break;
				case MatchType.HorzT:
					HandleNeutralHorz();
					break;
				case MatchType.VertT:
					HandleNeutralVert();
					break;
				case MatchType.VFour:
					HandleColorHorz();
					break;
				case MatchType.HFour:
					HandleColorVert();
					break;
				case MatchType.None:
					HandleLineClearReplacement();
					break;
				default:
					// Any other match shape returns false and changes nothing.
					return false;
			}
				break;
			case Type.Boost:
				HandleLineClearReplacement();
				break;
			case Type.Virus:
				HandleVirusReplacement();
				break;
			case Type.RemoveVirus:
				HandleVirusRemove();
				break;
			case Type.DamageRock:
				HandleRockDamage();
				break;
			case Type.ColorAndBoost:
				HandleColorAndBoostReplacement();
				break;
			default:
				HandleColorReplacement();
				break;
		}
		return true;
	}
	
	public override bool CanStart()
	{
		return true;
	}
	
	/// <summary>
	/// Destroys the tile already at Index, if any, so a newly created tile can take its place.
	/// </summary>
	void RemoveOldTile()
	{
		var oldTile = Globals.Grid.GetGameTileAt(Index);
		if(oldTile != null) {
			Globals.Board.DestroyTileObject(oldTile, oldTile.Index, true);
		}
	}
	
	void HandleBomb()
	{
		RemoveOldTile();
		var tile = Globals.Board.CreateTileOnGrid(GameTileType.Box, Index, BoostType.Bomb, false);
		tile.Type = GameTileType.Box;
		// Counts toward an achievement once the bomb exists; End follows 0.1 seconds later.
		GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_BOMBS_CREATED");
		Wait.For(.1f, End);
	}
	
	void HandleColorPurge()
	{
		RemoveOldTile();
		var tile = Globals.Board.CreateTileOnGrid(GameTileType.ColorPurge, Index, BoostType.ColorPurge, false);
		tile.Type = GameTileType.ColorPurge;
		GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_COLORPURGES_CREATED");
		Wait.For(.1f, End);
	}

	void HandleNeutralVert()
	{
		RemoveOldTile();
		// Vertical and horizontal T shapes build the same cross line clear tile.
		var tile = Globals.Board.CreateTileOnGrid(GameTileType.LineClear, Index, BoostType.Cross, false);
		tile.Type = GameTileType.LineClear;
		tile.SetSprite();
		GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_STRIPES_CREATED");
		Wait.For(.1f, End);
	}

	void HandleNeutralHorz()
	{
		RemoveOldTile();
		var tile = Globals.Board.CreateTileOnGrid(GameTileType.LineClear, Index, BoostType.Cross, false);
		tile.Type = GameTileType.LineClear;
		tile.SetSprite();
		GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_STRIPES_CREATED");
		Wait.For(.1f, End);
	}

	void HandleColorVert()
	{
		RemoveOldTile();
		var tile = Globals.Board.CreateTileOnGrid(FromType, Index, BoostType.Vert, false);
		tile.Type = FromType;
		tile.SetSprite();
		GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_COLOR_STRIPES_CREATED");
		Wait.For(.1f, End);
	}

	void HandleColorHorz()
	{
		RemoveOldTile();
		var tile = Globals.Board.CreateTileOnGrid(FromType, Index, BoostType.Horz, false);
		tile.Type = FromType;
		tile.SetSprite();
		GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_COLOR_STRIPES_CREATED");
		Wait.For(.1f, End);
	}

	void HandleLineClearReplacement()
	{
		// Keeps the existing tile and only changes its boost to ToBoost.
		var tile = Globals.Grid.GetGameTileAt(Index);
		tile.Boost = ToBoost;
		tile.SetSprite();
		Wait.For(.1f, End);
	}

	void HandleColorReplacement()
	{
		// With a delay of 0.01 seconds or less the color changes at once.
		if(mStartTime > .01f)
		{
			Wait.For(mStartTime, () => {
				ChangeColor();
			});
		}
		else
		{
			ChangeColor();
		}
		return;
	}
	
	void ChangeColor()
	{
		var tile = Globals.Grid.GetGameTileAt(Index);

		if(tile == null)
		{
			End();
			return;
		}
		
		// A virus obstacle on the cell blocks the change; a trap obstacle is read now and applied
		// to the recolored tile in the callback.
		ObstacleTile obstacle = Globals.Grid.GetObstacleTileAt(Index);

		if(obstacle != null && obstacle.Type == BoardTileType.Virus)
		{
			End();
			return;
		}

		GameObject preEffect = ResourceManager.Create("ColorChangeEffect");

		if(preEffect == null)
		{
			End();
			return;
		}

		ColorChangeEffect postEffect = preEffect.GetComponent<ColorChangeEffect>();

		if(postEffect == null)
		{
			End();
			return;
		}
		postEffect.Initialize(Globals.Grid.GetPositionOf(tile.Index), delegate{
			tile.Type = ToType;
			Globals.Grid.Change(tile.Index);
			
			tile.SetSprite();

			if(obstacle != null && obstacle.Trap)
			{
				tile.Trapped = true;
			}
			End();
		});
	}

	void HandleColorAndBoostReplacement()
	{
		var tile = Globals.Grid.GetGameTileAt(Index);

		if(tile == null)
		{
			End();
			return;
		}
		GameObject preEffect = ResourceManager.Create("ColorChangeEffect");
		ColorChangeEffect postEffect = preEffect.GetComponent<ColorChangeEffect>();

		// Sets color and boost together in the effect callback and does not consult any obstacle
		// on the cell.
		postEffect.Initialize(Globals.Grid.GetPositionOf(tile.Index), delegate{
			tile.Type = ToType;
			tile.Boost = ToBoost;
			Globals.Grid.Change(tile.Index);
			
			tile.SetSprite();
			End();
		});
	}

	void HandleVirusRemove()
	{
		// The obstacle at Index is cast to ThornsObstacle; invulnerable thorns are left intact and
		// only a log line is written.
		ThornsObstacle thorns = (ThornsObstacle)Globals.Grid.GetObstacleTileAt(Index);

		if(thorns == null)
		{
			End();
			return;
		}

		if(thorns.Invulnerable)
		{
			Logger.Log($"VirusRemove action stopped because thorns are invulnerable!");
			End();
			return;
		}
		thorns.BreakThorns();
		End();
	}

	void HandleVirusReplacement()
	{
		// Places a virus obstacle at Index; ActiveUpdate shakes only for this kind and only after
		// ShakeInitialize sets Shaker.
		ThornsObstacle thorns = (ThornsObstacle)Globals.Board.CreateObstacleOnGrid(Index, BoardTileType.Virus, 0);

		if(thorns == null)
			return;
	}

	void HandleRockDamage()
	{
		RockTile rock = (RockTile)Globals.Grid.GetObstacleTileAt(Index);

		if(rock == null)
		{
			End();
			return;
		}

		rock.DoDamage();

		End();
	}
	
	void MakeRemoveSparkles(GameTile toRemove)
	{
		GameObject matchEffectPrefab = ResourceManager.Instance.GetPrefab("MatchEffect");

		if(matchEffectPrefab == null)
			return;

		// Settings are written on the prefab's first child before Instantiate, so the new copy
		// starts with 2 to 7 animation cycles and a start speed from 10 to 15.
		GameObject particleGO = matchEffectPrefab.transform.GetChild(0).gameObject;

		ParticleSystem ps = particleGO.GetComponent<ParticleSystem>();
		var aPS = ps.textureSheetAnimation; 
		aPS.cycleCount = UnityEngine.Random.Range(2, 8);
		ps.startSpeed = UnityEngine.Random.Range(10f, 15f);
		ParticleSystemRenderer psr = particleGO.GetComponent<ParticleSystemRenderer>();
		// The material path is built from the removed tile's type, and the spawned effect is
		// destroyed 1.25 seconds later.
		psr.material = Resources.Load($"VFX/Materials/Multi{toRemove.Type}StarMaterial") as Material;
		GameObject go = GameObject.Instantiate(matchEffectPrefab, toRemove.gameObject.transform.position, Quaternion.identity);
		Wait.For(1.25f, delegate{
			GameObject.Destroy(go);
		});
	}
	
	void ShakeInitialize(GameObject toShake)
	{
		Shaker = toShake;
		LastShake = Time.time;
		// mStartTime is overwritten with the current time here, replacing any delay stored by the
		// color constructor.
		mStartTime = Time.time;
		mEasingFunc = Easing.EaseFunction(EaseType.EaseOutQuad);
		mTileOrigin = Globals.Grid.GetPositionOf(Index);
	}
	
	public override void ActiveUpdate()
	{
		if(ReplaceType != ReplaceTileAction.Type.Virus || Shaker == null)
			return;
		
		float AMT = 10;
		float xAmt = .07f;
		float yAmt = .07f;
		float delayAmt = .02f;
		bool fade = true;
		float TIME = .5f;
		// The shake updates at most once every 0.02 seconds; t is elapsed time over 0.5, so 0.25
		// seconds after ShakeInitialize t is 0.5, and t is not clamped at 1.
		if(fade && LastShake+delayAmt < Time.time)
		{
			float t = (Time.time-mStartTime)/TIME;
			float amt = mEasingFunc(0, AMT, t);
			float ax = mEasingFunc(0, xAmt, t);
			float ay = mEasingFunc(0, yAmt, t);
			
			// The shaken object jumps to a random offset within eased bounds growing toward 0.07
			// around its grid origin, with z set to 0, and tilts around z by an eased angle
			// growing toward AMT degrees.
			Shaker.transform.position = new Vector3(
				mTileOrigin.x + UnityEngine.Random.Range(-ax, ax),
				mTileOrigin.y + UnityEngine.Random.Range(-ay, ay), 
				0
			);
			Shaker.transform.eulerAngles = new Vector3(
				0, 
				0,
				UnityEngine.Random.Range(-amt, amt)
			);
			LastShake = Time.time;
		}
	}
}
