/// <summary>
/// SP回復の通信モデル (SpHealData): hv is the SP to heal. HealReserves asks the receiver to heal
/// the reserves too (2P).
/// </summary>
public class Coop_Model_SpHeal : Coop_Model_HealBase
{
	public Coop_Model_SpHeal() : base(PACKET_TYPE.SP_HEAL)
	{
	}

	public Coop_Model_SpHeal(SpHealData spHealData, bool healReserves)
		: base(PACKET_TYPE.SP_HEAL, spHealData.HealValue, spHealData.IsDrawFont, spHealData.TargetType, spHealData.Attacker, healReserves)
	{
	}

	public SpHealData ConvertToSpHealData()
	{
		return new SpHealData(hv, idf, (Refer.AttackTarget)tt, GetAttacker());
	}
}
