/*
 * Shows one level objective in the HUD as an icon and a count, with a lock animation on the way in
 * and an unlock animation on completion. SetData picks the sprite, hides the icon at zero scale
 * and schedules LockAnimStart after the given delay. LockAnimStart plays the lock, and half a
 * second later LockAnimComplete swaps it for a static lock image, fades the count in and grows the
 * icon. Complete zeroes the count, shrinks the icon and fades the text, and when the shrink ends
 * LockAnimExit plays the unlock and tells the parent ObjectiveHudController to clear the lock.
 * ShowTip and HideTip share mSeq, so a running tooltip tween is killed before a new one starts.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;

public class ObjectiveHudModuleController : DialogModule {
	public Image ObjectiveImage;
	public Text Count;
	public GameObject Content;
	public GameObject TipText;
	ObjectiveType mObjectiveType;
	int mTotal;
	/// <summary>
	/// When true, SetCount shows the count as "current/total". Every case in SetData sets it to
	/// true, and nothing here sets it back to false.
	/// </summary>
	bool mFraction;
	TweenSequence mSeq;
	public SkeletonAnimation LockAnim;
	public GameObject LockImage;

	public void SetData(Objective objective, float delay){
		// For DropSeeds, and for any type the switch does not list, spriteName stays empty and is
		// passed to GetSprite as it is.
		string spriteName = string.Empty;
		switch(objective.Type){
		 case ObjectiveType.CollectBlue: 
			mFraction = true;
			spriteName = "Blue_Normal";
			break;			
		 case ObjectiveType.CollectRed: 
			mFraction = true;
			spriteName = "Red_Normal";			
			break;
		 case ObjectiveType.CollectGreen:
			mFraction = true;
			spriteName = "Green_Normal";			
			break;
		 case ObjectiveType.CollectPurple:
			mFraction = true;
			spriteName = "Purple_Normal";			
			break;
		 case ObjectiveType.CollectYellow: 
			mFraction = true;
			spriteName = "Yellow_Normal";			
			break;
		 case ObjectiveType.CollectPink: 
			mFraction = true;
			spriteName = "Pink_Normal";			
			break;
		 case ObjectiveType.BreakVines: 
			mFraction = true;
			spriteName = "Net";			
			break;			
		 case ObjectiveType.ClearRocks: 
			mFraction = true;
			spriteName = "Rock1Health";			
			break;
		 case ObjectiveType.ClearThorns: 
			mFraction = true;
			spriteName = "thorns";			
			break;
		 case ObjectiveType.EarnStars: 
			mFraction = true;
			spriteName = "UI_StarFilled";			
			break;
		 case ObjectiveType.OpenEggs: 
			mFraction = true;
			spriteName = "BlueEgg";			
			break;
		 case ObjectiveType.Moves: 
			mFraction = true;
			spriteName = "PowerUp_SwapIcon";			
			break;
		 case ObjectiveType.GrowFlowers:
			mFraction = true;
			spriteName = "Objective_FlowerPots";
			break;
		 case ObjectiveType.DropSeeds :
			mFraction = true;
			spriteName = string.Empty;
			break;
		}
		ObjectiveImage.sprite = ResourceManager.GetSprite( spriteName );
		mObjectiveType = objective.Type;
		// The icon starts at zero scale so that LockAnimComplete can grow it to full size.
		ObjectiveImage.gameObject.transform.localScale = Vector3.zero;
		Wait.For(delay, LockAnimStart, true);
		// mTotal must be set before SetCount, so a target of 12 shows "12/12".
		mTotal = objective.Target;
		SetCount(objective.Target);
	}

	public void LockAnimStart(){
		LockAnim.gameObject.SetActive(true);
		LockAnim.AnimationName = "lock";
		// The count's alpha is set to zero, so the text stays hidden while the lock plays until
		// the tween in LockAnimComplete fades it in.
		FadeInText(0F);
		Wait.For(0.5F, LockAnimComplete, true);
	}

	public void LockAnimComplete(){
		LockAnim.gameObject.SetActive(false);
		this.LockImage.SetActive(true);
		TweenComp alert = Tween.CreateComp("ObjectiveLoading");
		TweenSequence seq = alert.AddSequence(gameObject);
		// Both sequences belong to one comp, so the 0.6 second text fade and the 0.4 second icon
		// scale start together.
		seq.AddClip(Tween.OnUpdate(FadeInText, 0.6F, EaseType.Linear, 0F));
		TweenSequence seq2 = alert.AddSequence(ObjectiveImage.gameObject);
		seq2.AddClip(Tween.ScaleTo(Vector3.one, 0.4F, EaseType.EaseOutBack, 0F));
		alert.Play();
	}

	public void Complete(bool fraction = true){
		SetCount(0);
		TweenComp alert = Tween.CreateComp("ObjectiveComplete");
		// LockAnimExit is the callback of the icon's sequence, so the unlock starts only after the
		// 0.7 second shrink.
		TweenSequence seq2 = alert.AddSequence(ObjectiveImage.gameObject, LockAnimExit);
		seq2.AddClip(Tween.ScaleTo(Vector3.zero, 0.7F, EaseType.EaseInBack, 0F));
		TweenSequence seq = alert.AddSequence(gameObject);
		seq.AddClip(Tween.OnUpdate(FadeOutText, 0.5F, EaseType.Linear, 0F));
		alert.Play();
	}

	public void LockAnimExit(){
		Wait.For(0.1F, ()=>{
			// Particles are spawned 0.1 seconds after the unlock begins.
			PlayStarParticles(this.transform.position);
		}, true);
		LockImage.SetActive(false);
		this.LockAnim.gameObject.SetActive(true);
		this.LockAnim.AnimationName = "unlock";
		// Once the unlock track ends, the parent clears the lock. Parent must be an
		// ObjectiveHudController, or the cast throws.
		this.LockAnim.state.End += delegate (Spine.AnimationState state, int trackIndex) {
			ObjectiveHudController ohc = (ObjectiveHudController) Parent;
			ohc.LockClear();
		};
	}

	public void PlayStarParticles(Vector3 UIpos){
		// Converts the position from UI camera space to viewport space and then into Alert camera
		// world space, so the particles appear over this module although a different camera
		// renders them.
		Vector3 uiViewpoint = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(UIpos);
		Vector3 alertpoint = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(uiViewpoint);
		ResourceManager.Create( "StarBurstParticles", alertpoint);
	}

	public void FadeOutText(float f){
		Color c = Count.color;
		Color n = new Color(c.r,c.g,c.b, 1 - f);
		Count.color = n;
	}

	public void FadeInText(float f) {
		Color c = Count.color;
		Color n = new Color (c.r, c.g, c.b, f);
		Count.color = n;
	}

	/// <summary>
	/// With mTotal 20, SetCount(5) shows "5/20"; without the fraction flag it shows just "5".
	/// </summary>
	public void SetCount(int i){
		if(mFraction){
			Count.text = i.ToString() + "/" + mTotal.ToString();
		}else{
			Count.text = i.ToString();			
		}
	}

	public void ShowTip(){
		// A second tap while the tip is visible hides it at once, without a tween, and removes the
		// touch listener.
		if(TipText.activeSelf){
			TipText.SetActive(false);
			Signal.RemoveListener<Vector2>(SigType.TouchDown, HideTip);
		}else{
			TipText.SetActive(true);
			if(mSeq != null){
				mSeq.ForceKill();
			}

			TipText.transform.localScale = Vector3.zero;
			mSeq = Tween.CreateSequence("ToolTipOut", TipText);
			mSeq.AddClip(Tween.ScaleTo(Vector3.one, 0.3F, EaseType.EaseOutBack, 0F));
			mSeq.Play();
			TipText.GetComponentInChildren<Text>().text = Game.Instance.GetToolTipText(mObjectiveType.ToString());
			// After this, any touch calls HideTip.
			Signal.AddListener<Vector2>(SigType.TouchDown, HideTip, true);
		}
	}

	public void HideTip(Vector2 toSatisfy){
		Signal.RemoveListener<Vector2>(SigType.TouchDown, HideTip);
		if(mSeq != null){
			mSeq.ForceKill();
		}
		// TipText is deactivated only when the shrink tween completes.
		mSeq = Tween.CreateSequence("ToolTipOut", TipText, ()=>{
			TipText.SetActive(false);
		});
		mSeq.AddClip(Tween.ScaleTo(Vector3.zero, 0.3F, EaseType.EaseInBack, 0F));
		mSeq.Play();
	}
}
