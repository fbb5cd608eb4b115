/// <summary>
/// 属性攻撃のダメージ補正. Raises the element attack of normal hits.
/// </summary>
public class CharacterStatusElementDamageUp : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)EffectManager.Effect.ElementDamageUp);
		statusId = Refer.Status.ElementDamageUp;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		// The duration goes through the owner's buff-time scaling.
		return owner.GetBuffTime(base.GetEffectTime());
	}
}
