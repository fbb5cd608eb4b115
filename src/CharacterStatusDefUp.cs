/// <summary>
/// 防御力UP. The rate or value (hit.type) is read by the owner's parameter update.
/// </summary>
public class CharacterStatusDefUp : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)EffectManager.Effect.DamageDown);
		statusId = Refer.Status.DefUp;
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
