/// <summary>
/// 飛ばされる状態の共通部分 (吹き飛ばし, 打ち上げ). The character flies until UpdateFly says it
/// has landed, lies down for DownTime seconds and stands up.
/// </summary>
public abstract class CharacterStateDamageFly : CharacterState
{
	private const float DownTime = 0.6f;		//!< 倒れている時間

	private enum Step
	{
		Fly,
		Down,
		StandUp,
	}

	private Step step;
	private float timer;

	protected CharacterStateDamageFly(Character owner) : base(owner)
	{
	}

	public override void Start()
	{
		base.Start();
		step = Step.Fly;
		timer = 0.0f;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0.0f;
	}

	/// <summary>One frame of the flight; true once the character has landed.</summary>
	protected abstract bool UpdateFly(float deltaTime);

	public override IState Update()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		switch (step)
		{
		case Step.Fly:
			if (UpdateFly(deltaTime))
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
