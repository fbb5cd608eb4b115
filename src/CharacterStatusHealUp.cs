/// <summary>
/// 回復量アップ状態異常(正確には回復アイテム強化)
/// </summary>
public class CharacterStatusHealUp : CharacterStatus
{
    /// <summary>
    /// Uses effect id 1494.
    /// </summary>
    public override void Setup( Character owner, AttackTable.HitData hit )
    {
        base.Setup( owner, hit, 1494 );
        statusId = Refer.Status.HealUp;
    }

    /// <summary>
    /// 上昇率.
    /// </summary>
    public override float GetRate()
    {
        // Num0 is read as a percentage, so Num0 = 25 gives a rate of 0.25.
        return ( hit.Num0 * 0.01f );
    }

    public override bool IsBad()
    {
        return false;
    }

    protected override float GetEffectTime()
    {
        // The base duration is passed through the owner's GetBuffTime before use.
        float time = base.GetEffectTime();
        return owner.GetBuffTime( time );
    }
}
