/// <summary>
/// 負の結晶.
/// </summary>
public class NegativeCrystal : PlacementObject
{
    /// <summary>
    /// Created and filled in Start from the HitCollision child.
    /// </summary>
    public AttackCollision attackCollision;
    public UnityEngine.SphereCollider attackSphere;

    protected override void Start()
    {
        base.Start();

        // Needs a child named HitCollision that has a SphereCollider. The hit sphere copies that
        // collider's center and radius.
        UnityEngine.GameObject hitObj = transform.FindChild("HitCollision").gameObject;
        attackSphere = hitObj.GetComponent< UnityEngine.SphereCollider >();
        attackCollision = hitObj.AddComponent<AttackCollision>();
        // The first argument is positive infinity. The attack value comes from
        // GetAttackValueFromGenerateData(50).
        attackCollision.SetCollisionData(float.PositiveInfinity, attackSphere.center, attackSphere.radius, GetAttackValueFromGenerateData(50), 100);
        attackCollision.SetupAttacker(this);
        // Hits from this collision are flagged as sure hits.
        attackCollision.attack.IsSurehit = true;
        // Uses the first hitDatas entry of AttackTable entry 20015000.
        attackCollision.hit = AttackTable.Datas[20015000].hitDatas[0];
    }

    protected override void Update()
    {
        base.Update();
    }
}
