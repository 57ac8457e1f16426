/*
 * Builds a centered row of pregame objective modules, one for each ObjectiveData, all tinted by
 * the theme.
 */
using System.Collections.Generic;
using UnityEngine;

public class PG_DynamicController : DialogController {
	public GameObject ObjectivesArea;
	public GameObject InfoText;

	public override bool Initialize(string name){
		base.Initialize(name);


		return true;
	}

	public override void Terminate(){
		base.Terminate();
	}

	public void SetData(List<ObjectiveData> objs, LifeFocusType theme, bool shiftUp = false){
		const float horizontalSpace = 60;
		// Modules sit 120 apart and are centered on zero: for 3 objectives startX is -120, giving
		// x positions of -120, 0 and 120. shiftUp raises every module by 15.
		float startX = -horizontalSpace*(objs.Count-1);
		for(int i = 0; i < objs.Count; ++i){
			PG_ObjectiveController objC = (PG_ObjectiveController)DialogManager.Instance.AddModuleOld("PG_ObjectiveModule", this, ObjectivesArea);
			objC.SetData(objs[i], theme);
			objC.SetAnchoredPosition(new Vector2(startX + horizontalSpace*2*i, (shiftUp == true) ? 15 : 0));
		}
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
