/*
 * Grants a race-killer status that carries a group id from hit.num0 and an optional ground effect
 * id from hit.num2. The previous effect is removed at each Setup. The duration is scaled by the
 * owner's GetBuffTime.
 */
using UnityEngine;

/// <summary>
/// 対象属性追加.
/// </summary>
public class CharacterStatusRaceKillerAdd : CharacterStatus
{
    private int groupId;

	public int GroupId
	{
		get{ return groupId; }
	}

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // Removes the current effect before setup, so a reapplied status does not keep the old
        // one.
        DestoryEffect();
        
        int effect = 0;
        // A num2 of 0 or less passes effect id 0.
        if (0 < hit.num2)
        {
            effect = hit.num2;
        }

        base.Setup(owner, hit, effect);
        statusId = Refer.Status.RaceKillerAdd;

        // グループId.
        if (0 < hit.num0)
        {
            groupId = hit.num0;
        }
    }

    /// <summary>
    /// 足元にエフェクト再生.
    /// </summary>
    /// <param name="id"></param>
    protected override void PlayEffect(int id)
    {
        PlayEffectGround(id);
    }

    public override bool IsBad() { return false; }

    protected override float GetEffectTime()
    {
        float time = base.GetEffectTime();
        return owner.GetBuffTime( time );
    }
}
