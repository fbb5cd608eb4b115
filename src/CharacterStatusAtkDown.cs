/// <summary>
/// 攻撃力ダウン. Num0 holds the (negative) change read by the owner's parameter update.
/// </summary>
public class CharacterStatusAtkDown : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)EffectManager.Effect.AtkDown);
		statusId = Refer.Status.AtkDown;
	}
}
