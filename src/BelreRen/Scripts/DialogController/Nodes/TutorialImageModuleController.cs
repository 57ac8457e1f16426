/*
 * Base for tutorial image modules. Initialize records the UI scale and the module's height, which
 * the alert uses to size itself. Enter and Exit complete immediately, and Play and Stop do nothing
 * unless overridden.
 */
using UnityEngine;

public class TutorialImageModuleController : DialogController
{
	protected float mHeight;
	public float Height { get { return mHeight; } }
	protected float mScale;
	
	public override bool Initialize(string name)
	{
		base.Initialize (name);
		mScale = DialogManager.Instance.UIScale;
		
		RectTransform trans = gameObject.GetComponent<RectTransform>();
		mHeight = trans.sizeDelta.y;

		return true;
	}
	
	public override void Terminate()
	{
		base.Terminate ();
	}
	
	public override void Enter ()
	{
		base.Enter ();
		Entered();
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}
	
	public virtual void Play()
	{
	}

	public virtual void Stop()
	{
	}
}
