using UnityEngine;

/// <summary>
/// ステータス値入り攻撃情報. Names the hit that applies a status and carries its ailment build-up.
/// </summary>
public class StatusData
{
	public int AttackId { get; set; }			//!< AttackTable の攻撃ID
	public int HitId { get; set; }				//!< hitDatas の番号
	public int SkillId { get; set; }
	public StageObject Attacker { get; set; }
	public Vector3 AttackerPosition { get; set; }
	public float ActionUpRate { get; set; }

	// 状態異常の蓄積値
	public int FaintGain { get; set; }
	public int KnockBackGain { get; set; }
	public int FlameGain { get; set; }
	public int SlowGain { get; set; }
	public int ShockGain { get; set; }
	public int PoisonGain { get; set; }
	public int DarkGain { get; set; }
	public int FreezeGain { get; set; }
	public int SpPoisonGain { get; set; }
	public int SleepGain { get; set; }

	/// <summary>
	/// SkillId starts at -1 rather than 0, and every gain starts at 0 until Setup fills it.
	/// </summary>
	public StatusData()
	{
		SkillId = -1;
	}

	/// <summary>
	/// The hit's stat (Refer.AbnormalState) picks which ailment its statGain builds up.
	/// </summary>
	public void Setup(AttackCollision.Attack attack, AttackTable.HitData hit)
	{
		// A null hit leaves every field as it was.
		if (hit == null)
		{
			return;
		}
		AttackId = hit.attackId;
		HitId = hit.orderId;
		FaintGain = hit.faint;
		KnockBackGain = hit.knockBack;
		// Only the one gain that matches the hit's stat is set, and any other stat sets none. A
		// second Setup keeps the gains of other ailments from the first.
		switch ((Refer.AbnormalState)hit.stat)
		{
		case Refer.AbnormalState.Flame:		FlameGain = hit.statGain;		break;
		case Refer.AbnormalState.Slow:		SlowGain = hit.statGain;		break;
		case Refer.AbnormalState.Shock:		ShockGain = hit.statGain;		break;
		case Refer.AbnormalState.Poison:	PoisonGain = hit.statGain;		break;
		case Refer.AbnormalState.Dark:		DarkGain = hit.statGain;		break;
		case Refer.AbnormalState.Freeze:	FreezeGain = hit.statGain;		break;
		case Refer.AbnormalState.SpPoison:	SpPoisonGain = hit.statGain;	break;
		case Refer.AbnormalState.Sleep:		SleepGain = hit.statGain;		break;
		}
	}
}
