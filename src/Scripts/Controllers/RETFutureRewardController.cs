/*
 * Shows the gift for an upcoming daily-login day and can fade it away. SetData loads the present
 * sprite and the vertical offset that DailyLoginManager gives for the reward name. FadeOutGift
 * runs a 1 s tween that lowers the sprite's alpha through FadeGift.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RET_FutureRewardController : DialogController {
	
	public Image Present;
	public GameObject Title;
	
	private bool mTomorrow;
	System.TimeSpan mOneSecond = new System.TimeSpan(0, 0, 1);
	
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
	
	public void SetData(int day, bool tomorrow = false){
		mTomorrow = tomorrow;
		
		string giftName = DailyLoginManager.Instance.GetRewardName(day);
		this.Present.sprite = ResourceManager.GetSprite("Present_"+giftName);
		// The manager's offset is scaled to 80% for this view.
		Vector3 giftOffsetPos = new Vector3(0f, (DailyLoginManager.Instance.GetRewardOffset(giftName) * 0.8f), 0f);
		this.Present.gameObject.transform.localPosition = giftOffsetPos;
		if (!tomorrow)
		{
			// For any day other than tomorrow, the TextTranslator is removed and the title is
			// written directly, counting from one. For example, day 2 shows the uppercased day
			// text followed by " 3".
			Destroy (Title.GetComponent<TextTranslator>());
			Title.GetComponent<Text>().text = CSVManager.Get("GameText", "ui_day", CSVManager.Language).ToUpper()+" "+(day+1);
		}
	}
	
	public void FadeOutGift()
	{
		Tween.CreateSequence("fadePresent", gameObject).AddClip(Tween.OnUpdate(FadeGift, 1.0f, EaseType.EaseInOutQuad)).Play();
	}

	void FadeGift(float f)
	{
		// f = 0 leaves the gift opaque; f = 1 makes it invisible.
		float alpha = 1.0f - f;
		
		Color c = Present.color;
		Present.color = new Color(c.r, c.g, c.b, alpha);
	}
}
