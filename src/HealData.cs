/// <summary>
/// 回復情報
/// </summary>
public class HealData
{
	public int HealValue { get; set; }						//!< 回復量
	public bool IsDrawFont { get; set; }					//!< 回復量を表示するか
	public Refer.AttackTarget TargetType { get; set; }		//!< 回復対象
	public StageObject Attacker { get; set; }				//!< 回復させた者

	/// <summary>
	/// 吸収による自分への回復.
	/// </summary>
	public HealData(int healValue) : this(healValue, true, Refer.AttackTarget.Myself)
	{
	}

	public HealData(int healValue, bool isDrawFont, Refer.AttackTarget targetType)
	{
		HealValue = healValue;
		IsDrawFont = isDrawFont;
		TargetType = targetType;
	}

	public HealData(int attackValue, AttackTable.HitData hit, float upRate, bool isDrawFont)
		: this(attackValue, hit, upRate, isDrawFont, 0.0f, 0)
	{
	}

	/// <summary>
	/// ヒットデータからの回復. A rate hit heals value percent of the attack value, a flat hit heals
	/// its value. upRate and healUpRate raise it by their sum, then healUpValue is added.
	/// </summary>
	public HealData(int attackValue, AttackTable.HitData hit, float upRate, bool isDrawFont, float healUpRate, int healUpValue)
	{
		float value = hit.value;
		if ((Refer.ValueType)hit.type != default(Refer.ValueType))
		{
			value = attackValue * hit.value * 0.01f;
		}
		HealValue = Util.Ftoi(value * (1.0f + upRate + healUpRate)) + healUpValue;
		IsDrawFont = isDrawFont;
		TargetType = (Refer.AttackTarget)hit.target;
	}
}
