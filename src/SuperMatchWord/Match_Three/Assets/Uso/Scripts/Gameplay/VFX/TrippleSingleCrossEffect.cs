using UnityEngine;

/// <summary>
/// A line clear combined with a coloured stripe: three parallel lines of that colour through the centre tile.
/// </summary>
public class TrippleSingleCrossEffect : MonoBehaviour
{
    public void Initialize(int center, bool horizontal, GameTileType color)
    {
        Vector3 pos = Globals.Grid.GetPositionOf(center);
        Vector2 square = Globals.Grid.SquareDimensions;
        for (int i = -1; i <= 1; i++)
        {
            Vector3 offset = horizontal ? new Vector3(0f, i * square.y, 0f) : new Vector3(i * square.x, 0f, 0f);
            TrippleCrossClearEffect.LineClear(horizontal, pos + offset, color);
        }
        Wait.For(2.0f, () =>
        {
            if (this != null && gameObject != null)
            {
                Destroy(gameObject);
            }
        });
    }
}
