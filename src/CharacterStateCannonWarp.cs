/// <summary>
/// 大砲ワープ中の状態. The cannon moves the character; its own movement and gravity are off.
/// </summary>
public class CharacterStateCannonWarp : CharacterState
{
	public CharacterStateCannonWarp(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.CannonWarp;
	}

	public override void Start()
	{
		base.Start();
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0.0f;
		owner.IsGravity = false;
	}

	public override void OnExit(IState nextState)
	{
		base.OnExit(nextState);
		owner.IsGravity = true;
	}
}
