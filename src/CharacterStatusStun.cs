/// <summary>
/// Stuns the owner for a default of 5 seconds: Setup idles it unless it is in predation and clears
/// a user controller's charge and attack index, and on destroy an owner still in Damage returns to
/// idle.
/// </summary>
public class CharacterStatusStun : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		Setup(owner, hit, 25);
		statusId = Refer.Status.Stun;
		if (!(owner.StateContext.CurrentState is CharacterStatePredation))
		{
			owner.Idle(false);
		}
		UserController userController = owner.controller as UserController;
		if (userController != null)
		{
			userController.ResetCharge();
			userController.NormalAttackIndex = 0;
		}
	}

	protected override float GetDefaultTime()
	{
		return 5f;
	}

	protected override float GetEffectTime()
	{
		return GetEffectTime(false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		IState currentState = owner.StateContext.CurrentState;
		if (currentState != null && currentState.GetID() == (int)Character.StateID.Damage)
		{
			owner.Idle(false);
		}
	}
}
