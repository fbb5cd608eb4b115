using UnityEngine;

/// <summary>
/// 打ち上げられた状態. The character is thrown up along Velocity (straight up by default), falls
/// back, lies down and stands up.
/// </summary>
public class CharacterStateDamageUpper : CharacterState
{
	private const float DefaultUpSpeed = 6.0f;
	private const float DownTime = 0.6f;

	private enum Step
	{
		Fly,
		Down,
		StandUp,
	}

	private Step step;
	private float timer;
	private Vector3 velocity;
	private float baseHeight;

	/// <summary>打ち上げる速度 (zero は真上)</summary>
	public Vector3 Velocity { get; set; }

	public CharacterStateDamageUpper(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.DamageUpper;
	}

	public override void Start()
	{
		base.Start();
		step = Step.Fly;
		timer = 0.0f;
		velocity = (Velocity.sqrMagnitude > 0.0f) ? Velocity : Vector3.up * DefaultUpSpeed;
		baseHeight = owner.myTransform.position.y;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0.0f;
		owner.IsGravity = false;
		owner.PlayMotionDownStart();
	}

	public override IState Update()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		switch (step)
		{
		case Step.Fly:
			velocity += Physics.gravity * deltaTime;
			owner.myTransform.position += velocity * deltaTime;
			if (velocity.y < 0.0f && owner.myTransform.position.y <= baseHeight)
			{
				Vector3 pos = owner.myTransform.position;
				pos.y = baseHeight;
				owner.myTransform.position = pos;
				owner.IsGravity = true;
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

	public override void OnExit(IState nextState)
	{
		base.OnExit(nextState);
		owner.IsGravity = true;
	}
}
