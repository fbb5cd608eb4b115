using UnityEngine;

/// <summary>
/// 状態異常の通信モデル (StatusData): the hit that applies the status and its build-up values.
/// </summary>
public class Coop_Model_Status : Coop_Model_Base
{
	public int ai;				//!< AttackTable の攻撃ID
	public int hi;				//!< hitDatas の番号
	public int si = -1;			//!< スキルID
	public int aid = -1;		//!< 攻撃者のステージオブジェクトID
	public Vector3 ap;			//!< 攻撃者の位置
	public float aur;			//!< アクションのアップ率
	public int fg;				//!< 気絶
	public int kbg;				//!< ノックバック
	public int flg;				//!< 炎上
	public int slg;				//!< スロー
	public int shg;				//!< 感電
	public int pg;				//!< 毒
	public int dg;				//!< 暗闇
	public int frg;				//!< 凍結
	public int spg;				//!< SP毒
	public int sg;				//!< 睡眠

	public Coop_Model_Status()
	{
		packet_type = PACKET_TYPE.STATUS;
	}

	public Coop_Model_Status(StatusData status) : this()
	{
		ai = status.AttackId;
		hi = status.HitId;
		si = status.SkillId;
		aid = (status.Attacker != null && Singleton<StageManager>.IsValid()) ? Singleton<StageManager>.I.GetStageObjectId(status.Attacker) : -1;
		ap = status.AttackerPosition;
		aur = status.ActionUpRate;
		fg = status.FaintGain;
		kbg = status.KnockBackGain;
		flg = status.FlameGain;
		slg = status.SlowGain;
		shg = status.ShockGain;
		pg = status.PoisonGain;
		dg = status.DarkGain;
		frg = status.FreezeGain;
		spg = status.SpPoisonGain;
		sg = status.SleepGain;
	}

	public StatusData ConvertToStatusData()
	{
		StatusData status = new StatusData();
		status.AttackId = ai;
		status.HitId = hi;
		status.SkillId = si;
		status.Attacker = (aid >= 0 && Singleton<StageManager>.IsValid()) ? Singleton<StageManager>.I.GetStageObject(aid) : null;
		status.AttackerPosition = ap;
		status.ActionUpRate = aur;
		status.FaintGain = fg;
		status.KnockBackGain = kbg;
		status.FlameGain = flg;
		status.SlowGain = slg;
		status.ShockGain = shg;
		status.PoisonGain = pg;
		status.DarkGain = dg;
		status.FreezeGain = frg;
		status.SpPoisonGain = spg;
		status.SleepGain = sg;
		return status;
	}
}
