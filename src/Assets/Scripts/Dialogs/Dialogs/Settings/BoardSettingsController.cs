/*
 * Level-editor dialog for the current level's spawn settings. Initialize copies the level's
 * letter-spawn numbers into properties and builds one module per colour tile and one per special
 * droppable tile, each seeded from the level editor's spawn data. The user edits those modules and
 * properties while the dialog is open. Exit calls SaveAll before the slide-out, which rebuilds the
 * level's SpawnTiles list and writes the numbers back into its GamePlay settings. Initialize needs
 * LevelEditor.Instance.mThisLevel to be set.
 */
using UnityEngine;
using System.Collections.Generic;

using Gameplay;
using UI;

public class BoardSettingsController : DialogController {
  public GameObject TilesPanel;
  public GameObject SpecialPanel;
  /// <summary>
  /// The built modules are kept here so SaveAll can read their edited values back in creation
  /// order.
  /// </summary>
  private List<GameTileSettingsController> GameTiles = new List<GameTileSettingsController>();
  private List<SpecialTileSettingsController> SpecialTiles = new List<SpecialTileSettingsController>();

  public int LetterSpawnMaxTotal { get; set; }
  public int LetterSpawnMaxAtOnce { get; set; }
  public int LetterSpawnUseableChance { get; set; }
  public int LetterSpawnWildChance { get; set; }
  public int LetterSpawnLifeSpan { get; set; }
  public int LetterSpawnNetTileInterval { get; set; }
  public int LetterSpawnGrossTileInterval { get; set; }
  public int LetterSpawnNetMovesInterval { get; set; }
  public int LetterSpawnGrossMovesInterval { get; set; }

  public string LevelName { get; set; }
  public string LevelArea { get; set; }
  public int GridWidth { get; set; }
  public int GridHeight { get; set; }

  public string ID {
    get {
      return (LevelEditor.Instance.mThisLevel == null) ? string.Empty :
            "ID: " + LevelEditor.Instance.mThisLevel.ID.ToString();
    }
  }

  public override bool Initialize(string name) {
    base.Initialize(name);

    GridWidth = LevelEditor.Instance.mThisLevel.Width;
    GridHeight = LevelEditor.Instance.mThisLevel.Height;
    // Offsets the dialog by -1100 on y; Enter's SlideUp by the same 1100 brings it back to its
    // resting place.
    MoveBy(gameObject, new Vector3(0, -1100, 0));

    FillGameTiles();
    FillSpecialTiles();
    FillColorLetters();
    PopulateNumberSliders();
    return true;
  }

  public override void Terminate() {
    base.Terminate();
  }

  public override void Enter() {
    base.Enter();
    InputManager.Instance.InputSelect();
    // Entered is passed as the completion callback, so it runs only after the quarter-second slide
    // finishes.
    SlideUp(gameObject, 1100, .25f, Entered, delay: 0, easeType: EaseType.EaseOutQuart);
  }

  public override void Entered() {
    base.Entered();
  }

  public override void Exit(bool terminate) {
    InputManager.Instance.InputDeselect();
    // Values are saved before the slide-out starts, while the modules still hold the user's input;
    // Exited is the slide's completion callback.
    SaveAll();
    SlideDown(gameObject, 1100, .25f, Exited, delay: 0, easeType: EaseType.EaseOutQuad);
    base.Exit(terminate);
  }

  /// <summary>
  /// Copies each of the nine letter-spawn settings from the level's GamePlay into the bound
  /// properties; SaveAll writes the same nine back.
  /// </summary>
  private void PopulateNumberSliders() {
    LetterSpawnMaxTotal = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnMaxTotal;
    LetterSpawnMaxAtOnce = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnMaxAtOnce;
    LetterSpawnUseableChance = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnUseableChance;
    LetterSpawnWildChance = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnWildChance;
    LetterSpawnLifeSpan = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnLifeSpan;
    LetterSpawnNetTileInterval = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnNetTileInterval;
    LetterSpawnGrossTileInterval = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnGrossTileInterval;
    LetterSpawnNetMovesInterval = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnNetMovesInterval;
    LetterSpawnGrossMovesInterval = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnGrossMovesInterval;
  }

  /// <summary>
  /// Creates one GameTileSettings module per colour tile and lays them out two per row. Each module
  /// is seeded from the level's spawn data for that tile type, or set inactive with zeros when the
  /// level has none.
  /// </summary>
  private void FillGameTiles() {
    var tiles = Game.Instance.Tiles.GetColors;

    for (int i = 0; i < tiles.Count; ++i) {
      var module = DialogManager.Instance.AddModuleOld("GameTileSettings", this, TilesPanel) as GameTileSettingsController;
      var gameobject = module.gameObject;

      //positions tiles in grid
      int row = i / 2;//2 columns
      // Example: tile index 3 gives row 1 and column 1, so its anchors span x 0.5 to 1.0 and y
      // 0.33 to 0.67; each row takes a third of the panel height, starting from the top.
      int space = i % 2;
      var rect = gameobject.GetComponent<RectTransform>();
      rect.anchorMin = new Vector2(space * .5f, .66f - (row * .33f));
      rect.anchorMax = new Vector2((space * .5f) + .5f, 1 - (row * .33f));

      module.TileSprite = ResourceManager.GetSprite(tiles[i].Type.ToString() + Globals.NormalTileSuffix);
      module.TileType = tiles[i].Type;

      var spawnData = GameUtils.GetLevelEditorSpawnData(tiles[i].Type);
      if (spawnData == null) {
        module.Weight = 0;//must do 0 not default
        module.Interval = 0;//must do 0 not default
        module.Active = false;
      } else {
        module.Weight = spawnData.Weight;
        // Colour tiles only show the gross interval, and SaveAll passes it back as their single
        // interval value.
        module.Interval = spawnData.GrossInterval;
        module.Active = spawnData.Active;
      }

      GameTiles.Add(module);
    }
  }

  /// <summary>
  /// Follows the same pattern as FillGameTiles for special droppable tiles, but stacks them in one
  /// column and carries the full set of count, interval and objective settings.
  /// </summary>
  private void FillSpecialTiles() {
    var tiles = Game.Instance.Tiles.GetSpecialDropables;

    for (int i = 0; i < tiles.Count; ++i) {
      var module = DialogManager.Instance.AddModuleOld("SpecialTileSettings", this, SpecialPanel) as SpecialTileSettingsController;
      var gameobject = module.gameObject;

      //positions tiles
      var rect = gameobject.GetComponent<RectTransform>();
      // Each row is 60 units tall and sits 60 units below the previous one, so index 2 is at y =
      // -120.
      rect.anchoredPosition = new Vector2(0, -60 * i);
      rect.sizeDelta = new Vector2(0, 60);

      module.TileSprite = ResourceManager.GetSprite(GameUtils.GetSpriteNameForTileType(tiles[i].Type));
      module.TileType = tiles[i].Type;

      var spawnData = GameUtils.GetLevelEditorSpawnData(tiles[i].Type);
      if (spawnData == null) {
        module.Max = 0;
        module.MaxAtOnce = 0;
        module.GrossMovesInterval = 0;
        module.GrossTilesInterval = 0;
        module.NetTilesInterval = 0;
        module.Weight = 0;
        module.Active = false;
        module.ObjectiveStopDrop = false;
      } else {
        module.Max = spawnData.Max;
        module.MaxAtOnce = spawnData.MaxAtOnce;
        module.GrossMovesInterval = spawnData.GrossInterval;
        module.GrossTilesInterval = spawnData.GrossTileInterval;
        module.NetMovesInterval = spawnData.NetInterval;
        module.NetTilesInterval = spawnData.NetTileInterval;
        module.Weight = spawnData.Weight;
        module.Active = spawnData.Active;
        module.ObjectiveStopDrop = spawnData.StopWhenObjectiveIsMet;
      }
      SpecialTiles.Add(module);
    }
  }

  private void FillColorLetters() {
  }

  /// <summary>
  /// Builds one SpawnData per module, using the short constructor for colour tiles and the full one
  /// for special tiles. It then replaces the level's non-dispenser spawn entries with that list and
  /// copies the letter-spawn properties back.
  /// </summary>
  private void SaveAll() {
    List<SpawnData> spawnData = new List<SpawnData>();

    //gets regular tiles
    for (int i = 0; i < GameTiles.Count; ++i) {
      SpawnData data = new SpawnData(GameTiles[i].TileType, GameTiles[i].Active,
                           GameTiles[i].Interval, GameTiles[i].Weight);
      spawnData.Add(data);
    }

    //gets special tiles
    for (int i = 0; i < SpecialTiles.Count; ++i) {
      SpawnData data = new SpawnData(SpecialTiles[i].TileType, SpecialTiles[i].Active, SpecialTiles[i].Weight,
                           SpecialTiles[i].Max, SpecialTiles[i].MaxAtOnce,
                           SpecialTiles[i].GrossMovesInterval, SpecialTiles[i].NetMovesInterval,
                           SpecialTiles[i].GrossTilesInterval, SpecialTiles[i].NetTilesInterval,
                           SpecialTiles[i].ObjectiveStopDrop);
      spawnData.Add(data);
    }

    //saves our data
    for (int i = LevelEditor.Instance.mThisLevel.SpawnTiles.Count - 1; i >= 0; --i) {
      if (!LevelEditor.Instance.mThisLevel.SpawnTiles[i].IsDispenser) {
        LevelEditor.Instance.mThisLevel.SpawnTiles.RemoveAt(i);
      }
    }
    LevelEditor.Instance.mThisLevel.SpawnTiles.AddRange(spawnData);

    //Save our level editor values
    LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnMaxTotal = LetterSpawnMaxTotal;
    LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnMaxAtOnce = LetterSpawnMaxAtOnce;
    LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnUseableChance = LetterSpawnUseableChance;
    LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnWildChance = LetterSpawnWildChance;
    LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnLifeSpan = LetterSpawnLifeSpan;
    LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnNetTileInterval = LetterSpawnNetTileInterval;
    LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnGrossTileInterval = LetterSpawnGrossTileInterval;
    LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnNetMovesInterval = LetterSpawnNetMovesInterval;
    LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnGrossMovesInterval = LetterSpawnGrossMovesInterval;
  }
}
