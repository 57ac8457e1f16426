/*
 * Debug dialog that fills three texts once in Initialize (the formatted manifest, the build type
 * with " Build" appended, and the startup initialization log) and never refreshes them;
 * CloseDialog removes it by its registered name.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ManifestViewerController : DialogController
{
    public Text ManifestText;
    public Text BuildType;
    public Text InitializationLog;
	public override bool Initialize(string name)
	{
		base.Initialize(name);
        ManifestText.text = Utils.FormatSerializableObject(ManifestManager.Instance.Manifest);
        BuildType.text = ManifestManager.Instance.CurrentBuildType.ToString() + " Build";
        InitializationLog.text = GameControl.Instance.Init.GetLog();

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
		Entered();
	}

	public override void Exit(bool terminate)
	{			
		base.Exit(terminate);
		Exited();
	}

	public void CloseDialog()
	{
		DialogManager.Instance.Remove("ManifestViewerDialog");
	}
}
