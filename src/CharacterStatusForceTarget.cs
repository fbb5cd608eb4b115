/// <summary>
/// 固定ターゲット. The owner is the target enemies prefer while it lasts.
/// </summary>
public class CharacterStatusForceTarget : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)EffectManager.Effect.ForceTarget);
		statusId = Refer.Status.ForceTarget;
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
