/// <summary>
/// 捕食 (丸飲み) されている状態. The character cannot move or die until whoever caught it lets it
/// go (sets another state).
/// </summary>
public class CharacterStatePredation : CharacterState
{
	public CharacterStatePredation(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Predation;
	}

	public override void Start()
	{
		base.Start();
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0.0f;
		owner.IsGravity = false;
		owner.PlayMotionDamage();
	}

	public override void OnExit(IState nextState)
	{
		base.OnExit(nextState);
		owner.IsGravity = true;
	}
}
