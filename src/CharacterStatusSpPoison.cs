/*
 * Drains the owner's SP at intervals: the space-time base calls OnSlipAction on each interval, and
 * it applies damageValue as SP damage targeting the owner itself. The amount comes from
 * hit.statVal1 or from the weapon parameter overload. The owner is tinted with statusColor while
 * the status lasts and set back to white on destroy.
 */
using UnityEngine;

public class CharacterStatusSpPoison : CharacterStatusSpaceTimeEffectBase
{
	[SerializeField]
	private int damageValue;

	[SerializeField]
	private int effectId = 833;

	[SerializeField]
	private readonly Color statusColor = new Color(0f, 0.46875f, 0.99609375f);

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, effectId);
		statusId = Refer.Status.SpPoison;
		owner.StatusColor = statusColor;
		damageValue = hit.statVal1;
	}

	protected override float GetEffectTime()
	{
		return GetEffectTime(false);
	}

	public override void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1)
	{
		base.Setup(owner, hit, effectId);
		statusId = Refer.Status.SpPoison;
		owner.StatusColor = statusColor;
		damageValue = weaponParamStatVal1;
	}

	protected override void OnSlipAction()
	{
		SpDamageData spDamageData = new SpDamageData(damageValue, true, Refer.AttackTarget.Myself, default(Vector3));
		owner.SpDamage(spDamageData);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		owner.StatusColor = Color.white;
		IState currentState = owner.StateContext.CurrentState;
		// If the owner is still in the Damage state when the status ends, it is returned to idle.
		if (currentState != null && currentState.GetID() == (int)Character.StateID.Damage)
		{
			owner.Idle(false);
		}
	}
}
