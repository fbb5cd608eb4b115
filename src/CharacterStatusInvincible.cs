/// <summary>
/// 無敵化.
/// </summary>
public class CharacterStatusInvincible : CharacterStatus
{

	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		// Uses effect id 293 and is not counted as a bad status.
		base.Setup( owner, hit, 293 );
		statusId = Refer.Status.Invincible;
	}

	public override bool IsBad()
	{
		return false;
	}
}
