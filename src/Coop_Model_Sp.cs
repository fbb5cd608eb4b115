/// <summary>
/// SPの増減の通信モデル: a delta added to the receiver's copy of the player as is.
/// </summary>
public class Coop_Model_Sp : Coop_Model_Base
{
	public int sp;				//!< SPの増減

	public Coop_Model_Sp()
	{
		packet_type = PACKET_TYPE.SP;
	}

	public Coop_Model_Sp(int sp) : this()
	{
		this.sp = sp;
	}

	public int SP
	{
		get { return sp; }
		set { sp = value; }
	}
}
