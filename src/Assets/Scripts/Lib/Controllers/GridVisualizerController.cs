/*
 * Dialog that, on Enter, adds a GridPanel child sized to the current level's board, converting the
 * board dimensions to UI units with Utils.GetDistanceForUI.
 */
using UnityEngine;

public class GridVisualizerController : DialogController
{
    public override bool Initialize(string name)
    {
        base.Initialize(name);

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        ConstructGrid();
        Entered();
    }
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    private void ConstructGrid()
    {
        GameObject g = new GameObject("GridPanel");
        g.transform.SetParent(gameObject.transform, false);
        RectTransform gTransform = g.AddComponent<RectTransform>();
       g.AddComponent<CanvasRenderer>();


        // A current level with a board is required here; the panel takes the x and y of the
        // converted size and ignores z.
        Vector3 boardDimensions = Game.Instance.CurrentLevel.Board.Grid.BoardDimensions;
        Vector3 pixelBoardDimensions = Utils.GetDistanceForUI(boardDimensions);
        gTransform.sizeDelta = new Vector2(pixelBoardDimensions.x, pixelBoardDimensions.y);

        g.transform.SetParent(g.transform, false);
        g.AddComponent<RectTransform>();
    }
}
