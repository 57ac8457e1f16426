// Stands in for the Asset-Store "Sprite Mask" component (not UnityEngine.SpriteMask): mask settings kept on the component, its sprite shown by the SpriteRenderer beside it.
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteMask : MonoBehaviour
{
	public enum Type
	{
		None,
		Rectangle,
		Sprite
	}

	public Type type = Type.Rectangle;
	public Vector2 size = new Vector2(1f, 1f);
	public bool inverted;

	Sprite mSprite;

	// The mask's shape when type is Sprite; the renderer on the same object draws it.
	public Sprite sprite
	{
		get { return mSprite; }
		set
		{
			mSprite = value;
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
				spriteRenderer.sprite = value;
		}
	}
}
