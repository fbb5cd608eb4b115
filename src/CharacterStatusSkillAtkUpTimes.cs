/// <summary>
/// スキル攻撃力アップ回数制限
/// </summary>
public class CharacterStatusSkillAtkUpTimes : CharacterStatus
{
    public bool isActivate { get; set; }
    /// <summary>
    /// Remaining activations; it defaults to 1 and is replaced by num0 when num0 is positive.
    /// </summary>
    int count = 1;  // 発動回数

    public override void Setup(Character owner, AttackTable.HitData hit)
    {            
        base.Setup(owner, hit, 2611);
        statusId = Refer.Status.SkillAtkUpTimes;

        // 作った瞬間はfalse
        isActivate = false; 

        // 回数augment
        if (0 < hit.num0)
            this.count = hit.num0;
    }

    /// <summary>
    /// Each finished skill uses up one activation only while isActivate is true. With count 2, the
    /// second activated finish brings count to 0 and ends the status.
    /// </summary>
    public void OnSkillFinish()
    {
        // 回数 : 正
        if(0 < count && isActivate == true)
        {
            isActivate = false;
            --count;
            // 回数尽きたら
            if(0 >= count)
            {
                End();
            }
        }
    }


    public override float GetRate()
    {
        // hit.value is a percentage: 30 gives a rate of 0.3.
        return hit.value * 0.01f;
    }
    public override bool IsBad()
    {
        return false;
    }

    protected override float GetEffectTime()
    {
        float effectTime = base.GetEffectTime();

        // The base duration is passed through the owner's buff-time adjustment.
        return owner.GetBuffTime(effectTime);
    }
}
