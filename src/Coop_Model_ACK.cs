/// <summary>
/// 受信確認: the receiver of a packet sent with an ACK callback answers its sender with this.
/// </summary>
public class Coop_Model_ACK : Coop_Model_Base
{
	public int seq;					//!< 確認したパケットの番号
	public int uid;					//!< 確認したクライアントのユーザーID

	public Coop_Model_ACK()
	{
		packet_type = PACKET_TYPE.ACK;
	}
}
