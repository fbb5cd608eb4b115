using UnityEngine;

/// <summary>
/// イベントパケットの受け口 (StageObject.CoopEventDispatcher): hands a received packet to its
/// object's HandleCoopEvent. Returns false when the object does not take that packet type.
/// </summary>
public class CoopEventDispatcher : MonoBehaviour
{
	public bool Dispatch(Coop_Model_Base model)
	{
		StageObject owner = GetComponent<StageObject>();
		return owner != null && owner.HandleCoopEvent(model);
	}
}
