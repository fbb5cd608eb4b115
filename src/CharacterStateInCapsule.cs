/// <summary>
/// カプセル (回復カプセル) に入っている状態. The character waits inside, not moving, until the
/// capsule lets it out (sets another state).
/// </summary>
public class CharacterStateInCapsule : CharacterState
{
	public CharacterStateInCapsule(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.InCapsule;
	}

	public override void Start()
	{
		base.Start();
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0.0f;
		owner.PlayMotionIdle();
	}
}
