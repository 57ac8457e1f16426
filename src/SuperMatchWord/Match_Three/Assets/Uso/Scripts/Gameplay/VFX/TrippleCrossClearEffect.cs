/*
 * Spawns line-clear effects: three horizontal and three vertical lines through the centre tile and
 * its two neighbours on each axis. The static LineClear places one "LineClearEffect" per line and
 * activates it. The holder object deletes itself after two seconds.
 */
using UnityEngine;

/// <summary>
/// Two line clears crossed: clears three rows and three columns through the centre tile.
/// </summary>
public class TrippleCrossClearEffect : MonoBehaviour
{
    public void Initialize(int centerIndex)
    {
        Vector3 center = Globals.Grid.GetPositionOf(centerIndex);
        Vector2 square = Globals.Grid.SquareDimensions;
        // i runs over -1, 0 and 1, one square apart, so rows y-1, y and y+1 and columns x-1, x and
        // x+1 are cleared.
        for (int i = -1; i <= 1; i++)
        {
            LineClear(true, center + new Vector3(0f, i * square.y, 0f));
            LineClear(false, center + new Vector3(i * square.x, 0f, 0f));
        }
        Wait.For(2.0f, () =>
        {
            // The object may already be gone when the delayed call runs; Unity's overloaded null
            // check covers that.
            if (this != null && gameObject != null)
            {
                Destroy(gameObject);
            }
        });
    }

    public static void LineClear(bool horizontal, Vector3 through)
    {
        // The colourless overload passes GameTileType.None.
        LineClear(horizontal, through, GameTileType.None);
    }

    public static void LineClear(bool horizontal, Vector3 through, GameTileType color)
    {
        GameObject line = ResourceManager.Create("LineClearEffect");
        if (line == null)
        {
            // If the resource cannot be created, no line is shown and nothing reports it.
            return;
        }
        Vector2 board = Globals.Grid.BoardDimensions;
        // A horizontal line is centred on the board's x midpoint at the row's height. A vertical
        // line sits on the column at -half the board height. The z of the given point is kept in
        // both cases.
        line.transform.position = horizontal ? new Vector3(board.x * 0.5f, through.y, through.z) : new Vector3(through.x, -board.y * 0.5f, through.z);
        line.GetComponent<LineClearEffect>().Activate(horizontal, through, color);
    }
}
