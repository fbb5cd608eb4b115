/// <summary>
/// 分身が消えた通信モデル.
/// </summary>
public class Coop_Model_ShadowCloneCrush : Coop_Model_Base
{
	public int bodyId;				//!< 分身の番号

	public Coop_Model_ShadowCloneCrush()
	{
		// bodyId is the only data carried with this packet type.
		packet_type = PACKET_TYPE.SHADOW_CLONE_CRUSH;
	}
}
