/*
 * Carries one SP loss: the amount, whether its number is drawn, whom the hit aims at and where the
 * attacker stood, given directly or derived from a hit.
 */
using UnityEngine;

/// <summary>
/// SP減少情報
/// </summary>
public class SpDamageData
{
	public int DamageValue { get; set; }					//!< 減らすSP
	public bool IsDrawFont { get; set; }
	public Refer.AttackTarget TargetType { get; set; }
	public Vector3 AttackerPosition { get; set; }

	public SpDamageData(int damageValue, bool isDrawFont, Refer.AttackTarget targetType, Vector3 attackerPosition)
	{
		DamageValue = damageValue;
		IsDrawFont = isDrawFont;
		TargetType = targetType;
		AttackerPosition = attackerPosition;
	}

	/// <summary>
	/// ヒットデータからのSP減少: the hit's value in SP, raised by upRate.
	/// </summary>
	public SpDamageData(int attackValue, AttackTable.HitData hit, float upRate, bool isDrawFont, Vector3 attackerPosition)
	{
		// The hit's value is scaled by one plus upRate, so a value of 20 with an upRate of 0.5
		// gives 30.
		DamageValue = Util.Ftoi(hit.value * (1.0f + upRate));
		IsDrawFont = isDrawFont;
		TargetType = (Refer.AttackTarget)hit.target;
		AttackerPosition = attackerPosition;
	}
}
