/// <summary>
/// 封印状態異常（スキル封印）-- 封印系
/// </summary>
public class CharacterStatusRuleNoSkill : CharacterStatusRule
{
    /// <summary>
    /// Becomes true once a skill starts after arming; the penalty fires when that skill stops
    /// playing.
    /// </summary>
    private bool enable;            // スキル終了時フラグ
    /// <summary>
    /// Arming requires one Update with no skill playing, so a skill already running at setup does
    /// not trigger the penalty.
    /// </summary>
    private bool isEffectState;     // スキル開始時フラグ

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // Skill seal effect 1813; this overload neither spreads the seal nor removes other seals.
        base.Setup(owner, hit,1813);
        statusId = (Refer.Status)48;
    }

    //相手のステータスセットアップ
    public void Setup(Character owner, AttackTable.HitData hit,int breakEffectId,bool hostFlag = true)
    {
        base.Setup(owner, hit, 1813);

        if (hit.num0 < 0)
            this.breakRuleEffectId = 1811;
        else
            this.breakRuleEffectId = 1860;

        statusId = (Refer.Status)48;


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
        // Same two-phase check as the rolling seal: the penalty fires when a skill that started
        // after arming ends, and a continuous seal re-triggers on each later skill.
        base.Update();

        // スキルを使っていなかったらスキル使用の状態の変更フラグを立てる
        if (!owner.IsSkillPlaying && !isEffectState)
        {
            // スキル使用中でない場合は変化あり
            isEffectState = true;

        }

        // スキル使用中だったら変化がある状態をあらわす
        if (owner.IsSkillPlaying && isEffectState)
        {
            // スキル使用中の場合は変化なし
            // 同時に終了時の変化あり
            enable = true;

        }


        // スキルの終了時の状態確認
        if (enable)
        {
            
            // スキル使用中でない場合にEndで状態異常を終了する
            if (!owner.IsSkillPlaying)
            {
                // enable is cleared but isEffectState is not, so the next skill use is detected
                // without arming again.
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
