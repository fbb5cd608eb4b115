/// <summary>
/// 防御力DOWN. Num0 holds the (negative) change read by the owner's parameter update.
/// </summary>
public class CharacterStatusDefDown : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)EffectManager.Effect.DefDown);
		statusId = Refer.Status.DefDown;
	}
}
