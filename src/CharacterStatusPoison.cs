/*
 * Poison deals a fixed damage per base-class interval through CreateDamageData. It tints the owner
 * magenta while active and white when destroyed. Damage and duration come from the hit's stat
 * fields, from its Num fields, or from weapon parameters.
 */
using UnityEngine;

/// <summary>
/// 毒状態異常
/// </summary>
public class CharacterStatusPoison : CharacterStatusSpaceTimeEffectBase
{
    /// <summary>
    /// Kept at 1 or more by every Setup.
    /// </summary>
    private float    damageValue = 0;   // 力
    private float    effectTime  = 0;   // 効果の持続時間
    private float    damageRate = 1.0f; // ダメージ率


    /// <summary>
    /// ダメージ率取得
    /// </summary>
    public float    DamageRate
    {
        set 
        {
            damageRate = value;
        }
        get
        {
            return damageRate;
        }
    }
    /// <summary>
    /// ダメージ値取得
    /// </summary>
    protected int DamageValue
    {
        get
        {
            // Truncates, then floors at 1. For example, 5 × 0.3 = 1.5 becomes 1, and 5 × 0.1 = 0.5
            // becomes 0 and is then raised to 1.
            int damage = (int)(damageValue * damageRate);
            if( damage < 1 ) damage = 1;
            return( damage );
        }
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // Uses effect id 23.
        base.Setup(owner, hit,/*a_0023*/23);	// 毒の表示用エフェクト
        statusId = Refer.Status.Poison;

        // With a nonzero stat, statVal1 is the damage and statVal2 the duration, where 0 means the
        // default. Otherwise Num0 is the damage and Num1 the duration, where -1 means the default.
        if (hit.stat != 0)
        {
            damageValue = hit.statVal1;
            if( hit.statVal2 == 0 )
            {
            	effectTime = GetDefaultTime();
            }
            else
            {
                effectTime = hit.statVal2;
            }
        }
        else
        {
            damageValue = hit.Num0;
            if( hit.Num1 == -1 )
            {
            	effectTime = GetDefaultTime();
            }
            else
            {
                effectTime = hit.Num1;
            }
        }

        if( damageValue < 1 ) damageValue = 1;

        // The timer starts at the chosen duration.
        timer = effectTime;

        owner.StatusColor = Color.magenta;
    }

    protected override float GetEffectTime()
    {
        // GM等で強制指定
        return( effectTime > 0 ) ? effectTime : GetDefaultTime();
    }

    public void Setup( Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2 )
    {
        // effectTime must be set here, because the three-argument Setup only copies it into the
        // timer. A positive weaponParamStatVal2 overrides the default.
        effectTime = GetDefaultTime();

        if (weaponParamStatVal2 > 0)
        {
            effectTime = weaponParamStatVal2;
        }
        Setup(owner, hit, weaponParamStatVal1);
    }

    public override void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1)
    {
        base.Setup(owner, hit,/*a_0023*/23);	// 毒の表示用エフェクト
        statusId = Refer.Status.Poison;

        // Damage comes only from weaponParamStatVal1, floored at 1.
        damageValue =  weaponParamStatVal1;
        if( damageValue < 1 ) damageValue = 1;

        timer = effectTime;

        owner.StatusColor = Color.magenta;
    }
    /// <summary>
    /// ダメージデータを生成する
    /// </summary>
    /// <returns>生成したダメージデータ</returns>
    protected override DamageData CreateDamageData()
    {
        AttackCollision.Attack attack = new AttackCollision.Attack();
        // Uses the rate-scaled, floored value.
        attack.AttackValue = DamageValue;

        DamageData damageData = new DamageData();
        // Damage is built against the owner's own defence and shown with the poison font color.
        damageData.Setup( 
                        attack
                       , null
                       , -1
                       , owner.defence
                       , null
                       , false
                       , true
                       , false
                       ,DamageFont.ColorType.Poison
                       , true
                       );
        return damageData;
    }

    /// <summary>
    /// 削除.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The tint is reset to white after base.OnDestroy.
        owner.StatusColor = Color.white;

        if( owner.StateContext.CurrentState != null &&
            owner.StateContext.CurrentState.GetID() == (int)CharacterState.ID.IDLE )
        {
            owner.Idle();
        }
    }
}
