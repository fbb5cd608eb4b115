/// <summary>
/// 回復の通信モデルの共通部分: what travels for a heal of HP (Coop_Model_Heal) or of SP
/// (Coop_Model_SpHeal). HealReserves asks the receiver to heal the reserves too (2P).
/// </summary>
public abstract class Coop_Model_HealBase : Coop_Model_Base
{
	public int hv;				//!< 回復量
	public bool idf;			//!< 回復量を表示するか
	public int tt;				//!< 回復対象 (Refer.AttackTarget)
	public int aid = -1;		//!< 回復させた者のステージオブジェクトID
	public bool hr;				//!< 控えも回復するか

	protected Coop_Model_HealBase(PACKET_TYPE packetType)
	{
		packet_type = packetType;
	}

	protected Coop_Model_HealBase(PACKET_TYPE packetType, int healValue, bool isDrawFont, Refer.AttackTarget targetType, StageObject attacker, bool healReserves) : this(packetType)
	{
		hv = healValue;
		idf = isDrawFont;
		tt = (int)targetType;
		aid = (attacker != null && Singleton<StageManager>.IsValid()) ? Singleton<StageManager>.I.GetStageObjectId(attacker) : -1;
		hr = healReserves;
	}

	public bool HealReserves
	{
		get { return hr; }
		set { hr = value; }
	}

	//!< 回復させた者 (受信側のステージオブジェクト)
	protected StageObject GetAttacker()
	{
		return (aid >= 0 && Singleton<StageManager>.IsValid()) ? Singleton<StageManager>.I.GetStageObject(aid) : null;
	}
}
