/*
 * Shows one level row in the auto-play settings list. SetUp fills the row from a level ID and its
 * list position, and each select adds one more play of that level.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoPlayLevelModuleController : DialogController {
  public Text LevelOrder;
  public Text LevelId;
  public Text LevelName;
  public RectTransform Rect;

  public int PlayCount { get; set; }

  public override bool Initialize(string name) {
    base.Initialize(name);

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

  public void HandleSelect() {
    PlayCount++;
    // The ID is parsed back from the label text that SetUp wrote, so that text must stay a plain
    // number.
    AutoPlayerManager.Instance.AddToBatch(long.Parse(LevelId.text), 1);
  }

  public void SetUp(long id, int order) {
    LevelOrder.text = order.ToString();
    LevelId.text = id.ToString();
    LevelName.text = Game.Instance.GetLevelDataByID(id).Name;
    PlayCount = 0;

    // Rows stack downward 35 units apart, so order 2 lands at y = -70.
    Rect.anchoredPosition = new Vector2(0, order * -35);
  }
}
