/// <summary>
/// 整数一つの通信モデル.
/// </summary>
public class Coop_Model_Integer : Coop_Model_Base
{
	public int iv;

	public Coop_Model_Integer()
	{
		packet_type = PACKET_TYPE.INTEGER;
	}

	public int IntegerValue
	{
		// IntegerValue is just another name for iv; both hold the same value.
		get { return iv; }
		set { iv = value; }
	}
}
