using UnityEngine;

/// <summary>
/// ターゲットに近づく状態. The character goes toward its target until it is within StopDistance
/// of the target's edge, then goes back to idle (and so thinks again). Without a target it stops
/// at once.
/// </summary>
public class CharacterStateMoveToTarget : CharacterState
{
	private const float DizzyAngle = 40.0f;	//!< ふらふら歩く時の振れ幅 (度)
	private const float RunDistance = 3.0f;	//!< これより離れていると走る

	private float dizzyTimer;

	public bool IsUsePathFinding { get; set; }	//!< 経路探索を使うか
	public bool IsForcedRun { get; set; }		//!< 距離によらず走るか
	public bool IsDizzy { get; set; }			//!< ふらふら歩くか
	public float StopDistance { get; set; }		//!< ターゲットの縁からこの距離で止まる

	public CharacterStateMoveToTarget(Character owner) : base(owner)
	{
		StopDistance = 1.0f;
	}

	public override int GetID()
	{
		return (int)Character.StateID.MoveToTarget;
	}

	public override void Start()
	{
		base.Start();
		dizzyTimer = 0.0f;
	}

	public override IState Update()
	{
		StageObject target = owner.TargetObject;
		if (target == null || target.IsDead())
		{
			return CreateIdleState();
		}
		Vector3 diff = owner.GetTargetPosition() - owner.myTransform.position;
		diff.y = 0.0f;
		float distance = diff.magnitude - owner.GetRadius() - target.GetRadius();
		if (distance <= StopDistance)
		{
			return CreateIdleState();
		}
		Vector3 direction = diff.normalized;
		if (IsDizzy)
		{
			dizzyTimer += Singleton<TimeManager>.I.DeltaTime3D;
			direction = Quaternion.AngleAxis(Mathf.Sin(dizzyTimer * 3.0f) * DizzyAngle, Vector3.up) * direction;
		}
		bool isRun = IsForcedRun || distance > RunDistance;
		MoveTo(direction, isRun);
		return this;
	}

	public override void OnExit(IState nextState)
	{
		base.OnExit(nextState);
		owner.MoveSpeed = 0.0f;
		owner.MoveState = Character.MoveStateType.Stop;
	}

	/// <summary>
	/// Walks or runs toward direction, playing the motion only when the gait changes.
	/// </summary>
	protected void MoveTo(Vector3 direction, bool isRun)
	{
		owner.MoveDirection = direction;
		owner.TargetRotate = Util.LookRotation(direction);
		Character.MoveStateType state = isRun ? Character.MoveStateType.Run : Character.MoveStateType.Walk;
		owner.MoveSpeed = isRun ? owner.GetRunSpeed() : owner.GetWalkSpeed();
		if (owner.MoveState != state)
		{
			owner.MoveState = state;
			if (isRun)
			{
				owner.PlayMotionRun();
			}
			else
			{
				owner.PlayMotionWalk();
			}
		}
	}
}
