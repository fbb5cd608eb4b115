/// <summary>
/// 大砲などに入って待機している状態. The character stays hidden in place until it is fired: held
/// as in the warp itself (CharacterStateCannonWarp), under its own state id.
/// </summary>
public class CharacterStateStandbyCannonWarp : CharacterStateCannonWarp
{
	public CharacterStateStandbyCannonWarp(Character owner) : base(owner, Character.StateID.StandbyCannonWarp)
	{
	}
}
