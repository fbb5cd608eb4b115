/// <summary>
/// ターゲットの通信モデル: the target travels as its stage object id.
/// </summary>
public class Coop_Model_Target : Coop_Model_Base
{
	public int toid = -1;			//!< ターゲットのステージオブジェクトID

	public Coop_Model_Target()
	{
		packet_type = PACKET_TYPE.TARGET;
	}

	public int TargetObjectId
	{
		get { return toid; }
		set { toid = value; }
	}
}
