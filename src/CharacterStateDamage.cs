using UnityEngine;

/// <summary>
/// 被弾 (のけぞり) 状態. The character is pushed at moveSpeed toward moveDirection for moveTime
/// seconds while the damage motion plays, then goes back to idle.
/// </summary>
public class CharacterStateDamage : CharacterState
{
	public Vector3 moveDirection = Vector3.zero;
	public float moveSpeed;
	public float moveTime;

	private float timer;

	public CharacterStateDamage(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Damage;
	}

	public override void Start()
	{
		base.Start();
		timer = 0.0f;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveDirection = moveDirection;
		owner.MoveSpeed = moveSpeed;
		owner.PlayMotionDamage();
	}

	public override IState Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		if (timer >= moveTime)
		{
			owner.MoveSpeed = 0.0f;
		}
		if (timer >= moveTime && !IsPlayingMotion())
		{
			return CreateIdleState();
		}
		return this;
	}

	public override void OnExit(IState nextState)
	{
		base.OnExit(nextState);
		owner.MoveSpeed = 0.0f;
	}
}
