/// <summary>
/// クライアントの状態の通知 (ルーム): the sender's CoopManager.ClientStatus, its continue count
/// and, in 2P, the slot of its character on the field.
/// </summary>
public class Coop_Model_ClientStatus : Coop_Model_Base
{
	public int status;				//!< CoopManager.ClientStatus
	public int continueCount;		//!< コンティニューした回数
	public int slotNo = -1;			//!< 出ているキャラクターのスロット (-1: 不明)

	public Coop_Model_ClientStatus()
	{
		packet_type = PACKET_TYPE.CLIENT_STATUS;
	}
}
