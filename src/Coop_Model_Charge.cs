/// <summary>
/// チャージ攻撃モードの通信モデル.
/// </summary>
public class Coop_Model_Charge : Coop_Model_Base
{
	public bool isEnable;			//!< チャージ中か
	public int mode;				//!< チャージのモード

	public Coop_Model_Charge()
	{
		// Every model here sets its own packet_type in its constructor.
		packet_type = PACKET_TYPE.CHARGE;
	}
}
