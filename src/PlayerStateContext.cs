/// <summary>
/// プレイヤーの状態管理. A change asked to be synced is sent to the other coop players as a state
/// packet (the Coop_Model_Player* converters) by the player's original copy.
/// </summary>
public class PlayerStateContext : StateContext<Player>
{
	public override void SetState(IState state, bool sync = false)
	{
		base.SetState(state, sync);
		if (!sync || state == null || !Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop)
		{
			return;
		}
		CharacterState characterState = state as CharacterState;
		if (characterState != null && (characterState.owner.IsOriginal || characterState.owner.IsStandalone))
		{
			Singleton<CoopManager>.I.SendStatePacket(state);
		}
	}
}
