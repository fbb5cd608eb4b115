/// <summary>
/// 被ダメージダウン (率)
/// </summary>
public class CharacterStatusDamageDown : CharacterStatus
{
	/// <summary>
	/// Shows the DamageDown effect; statusId is set after base Setup, which does not read it.
	/// </summary>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)EffectManager.Effect.DamageDown);
		statusId = Refer.Status.DamageDown;
	}

	public override bool IsBad()
	{
		return false;
	}

	/// <summary>
	/// The buff time is applied to the hit's time or to the default.
	/// </summary>
	protected override float GetEffectTime()
	{
		return owner.GetBuffTime(base.GetEffectTime());
	}
}
