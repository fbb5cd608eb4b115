using UnityEngine;

/// <summary>
/// 踏み込み (瞬間的な前進). The player turns to Forward and dashes that way while the step-in motion
/// plays, then goes back to idle.
/// </summary>
public class PlayerStateStepIn : CharacterState
{
	private const float StepTime = 0.2f;		//!< 前進する時間
	private const float StepSpeedRate = 3.0f;	//!< 走る速さの何倍で進むか

	private float timer;

	/// <summary>踏み込む向き</summary>
	public Vector3 Forward { get; set; }

	public PlayerStateStepIn(Player owner) : base(owner)
	{
		Forward = owner.myTransform.forward;
	}

	public override int GetID()
	{
		return (int)Character.StateID.StepIn;
	}

	public override void Start()
	{
		base.Start();
		timer = 0.0f;
		Vector3 forward = Forward;
		forward.y = 0.0f;
		if (forward.sqrMagnitude > 0.0f)
		{
			owner.TargetRotate = owner.myTransform.rotation = Util.LookRotation(forward);
		}
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveDirection = forward.normalized;
		owner.MoveSpeed = owner.GetRunSpeed() * StepSpeedRate;
		owner.PlayMotionStepIn();
	}

	public override IState Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		if (timer >= StepTime)
		{
			owner.MoveSpeed = 0.0f;
			if (!IsPlayingMotion())
			{
				return CreateIdleState();
			}
		}
		return this;
	}

	public override void OnExit(IState nextState)
	{
		base.OnExit(nextState);
		owner.MoveSpeed = 0.0f;
	}
}
