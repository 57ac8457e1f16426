/*
 * Displays one reward item with a quantity badge and can spin a set of glow images behind it.
 * SetData picks the sprite and badge text from the item's ID and can resize the square; ShowGlory
 * starts the spins.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RCRUIController : DialogController {

	//All value tuning that is unique to each RCR Item
	public Image Item;
	public Image Border;
	public GameObject Badge;
	public Text BadgeCount;
	public Vector2 FinalDestination;

	public GameObject Glory;
	public List<GameObject> GloryImages;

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

	public void SetData(RCR rcr, bool showCount = true, int squareSize = 100){
		// The default of 100 leaves the prefab size as it is; any other value makes the square
		// squareSize by squareSize.
		if (squareSize != 100)
			GetComponent<RectTransform>().sizeDelta = Vector2.one * squareSize;
		
		switch (rcr.ID){
			// This ID shows its quantity with an "m" suffix (5 becomes "5m"), shifts the icon by
			// (5, -10) and hides the border; other IDs show "+5".
			case RCRID.NewId19:
				Item.sprite = ResourceManager.GetSprite(GameUtils.RCRIDToImageName(rcr.ID));
				BadgeCount.text = rcr.Quantity.ToString()+"m";
				Item.rectTransform.anchoredPosition = new Vector2(5, -10);
				Border.enabled = false;
				break;
			default:
				Item.sprite = ResourceManager.GetSprite(GameUtils.RCRIDToImageName(rcr.ID));
				BadgeCount.text = "+"+rcr.Quantity.ToString();
				break;
		}
	}

	public void ShowGlory(){
		Glory.SetActive(true);
		
		TweenComp rotations = Tween.CreateComp("RCRGlory");
			for (int i = 0; i < GloryImages.Count; i++){
				// Gives each image a random speed from 0.8 to 1.2 with a random sign, since
				// Range(0, 2) returns 0 or 1. For example, 1.1 with sign -1 turns to -792 degrees
				// over 30 s, looped 999 times.
				float multiplier = UnityEngine.Random.Range(0.8f, 1.2f) * (UnityEngine.Random.Range(0, 2) == 1? -1 : 1);
				
				rotations.AddSequence(GloryImages[i]).AddClip(Tween.RotateTo(new Vector3(0, 0, 720*multiplier), 30.0f, EaseType.Linear).Loop(999));
			}
			rotations.Play();
	}
}
