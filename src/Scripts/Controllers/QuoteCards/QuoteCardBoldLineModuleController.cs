/*
 * Shows one line of quote text as a dialog module: SetUp writes the text and moves the line pos
 * units down its parent, and Height gives the fixed 40-unit step between stacked lines.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuoteCardBoldLineModuleController : DialogController {

	public Text Line;
	public RectTransform Rect;

	public float Height { get { return 40; } }
	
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

	public void SetUp(string s, float pos){
		Line.text = s;
		Rect.anchoredPosition = new Vector2(0, -pos);
	}
}
