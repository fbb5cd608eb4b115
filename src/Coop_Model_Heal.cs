/// <summary>
/// 回復の通信モデル (HealData). HealReserves asks the receiver to heal the reserves too (2P).
/// </summary>
public class Coop_Model_Heal : Coop_Model_HealBase
{
	public Coop_Model_Heal() : base(PACKET_TYPE.HEAL)
	{
	}

	public Coop_Model_Heal(HealData healData, bool healReserves)
		: base(PACKET_TYPE.HEAL, healData.HealValue, healData.IsDrawFont, healData.TargetType, healData.Attacker, healReserves)
	{
	}

	public HealData ConvertToHealData()
	{
		HealData healData = new HealData(hv, idf, (Refer.AttackTarget)tt);
		healData.Attacker = GetAttacker();
		return healData;
	}
}
