/// <summary>
/// 押して動かすブロック (MoveObject) の状態管理: every change made here (a push asked of the room
/// owner, the owner's move, a reset) goes to the other coop players; a change received from them
/// is only applied.
/// </summary>
public class MoveObjectStateContext : PlacementObjectStateContext<MoveObject>
{
	public override void SetState(IState state, bool sync = false)
	{
		base.SetState(state, sync);
		if (!sync && !(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsReceiving)) {
			Send(state);
		}
	}
}
