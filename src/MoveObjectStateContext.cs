/// <summary>
/// 押して動かすブロック (MoveObject) の状態管理: every change made here (a push asked of the room
/// owner, the owner's move, a reset) goes to the other coop players; a change received from them
/// is only applied. A change the received one leads to here (the owner's move answering a push)
/// is this copy's own.
/// </summary>
public class MoveObjectStateContext : PlacementObjectStateContext<MoveObject>
{
	private int depth;	//!< states being entered (a state set inside another's OnEnter is nested)

	public override void SetState(IState state, bool sync = false)
	{
		bool received = depth == 0 && Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsReceiving;
		depth++;
		base.SetState(state, sync);
		depth--;
		if (!sync && !received) {
			Send(state);
		}
	}
}
