/*
 * Sticks the owner in place until the player taps ten times or the base duration ends. Setup idles
 * the owner, clears charge and attack index, and subscribes OnShortTap on a UserController. Each
 * single-touch tap lowers the counter and spawns a tap effect, and Update ends the status at zero.
 * Owners without a UserController never get the handler, so only the timer ends it.
 */
using UnityEngine;

public class CharacterStatusStickiness : CharacterStatus
{
	private UserController controller;

	private int remainTouchCount;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		Setup(owner, hit, 25);
		statusId = Refer.Status.Stickiness;
		owner.StatusColor = Color.green;
		remainTouchCount = 10;
		owner.Idle(false);
		controller = owner.controller as UserController;
		if (controller != null)
		{
			controller.OnShortTapDelegate += OnShortTap;
			controller.ResetCharge();
			controller.NormalAttackIndex = 0;
		}
	}

	protected override void Update()
	{
		base.Update();
		if (remainTouchCount <= 0)
		{
			End();
		}
	}

	public override void OnCompleteCharaChangeApper()
	{
		base.OnCompleteCharaChangeApper();
		if (owner != null)
		{
			if (controller != null)
			{
				controller.OnShortTapDelegate -= OnShortTap;
			}
			// The handler moves from the old controller to the new one after a character change,
			// so the old controller no longer holds it.
			controller = owner.controller as UserController;
			if (controller != null)
			{
				controller.OnShortTapDelegate += OnShortTap;
			}
		}
	}

	protected override void OnDestroy()
	{
		if (controller != null)
		{
			controller.OnShortTapDelegate -= OnShortTap;
		}
		owner.StatusColor = Color.white;
		base.OnDestroy();
	}

	private void OnShortTap(Vector2 pos)
	{
		// Taps made while more than one finger is down do not count.
		if (Input.touchCount <= 1)
		{
			remainTouchCount--;
			Transform statusTransform = owner.statusTransform;
			Singleton<EffectManager>.I.Create(EffectManager.Effect.StickinessTap, statusTransform);
		}
	}
}
