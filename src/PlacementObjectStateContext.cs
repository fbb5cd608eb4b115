/// <summary>
/// 配置物の状態管理 of the gimmicks that play together in coop: a change asked to be synced is
/// sent to the other players as a state packet (the Coop_Model_* converters), unless this copy of
/// the object only mirrors the host's.
/// </summary>
public class PlacementObjectStateContext<T> : StateContext<T> where T : PlacementObject
{
	public override void SetState(IState state, bool sync = false)
	{
		base.SetState(state, sync);
		if (sync) {
			Send(state);
		}
	}

	protected void Send(IState state)
	{
		if (state == null || !Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop) {
			return;
		}
		StateBase<PlacementObject> placementState = state as StateBase<PlacementObject>;
		if (placementState != null && (placementState.owner.IsMirror || placementState.owner.IsPuppet)) {
			return;
		}
		Singleton<CoopManager>.I.SendStatePacket(state);
	}
}
