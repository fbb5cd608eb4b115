/// <summary>
/// 攻撃速度ダウン. GetRate (Num0, negative) is added to the owner's attack speed rate while it lasts.
/// </summary>
public class CharacterStatusAttackSpeedDown : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)EffectManager.Effect.AttackSpeedDown);
		statusId = Refer.Status.AttackSpeedDown;
		ApplyAttackSpeed(GetRate());
	}

	/// <summary>
	/// Sets the rate from its reset value plus this rate and any attack speed up.
	/// </summary>
	private void ApplyAttackSpeed(float rate)
	{
		owner.ResetAttackSpeedRate();
		rate += owner.GetStatusUpRate(Refer.Status.AttackSpeedUp);
		owner.AttackSpeedRate += rate;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (owner != null)
		{
			ApplyAttackSpeed(0.0f);
		}
	}
}
