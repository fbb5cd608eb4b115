/// <summary>
/// 待機状態. The character stands still; the controller is told so that it can think of the next
/// move. In skill waiting mode (the touch is held to charge) the charge pose is played.
/// </summary>
public class CharacterStateIdle : CharacterState
{
	private bool isSkillWaitingMode;

	/// <summary>直前のアクションのスキルID (-1 は無し)</summary>
	public int PrevSkillId { get; set; }
	/// <summary>直前のアクションの経過時間</summary>
	public float PrevActionTime { get; set; }

	public CharacterStateIdle(Character owner) : base(owner)
	{
		PrevSkillId = -1;
	}

	public void Setup(bool isSkillWaitingMode)
	{
		this.isSkillWaitingMode = isSkillWaitingMode;
	}

	public override int GetID()
	{
		return (int)Character.StateID.Idle;
	}

	public override void Start()
	{
		base.Start();
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0.0f;
		PlayMotion();
		if (owner.controller != null)
		{
			owner.controller.OnIdle();
		}
	}

	private void PlayMotion()
	{
		if (owner.GetStatus(Refer.Status.Stun) != null)
		{
			owner.PlayMotionIdleStun();
		}
		else if (isSkillWaitingMode)
		{
			owner.PlayMotionIdleCharge();
		}
		else
		{
			owner.PlayMotionIdle();
		}
	}
}
