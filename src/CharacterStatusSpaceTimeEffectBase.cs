/*
 * Base for statuses that act at a fixed interval. While the stage is playing, or no StageManager
 * exists, each Update adds DeltaTime3D to spaceTimer. When spaceTimer reaches GetSpaceTime, it
 * resets and, unless co-op ownership rules block it, calls OnSlipAction when IsDamagedState is
 * true. Subclasses override the interval, the slip action or the damage data.
 */
using UnityEngine;

public class CharacterStatusSpaceTimeEffectBase : CharacterStatus
{
	private float spaceTimer;

	public override void Setup(Character owner, AttackTable.HitData hit, int effectId)
	{
		base.Setup(owner, hit, effectId);
		// Starting the timer at the interval makes the first slip action fire on the first playing
		// Update rather than after a full interval.
		spaceTimer = GetSpaceTime();
	}

	protected override void Update()
	{
		if (!Singleton<StageManager>.IsValid() || Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)
		{
			float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
			spaceTimer += deltaTime;
			if (spaceTimer >= GetSpaceTime())
			{
				OnOverSpaceTime();
			}
			// base.Update sits inside the playing check, so the status duration also pauses
			// outside play.
			base.Update();
		}
	}

	private void OnOverSpaceTime()
	{
		spaceTimer = 0f;
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && (base.owner.IsStandalone && !Singleton<CoopManager>.I.IsRoomOwner() || base.owner.IsPuppet || base.owner.IsMirror))
		{
			return;
		}
		if (IsDamagedState())
		{
			OnSlipAction();
		}
	}

	protected virtual void OnSlipAction()
	{
		owner.Damage(CreateDamageData());
	}

	protected virtual DamageData CreateDamageData()
	{
		return new DamageData();
	}

	protected virtual float GetSpaceTime()
	{
		return 2f;
	}
}
