/// <summary>
/// シールド展開の通信モデル.
/// </summary>
public class Coop_Model_Shield : Coop_Model_Base
{
	public bool isShield;			//!< 展開しているか

	public Coop_Model_Shield()
	{
		// isShield is the only data carried with this packet type.
		packet_type = PACKET_TYPE.SHIELD;
	}
}
