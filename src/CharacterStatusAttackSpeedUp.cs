/// <summary>
/// 攻撃速度アップ. The owner's attack speed rate is raised by GetRate while it lasts.
/// </summary>
public class CharacterStatusAttackSpeedUp : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)EffectManager.Effect.AttackSpeedUp);
		statusId = Refer.Status.AttackSpeedUp;
		ApplyAttackSpeed(GetRate());
	}

	/// <summary>
	/// Sets the rate from its reset value plus this rate and any attack speed down.
	/// </summary>
	private void ApplyAttackSpeed(float rate)
	{
		owner.ResetAttackSpeedRate();
		CharacterStatus down = owner.GetStatus(Refer.Status.AttackSpeedDown);
		if (down != null)
		{
			rate += down.GetRate();
		}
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

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		return owner.GetBuffTime(base.GetEffectTime());
	}
}
