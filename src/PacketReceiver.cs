using UnityEngine;

/// <summary>
/// ステートパケットの受け口 (StageObject.PacketReceiver): the state a received packet carries
/// becomes the object's current state. It is set without sync, so it is not sent back out.
/// </summary>
public class PacketReceiver : MonoBehaviour
{
	public bool Receive(Coop_Model_StatePacket packet)
	{
		StageObject owner = GetComponent<StageObject>();
		if (owner == null || owner.StateContext == null)
		{
			return false;
		}
		IState state = packet.ToState();
		if (state == null)
		{
			return false;
		}
		owner.StateContext.SetState(state, false);
		return true;
	}
}
