/// <summary>
/// 暗闇状態異常. The owner's sight is narrowed; the mini map is blacked out while it lasts.
/// </summary>
public class CharacterStatusDarkness : CharacterStatus
{
	private const float effectTimeDefault = 10.0f;

	private float effectTime;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		effectTime = 0.0f;
		base.Setup(owner, hit, (int)EffectManager.Effect.Darkness);
		statusId = Refer.Status.Darkness;
	}

	/// <summary>
	/// 武器パラメータでの準備. Only the time (weaponParamStatVal2) is used.
	/// </summary>
	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		effectTime = weaponParamStatVal2;
		base.Setup(owner, hit, (int)EffectManager.Effect.Darkness);
		statusId = Refer.Status.Darkness;
	}

	protected override float GetEffectTime()
	{
		return (effectTime > 0.0f) ? effectTime : base.GetEffectTime();
	}

	protected override float GetDefaultTime()
	{
		return effectTimeDefault;
	}
}
