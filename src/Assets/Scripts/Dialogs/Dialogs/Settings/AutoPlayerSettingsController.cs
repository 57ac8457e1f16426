/*
 * Settings dialog that, during Initialize, adds one AutoPlayLevelModule row under ScrollContent
 * for each ID in Game.Instance.LevelSequence; its play handler then starts the auto player.
 */
using UnityEngine;

public class AutoPlayerSettingsController : DialogController {
  public GameObject ScrollContent;
  public GameObject Content;

  public override bool Initialize(string name) {
    base.Initialize(name);

    CreateLevelModules();

    return true;
  }

  public override void Terminate() {
    base.Terminate();
  }

  public override void Enter() {
    base.Enter();
    Entered();
  }

  public override void Exit(bool terminate) {
    base.Exit(terminate);
    Exited();
  }

  public void HandlePlay() {
    Game.Instance.InitializeAutoPlayer();
    if (Game.Instance.AutoPlayEngaged) {
      // The dialog closes only when the auto player actually became engaged; otherwise it stays
      // open.
      DialogManager.Instance.Remove("AutoPlayerSettingsDialog");
    }
  }

  private void CreateLevelModules() {
    for (int i = 0; i < Game.Instance.LevelSequence.Count; ++i) {
      var module = DialogManager.Instance.AddModuleOld("AutoPlayLevelModule", this, ScrollContent) as AutoPlayLevelModuleController;
      // The loop index is the row's order, which sets both its number label and its vertical
      // offset.
      module.SetUp(Game.Instance.LevelSequence[i], i);
    }
  }
}
