/// <summary>
/// 封印状態異常（基本封印）-- 封印系
/// </summary>
public class CharacterStatusRuleNoRolling : CharacterStatusRule
{
    /// <summary>
    /// Becomes true when a roll starts after arming, and fires the penalty once that roll ends.
    /// </summary>
    private bool enable;            // ロール終了時フラグ
    /// <summary>
    /// Arms detection only after the owner has been seen not rolling, so a roll already in progress
    /// at setup is ignored.
    /// </summary>
    private bool isEffectState;     // ロール開始時フラグ

    public override void Setup(Character owner, AttackTable.HitData hit)
    {   
        base.Setup(owner, hit,1814);

        statusId = (Refer.Status)49;
        
    }
    //相手のステータスセットアップ
    public void Setup(Character owner, AttackTable.HitData hit,int breakEffectId,bool hostFlag = true)
    {
        base.Setup(owner, hit, 1814);

        if (hit.num0 < 0)
            breakRuleEffectId = 1811;
        else
            breakRuleEffectId = 1860;

        statusId = (Refer.Status)49;
        

        if (hostFlag)
        {
            SetPartyPlayer();
        }

        RemoveOtherRule();
    }

    public override bool IsBad()
    {
        return false;
    }

    protected override void Update()
    {
        base.Update();

        // Trace: rolling at setup → nothing; roll ends → armed; next roll → enable; that roll ends
        // → BerakRule. isEffectState stays true afterwards, so a continuous seal catches every
        // later roll.
        if (!owner.IsRolling() && !isEffectState)
        {
            // ロール状態でない場合は変化あり
            isEffectState = true;
            
        }

        if (owner.IsRolling() && isEffectState)
        {
            // ロール状態の場合は変化なし
            // 同時に終了時の変化あり
            enable = true;

        }

        if (enable)
        {    
            // ロール状態でない場合は解除
             if (!owner.IsRolling())
            {
                BerakRule();
                enable = false;

                // 持続か単発か
                if (!IsContinueStatus())
                {
                    End();
                }
            }
        }
    }
}
