/*
 * Keeps a speed, direction and skill-waiting flag, and Apply copies them onto the owner's move
 * speed, direction, facing and move state, both on Setup and on entering. Each Update picks a
 * motion from the owner's current speed and move state and plays it only when the kind changes. A
 * position given to Setup is put on the owner on entering; otherwise the entry position is
 * recorded. Leaving stops the owner.
 */
using UnityEngine;

/// <summary>
/// プレイヤーの移動状態. The player moves at Speed toward Direction, running when the speed reaches
/// the run speed; in skill waiting mode (charging) it walks with the charge pose.
/// </summary>
public class PlayerStateMove : CharacterState
{
	private enum MotionKind
	{
		None,
		Idle,
		Walk,
		Run,
		ChargeWalk,
	}

	/// <summary>
	/// PlayMotion never picks None, so the first Update always plays a motion.
	/// </summary>
	private MotionKind motion = MotionKind.None;
	/// <summary>
	/// Set only by the position-taking Setup; it decides whether OnEnter moves the owner or records
	/// where it stands.
	/// </summary>
	private bool hasPosition;

	public float Speed { get; private set; }
	public Vector3 Direction { get; private set; }
	public bool IsSkillWaiting { get; private set; }

	/// <summary>移動を始めた位置 (通信で相手の位置を合わせる)</summary>
	public Vector3 PlayerPosition { get; private set; }

	public PlayerStateMove(Player owner) : base(owner)
	{
		PlayerPosition = owner.myTransform.position;
	}

	public void Setup(float speed, Vector3 direction)
	{
		Setup(speed, direction, false);
	}

	public void Setup(float speed, Vector3 direction, bool isSkillWaiting)
	{
		Speed = speed;
		Direction = direction;
		IsSkillWaiting = isSkillWaiting;
		// Apply also runs in OnEnter, so a Setup on the current state takes effect at once.
		Apply();
	}

	/// <summary>
	/// 位置付き (通信で受けた移動): the player is first put at position.
	/// </summary>
	public void Setup(float speed, Vector3 direction, Vector3 position, bool isSkillWaiting)
	{
		PlayerPosition = position;
		hasPosition = true;
		Setup(speed, direction, isSkillWaiting);
	}

	public override int GetID()
	{
		return (int)Character.StateID.Move;
	}

	public override void OnEnter(IState prevState)
	{
		base.OnEnter(prevState);
		if (hasPosition)
		{
			owner.myTransform.position = PlayerPosition;
		}
		else
		{
			PlayerPosition = owner.myTransform.position;
		}
		Apply();
	}

	public override IState Update()
	{
		PlayMotion();
		return this;
	}

	public override void OnExit(IState nextState)
	{
		base.OnExit(nextState);
		owner.MoveSpeed = 0.0f;
		owner.MoveState = Character.MoveStateType.Stop;
	}

	private void Apply()
	{
		owner.MoveSpeed = Speed;
		// A zero direction keeps the owner's previous direction and facing.
		if (Direction.sqrMagnitude > 0.0f)
		{
			owner.MoveDirection = Direction.normalized;
			owner.TargetRotate = Util.LookRotation(owner.MoveDirection);
		}
		if (Speed <= 0.0f)
		{
			owner.MoveState = Character.MoveStateType.Stop;
		}
		else if (!IsSkillWaiting && Speed >= owner.GetRunSpeed())
		{
			owner.MoveState = Character.MoveStateType.Run;
		}
		else
		{
			owner.MoveState = Character.MoveStateType.Walk;
		}
	}

	/// <summary>
	/// Plays the motion matching the movement, only when it changes.
	/// </summary>
	private void PlayMotion()
	{
		MotionKind next;
		if (owner.MoveSpeed <= 0.0f)
		{
			next = MotionKind.Idle;
		}
		else if (IsSkillWaiting)
		{
			next = MotionKind.ChargeWalk;
		}
		else if (owner.MoveState == Character.MoveStateType.Run)
		{
			next = MotionKind.Run;
		}
		else
		{
			next = MotionKind.Walk;
		}
		// Skipping an unchanged kind keeps the motion from restarting every frame.
		if (next == motion)
		{
			return;
		}
		motion = next;
		switch (motion)
		{
		case MotionKind.Idle:
			// Standing still while charging keeps the charge pose.
			if (IsSkillWaiting)
			{
				owner.PlayMotionIdleCharge();
			}
			else
			{
				owner.PlayMotionIdle();
			}
			break;
		case MotionKind.Walk:		owner.PlayMotionWalk();		break;
		case MotionKind.Run:		owner.PlayMotionRun();		break;
		case MotionKind.ChargeWalk:	owner.PlayChargeWalk();		break;
		}
	}
}
