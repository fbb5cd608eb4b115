/// <summary>
/// せり上がる岩のギミック.
/// generator から出てきます.
/// </summary>
public class RisingRock : PlacementObject
{
    /// <summary>
    /// Rising until the opening animation ends, then Break while the timer runs.
    /// </summary>
    private State state;
    private UnityEngine.BoxCollider boxCollider;
    private AttackCollision attackCollision;
    private float timer;

    /// <summary>
    /// オーナー.
    /// </summary>
    public Character Owner { get; set; }

    /// <summary>
    /// 壊れるまでの時間.[s]
    /// </summary>
    public float Wait { get; set; }

    /// <summary>
    /// ヒット時の時の Data.
    /// </summary>
    public AttackTable.HitData HitData { get; set; }

    /// <summary>
    /// 状態.
    /// </summary>
    public enum State
    {
        Rising,
        Break,
    }

    protected override void Start()
    {
        base.Start();

        // The attack collision is added to the child box collider and copies its center and size,
        // so the hit area matches the rock's box.
        boxCollider = myTransform.GetComponentInChildren<UnityEngine.BoxCollider>();
        attackCollision = boxCollider.gameObject.AddComponent<AttackCollision>();
        attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, this.GetAttackValueFromGenerateData(100), 100);

        // Owner and HitData must be set before Start, because they are read here.
        attackCollision.SetupAttacker(Owner);
        attackCollision.attack.IsSurehit = true;

        attackCollision.hit = HitData;

        animation.Play("obj_00030013");
        Singleton<EffectManager>.I.Create(EffectManager.Effect.SpawnAgaveVine, myTransform);
        state = State.Rising;
    }

    protected override void Update()
    {
        base.Update();
        switch (state)
        {
            case State.Rising:
                if (!animation.isPlaying)
                {
                    // The countdown starts from 0 only once the animation has finished.
                    timer = 0;
                    state = State.Break;
                }
                break;
            case State.Break:
                // Example: with Wait 2, the rock breaks on the first frame after the timer,
                // advanced by DeltaTime3D, passes 2 seconds after the animation ends.
                if (Wait < timer)
                {
                    Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakRock, myTransform);
                    Singleton<StageManager>.I.DestroyObject(this);
                }
                else
                {
                    timer += Singleton<TimeManager>.I.DeltaTime3D;
                }
                break;
        }
    }
}
