/// <summary>
/// 封印状態異常（変身封印）-- 封印系
/// </summary>
public class CharacterStatusRuleNoChange : CharacterStatusRule
{
    /// <summary>
    /// Set by setChanged when a transformation finishes; Update consumes it and then clears it.
    /// </summary>
    private bool changed = false;   // 変身終了時フラグ

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // This overload only sets up the 1815 effect and the status id; it neither spreads the
        // seal nor removes other seals.
        base.Setup(owner, hit,1815);

        statusId = (Refer.Status)54;
    }
    //相手のステータスセットアップ
    public void Setup(Character owner, AttackTable.HitData hit,int breakEffectId,bool hostFlag = true)
    {
        base.Setup(owner, hit,1815);

        // A negative num0 selects break effect 1811; zero or positive selects 1860, overriding the
        // base default.
        if (hit.num0 < 0)
            breakRuleEffectId = 1811;//破壊エフェクト ノイズ
        else
            breakRuleEffectId = 1860;//魔法陣

        statusId = (Refer.Status)54;

        // Only the host-side setup spreads the seal, so copies made by SetPartyPlayer do not
        // spread it again.
        if (hostFlag)
        {
            SetPartyPlayer();
        }

        // Runs after spreading, so the owner ends up holding only this seal kind among the four.
        RemoveOtherRule();
    }

    public override bool IsBad()
    {
        return false;
    }

    // 変身終了時に呼ばれる
    public void setChanged()
    {
        changed = true;
    }

    protected override void Update()
    {
        base.Update();

        // The penalty waits until the Player has finished appearing; for an owner that is not a
        // Player the flag stays set and nothing happens.
        if (changed)
        {
            Player player = owner as Player;
            if (player != null)
            {
                if (player.IsAppearing == false)
                {
                    BerakRule();
                    changed = false;

                    // 持続か単発か
                    if (!IsContinueStatus())
                    {
                        End();
                    }
                }
            }
        }
    }
}
