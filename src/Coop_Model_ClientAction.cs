/// <summary>
/// クライアントのアクション (ルームのエモーション: Refer.EmotionType).
/// </summary>
public class Coop_Model_ClientAction : Coop_Model_Base
{
	public int actionId;			//!< Refer.EmotionType

	public Coop_Model_ClientAction()
	{
		packet_type = PACKET_TYPE.CLIENT_ACTION;
	}
}
