/*
 * Heals the owner with the stored HealData each time the base-class interval elapses. The interval
 * comes from hit.Num0 when a hit exists, using effect id 463.
 */
using UnityEngine;

/// <summary>
/// 再生状態異常
/// </summary>
public class CharacterStatusRegen : CharacterStatusSpaceTimeEffectBase
{
    private HealData    heal;       // 回復力

    public void Setup(Character owner, HealData healData, AttackTable.HitData hit)
    {
        base.Setup(owner, hit,/*a_0463*/463);	// 再生用のエフェクト
        statusId = Refer.Status.Regen;
        heal = healData;
    }

    protected override float GetSpaceTime()
    {
        if (hit != null)
        {
            // hit.Num0 is the interval in seconds between heals.
            return hit.Num0;
        }
        return base.GetSpaceTime();
    }

    /// <summary>
    /// 足元にエフェクト再生.
    /// </summary>
    /// <param name="id"></param>
    protected override void PlayEffect(int id)
    {
        PlayEffectGround(id);
    }

    /// <summary>
    /// HP回復.
    /// </summary>
    protected override void OnSlipAction()
    {
        // HPを回復する
        owner.Heal(heal);
    }

    protected override bool IsDamagedState() {	return true; }

    public override bool IsBad() { return false; }
}
