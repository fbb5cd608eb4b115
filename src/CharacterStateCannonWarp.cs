/// <summary>
/// 大砲ワープ中の状態. The cannon moves the character; its own movement and gravity are off.
/// </summary>
public class CharacterStateCannonWarp : CharacterState
{
	private readonly Character.StateID id;

	public CharacterStateCannonWarp(Character owner) : this(owner, Character.StateID.CannonWarp)
	{
	}

	protected CharacterStateCannonWarp(Character owner, Character.StateID id) : base(owner)
	{
		this.id = id;
	}

	public override int GetID()
	{
		return (int)id;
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
