/*
 * Fills in one day slot of a daily reward row: the day number, a highlight shown only for the
 * current day, and a debug label of the gift size and whether it was opened.
 */
using UnityEngine;
using UnityEngine.UI;

public class RET_DayController : DialogController {

	public Text DayNumber;
	public GameObject ActiveDay;
	public Image Present;
	public Text DebugPresent;
	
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
	
	public void SetData(int daynumber, bool currentDay, bool opened, string size){
		DayNumber.text = daynumber.ToString();
		
		if (currentDay){
			ActiveDay.SetActive(true);
		} else {
			ActiveDay.SetActive(false);
		}
		
		
		// Example: size "Big" with opened false gives "Big Closed".
		DebugPresent.text = size + (opened ? " Opened": " Closed");		
	}
	
	
}
