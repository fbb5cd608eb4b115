/*
 * Puts the carpenter in a standing pose and tweens it up onto its target house; when the move
 * finishes, it either starts the controller's working step or drops back to ground level.
 */
using System;
using UnityEngine;

//同一オブジェクト上にそれぞれのステートが生成される
public class CarpenterStateJumpBuilding : CharacterState {
	
	public CarpenterStateJumpBuilding(Character p) : base(p) {
	}
	
	public override int GetID() {
		return (int)Player.StateID.AttackEnd;
	}
	
	//開始時に呼び出される
	public override void Start() {
		base.Start();
		TownCarpenterController carpenter = (TownCarpenterController)owner.controller;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed=0;
		owner.PlayMotionDirect((int)PlayerMotion.ID.POSE_01);
		// The landing height is the house's BoxCollider size.y, combined with the model's x and z.
		// For example, a box 4 tall puts the carpenter at y 4.
		Vector3 pos = carpenter.targetHouse.ModelObject.transform.position; pos.y = carpenter.targetHouse.ModelObject.GetComponent<BoxCollider>().size.y;

		iTween.MoveTo(owner.gameObject,
		              iTween.Hash("position",pos,"delay",0.5f,"time",1.8f, "easetype", iTween.EaseType.easeOutExpo,
		              			"oncomplete", (Action)(()=>{
			// The step is checked only after the 0.5 s delay and 1.8 s move. If it is no longer
			// MoveToTargetTop by then, the carpenter is snapped back to y 0.
			if(carpenter.Step==TownCarpenterController.StepID.MoveToTargetTop){
				carpenter.StartWorking();
			}
			else{
				Vector3 position = owner.myTransform.position; position.y = 0.0f; owner.myTransform.position = position;
			}
		})));
	}
	
}
