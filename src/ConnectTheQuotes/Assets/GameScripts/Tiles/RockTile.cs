/*
 * Rock obstacle whose health comes from its settings and which may carry a letter. Queued adjacent
 * or boost damage adds a DamageRock replace tile action, while instant adjacent, boost or direct
 * damage calls DoDamage directly. DoDamage removes one health and either swaps the sprite with a
 * hit effect or, at zero, breaks the rock, collects its letter into the quote, reports the
 * objective and destroys the obstacle.
 */
using UnityEngine;
using System;

public class RockTile : ObstacleTile
{
    public TextMesh LetterMesh;
    public MeshRenderer LetterRenderer;

    #region Common
    public override void Initialize(GameTileData data)
    {
        // Settings are parsed first so Health is set before SetSprite builds the sprite name from
        // it.
        ParseSettings(data.ObstacleSettings);

        mType = data.Board;
        mLetter = LetterType.None;
        mActive = true;
        Intrusive = true;
        DeepIntrusive = false;
        Trap = false;
        
        SetSprite();
    }
    #endregion

    #region Visual
    public override void SetSprite()
    {
        // n picks variant 1, 2 or 3, since integer Range excludes 4, but a rock at health 1 uses
        // variant 5; health 2 with n of 3 loads grassRock2Health_3.
        int n = UnityEngine.Random.Range(1, 4);
        if (Letter == LetterType.None)
        {
            ObjectSprite.sprite = ResourceManager.GetSprite("grassRock" + Health + "Health_" + (Health == 1 ? "5" : n.ToString()));
            LetterMesh.gameObject.SetActive(false);
            LetterMesh.text = mLetter.ToString();
        }
        else
        {
            ObjectSprite.sprite = ResourceManager.GetSprite("RockLetter_" + Health);
            LetterMesh.text = mLetter.ToString();
            ObjectSprite.gameObject.transform.localScale = (Vector3.one * 1.2f);
        }
        SetDepth();
    }

    public override void SetDepth()
    {
        // Depth counts rows from one: row 2 gives 531 for the rock and 532 for its letter, or 781
        // and 782 when highlighted.
        ObjectSprite.sortingOrder = 500 + (Globals.Grid.GetRowOfIndex(Index) + 1) * 10 + 1 + (mHighlight ? 250 : 0);
        LetterRenderer.sortingOrder = 500 + (Globals.Grid.GetRowOfIndex(Index) + 1) * 10 + 2 + (mHighlight ? 250 : 0);
    }
    #endregion

    #region Damage
    public override void NearDamage(int amount, GameTileType color, ActionSet set)
    {
        HandleDamage(set);
    }

    public override void BoostDamage(ActionSet set, int amount = 1)
    {
        HandleDamage(set);
    }

    public override void InstantDirectDamage(int amount = 1)
    {
        DoDamage();
    }

    public override void InstantNearDamage(int amount, GameTileType color)
    {
        InstantHandleDamage();
    }

    public override void InstantBoostDamage(int amount = 1)
    {
        InstantHandleDamage();
    }
    #endregion

    #region InstantHandlers
    private void InstantHandleDamage()
    {
        DoDamage();
    }

    public void DoDamage()
    {
        Health--;

        if (Health <= 0)
        {
            ResourceManager.Create("FX_rockBreak", Globals.Grid.GetPositionOf(Index));
            AudioManager.Instance.PlayCue("Audio/Cues/TileGrass1");

            // The letter is collected before the obstacle is destroyed; a rock with no letter
            // collects nothing.
            CollectLetter(true);

            if(Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.ClearRocks))
            {
                GameObject objective = ResourceManager.Create("FX_rockCollectObjective", gameObject.transform.position);
                ObjectiveCollectionHandler oHandler = objective.GetComponent<ObjectiveCollectionHandler>();
                oHandler.Activate(ObjectiveType.ClearRocks);
            }

            Game.Instance.CurrentLevel.Board.DestroyObstacle(this);
            Debug.LogWarning("Handling Achievement");
            GameCenterManager.Instance.IncrementAndReportProgress("YOUR_ROCKS_ACHIEVEMENT_ID");

        }
        else
        {
            ResourceManager.Create("FX_rockHit", Globals.Grid.GetPositionOf(Index));
            // A surviving hit plays cue 2 at health 1 and cue 3 otherwise, while a break plays cue
            // 1.
            string cue = "Audio/Cues/TileGrass" + (Health == 1 ? "2" : "3");
            AudioManager.Instance.PlayCue(cue);
            SetSprite();
        }
    }
    #endregion

    #region Data
    private void ParseSettings(string settings)
    {
        Health = Utils.StringToInt(settings, 3);
    }

    private void ParseSettings(int settings)
    {
        Health = settings;
    }

    public override string GetSettingsData()
    {
        // The saved settings value is the current health, which Initialize parses back.
        return Health.ToString();
    }

    public override int GetSettingsInt()
    {
        return Health;
    }
    #endregion

    #region Action Handlers
    private void HandleDamage(ActionSet set)
    {
        set.AddAction(new ReplaceTileAction(Index, ReplaceTileAction.Type.DamageRock, null));
    }

    public void CollectLetter(bool delay = true)
    {
        Vector3 pos = gameObject.transform.position;
        LetterType letter = Letter;
        switch (letter)
        {
            case LetterType.None:
                break;
            default:
                Logger.Log("COLLECT LETTER " + letter.ToString(), 2);
                // A letter other than None is passed to the quote with the rock's position and the
                // delay flag, then reported to telemetry with this index.
                Game.Instance.CurrentLevel.Quote.FillAllAvailableLetters(letter, pos, delay);
                TelemetryManager.ProcessCollectRockLetter(letter, Index);
                break;
        }
    }

    #endregion
}
