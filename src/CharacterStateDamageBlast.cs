using UnityEngine;

/// <summary>
/// 吹き飛ばされた状態. The character flies along Velocity, slowing down, lies down and stands up.
/// </summary>
public class CharacterStateDamageBlast : CharacterState
{
	private const float Deceleration = 8.0f;	//!< 1秒あたりの減速
	private const float DownTime = 0.6f;		//!< 倒れている時間

	private enum Step
	{
		Fly,
		Down,
		StandUp,
	}

	private Step step;
	private float timer;
	private Vector3 velocity;

	/// <summary>吹き飛ぶ速度</summary>
	public Vector3 Velocity { get; set; }

	public CharacterStateDamageBlast(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.DamageBlast;
	}

	public override void Start()
	{
		base.Start();
		step = Step.Fly;
		timer = 0.0f;
		velocity = Velocity;
		velocity.y = 0.0f;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0.0f;
		if (velocity.sqrMagnitude > 0.0f)
		{
			// The character faces the blow, flying backwards.
			owner.TargetRotate = Util.LookRotation(-velocity);
		}
		owner.PlayMotionDownStart();
	}

	public override IState Update()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		switch (step)
		{
		case Step.Fly:
			owner.PushVelocity += velocity;
			velocity = Vector3.MoveTowards(velocity, Vector3.zero, Deceleration * deltaTime);
			if (velocity.sqrMagnitude <= 0.0f && !IsPlayingMotion())
			{
				step = Step.Down;
				timer = 0.0f;
				owner.PlayMotionDown();
			}
			break;
		case Step.Down:
			timer += deltaTime;
			if (timer >= DownTime)
			{
				step = Step.StandUp;
				owner.PlayMotionStandUp();
			}
			break;
		case Step.StandUp:
			if (!IsPlayingMotion())
			{
				return CreateIdleState();
			}
			break;
		}
		return this;
	}
}
