using UnityEngine;
using UnityEngine.UI;

// The picture an ImageWidget edits: the image itself and the tint laid over it.
public class ImageObject : MonoBehaviour
{
    public RectTransform RTransform;
    /// <summary>
    /// A RawImage, so it shows a Texture rather than a Sprite.
    /// </summary>
    public RawImage MainImage;
    public Image TintImage;
}
