/// <summary>
/// ダメージバリア（防御）. Blocks the damage of num0 hits (one by default), then ends; num2 may
/// name the effect.
/// </summary>
public class CharacterStatusDamageBarrier : CharacterStatus
{
	private int hitCount;		// 残りの防げる回数

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		int effect = (int)EffectManager.Effect.DamageBarrier;
		if (0 < hit.num2)
		{
			effect = hit.num2;
		}
		hitCount = (0 < hit.num0) ? hit.num0 : 1;

		base.Setup(owner, hit, effect);
		statusId = Refer.Status.DamageBarrier;
	}

	/// <summary>
	/// ダメージを防いだ.
	/// </summary>
	public void OnDamage()
	{
		if (0 < hitCount)
		{
			hitCount--;
			if (0 >= hitCount)
			{
				End();
			}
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
