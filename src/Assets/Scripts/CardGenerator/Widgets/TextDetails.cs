/*
 * Plain holder for a text's content, colour (white by default), font, size, alignment and anchored
 * position.
 */
using UnityEngine;

public class TextDetails
{
    public string Text;
    public Color Color = Color.white;
    public Font Font;
    public Vector2 Size;
    public TextAnchor Anchor;
    public Vector2 AnchoredPosition;

    public TextDetails(Vector2 size, Vector2 anchoredPosition)
    {
        Size = size;
        AnchoredPosition = anchoredPosition;
    }
}
