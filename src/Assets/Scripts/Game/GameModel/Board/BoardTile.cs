/*
 * A board cell that records whether it is playable, invisible or an edge-fall cell, colours its
 * sprites in a checkerboard, and builds border pieces from neighbour flags. Damage and
 * InstantDamage route each damage type to virtual hooks that are empty here, for subclasses to
 * override. SetColors should run before SetEdges, since CreateEdge hands each new edge the stored
 * colours; edges made earlier get default(Color), transparent black, until SetColors is called
 * again.
 */
using Stores;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoardTile : BaseTile
{
  #region Board Tile State
  public BoardTileType Type;

  // EdgeFall
  public SpriteRenderer EdgeFallSprite;

  // Base Forground (estetics only)
  public SpriteRenderer ForegroundSprite;

  // State
  public bool IsPlayable
  {
    get { return Type == BoardTileType.Normal; }
  }

  private bool mIsEdgeFall;
  public bool IsEdgeFall
  {
    get { return mIsEdgeFall; }
  }

  public SpriteRenderer BaseSprite;

  private Color mBaseColor;
  private Color mHighlightColor;

  private List<BoardEdge> mEdges = new List<BoardEdge>();

  private bool Invisible;
  public bool IsInvisible
  {
    get { return Invisible; }
  }
  public bool Invulnerable;

  #endregion

  void Start()
  {
    // The debug indicator is added once, only when Globals.DebugTiles is set at Start.
    if (Globals.DebugTiles)
    {
      gameObject.AddComponent<BoardTileIndicator>();
    }
  }

  void Update()
  {
  }

  public override void Initialize(GameTileData data)
  {
    // Every board type except Empty becomes Normal; Dispenser survives only as the Invisible flag,
    // so such cells still count as playable.
    Type = (data.Board == BoardTileType.Empty) ? BoardTileType.Empty : BoardTileType.Normal;
    Invisible = data.Board == BoardTileType.Dispenser;

    SetAsEdgeFall(data.IsEdgeFall);
  }

  /// <summary>
  /// The flag and the edge-fall sprite's active state always change together.
  /// </summary>
  public void SetAsEdgeFall(bool i_true)
  {
    if (i_true)
    {
      mIsEdgeFall = true;
      EdgeFallSprite.gameObject.SetActive(true);
    }
    else
    {
      mIsEdgeFall = false;
      EdgeFallSprite.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// SetSprite then takes its else branch and clears both sprites.
  /// </summary>
  public void HideBoard()
  {
    Invisible = true;
    SetSprite();
  }

  /// <summary>
  /// The colours are stored so edges created later use them, and edges that already exist are
  /// recoloured now.
  /// </summary>
  public void SetColors(Color normal, Color alt, Color highlight)
  {
    BaseSprite.color = normal;
    ForegroundSprite.color = alt;

    mBaseColor = normal;
    mHighlightColor = highlight;

    for (int i = 0; i < mEdges.Count; ++i)
    {
      mEdges[i].SetColors(normal, highlight);
    }
    SetSprite();
  }

  public virtual void SetSettings(string[] settingsArray, BoardTileType boardTile)
  {

  }

  #region Base Class Overrides

  public override void Terminate()
  {
  }

  public void SetType(BoardTileType t, int index, GameTileType color)
  {
  }

  public void SetLetter(LetterType t)
  {
  }

  public override void SetSprite()
  {
    if (Type == BoardTileType.Normal && !Invisible)
    {
      Direction dir = Game.Instance.CurrentLevel.Board.Grid.GetDirectionAt(Index);
      // Checkerboard: the foreground is hidden where column and row parity match, for example
      // (2,4) or (3,5), and kept at (2,3). Nothing here turns it back on.
      if (dir.y % 2 == dir.x % 2)
      {
        ForegroundSprite.gameObject.SetActive(false);
      }
      BaseSprite.sprite = ResourceManager.GetSprite("BoardBaseWhite");
    }
    else
    {
      // Empty or invisible cells show no sprite at all.
      ForegroundSprite.sprite = null;
      BaseSprite.sprite = null;
    }
  }

  /// <summary>
  /// Damage types other than these three are ignored; each hook takes its arguments in its own
  /// order.
  /// </summary>
  public override void Damage(DamageType type, GameTileType color, int amount, ActionSet set)
  {
    if (type == DamageType.Boost)
    {
      BoostDamage(set, amount);
    }
    else if (type == DamageType.Adjacent)
    {
      NearDamage(amount, color, set);
    }
    else if (type == DamageType.Direct)
    {
      DirectDamage(set, amount);
    }
  }

  public override void InstantDamage(DamageType type, GameTileType color, int amount)
  {
    if (type == DamageType.Boost)
    {
      InstantBoostDamage(amount);
    }
    else if (type == DamageType.Adjacent)
    {
      InstantNearDamage(amount, color);
    }
    else if (type == DamageType.Direct)
    {
      InstantDirectDamage(amount);
    }
  }

  #endregion

  #region Notifications & Damage


  public virtual void InstantNearDamage(int amount, GameTileType color)
  {

  }

  public virtual void InstantDirectDamage(int amount)
  {

  }

  public virtual void InstantBoostDamage(int amount)
  {

  }

  public virtual void NearDamage(int amount, GameTileType color, ActionSet set)
  {

  }

  public virtual void BoostDamage(ActionSet set, int amount = 1)
  {

  }

  public virtual void DirectDamage(ActionSet set, int amount = 1)
  {

  }



  /// <summary>
  /// edges holds nine neighbour flags, true meaning a neighbour is present, so it needs at least
  /// nine entries. Slots 1, 3, 5 and 7 pick flat edges and slots 0, 2, 6 and 8 pick corners. A cell
  /// with no neighbours gets four FlatShort and four CornerOuter pieces.
  /// </summary>
  public void SetEdges(bool[] edges)
  {
    // Flat edges first
    if (!edges[3] )
    {
      // The top edge is drawn when slot 3 is false, and slots 1 and 7 choose the piece: both set
      // gives FlatLong, only 1 FlatLeft, only 7 FlatRight, neither FlatShort. The other three
      // sides follow the same pattern with their own slots.
      if (edges[1])
      {
        if (edges[7])
        {
          CreateEdge(EdgeOrientation.Top, "FlatLong", false);
        }
        else
        {
          CreateEdge(EdgeOrientation.Top, "FlatLeft", false);
        }
      }
      else if (edges[7])
      {
        CreateEdge(EdgeOrientation.Top, "FlatRight", false);
      }
      else
      {
        CreateEdge(EdgeOrientation.Top, "FlatShort", false);
      }
    }

    if (!edges[5])
    {
      if (edges[7])
      {
        if (edges[1])
        {
          CreateEdge(EdgeOrientation.Bottom, "FlatLong", false);
        }
        else
        {
          CreateEdge(EdgeOrientation.Bottom, "FlatLeft", false);
        }
      }
      else if (edges[1])
      {
        CreateEdge(EdgeOrientation.Bottom, "FlatRight", false);
      }
      else
      {
        CreateEdge(EdgeOrientation.Bottom, "FlatShort", false);
      }
    }

    if (!edges[1] )
    {
      if (edges[5] )
      {
        if (edges[3] )
        {
          CreateEdge(EdgeOrientation.Left, "FlatLong", false);
        }
        else
        {
          CreateEdge(EdgeOrientation.Left, "FlatLeft", false);
        }
      }
      else if (edges[3] )
      {
        CreateEdge(EdgeOrientation.Left, "FlatRight", false);
      }
      else
      {
        CreateEdge(EdgeOrientation.Left, "FlatShort", false);
      }
    }

    if (!edges[7])
    {
      if (edges[3] )
      {
        if (edges[5] )
        {
          CreateEdge(EdgeOrientation.Right, "FlatLong", false);
        }
        else
        {
          CreateEdge(EdgeOrientation.Right, "FlatLeft", false);
        }
      }
      else if (edges[5] )
      {
        CreateEdge(EdgeOrientation.Right, "FlatRight", false);
      }
      else
      {
        CreateEdge(EdgeOrientation.Right, "FlatShort", false);
      }
    }

    // if no neighbors in direction, its a corner
    if (!edges[0]  && !edges[3]  && !edges[1] )
    {
      CreateEdge(EdgeOrientation.Top, "CornerOuter", true);
    }

    if (!edges[6]  && !edges[3]  && !edges[7] )
    {
      CreateEdge(EdgeOrientation.Right, "CornerOuter", true);
    }

    if (!edges[8]  && !edges[5]  && !edges[7] )
    {
      CreateEdge(EdgeOrientation.Bottom, "CornerOuter", true);
    }

    if (!edges[2]  && !edges[5]  && !edges[1] )
    {
      CreateEdge(EdgeOrientation.Left, "CornerOuter", true);
    }


    // Inner corner: both side slots are set but the diagonal is clear, for example 3 and 1 set
    // with 0 clear.
    if (!edges[0]  && edges[3]  && edges[1] )
    {
      CreateEdge(EdgeOrientation.Top, "CornerInner", true);
    }

    if (!edges[6]  && edges[3]  && edges[7] )
    {
      CreateEdge(EdgeOrientation.Right, "CornerInner", true);
    }

    if (!edges[8]  && edges[5]  && edges[7] )
    {
      CreateEdge(EdgeOrientation.Bottom, "CornerInner", true);
    }

    if (!edges[2]  && edges[5]  && edges[1] )
    {
      CreateEdge(EdgeOrientation.Left, "CornerInner", true);
    }

    // Diagonal corners
    if (edges[0]  && !edges[3]  && !edges[1] )
    {
      // Diagonal corner: only the diagonal neighbour is present, with both side slots clear.
      CreateEdge(EdgeOrientation.Top, "DiagonalCorner", true);
    }

    if (edges[6]  && !edges[3]  && !edges[7] )
    {
      CreateEdge(EdgeOrientation.Right, "DiagonalCorner", true);
    }

    if (edges[8]  && !edges[5]  && !edges[7] )
    {
      CreateEdge(EdgeOrientation.Bottom, "DiagonalCorner", true);
    }

    if (edges[2]  && !edges[5]  && !edges[1] )
    {
      CreateEdge(EdgeOrientation.Left, "DiagonalCorner", true);
    }
  }

  /// <summary>
  /// mEdges is never cleared, so every call adds another edge object. Each edge gets the currently
  /// stored mBaseColor and mHighlightColor.
  /// </summary>
  public void CreateEdge(EdgeOrientation facing, string sprite, bool corner)
  {
    GameObject go = ResourceManager.Create("BoardEdge");
    mEdges.Add(go.GetComponent<BoardEdge>());
    go.GetComponent<BoardEdge>().Initialize(this, facing, sprite, corner, mBaseColor, mHighlightColor);
  }

  #endregion

  public virtual string GetSettingsData()
  {
    return string.Empty;
  }
}
