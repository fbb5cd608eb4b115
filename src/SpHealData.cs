/// <summary>
/// SP回復情報
/// </summary>
public class SpHealData
{
	public int HealValue { get; set; }						//!< 回復するSP
	public bool IsDrawFont { get; set; }
	public Refer.AttackTarget TargetType { get; set; }
	public StageObject Attacker { get; set; }

	public SpHealData(int healValue, bool isDrawFont, Refer.AttackTarget targetType, StageObject attacker)
	{
		HealValue = healValue;
		IsDrawFont = isDrawFont;
		TargetType = targetType;
		Attacker = attacker;
	}

	/// <summary>
	/// ヒットデータからのSP回復: the hit's value in SP, raised by upRate.
	/// </summary>
	public SpHealData(int attackValue, AttackTable.HitData hit, float upRate, bool isDrawFont, StageObject attacker)
	{
		HealValue = Util.Ftoi(hit.value * (1.0f + upRate));
		IsDrawFont = isDrawFont;
		TargetType = (Refer.AttackTarget)hit.target;
		Attacker = attacker;
	}
}
