/*
 * A clay layer with health 1 or 2 that cracks under direct and boost damage but not adjacent
 * damage, and only while no obstacle occupies the same cell. Queued damage goes through
 * DamageClayAction, whose Start calls ApplyDamage with the action's End. Instant damage calls
 * ApplyDamage with no callback. At zero health the tile reports progress, may play an objective
 * effect, and asks the board to destroy it.
 */
using Stores;
using System;
using UnityEngine;
 

public class ClayDeepTile : ObstacleTile
{
  public override void Initialize(GameTileData data)
  {
    mType = BoardTileType.Clay;
    mActive = true;
    Intrusive = false;
    DeepIntrusive = false;
    Trap = false;

    ParseSettings(data.DeepSettings);

    SetSprite();
    SetDepth();
  }

  public override void SetDepth()
  {
    // Lower rows draw later; row 3 gives sorting order 330.
    int row = Globals.Grid.GetRowOfIndex(Index);
    int offset = row * 10;
    ObjectSprite.sortingOrder = 300 + offset;
  }

  public override void SetSprite()
  {
    ObjectSprite.sprite = ResourceManager.GetSprite("Clay_" + Health);
  }

  public override void BoostDamage(ActionSet set, int amount = 1)
  {
    var tile = Globals.Grid.GetObstacleTileAt(Index);

    if (tile == null)
    {
      set.AddAction(new DamageClayAction(this, DamageType.Boost));
    }
  }

  public override void NearDamage(int amount, GameTileType color, ActionSet set)
  {

  }

  public override void DirectDamage(ActionSet set, int amount = 1)
  {
    var tile = Globals.Grid.GetObstacleTileAt(Index);

    if (tile == null)
    {
      set.AddAction(new DamageClayAction(this, DamageType.Direct));
    }
  }

  public override void InstantDirectDamage(int amount = 1)
  {
    var tile = Globals.Grid.GetObstacleTileAt(Index);

    if (tile == null)
    {
      ApplyDamage(null);
    }
  }

  public override void InstantBoostDamage(int amount = 1)
  {
    var tile = Globals.Grid.GetObstacleTileAt(Index);

    if (tile == null)
    {
      ApplyDamage(null);
    }
  }

  void HandleDamage()
  {
  }

  void ParseSettings(string data)
  {
    // Only "1" yields 1; any other string, null included, gives 2.
    Health = (data == "1") ? 1 : 2;
  }

  void ParseSettings(int data)
  {
    // Values above 2 are capped at 2; lower values pass through unchanged.
    if (data > 2)
      data = 2;

    Health = data;
  }

  public override string GetSettingsData()
  {
    return Health.ToString();
  }

  public override int GetSettingsInt()
  {
    return Health;
  }

  public void ApplyDamage(System.Action endAction)
  {
    // Health 2 drops to 1 and the sprite becomes Clay_1. Health 1 drops to 0 and the tile is
    // removed. Health 0 drops below zero, and then only the callback runs.
    Health--;

    if (Health < 0)
    {
      if(endAction != null)
      {
        endAction();
      }
      return;
    }

    BreakEffect();

    if (Health == 0)
    {
      ReportProgress("Clay", "Clay");

      if (Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.Clay))
      {
        var fx = ResourceManager.Create("FX_clayCollectObjective", gameObject.transform.position);
        var handler = fx.GetComponent<ObjectiveCollectionHandler>();
        handler.Activate(ObjectiveType.Clay, null);
      }

      Game.Instance.CurrentLevel.Board.DestroyObstacle(this);

      // The callback runs 0.1 s after removal. Every branch calls endAction when one is given, so
      // a waiting action can end.
      if (endAction != null)
      {
        Wait.For(0.1f, endAction, true);
      }

    }
    else
    {
      SetSprite();
      if (endAction != null)
      {
        endAction();
      }
    }
  }

  void BreakEffect()
  {
    AudioManager.Instance.PlayCue("Audio/Cues/TileIceBurst", 0, true);

    ResourceManager.Create("FX_clayHit", Globals.Grid.GetPositionOf(Index));
  }
}

public class DamageClayAction : BaseAction
{
  private ClayDeepTile Clay;
  private DamageType Type;

  public DamageClayAction(ClayDeepTile clay, DamageType type)
  {
    Clay = clay;
    Type = type;
  }

  public override bool CanStart()
  {
    return true;
  }

  public override bool Start()
  {
    base.Start();

    // End is passed as the callback, so the action finishes only once ApplyDamage has resolved.
    Clay.ApplyDamage(End);

    return true;
  }
}
