/// <summary>
/// コンバート (機械化) 状態異常. Keeps the character that converted the owner; while it lasts the
/// owner cannot be changed out.
/// </summary>
public class CharacterStatusConversion : CharacterStatus
{
	public Character Attacker { get; private set; }		//!< 変化させたキャラクター

	public void Setup(Character owner, AttackTable.HitData hit, Character attacker)
	{
		Attacker = attacker;
		base.Setup(owner, hit, (int)EffectManager.Effect.Conversion);
		statusId = Refer.Status.Conversion;
		owner.Idle();
	}
}
