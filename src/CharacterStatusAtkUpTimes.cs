/// <summary>
/// 攻撃力UP（効果回数）. Each boosted attack spends one use (num0, one by default); num1 names
/// the action skill category it is limited to (none when not positive).
/// </summary>
public class CharacterStatusAtkUpTimes : CharacterStatus
{
	private int count = 1;		// 発動回数

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)EffectManager.Effect.AtkUpTimes);
		statusId = Refer.Status.AtkUpTimes;

		count = 1;
		if (0 < hit.num0)
		{
			count = hit.num0;
		}
	}

	/// <summary>
	/// 対象のアクションスキルカテゴリ. Negative means any.
	/// </summary>
	public int GetCategoty()
	{
		return (0 < hit.num1) ? hit.num1 : -1;
	}

	/// <summary>
	/// 攻撃した. The status ends when its uses run out.
	/// </summary>
	public void OnAttack()
	{
		--count;
		if (0 >= count)
		{
			End();
		}
	}

	/// <summary>The hit's value is the percent added (as SkillAtkUpTimes); num0 is the uses.</summary>
	public override float GetRate()
	{
		return hit.value * 0.01f;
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
