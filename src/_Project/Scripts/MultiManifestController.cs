/*
 * Shows one confirmation module per manifest transfer and, on confirm, pushes each proposed
 * manifest through ManifestManager and waits for all of them. HandleConfirm records each pushed
 * type in mTransferTypes. Each success callback removes its type and calls FinishedAllLoads, which
 * completes once the set is empty and no error was flagged. A load error sets mLoadError and
 * cancels the dialog, so later callbacks stop early.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MultiManifestController : DialogController 
{
	public Text Title;
	public Text ConfirmText;
	public Text CancelText;
    public GameObject TransferModuleArea;

    private System.Action _onConfirm;
	private System.Action _onCancel;

	private TransferConfirmObject[] mTransfers;
	private HashSet<BuildType> mTransferTypes;
	private bool mLoadError;

	public override bool Initialize (string name)
	{
		base.Initialize (name);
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

	public void SetData(System.Action onConfirm, System.Action onCancel, params TransferConfirmObject[] transfers)
	{
		_onCancel = onCancel;
		_onConfirm = onConfirm;
		mTransfers = transfers;

		Title.text = "Push Manifest" + (transfers.Length > 1 ? "s" : string.Empty);
		ConfirmText.text = "Yes.\nUpdate these files";

		// With no transfers, the title and confirm text are still set but no modules are added.
		if(transfers.Length == 0)
		{
			Logger.Log("Must have at least one transfer object!!", 3, LogTag.Amazon);
			return;
		}

		// Modules split the area height evenly: a 600-high area with 3 transfers gives 200-high
		// modules at y 0, -200 and -400.
		float moduleHeight = TransferModuleArea.GetComponent<RectTransform>().sizeDelta.y / transfers.Length;

		for(int i = 0; i < transfers.Length; i++)
		{
			var module = AddModule<TransferConfirmController>("TransferConfirmModule", TransferModuleArea, new Vector2(0f, -moduleHeight * i));
			var rt = module.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(0f, moduleHeight);
			module.SetData(transfers[i]);
		}
	}

	public void HandleConfirm()
	{
		mLoadError = false;
		mTransferTypes = new HashSet<BuildType>();

		for(int i = 0; i < mTransfers.Length; i++)
		{
			var type = mTransfers[i].Type;
			// Transfers of type NA are skipped and never join the pending set.
			if(type == BuildType.NA)
				continue;

			mTransferTypes.Add(type);

			ManifestManager.Instance.WriteAndPushManifests(mTransfers[i].Type, mTransfers[i].Proposal as ManifestsData, 
				() =>
				{
					// The lambda captures this iteration's type, so each success removes its own
					// entry before checking whether all are done.
					mTransferTypes.Remove(type);
					FinishedAllLoads();
				}, 
				LoadError, 
				mTransfers.Length > 1);
		}

		//If none of the cases had any transfers
		FinishedAllLoads();
	}

	public void HandleCancel()
	{
		//This callback should do all the work for the cancel functionality.
		if(_onCancel != null)
			_onCancel ();

		//Whatever the callback does, this dialog needs to go away.		
		DialogManager.Instance.Remove("MultiManifestDialog");
	}

	private void LoadError()
	{
		mLoadError = true;
		Logger.Log("Something went wrong while trying to upload two manifests.", 3, LogTag.Amazon);
		HandleCancel();
	}

	private void FinishedAllLoads()
	{
		if(mLoadError)
		{
			Logger.Log("Bailing load. Load error was flagged.", 3, LogTag.Amazon);
			return;
		}

		// An empty set means every pushed type has reported success, or nothing was pushed at all.
		if(mTransferTypes.Count == 0)
		{
			//All done. Clean up.
			AccountManager.Instance.UpdateGamefile(true, null);

			if(_onConfirm != null)
				_onConfirm ();

			//Whatever the callback does, this dialog needs to go away.
			DialogManager.Instance.Remove("MultiManifestDialog");
		}
	}
}
