using UnityEngine;

/// <summary>
/// 警戒待機: the monster stands its ground for a while (minTime to maxTime seconds), turning to
/// face its target at turnRate times its turn speed, before it thinks again.
/// </summary>
public class MonsterStateCautionIdle : CharacterState
{
	private float time;
	private float timer;
	private float turnRate;
	private bool isLookTarget;
	private float defaultRotateSpeed;

	public MonsterStateCautionIdle(Monster owner) : this(owner, 1f, 2f, 1f, true)
	{
	}

	public MonsterStateCautionIdle(Monster owner, float minTime, float maxTime, float turnRate, bool isLookTarget) : base(owner)
	{
		time = Random.Range(minTime, maxTime);
		this.turnRate = turnRate;
		this.isLookTarget = isLookTarget;
	}

	public override int GetID()
	{
		return (int)Character.StateID.Idle;
	}

	public override void Start()
	{
		base.Start();

		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;
		timer = 0f;
		defaultRotateSpeed = owner.RotateSpeed;
		owner.RotateSpeed = defaultRotateSpeed * turnRate;
		owner.PlayMotionIdle();
	}

	public override IState Update()
	{
		if (isLookTarget) {
			owner.LookupTarget();
		}

		timer += Singleton<TimeManager>.I.DeltaTime3D;
		if (timer < time) {
			return this;
		}

		return CreateIdleState();
	}

	public override void OnExit(IState next)
	{
		base.OnExit(next);
		owner.RotateSpeed = defaultRotateSpeed;
	}
}
