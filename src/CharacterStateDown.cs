/// <summary>
/// ダウン状態. The character falls, lies for downTime seconds and stands up.
/// </summary>
public class CharacterStateDown : CharacterState
{
	/// <summary>
	/// Fall waits for the down-start motion, Lie counts downTime on the 3D delta time, and StandUp
	/// waits for the down-end motion before idling.
	/// </summary>
	private enum Step
	{
		Fall,
		Lie,
		StandUp,
	}

	public float downTime = 1.0f;		//!< 倒れている時間

	private Step step;
	private float timer;

	public CharacterStateDown(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Down;
	}

	public override void Start()
	{
		base.Start();
		step = Step.Fall;
		timer = 0.0f;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0.0f;
		owner.PlayMotionDownStart();
	}

	public override IState Update()
	{
		switch (step)
		{
		case Step.Fall:
			if (!IsPlayingMotion())
			{
				step = Step.Lie;
				owner.PlayMotionDown();
			}
			break;
		case Step.Lie:
			// Time counts only from the start of Lie, so a downTime of 1.0 adds one second after
			// the fall motion ends.
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			if (timer >= downTime)
			{
				step = Step.StandUp;
				owner.PlayMotionDownEnd();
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
