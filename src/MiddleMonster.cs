/*
 * Sets up a middle-size monster with a fixed walk speed of 1.5 and no attraction. It cannot be
 * pushed and has no knock-back move. In play mode, after the base start, it builds a shadow of
 * size 1 and a sensor area.
 */
using UnityEngine;

/// <summary>
/// 中規模のモンスター
/// </summary>
public class MiddleMonster : Monster
{
    public override bool IsAttractEnabled { get { return false; } } // プレイヤーを寄せつけないよ
    protected override void Awake()
    {
        base.Awake();
        this.sizeType = SizeType.Middle;
    }

    protected override void Start()
    {
        base.Start();

        if (Application.isPlaying) {
            this.SetupShadow();
            this.SetupSensorArea();
        }
    }

    public override float GetWalkSpeed()
    {
        return 1.5f;
    }

    public override void OnCompleteDead()
    {
        // The animation is stopped before the base death completion runs.
        this.animation.Stop();
        base.OnCompleteDead();
    }

    protected virtual void SetupShadow()
    {
        SetupShadow(1f);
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
