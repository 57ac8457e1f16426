/*
 * Tutorial dialog that resolves a target RectTransform from a "dialog;child" name during
 * Initialize. Initialize returns false when the target cannot be found.
 */
using UnityEngine;

public class UIMaskDialogController : DialogController
{
	public GameObject Mask;
	
	private RectTransform mTarget;

	public UIMaskDialogController()
	{
		
	}

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		
		SetTarget(name);
		if(mTarget == null)
		{
			return false;
		}
		
		return true;
	}
	
	private void SetTarget(string name)
	{
		string[] names = name.Split(';');

		// Needs exactly two parts, the active dialog's name and a child path under it.
		if(names.Length != 2)
		{
			Logger.Log("Strign Parsing Error", LogType.Warning);
			return;
		}
		
		DialogController ctrl = DialogManager.Instance.GetActiveDialog<DialogController>(names[0]);
		if(ctrl == null)
		{
			Logger.Log("Error Finding Dialog Contorller", LogType.Warning);
			return;
		}
		
		GameObject go = ctrl.gameObject;
		// Transform.Find matches a direct child or a slash-separated path, not a deep search.
		Transform tf = go.transform.Find(names[1]);
		if(tf == null)
		{
			Logger.Log("Error Finding Target Object", LogType.Warning);
			return;
		}
		
		mTarget = tf.gameObject.GetComponent<RectTransform>();
		Logger.Log("The target is: " + mTarget.sizeDelta.x, LogType.Verbose);
	}
	
	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
	}
}
