/*
 * A map marker for a portal that jumps to a neighbouring chapter. Initialize chooses the target
 * chapter from the id's parity. It then asynchronously loads that chapter's thumbnail onto the
 * sphere's material and falls back to a default sprite if validation fails. Every frame, Update
 * turns a container toward the map camera and spins the sphere according to its horizontal offset.
 * FocusSelect either shows a message dialog or transitions to the target chapter.
 */
using UnityEngine;

public class PortalMarker : BaseMapMarker
{
	public GameObject LookAtContainer;
	public GameObject Sphere;
	public PowerButtonHighlight Effects;

	/// <summary>
	/// The chapter index this portal leads to; Initialize sets it and FocusSelect reads it.
	/// </summary>
	private int mJumpChapter;

	private void Start()
	{
	}

	private void Update()
	{
		if (Game.Instance.CurrentMapManager != null)
		{
			Vector3 targetPos = Game.Instance.CurrentMapManager.MapCamera.gameObject.transform.position;
			LookAtContainer.transform.LookAt(targetPos);

			float distX = gameObject.transform.position.x - targetPos.x;

			// The sphere turns 30 degrees about y per unit of horizontal offset from the camera;
			// for example, 2 units to the right gives 60 degrees.
			Sphere.transform.localEulerAngles = new Vector3(0, distX * 30, 0);
		}
	}

	#region Interface
	public override void Initialize(ProgressPoint data, int areaOrder, float percent)
	{
		base.Initialize(data, areaOrder, percent);

		MarkerType = MapMarkerType.Portal;

		// This one id makes the portal invisible and inactive, but it is still marked initialized
		// before returning.
		if (data.Id == 10111)
        {
			mVisible = false;
			gameObject.SetActive(false);

			SetInitialized();
			return;
		}

		MeshRenderer meshRend = Sphere.GetComponent<MeshRenderer>();

		int currentArea = Game.Instance.CurrentArea;
		// Even ids lead back one area and odd ids lead forward one; from area 3, an even id
		// targets 2 and an odd id targets 4.
		if (data.Id % 2 == 0)
        {
			mJumpChapter = currentArea - 1;
		}
		else
		{
			mJumpChapter = currentArea + 1;
        }

		// Thumbnail names are one-based, so a jump chapter of 2 loads "AreaThumb_3.png".
		string imageName = "AreaThumb_" + (mJumpChapter + 1) + ".png";
		AssetBundleManager.Instance.PreloadAsset(imageName, () =>
		 {
			 OnLoad(imageName);
		 },
		 OnFailValidate);

		mVisible = true;

		// The effects are scaled relative to a base marker scale of 0.4.
		float scale = gameObject.transform.localScale.x / 0.4f;
		Effects.UpdateScale(scale);

		SetInitialized();
	}

	public void OnFailValidate()
	{
		// The load callbacks can arrive after the marker's objects are gone; this check returns
		// early in that case.
		if (Sphere == null)
        {
			return;
        }

		Sprite defaultImage = ResourceManager.GetSprite("BlueBeam");

		MeshRenderer meshRend = Sphere.GetComponent<MeshRenderer>();
		if (defaultImage != null && meshRend != null && meshRend.material != null)
		{
			meshRend.material.mainTexture = defaultImage.texture;
		}
	}

	public void OnLoad(string imageName)
	{
		if (Sphere == null)
        {
			return;
        }

		Sprite sprite = AssetBundleManager.Instance.GetAsset<Sprite>(imageName);

		MeshRenderer meshRend = Sphere.GetComponent<MeshRenderer>();
		if (sprite != null && meshRend != null && meshRend.material != null)
        {
			meshRend.material.mainTexture = sprite.texture;
        }
	}

	public override void EnterLocked()
    {
	}

	public override void EnterLockedThemed()
    {
	}

	public override void EnterActive()
    {
    }

    public override void EnterCompleted()
    {
    }

    public override void EnterInitialized()
    {
    }

    public override void LeaveLocked()
    {
    }

    public override void LeaveLockedThemed()
    {
    }

    public override void LeaveActive()
    {
    }

    public override void LeaveCompleted()
    {
    }

    public override void LeaveInitialized()
    {
    }

	public override void HideShowcase(float delay)
    {
    }

    public override void ShowShowcase(float delay)
    {
    }

    public override void FocusSelect()
    {
		// Chapters beyond the last available one show a generic message instead of transitioning.
		if (mJumpChapter > Game.Instance.LastChapter)
        {
			var dialog = (GenericDialogController)DialogManager.Instance.Show("GenericDialog", null);
			string desc = CSVManager.Get("GameText", "generic_msg_4", CSVManager.Language);
			dialog.SetData(desc);
		}
        else
        {
			Game.Instance.TransitionToMap(true, mJumpChapter);
		}
	}
	#endregion
}
