/*
 * Confirmation dialog for pushing data to a target build type, with the proposed and current
 * values shown side by side. SetData writes the labels for the target, formats both objects to
 * text and loads them into two compare modules, each given the other text as its reference, then
 * stretches each module to fill its area. HandleConfirm and HandleCancel run the stored callback
 * if one is set, then remove the dialog by its fixed name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OverwriteManifestController : DialogController 
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _proposalTitle;
	[SerializeField] private Text _currentTitle;
	[SerializeField] private RectTransform _centerRect;
	[SerializeField] private GameObject _proposalArea;
	[SerializeField] private GameObject _currentArea;
	[SerializeField] private Text _confirmText;
	[SerializeField] private Text _cancelText;

	private Action _onConfirm;
	private Action _onCancel;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
		this.Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		this.Exited();
	}

	public void SetData(
		BuildType overwriteTarget,
		object proposal, 
		object current, 
		Action onConfirm, 
		Action onCancel,
		bool severe=false)
	{
		_onCancel = onCancel;
		_onConfirm = onConfirm;

		if(overwriteTarget == BuildType.DEVELOPMENT)
		{
			_title.text = "Push a redirect?";
			_proposalTitle.text = "proposal redirect";
			_currentTitle.text = "current redirect";
			_confirmText.text = "Yes. Push this redirect.";
		}
		else
		{
			// preBuild is the enum value just before the target, so the proposal title names the
			// stage the proposal comes from. This depends on each BuildType value following the
			// stage it is promoted from.
			BuildType preBuild = overwriteTarget - 1;
			_title.text = "Push to " + overwriteTarget.ToString();
			_proposalTitle.text = overwriteTarget.ToString() + " Proposal (Current " + preBuild.ToString() + ")";
			_currentTitle.text = overwriteTarget.ToString() + " Current";
			_confirmText.text = "Yes.\nUpdate " + overwriteTarget.ToString();
		}

		string p = Utils.FormatSerializableObject(proposal);
		string c = Utils.FormatSerializableObject(current);

		S3_CompareController pC = this.AddModule<S3_CompareController>("S3_CompareModule", _proposalArea);
		S3_CompareController cC = this.AddModule<S3_CompareController>("S3_CompareModule", _currentArea);

		// Each module receives its own text first and the opposite side's text second.
		pC.LoadText(p, c, 18);
		cC.LoadText(c, p, 18);

		// Anchors spanning 0 to 1 with a zero sizeDelta make each module fill its parent area
		// exactly.
		RectTransform prt = pC.gameObject.GetComponent<RectTransform>();
		prt.anchorMax = Vector2.one;
		prt.anchorMin = Vector2.zero;
		prt.sizeDelta = Vector2.zero;

		RectTransform crt = cC.gameObject.GetComponent<RectTransform>();
		crt.anchorMax = Vector2.one;
		crt.anchorMin = Vector2.zero;
		crt.sizeDelta = Vector2.zero;
	}

	public void HandleConfirm()
	{
		if(_onConfirm!=null)
			_onConfirm();
		// The callback runs before the dialog is removed.
		DialogManager.Instance.Remove("OverwriteManifestDialog");
	}

	public void HandleCancel()
	{
		if(_onCancel!=null)
			_onCancel();
		DialogManager.Instance.Remove("OverwriteManifestDialog");
	}
}
