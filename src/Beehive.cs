using UnityEngine;

/// <summary>
/// 蜂の巣: a breakable hive whose attack (a BeeInfest hit) sets its bees on the characters it hits.
/// </summary>
public class Beehive : BreakableObjectBase
{
	/// <summary>
	/// 寄生: the bees swarm chara for the hit's time, shown by the swarm effect; a character already
	/// infested is swarmed afresh.
	/// </summary>
	public CharacterStatus SetupInfestToChara(Character chara, AttackTable.HitData hit)
	{
		CharacterStatus status = chara.GetStatus(Refer.Status.BeeInfest);
		if (status == null) {
			status = chara.gameObject.AddComponent<CharacterStatus>();
			status.statusId = Refer.Status.BeeInfest;
		}
		status.Setup(chara, hit, (int)EffectManager.Effect.BeeInfest);
		return status;
	}
}
