/// <summary>
/// 状態の終了の通信モデル.
/// </summary>
public class Coop_Model_StatusEnd : Coop_Model_Base
{
	public int st;					//!< 終わった状態 (Refer.Status)

	public Coop_Model_StatusEnd()
	{
		packet_type = PACKET_TYPE.STATUS_END;
	}

	public Refer.Status Status
	{
		get { return (Refer.Status)st; }
		set { st = (int)value; }
	}
}
