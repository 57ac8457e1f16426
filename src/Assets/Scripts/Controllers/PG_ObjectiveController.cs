/*
 * Shows a single pregame objective as an icon and an amount in the theme's color, and the parent
 * positions it with SetAnchoredPosition.
 */
using UnityEngine;
using UnityEngine.UI;

public class PG_ObjectiveController : DialogController {
	public Image ObjImage;
	public Text Amount;

	public override bool Initialize(string name){
		base.Initialize(name);
		return true;
	}

	public void SetData(ObjectiveData obj, LifeFocusType theme){
		ObjImage.sprite = ResourceManager.GetSprite(GameUtils.GetSpriteNameForObjectiveType(obj.Type));
		// An amount of zero shows the localized "ui_all" string in upper case instead of a number.
		if(obj.Amount == 0){
			Amount.text = CSVManager.Get("GameText", "ui_all", CSVManager.Language).ToUpper();
		}else{
			Amount.text = obj.Amount.ToString();
		}
		Amount.color = ColorUtils.ObjectiveCountColor(theme);
	}

	public void SetAnchoredPosition(Vector2 pos){
		RectTransform rt = this.gameObject.GetComponent<RectTransform>();
		rt.anchoredPosition = pos;
	}

	public override void Terminate(){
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
}
