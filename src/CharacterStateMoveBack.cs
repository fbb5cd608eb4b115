/*
 * Backs a character away from its target. For MoveTime seconds, each frame it faces the target and
 * moves at walk speed along the opposite of the flat offset, then it idles.
 */
using UnityEngine;

/// <summary>
/// ターゲットから離れる移動: the character backs away from its target for a second, facing it,
/// then goes back to idle.
/// </summary>
public class CharacterStateMoveBack : CharacterState
{
	private const float MoveTime = 1.0f;

	private float timer;

	public CharacterStateMoveBack(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.MoveBack;
	}

	public override void Start()
	{
		base.Start();
		timer = 0.0f;
		owner.MoveState = Character.MoveStateType.Walk;
		owner.PlayMotionWalk();
	}

	public override IState Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		// A lost target ends the move at once, since the direction needs its position.
		if (timer >= MoveTime || owner.TargetObject == null)
		{
			return CreateIdleState();
		}
		Vector3 diff = owner.GetTargetPosition() - owner.myTransform.position;
		diff.y = 0.0f;
		owner.TargetRotate = Util.LookRotation(diff);
		// Example: a target 3 units ahead along +z gives a move along -z while the character still
		// faces +z.
		owner.MoveDirection = -diff.normalized;
		owner.MoveSpeed = owner.GetWalkSpeed();
		return this;
	}

	public override void OnExit(IState nextState)
	{
		base.OnExit(nextState);
		owner.MoveSpeed = 0.0f;
		owner.MoveState = Character.MoveStateType.Stop;
	}
}
