/*
 * Sets up a small monster. In play mode it adds its Root transform to the shadows and builds a
 * shadow of size 0.4 and a sensor area. Damage marked as instant death removes all of its current
 * HP.
 */
using UnityEngine;

/// <summary>
/// 小規模のモンスター
/// </summary>
public class LowMonster : Monster
{
    protected override void Awake()
    {
        base.Awake();
        this.sizeType = SizeType.Small;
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
        var root = this.SearchTransform("Root");
        // Without a Root transform, neither the shadow entry nor the shadow setup is done.
        if (root == null) {
            return;
        }

        this.shadows.Add(root.gameObject);
        SetupShadow(0.4f);
    }

    public override void OnCompleteDead()
    {
        base.OnCompleteDead();
    }

    protected override int EvaluateDamageData(DamageData damage)
    {
        var amount = base.EvaluateDamageData(damage);

        // 特殊な即死属性ならばHPを全て減らす
        if (damage.IsInstantDeath) {
            // Instant death replaces the computed amount with the full current Hp. For example, 30
            // HP left means 30 damage.
            amount = this.Hp;
        }

        return amount;
    }
};
