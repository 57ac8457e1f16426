using UnityEngine;

/// <summary>
/// Base of the sub-modules a DialogController adds with AddModule (lives, gems, objective slots...).
/// </summary>
public abstract class DialogModule : MonoBehaviour
{
	private DialogController mParent;

	public DialogController Parent
	{
		get { return mParent; }
	}

	public virtual void Initialize(string name, DialogController parent, Vector2 pos)
	{
		gameObject.name = name;
		mParent = parent;

		RectTransform rt = GetComponent<RectTransform>();
		if (rt != null)
		{
			rt.anchoredPosition = pos;
		}
		else
		{
			transform.localPosition = new Vector3(pos.x, pos.y, transform.localPosition.z);
		}
	}

	public virtual void Terminate()
	{
		mParent = null;
		Destroy(gameObject);
	}
}
