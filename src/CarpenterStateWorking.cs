/*
 * Stops the carpenter in place and plays the town action motion, reporting the Attack ID as its
 * state.
 */
using UnityEngine;

//同一オブジェクト上にそれぞれのステートが生成される
public class CarpenterStateWorking : CharacterState {
	
	public CarpenterStateWorking(Character p) : base(p) {
	}
	
	public override int GetID() {
		return (int)Player.StateID.Attack;
	}
	
	//開始時に呼び出される
	public override void Start() {
		base.Start();
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed=0;
		owner.PlayMotionDirect((int)PlayerMotion.ID.TOWN_ACTION);
		
	}
	
}
