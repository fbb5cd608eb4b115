/// <summary>
/// ガード状態. The guard motion is held for time seconds, then the guard end motion plays and the
/// character goes back to idle.
/// </summary>
public class CharacterStateGuard : CharacterState
{
	public float time = 1.0f;		//!< ガードする時間 (0 にすると終わる)

	private float timer;
	private bool isEnding;

	public CharacterStateGuard(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Guard;
	}

	public override void Start()
	{
		base.Start();
		timer = 0.0f;
		isEnding = false;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0.0f;
		owner.PlayMotionGuard();
	}

	public override IState Update()
	{
		if (!isEnding)
		{
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			if (timer >= time)
			{
				isEnding = true;
				owner.PlayMotionGuardEnd();
			}
			return this;
		}
		if (!IsPlayingMotion())
		{
			return CreateIdleState();
		}
		return this;
	}

	public override void OnExit(IState nextState)
	{
		base.OnExit(nextState);
		owner.OnGuardEnd();
	}
}
