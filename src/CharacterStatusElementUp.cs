/// <summary>
/// 属性付与. Normal attacks take the hit's element (elem) and element attack (elemAtk) instead of
/// the weapon's.
/// </summary>
public class CharacterStatusElementUp : CharacterStatus
{
	/// <summary>
	/// The effect follows the hit's element; an unlisted element yields -1, and base Setup plays
	/// only positive ids, so none shows.
	/// </summary>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, GetEffectId((Refer.ElementType)hit.elem));
		statusId = Refer.Status.ElementUp;
	}

	/// <summary>
	/// Read from hit on every call, so it follows the hit given to Setup.
	/// </summary>
	public Refer.ElementType GetElement()
	{
		return (Refer.ElementType)hit.elem;
	}

	public int GetElementAttack()
	{
		return hit.elemAtk;
	}

	/// <summary>
	/// Fire, Water, Thunder, Light and Dark each get their own effect; any other value falls to
	/// default.
	/// </summary>
	private static int GetEffectId(Refer.ElementType element)
	{
		switch (element)
		{
		case Refer.ElementType.Fire:	return (int)EffectManager.Effect.ElementUpFire;
		case Refer.ElementType.Water:	return (int)EffectManager.Effect.ElementUpWater;
		case Refer.ElementType.Thunder:	return (int)EffectManager.Effect.ElementUpThunder;
		case Refer.ElementType.Light:	return (int)EffectManager.Effect.ElementUpLight;
		case Refer.ElementType.Dark:	return (int)EffectManager.Effect.ElementUpDark;
		default:						return -1;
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
