/*
 * Presents the current level's quote as a card and animates it in, out, or into the journal.
 * Initialize builds the state machine and calls SetUp, which reads the phrase and picks either an
 * image card or a text card built from line modules. Enter pops the card in and reports Entered
 * when that tween ends. CollectQuoteJournal flies the card toward JournalMarker, pings the map HUD
 * partway through, then runs the stored end action and removes the dialog; HideQuoteCard slides it
 * up and exits instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;using UnityEngine.UI;

public class QuoteCardController : DialogController {
	//Generic Variables
	private System.Action mEndAction;
	private PhraseData mPhrase;
	private StateMachine mState;

	//Normal Card Variables
	public GameObject DefaultCard;
	public GameObject DefaultSourceContainer;
	public GameObject DefaultQuoteContainer;
	public Text DefaultSource;
	/// <summary>
	/// Line modules created by SetUpCard, one per '^'-separated segment of the phrase.
	/// </summary>
	private List<QuoteCardLineModuleController> normalLines = new List<QuoteCardLineModuleController>();
	
	//Image Card Variables
	public GameObject ImageCard;
	public Image QuoteImage;
	
	//Sharing Variables
	public Image ShareDefaultImage;
	public Image ShareIconImage;
	public Image AndroidShareIconImage;
	
	//Collection Variables
	public RectTransform QuoteCardTransform;
	public RectTransform JournalMarker;
	public override bool Initialize(string name) {
		base.Initialize(name);
		
		// The states must exist before Enter, because ShowQuoteCard forces a state on mState.
		InitializeStates();

		SetUp(Game.Instance.CurrentLevel.Data.ID);
		
		return true;
	}
	
	public override void Terminate () {
		base.Terminate();
	}

	public override void Enter(){
		base.Enter();

		ShareIconImage.gameObject.SetActive(false);
		AndroidShareIconImage.gameObject.SetActive(true);
		
		// Entered is passed as the end action, so the dialog counts as entered only once the 0.75
		// s pop-in tween finishes.
		ShowQuoteCard(Entered);
	}

	public override void Exit(bool terminate){
		base.Exit(terminate);
		Exited();
	}

	public void SetUp(long levelId){
		mPhrase = QuoteManager.Instance.GetQuoteForLevelId(levelId).Data;
		// Non-episode levels with an ultimate order of 5 or less use a ResourceManager sprite
		// named "QuoteCard_LG_" plus the phrase ID. For example, an order-3 level from another
		// source takes this branch, while an episode level or an order-6 level goes to the asset
		// bundle.
		if (Game.Instance.CurrentLevel.Source != LevelSource.Episode && Game.Instance.GetUltimateLevelOrder(levelId) <= 5)
		{
			Sprite sprite = ResourceManager.GetSprite("QuoteCard_LG_" + mPhrase.UniqueID);
			ShowImageCard(sprite);
		}
		else
		{
			Sprite story_pic = AssetBundleManager.Instance.GetAsset<Sprite>("quotecard_" + Globals.LargeImageName + "_" + mPhrase.UniqueID + ".jpg");
			// With no bundled image the card falls back to the text layout built from the phrase.
			if (story_pic == null) {
				ShowDefaultCard (mPhrase.UniqueID);
			} else {
				ShowImageCard(story_pic);
			}
		}
	}
	
	//Pops the quote card onto the screen
	public void ShowQuoteCard(System.Action endAction){
		mState.ForceSetState("Showing");
		
		//Grab relevant positions in UI and Alert camera space
		Vector3 scorePos = QuoteCardTransform.position;
		// The card's position becomes a viewport point through the UI camera and then a world
		// point through the Alert camera, so the particle burst lands over the card in the Alert
		// camera's space.
		Vector3 viewportPoint = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(scorePos);
		Vector3 alertPos = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(viewportPoint);
		
		Wait.For(0.25f, delegate() { ResourceManager.Create("QuoteBurstParticles", alertPos); });
		
		// The card starts at zero scale; the 0.75 s clip feeds eased values into
		// PlayQuoteCardEnter, and endAction runs when the sequence completes.
		QuoteCardTransform.localScale = new Vector3(0, 0, 0);
		TweenSequence quoteSequence = Tween.CreateSequence("PlayQuote", QuoteCardTransform.gameObject, endAction);
		quoteSequence.AddClip(Tween.OnUpdate(PlayQuoteCardEnter, 0.75f, EaseType.EaseOutCubic));
		quoteSequence.Play();
		
		AudioManager.Instance.PlayCue("Audio/Cues/CompleteCardCollect");
	}
	
	public void PlayQuoteCardEnter(float val) {
		QuoteCardTransform.localScale = new Vector3(val, val, val);
	}
	
	public void ShowDefaultCard(long id){
		DefaultCard.SetActive(true);
		ImageCard.SetActive(false);

		SetUpCard();
	}
	
	public void ShowImageCard(Sprite s){
		ImageCard.SetActive(true);
		DefaultCard.SetActive(false);
		
		QuoteImage.sprite = s;
	}
	
	public void SetUpCard(){
		// Example: "A^B^C" makes three lines at pos 0, 40 and 80, leaving pos at 120.
		string[] quote = mPhrase.Full.Split('^');
		float pos = 0;
		for (int i = 0; i < quote.Length; i++) {
			QuoteCardLineModuleController lm = (QuoteCardLineModuleController)DialogManager.Instance.AddModuleOld("QuoteCardLineModule", this, DefaultQuoteContainer); 
			lm.SetUp(quote[i], pos);
			pos += lm.Height;
			normalLines.Add(lm);
		}
		RectTransform qt = DefaultQuoteContainer.GetComponent<RectTransform>();
		// The quote block moves up by half its total height and the source moves down by half:
		// with pos 120 the container sits at y = -180 and the source at -320.
		qt.anchoredPosition = new Vector2(0, -240+pos*0.5f);

		DefaultSource.text = "- "+mPhrase.Source;
		RectTransform st = DefaultSourceContainer.GetComponent<RectTransform>();
		st.anchoredPosition = new Vector2(0, -260-pos*0.5f);
	}

	public void ShareQuote(){
		Signal.Send<long>(SigType.SharedQuote, mPhrase.UniqueID);
		SocialShare.ShareQuote(mPhrase.UniqueID, "LevelComplete");
	}

	public void CollectQuoteJournal(System.Action endAction){
		//Determine the offset values.
		float jorX = JournalMarker.localPosition.x;
		float currentX = QuoteCardTransform.localPosition.x;
		// This is the local horizontal distance to JournalMarker. The width clips move the card by
		// 25% and then 70% of it, 95% in all.
		float offset = jorX-currentX;
		
		// Runs on its own 1.25 s timer, independent of when the tween composition completes.
		Wait.For(1.25f, QuoteJournalRecieve);
		
		mEndAction = endAction;
		
		TweenComp comp = Tween.CreateComp("CollectQuoteCard");
		
		// --------- SCALE! ------------------------
		TweenSequence bounce = comp.AddSequence(QuoteCardTransform.gameObject, null, 1f);
			//TOP TO BOTTOM
			bounce.AddClip(Tween.ScaleTo(new Vector3(1.1f, 0.8f, 1), 0.15f, EaseType.EaseOutQuad));
			// After the first squash to 1.1 x 0.8, the card goes to 0.8 x 0.9 and then shrinks to
			// 0.075 x 0.1; the three clips last 0.9 s in all.
			bounce.AddClip(Tween.ScaleTo(new Vector3(0.8f, 0.9f, 1), 0.25f, EaseType.EaseInQuad));
			bounce.AddClip(Tween.ScaleTo(new Vector3(0.075f, 0.1f, 1), 0.5f, EaseType.EaseOutQuad));
		
		// --------- TRANSLATE! --------------------
		TweenSequence height = comp.AddSequence(QuoteCardTransform.gameObject, null, 1f);
			//TOP Y
			height.AddClip(Tween.UIMoveBy(QuoteCardTransform, new Vector3(0, -65, 0), 0.15f, EaseType.EaseOutQuad));
			// The vertical moves add up to -65 + 165 - 900 = -800 units: a dip, a rise, then a
			// long drop.
			height.AddClip(Tween.UIMoveBy(QuoteCardTransform, new Vector3(0, 165, 0), 0.25f, EaseType.EaseInOutQuad));
			height.AddClip(Tween.UIMoveBy(QuoteCardTransform, new Vector3(0, -900, 0), 0.5f, EaseType.EaseInQuad));
			
			//Bottom Offset X
			TweenSequence width = comp.AddSequence(QuoteCardTransform.gameObject, null, 1.15f);
			width.AddClip(Tween.UIMoveBy(QuoteCardTransform, new Vector3(offset * 0.25f, 0, 0), 0.3f, EaseType.EaseInCubic, 0));
			width.AddClip(Tween.UIMoveBy(QuoteCardTransform, new Vector3(offset * 0.7f, 0, 0), 0.45f, EaseType.Linear, 0));
			
		// --------- ROTATE! -----------------------
		TweenSequence angle = comp.AddSequence(QuoteCardTransform.gameObject, null, 1.15f);
			angle.AddClip(Tween.RotateTo(new Vector3(0, 0, 12), 0.3f, EaseType.EaseInOutQuad, 0f));
			angle.AddClip(Tween.RotateTo(new Vector3(0, 0, 2), 0.4f, EaseType.EaseInOutQuad, 0f));

		// When the composition completes, the card is hidden and EndCollectQuoteJournal runs 0.5 s
		// later.
		comp.OnComplete = delegate() { QuoteCardTransform.gameObject.SetActive(false); Wait.For(0.5f, EndCollectQuoteJournal); };

		comp.Play();
	}
	public void QuoteJournalRecieve(){
		// When MapHUD is not the active dialog, nothing receives the quote.
		MapHudController hud = (MapHudController)DialogManager.Instance.GetActiveDialog("MapHUD");
		if (hud == null)
		{
			return;
		}
		hud.Receive();
	}

	public void HideQuoteCard(){
		// Slides 500 units over 0.5 s with a back-ease, then exits with terminate set to true.
		SlideUp(QuoteCardTransform.gameObject, 500.0f, 0.5f, delegate { Exit (true); }, 0, EaseType.EaseInBack);
	}

	private void EndCollectQuoteJournal(){
		if (mEndAction != null) {
			mEndAction();
		}
		
		DialogManager.Instance.Remove("LevelQuoteCardDialog");
	}
	
	private void InitializeStates(){
		mState = new StateMachine("QuoteCardStates");
		
		mState.CreateState("Showing");
		mState.CreateState("Display");
		mState.CreateState("Hiding");
		
		mState.Begin("Showing");
	}
}
