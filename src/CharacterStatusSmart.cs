/// <summary>
/// スマート
/// </summary>
public class CharacterStatusSmart : CharacterStatus
{

    

    public override void Setup(Character owner, AttackTable.HitData hit)
    {   
        // Effect 506.
        base.Setup(owner, hit, 506);
        statusId = Refer.Status.Smart;
    }

    public override float GetRate()
    {
        // Num0 is a percentage: 25 gives a rate of 0.25.
        return hit.Num0 * 0.01f;
    }
    public override bool IsBad()
    {
        return false;
    }
}
