/// <summary>
/// 封印状態異常（走り封印）-- 封印系
/// </summary>
public class CharacterStatusRuleNoRun : CharacterStatusRule
{
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 0);

        statusId = (Refer.Status)50;
    }

    //相手のステータスセットアップ
    public void Setup(Character owner, AttackTable.HitData hit,int breakEffectId,bool hostFlag = true)
    {
        // Break effect 0 here; the num0 check below replaces it, with 1811 or 1860, on the
        // host-side overload.
        base.Setup(owner, hit, 0);

        if (hit.num0 < 0)
            breakRuleEffectId = 1811;
        else
            breakRuleEffectId = 1860;

        statusId = (Refer.Status)50;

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

        // 走っていたら
        if (owner.IsRunning())
        {
            // While IsRunning stays true, a continuous seal calls BerakRule on each Update; a
            // one-shot seal ends after the first call.
            BerakRule();
            // 持続か単発か
            if (!IsContinueStatus())
            {
                End();
            }
        }
    }
}
