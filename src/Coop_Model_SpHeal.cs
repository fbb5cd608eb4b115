/// <summary>
/// SP回復の通信モデル (SpHealData). HealReserves asks the receiver to heal the reserves too (2P).
/// </summary>
public class Coop_Model_SpHeal : Coop_Model_Base
{
	public int hv;				//!< 回復するSP
	public bool idf;			//!< 表示するか
	public int tt;				//!< 対象 (Refer.AttackTarget)
	public int aid = -1;		//!< 回復させた者のステージオブジェクトID
	public bool hr;				//!< 控えも回復するか

	public Coop_Model_SpHeal()
	{
		packet_type = PACKET_TYPE.SP_HEAL;
	}

	public Coop_Model_SpHeal(SpHealData spHealData, bool healReserves) : this()
	{
		hv = spHealData.HealValue;
		idf = spHealData.IsDrawFont;
		tt = (int)spHealData.TargetType;
		aid = (spHealData.Attacker != null && Singleton<StageManager>.IsValid()) ? Singleton<StageManager>.I.GetStageObjectId(spHealData.Attacker) : -1;
		hr = healReserves;
	}

	public bool HealReserves
	{
		get { return hr; }
		set { hr = value; }
	}

	public SpHealData ConvertToSpHealData()
	{
		StageObject attacker = (aid >= 0 && Singleton<StageManager>.IsValid()) ? Singleton<StageManager>.I.GetStageObject(aid) : null;
		return new SpHealData(hv, idf, (Refer.AttackTarget)tt, attacker);
	}
}
