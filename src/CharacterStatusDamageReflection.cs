/// <summary>
/// ダメージ跳ね返し
/// </summary>
public class CharacterStatusDamageReflection : CharacterStatus
{
	/// <summary>
	/// The two-argument base Setup passes effect id -1, so no effect is shown for this status.
	/// </summary>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		statusId = Refer.Status.DamageReflection;
	}

	public override bool IsBad()
	{
		return false;
	}

	/// <summary>
	/// Scaled by the owner's buff time.
	/// </summary>
	protected override float GetEffectTime()
	{
		return owner.GetBuffTime(base.GetEffectTime());
	}
}
