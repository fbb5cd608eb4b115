/// <summary>
/// 攻撃吸収. A hit dealt heals the owner by this rate of the damage.
/// </summary>
public class CharacterStatusAttackDrain : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)EffectManager.Effect.AttackDrain);
		statusId = Refer.Status.AttackDrain;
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
