/// <summary>
/// 死亡状態. The death motion plays; when it ends the character's death is complete
/// (OnCompleteDead) and the dead loop motion plays.
/// </summary>
public class CharacterStateDead : CharacterState
{
	/// <summary>死亡モーションが終わったか</summary>
	public bool IsCompleteDead { get; private set; }

	public CharacterStateDead(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Dead;
	}

	public override void Start()
	{
		base.Start();
		IsCompleteDead = false;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0.0f;
		owner.PlayMotionDie();
	}

	public override IState Update()
	{
		if (!IsCompleteDead && !IsPlayingMotion())
		{
			IsCompleteDead = true;
			owner.OnCompleteDead();
		}
		return this;
	}
}
