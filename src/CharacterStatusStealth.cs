/// <summary>
/// Hides the owner from enemies: setup removes the owner from every enemy's hate map and applies
/// the stealth shader, which is reapplied after a character change if inactive and reset on
/// destroy; duration passes through owner.GetBuffTime.
/// </summary>
public class CharacterStatusStealth : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		Setup(owner, hit, -1);
		statusId = Refer.Status.Stealth;
		foreach (Character enemy in Singleton<CharacterManager>.I.GetEnemies())
		{
			enemy.RemoveFromHateMap(owner);
		}
		owner.SetupStealthShader();
	}

	public override void OnCompleteCharaChangeApper()
	{
		base.OnCompleteCharaChangeApper();
		if (!owner.IsActiveStealthShader)
		{
			owner.SetupStealthShader();
		}
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		owner.ResetStealthShader();
	}

	protected override float GetEffectTime()
	{
		return owner.GetBuffTime(base.GetEffectTime());
	}
}
