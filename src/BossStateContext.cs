/// <summary>
/// ボスの状態管理 of the room owner's original boss in coop: a change asked to be synced is sent
/// to the other players as a state packet (the Coop_Model_Monster* converters).
/// </summary>
public class BossStateContext : StateContext<Monster>
{
	public override void SetState(IState state, bool sync = false)
	{
		base.SetState(state, sync);
		if (!sync || state == null || !Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop) {
			return;
		}
		CharacterState characterState = state as CharacterState;
		if (characterState != null && (characterState.owner.IsOriginal || characterState.owner.IsStandalone)) {
			Singleton<CoopManager>.I.SendStatePacket(state);
		}
	}
}
