/// <summary>
/// パンプキンボムが破裂した通信モデル.
/// </summary>
public class Coop_Model_PumpkinBomCrush : Coop_Model_Base
{
	public int bodyId;				//!< ボムのID

	public Coop_Model_PumpkinBomCrush()
	{
		// bodyId is the only data carried with this packet type.
		packet_type = PACKET_TYPE.PUMPKINBOM_CRUSH;
	}
}
