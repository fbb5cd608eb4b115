/// <summary>
/// 回復の通信モデル (HealData). HealReserves asks the receiver to heal the reserves too (2P).
/// </summary>
public class Coop_Model_Heal : Coop_Model_Base
{
	public int hv;				//!< 回復量
	public bool idf;			//!< 回復量を表示するか
	public int tt;				//!< 回復対象 (Refer.AttackTarget)
	public int aid = -1;		//!< 回復させた者のステージオブジェクトID
	public bool hr;				//!< 控えも回復するか

	public Coop_Model_Heal()
	{
		packet_type = PACKET_TYPE.HEAL;
	}

	public Coop_Model_Heal(HealData healData, bool healReserves) : this()
	{
		hv = healData.HealValue;
		idf = healData.IsDrawFont;
		tt = (int)healData.TargetType;
		aid = (healData.Attacker != null && Singleton<StageManager>.IsValid()) ? Singleton<StageManager>.I.GetStageObjectId(healData.Attacker) : -1;
		hr = healReserves;
	}

	public bool HealReserves
	{
		get { return hr; }
		set { hr = value; }
	}

	public HealData ConvertToHealData()
	{
		HealData healData = new HealData(hv, idf, (Refer.AttackTarget)tt);
		healData.Attacker = (aid >= 0 && Singleton<StageManager>.IsValid()) ? Singleton<StageManager>.I.GetStageObject(aid) : null;
		return healData;
	}
}
