/// <summary>
/// 大砲などに入って待機している状態. The character stays hidden in place until it is fired.
/// </summary>
public class CharacterStateStandbyCannonWarp : CharacterState
{
	public CharacterStateStandbyCannonWarp(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.StandbyCannonWarp;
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
