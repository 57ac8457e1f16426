/*
 * Base class for board obstacles. It holds flags and health that subclasses set in Initialize, and
 * routes Damage and InstantDamage by damage type to virtual hooks that do nothing unless
 * overridden. Highlight stores the flag and calls SetDepth so subclasses can raise their sorting
 * order. While a highlighted obstacle is a trap, Update keeps it positioned over the game tile in
 * its cell.
 */
using UnityEngine;
using System;

public class ObstacleTile : BaseTile
{
    protected BoardTileType mType;
    public SpriteRenderer ObjectSprite;
    protected bool mActive;
    protected LetterType mLetter;
    protected GameTileType mLockColor;
    protected bool mRandomSpawn;
    protected bool mHighlight;
    public bool Intrusive;
    public bool DeepIntrusive;
    /// <summary>
    /// Subclasses set Health: net obstacles start at 1, and rocks read it from their settings.
    /// </summary>
    public int Health;

    #region Common
    public override void Initialize(GameTileData data)
    {
        mActive = true;
    }
    #endregion

    #region Accessors
    public bool Active
    {
        get { return mActive; }
    }
    public LetterType Letter
    {
        get { return mLetter; }
    }

    public GameTileType LockColor
    {
        get { return mLockColor; }
    }

    public bool RandomSpawn
    {
        get { return mRandomSpawn; }
    }

    /// <summary>
    /// Set by subclasses; together with mHighlight, it makes Update follow the tile below.
    /// </summary>
    public bool Trap { get; set; }

    public BoardTileType Type
    {
        get { return mType; }
        set { mType = value; }
    }
    #endregion

    protected virtual void Update()
    {
        if (mHighlight && Trap)
        {
            GameTile trapped = Globals.Grid.GetGameTileAt(Index);
            // Unity's bool conversion on objects also treats a destroyed tile as missing.
            if (trapped)
            {
                gameObject.transform.position = trapped.gameObject.transform.position;
            }
        }
    }

    #region Visual
    public override void SetSprite()
    {
        Logger.Log("Setting Sprite on Actor Tile", 0);
    }

    /// <summary>
    /// Empty by default; obstacles with sprites override it to compute sorting order from their row
    /// and highlight.
    /// </summary>
    public virtual void SetDepth(){}
    #endregion

    public void MoveComplete()
    {
        Signal.Send<int>(SigType.EndAction, id);
    }

    #region Damage
    public override void Damage(DamageType type, GameTileType color, int amount, ActionSet set)
    {
        // Damage types other than Boost, Adjacent and Direct fall through with no effect, here and
        // in InstantDamage.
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

    #region Visual
    public void Highlight(bool b)
    {
        // Overrides read mHighlight in SetDepth, so the flag must be stored before the call.
        mHighlight = b;
        SetDepth();
    }
    #endregion

    #region Types
    #region Common
    public virtual void NearDamage(int amount, GameTileType color, ActionSet set) {  }
    public virtual void BoostDamage(ActionSet set, int amount = 1) { }
    public virtual void DirectDamage(ActionSet set, int amount = 1) { }
    #endregion

    #region Instant
    public virtual void InstantNearDamage(int amount, GameTileType color) { }
    public virtual void InstantBoostDamage(int amount = 1) { }
    public virtual void InstantDirectDamage(int amount = 1) { }
    #endregion
    #endregion

    #region Data
    public virtual string GetSettingsData()
    {
        return string.Empty;
    }

    public virtual int GetSettingsInt()
    {
        return 0;
    }
    #endregion

    /// <summary>
    /// Does nothing by default; obstacles that trap tiles override it.
    /// </summary>
    public virtual void SetTrap(GameTile tile)
    {
        ;
    }

    public void ReportProgress(string ios, string android)
    {
        GameCenterManager.Instance.IncrementAndReportProgress(android);
    }
}
