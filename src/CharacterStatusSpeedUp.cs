/*
 * Speeds up the owner: the coefficient is 1 + percent/100 + the owner's BuffBoostRate. It is
 * written back each Update and reset to 1 on destroy, and the duration passes through
 * owner.GetBuffTime.
 */
using UnityEngine;

public class CharacterStatusSpeedUp : CharacterStatus
{
	public float baseSpeed;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 26);
		statusId = Refer.Status.SpeedUp;
		if (hit.stat != 0)
		{
			// Example: statVal1 = 20 with BuffBoostRate 0.1 gives 1.3.
			base.owner.MoveSpeedCoefficient = (baseSpeed = 1f + (float)hit.statVal1 * 0.01f + owner.BuffBoostRate);
		}
		else
		{
			base.owner.MoveSpeedCoefficient = (baseSpeed = 1f + (float)hit.Num0 * 0.01f + owner.BuffBoostRate);
		}
	}

	protected override void Update()
	{
		base.Update();
		owner.MoveSpeedCoefficient = baseSpeed;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		base.owner.MoveSpeedCoefficient = 1f;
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
