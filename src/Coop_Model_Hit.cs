/// <summary>
/// ヒットの通信モデル (a mirror tells the host its copy was hit).
/// </summary>
public class Coop_Model_Hit : Coop_Model_Base
{
	public Coop_Model_Hit()
	{
		packet_type = PACKET_TYPE.HIT;
	}
}
