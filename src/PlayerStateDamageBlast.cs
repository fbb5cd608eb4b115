/// <summary>
/// プレイヤーの吹き飛ばされた状態 (通信で同期する)
/// </summary>
public class PlayerStateDamageBlast : CharacterStateDamageBlast
{
	public PlayerStateDamageBlast(Player owner) : base(owner)
	{
	}
}
