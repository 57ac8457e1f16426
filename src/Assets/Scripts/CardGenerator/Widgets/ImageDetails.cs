/*
 * Plain holder for an image's size, anchored position, rotation, file name and tint, which
 * defaults to white.
 */
using UnityEngine;

public class ImageDetails
{
    public Vector2 Size;
    public Vector2 AnchoredPosition;
    public float Rotation;
    public string ImageName;
    public Color Color = Color.white;

    public ImageDetails(Vector2 size, Vector2 anchoredPosition)
    {
        Size = size;
        AnchoredPosition = anchoredPosition;
    }
}
