/// <summary>
/// 衝撃吸収率アップ状態異常
/// </summary>
public class CharacterStatusHitUp : CharacterStatus
{
    public override void Setup( Character owner, AttackTable.HitData hit )
    {
        // Uses effect id 504.
        base.Setup( owner, hit, 504 );
        statusId = Refer.Status.HitUp;
    }

    /// <summary>
    /// 上昇率.
    /// </summary>
    public override float GetRate()
    {
        // Num0 is a percentage, so Num0 = 30 gives 0.3.
        return ( hit.Num0 * 0.01f );
    }

    public override bool IsBad()
    {
        return false;
    }
}
