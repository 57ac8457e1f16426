/*
 * Shows the saved quote image for a level and shares it through Facebook. SetData looks up the
 * level's phrase ID and loads its image from the asset bundle. SharePicture posts a server image
 * URL built from that same ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Facebook.Unity;

public class QuotePictureController : DialogController {
	public Image QuotePicture;

	private long mQuoteID;

	// Use this for initialization
	public override bool Initialize (string name) {
		base.Initialize(name);
		return true;
	}
	
	public override void Terminate () {
		base.Terminate();
	}

	public override void Enter(){
		base.Enter();
		
		Entered();
	}
	
	public override void Exit(bool terminate){
		base.Exit(terminate);
		Exited();
	}

	public void SetData(long levelId) {
		mQuoteID = Game.Instance.Progress.GetLevelPhrase(levelId);
		// An ID of 0 loads nothing and leaves the current sprite in place.
		if (mQuoteID != 0) {
			Sprite quote_card = AssetBundleManager.Instance.GetAsset<Sprite>("quotecard_" + mQuoteID + ".jpg");
			if (quote_card == null) {
				Logger.Log("Error! Could not load quote "+mQuoteID.ToString()+" image!", 3, LogTag.Default);
			} else {
				QuotePicture.sprite = quote_card;
			}
		}
	}

	public void SharePicture(){
		string s = Globals.URL + Globals.ServerQuoteFolder + "/QuoteCard_";
		
		Uri imageURI = new Uri(s + mQuoteID + ".jpg");
		
		FB.FeedShare(string.Empty, null, string.Empty, "I feel so inspired!", string.Empty, imageURI, string.Empty, ShareCallback);
	}

	public void ShareCallback(IShareResult result){
		// Errors are logged at level 3; a successful result logs its raw text at level 1.
		if(result.Error != null)
		{
			Logger.Log(result.Error, 3, LogTag.Default);
			return;
		}
		
		Logger.Log(result.RawResult, 1, LogTag.Default);
	}
}
