using UnityEngine;

/// <summary>
/// 燃焼状態異常. Deals fire damage at every interval, like poison.
/// </summary>
public class CharacterStatusBurning : CharacterStatusSpaceTimeEffectBase
{
	private const float effectTimeDefault = 10.0f;

	private int damageValue = 1;	// 1回のダメージ
	private float effectTime = 0;	// 効果の持続時間

	/// <summary>
	/// Hits with a stat use statVal1 (damage) and statVal2 (time); other hits use Num0 and Num1.
	/// A time of zero or less means the default.
	/// </summary>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		if (hit.stat != 0)
		{
			Setup(owner, hit, hit.statVal1, hit.statVal2);
		}
		else
		{
			Setup(owner, hit, (int)hit.Num0, (int)hit.Num1);
		}
	}

	/// <summary>
	/// 武器パラメータでの準備.
	/// </summary>
	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		damageValue = Mathf.Max(weaponParamStatVal1, 1);
		effectTime = weaponParamStatVal2;
		base.Setup(owner, hit, (int)EffectManager.Effect.Burning);
		statusId = Refer.Status.Burning;
		owner.StatusColor = Color.red;
	}

	protected override float GetEffectTime()
	{
		return GetDefaultTime();
	}

	protected override float GetDefaultTime()
	{
		return (effectTime > 0) ? effectTime : effectTimeDefault;
	}

	/// <summary>
	/// ダメージデータを生成する
	/// </summary>
	protected override DamageData CreateDamageData()
	{
		AttackCollision.Attack attack = new AttackCollision.Attack();
		attack.AttackValue = damageValue;

		DamageData damageData = new DamageData();
		damageData.Setup(attack, null, -1, owner.defence, null, false, true, false, DamageFont.ColorType.Poison, true);
		return damageData;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		owner.StatusColor = Color.white;
	}
}
