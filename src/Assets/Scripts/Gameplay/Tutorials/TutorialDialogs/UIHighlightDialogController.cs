/*
 * Tutorial overlay that lifts one element of another open dialog above a darkened backdrop and
 * points at it. SetTarget takes a "dialog;child;direction" string, moves the found child into
 * HighlightContainer and places the pointer at the child's visual centre. For "Tap", a hand
 * pointer is spawned instead of the arrow. Exited puts the child back under its remembered parent,
 * so it must run after SetTarget succeeded. StartPointer and ReversePointer call each other
 * through iTween to make the arrow bob.
 */
using UnityEngine;

public class UIHighlightDialogController : DialogController 
{
	public GameObject HighlightContainer;
	public GameObject Darken;
	public GameObject Pointer;
	
	private GameObject mSourceParent;
	private GameObject mTarget;
	private TilePointer mHandPointer;

	public UIHighlightDialogController()
	{
		
	}

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		return true;
	}

	public void SetTarget(string name)
	{
		// Expects exactly three parts, e.g. "GameHUD;MovesLabel;Up": dialog name, child name,
		// direction or "Tap".
		string[] names = name.Split(';');
		
		if(names.Length != 3)
		{
			Logger.Log("String Parsing Error", LogType.Error);
			return;
		}
		
		DialogController ctrl = DialogManager.Instance.GetActiveDialog<DialogController>(names[0]);
		if(ctrl == null)
		{
			Logger.Log("Error Finding Dialog Controller", LogType.Error);
			return;
		}
		
		GameObject go = ctrl.gameObject;
		Transform tf = go.transform.FindDeepChild(names[1]);
		if(tf == null)
		{
			Logger.Log("Error Finding Target Object", LogType.Error);
			return;
		}
		
		mTarget = tf.gameObject;
		// The original parent is kept so Exited can restore the hierarchy; passing true keeps the
		// child's world position.
		mSourceParent = tf.parent.gameObject;
		tf.SetParent(HighlightContainer.transform, true);
		
		Vector3 pointPos = mTarget.transform.position;
		var rTransform = mTarget.GetComponent<RectTransform>();
		// Shifts from the pivot to the rect centre, e.g. pivot (0,1) and size (200,100) give
		// (100,-50), then scaled by UIScale.
		Vector3 offsetPivot = new Vector3((0.5f-rTransform.pivot.x)*rTransform.sizeDelta.x, (0.5f-rTransform.pivot.y)*rTransform.sizeDelta.y);
		pointPos = pointPos + (offsetPivot*DialogManager.Instance.UIScale);
		Pointer.transform.parent.position = pointPos;

		if(names[2] == "Tap")
		{
			Pointer.SetActive(false);
			ShowTap(pointPos);
		}
		else
		{
			float zRot = 0f;
			if(names[2] == "Up")
			{
				zRot = 270f;
			}
			else if(names[2] == "Right")
			{
				zRot = 180f;
			}
			else if(names[2] == "Down")
			{
				zRot = 90f;
			}
			// Rotate is relative: Up 270, Right 180, Down 90, and any other text such as "Left"
			// keeps 0.
			Pointer.transform.parent.Rotate(0f, 0f, zRot);
		}
	}

	public void ShowTap(Vector3 targetPos)
	{
		var source = ResourceManager.Create("TilePointer");
		mHandPointer = source.GetComponent<TilePointer>();
		
		var cam = Game.Instance.Tutorials.CameraContainer.GetComponent<Camera>();
		var cam2 = CameraManager.Instance.GetCamera("UI");

		Vector3 vPos = cam.WorldToViewportPoint(targetPos);
		// Converts the UI-camera position into the tutorial camera's space; the flag passed on is
		// whether the point lies in the top fifth of the viewport.
		Vector3 targPos = CameraManager.Instance.FromCameraToCamera(targetPos, cam2, cam);
		
		mHandPointer.Initialize(targPos, vPos.y > 0.8f);
		mHandPointer.SetLayer(LayerID.UI);
	}
	
	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
		
		// Fades the backdrop to 0.75 alpha over 0.5s, then calls Entered.
		Fade(Darken, 0f, 0.75f, 0.5f, Entered, 0f, EaseType.EaseOutQuad);
		StartPointer();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		
		Fade(Darken, 0.75f, 0f, 0.25f, Exited, 0f, EaseType.EaseOutQuad);
		if(mHandPointer != null)
		{
			// The hand pointer exists only after a "Tap" target, hence the null check.
			Destroy(mHandPointer.gameObject);
		}
	}

	public override void Exited()
	{
		// Without a target this returns before base.Exited runs.
		if(mTarget == null)
		{
			return;
		}
		
		mTarget.transform.SetParent(mSourceParent.transform, true);
		base.Exited();
	}
	
	public void StartPointer()
	{
		Vector3 endPos = new Vector3(80f, 0f, 0f);
		// The oncomplete names must match these two methods, which alternate the arrow between
		// local x 80 and 150 every 0.7s.
		iTween.MoveTo(Pointer, iTween.Hash("position", endPos, "time", 0.7f, "islocal", true, "easetype", iTween.EaseType.easeInQuad, "oncompletetarget", this.gameObject, "oncomplete", "ReversePointer"));
	}

	public void ReversePointer()
	{
		Vector3 endPos = new Vector3(150f, 0f, 0f);
		iTween.MoveTo(Pointer, iTween.Hash("position", endPos, "time", 0.7f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad, "oncompletetarget", this.gameObject, "oncomplete", "StartPointer"));
	}
}
