/*
 * Sets up a large monster. It turns off debuffs and attraction, and it cannot be pushed or knocked
 * back. In play mode, after the base start, it builds a shadow of size 4 and a sensor area.
 */
using UnityEngine;

/// <summary>
/// ボス規模のモンスター
/// </summary>
public class BossMonster : Monster
{
    public override bool IsDebuffEnabled { get { return false; } } //デバフしないよ
    public override bool IsAttractEnabled { get { return false; } } //引き寄せもしないよ

    protected override void Awake()
    {
        base.Awake();
        this.sizeType = SizeType.Large;
    }

    protected override void Start()
    {
        base.Start();

        if (Application.isPlaying) {
            this.SetupShadow();
            this.SetupSensorArea();
        }
    }

    protected virtual void SetupShadow()
    {
        SetupShadow(4f);
    }

    public override void OnCompleteDead()
    {
        // The animation is stopped before the base death handling runs.
        this.animation.Stop();
        base.OnCompleteDead();
    }

    // プレイヤーに押されるか。
    public override bool IsEnablePush()
    {
        return false;
    }

    protected override bool IsKnockBackMove()
    {
        return false;
    }
};
