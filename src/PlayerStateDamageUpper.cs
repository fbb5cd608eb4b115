/// <summary>
/// プレイヤーの打ち上げられた状態 (通信で同期する)
/// </summary>
public class PlayerStateDamageUpper : CharacterStateDamageUpper
{
	public PlayerStateDamageUpper(Player owner) : base(owner)
	{
	}
}
