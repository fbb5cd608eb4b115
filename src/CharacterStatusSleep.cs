/// <summary>
/// 睡眠状態異常
/// </summary>
public class CharacterStatusSleep : CharacterStatus
{

    //デフォルト値
    private const float healValueDefault = 0.0f;
    /// <summary>
    /// Fallback duration used when effectTime is under 1 second.
    /// </summary>
    private const float effectTimeDefault = 10.0f;

    //確定で変わる値
    private float healValue = 0.0f;
    float effectTime = 0.0f;

    /// <summary>
    /// Duration comes from Num1, then statVal2; the heal is a percentage of MaxHp from Num0, then
    /// statVal1, truncated. For example, MaxHp 1000 and Num0 15 give 150. If no time is set,
    /// effectTime stays 0 and GetDefaultTime falls back to 10 s.
    /// </summary>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // エフェクトの発動する時間
        // statVal2nasi    VISUAL EFFECT DURATION
        // Num1-blend

        if (hit.Num1 > 0)
        {
            effectTime = (float)hit.Num1;
            timer = (float)hit.Num1;
        }
        else if (hit.statVal2 > 0)
        {
            // CharacterStatusで特別に設定しているため
            effectTime = hit.statVal2;
            timer = hit.statVal2;
        }

        // 回復する数
        // Num0-blend
        // statVal1-Pieces of Matio

        if (hit.Num0 > 0)
        {	
            healValue = (int)(owner.MaxHp * (hit.Num0 / 100.0f));
        }
        else if (hit.statVal1 > 0)
        {
            healValue = (int)(owner.MaxHp * (hit.statVal1 / 100.0f));
        }

        // base.Setup runs after the hit values are read and receives effect 24.
        base.Setup(owner, hit,24);
        statusId = Refer.Status.Sleep;

        // 睡眠状態になった時
        this.owner.Idle();

    }

    // 武器パラメータ優先でセットアップ
    public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
    {
        // 武器が置き換える
        // ○秒おき
        float arrangeEffectTime = effectTimeDefault;

        // 動く量
        // △％回復
        float arrangeHeal  = healValueDefault;

        // The weapon values are a heal percentage (StatVal1) and a duration in seconds (StatVal2);
        // non-positive values keep the 0% heal and 10 s defaults.
        if (weaponParamStatVal1 > 0)
        {
            arrangeHeal = (float)weaponParamStatVal1;
        }

        if(weaponParamStatVal2 > 0)
        {
            arrangeEffectTime = (float)weaponParamStatVal2;
        }

        Setup(owner, arrangeHeal, arrangeEffectTime);
    }

    //回復量、時間を指定できるようにする
    public void Setup(Character owner, float heal, float time)
    {
        effectTime = time;
        timer = time;

        // heal is a percentage of MaxHp: 20 with MaxHp 500 gives 100.
        healValue = (int)(owner.MaxHp * (heal / 100.0f));

        base.Setup(owner, hit, 24);
        statusId = Refer.Status.Sleep;

        // 睡眠状態になった時
        this.owner.Idle();
    }

    /// <summary>
    /// Replaces the base countdown; when the timer reaches zero the owner wakes and heals instead
    /// of the status simply expiring.
    /// </summary>
    override protected void UpdateTimer()
    {
        // Update()のtimerの計算と同じ
        timer -= Singleton<TimeManager>.I.DeltaTime3D;

        if (timer <= 0.0f)
        {
            AwakeAndHeal();
        }
    }

    public void AwakeAndHeal()
    {
        // クライアントまたはサーバーで処理をする
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        // In coop only an original or standalone owner applies the heal, while every instance
        // still ends the status.
        if (isCoop)
        {
            if (owner.IsOriginal || owner.IsStandalone)
            {
                Heal();
            }
        }
        else
        {
            Heal();
        }

        End();
    }

    private void Heal()
    {
        // healValue is cast to int again; a value of 0 still builds a heal targeting the owner.
        HealData healData = new HealData((int)healValue,
                                         true,
                                         Refer.AttackTarget.Myself);
        owner.Heal(healData);
    }

    /// <summary>
    /// When sleep is removed, an owner caught in the Attack state is sent back to idle.
    /// </summary>
    protected override void OnDestroy()
    {
        IState state = owner.StateContext.CurrentState;

        // 攻撃中だったら
        if (state != null && state.GetID() == (int)Player.StateID.Attack)
        {
            // ステータスを再設定
            owner.Idle();
        }
    }

    protected override float GetDefaultTime()
    {
        // A duration under 1 second falls back to 10 s.
        return (effectTime >= 1.0f) ? effectTime : effectTimeDefault;
    }
}
