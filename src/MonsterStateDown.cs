using UnityEngine;

/// <summary>
/// モンスターのダウン状態: falls (start motion), lies for DownTime seconds (loop motion), gets up
/// (end motion) and goes back to idle.
/// </summary>
public class MonsterStateDown : CharacterState
{
	private enum Step
	{
		Fall,
		Lie,
		GetUp,
	}

	private Step step;
	private float timer;

	/// <summary>Seconds spent lying down.</summary>
	public float DownTime { get; protected set; }

	public MonsterStateDown(Monster owner, float downTime) : base(owner)
	{
		DownTime = downTime;
	}

	public override int GetID()
	{
		return (int)Character.StateID.Down;
	}

	public override void Start()
	{
		base.Start();

		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;
		step = Step.Fall;
		timer = 0f;
		owner.PlayMotionDownStart();
	}

	public override IState Update()
	{
		switch (step)
		{
		case Step.Fall:
			if (!IsPlayingMotion()) {
				step = Step.Lie;
				owner.PlayMotionDown();
			}
			break;
		case Step.Lie:
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			if (timer >= DownTime) {
				step = Step.GetUp;
				owner.PlayMotionDownEnd();
			}
			break;
		case Step.GetUp:
			if (!IsPlayingMotion()) {
				OnDownEnd();
				return CreateIdleState();
			}
			break;
		}
		return this;
	}

	/// <summary>Called once the monster is back on its feet.</summary>
	protected virtual void OnDownEnd()
	{
	}
}
