/// <summary>麻痺状態異常</summary>
public class CharacterStatusShock : CharacterStatus
{

    /// <summary>
    /// Fallback duration used whenever effectTime is under 1 second.
    /// </summary>
    private const float effectTimeDefault = 3.0f;

    // 状態異常している時間
    private float effectTime = 0.0f;

    /// <summary>
    /// Priority for the duration is Num1, then statVal2, then 3 s: Num1 = 0 and statVal2 = 5 give 5
    /// s. Only this overload checks hit for null.
    /// </summary>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        this.hit = hit;
        // 基本の時間
        float arrangeEffectTime = 3.0f;

        if (hit != null)
        {
            // Mataioのデータ
            if (hit.Num1 > 0)
            {
                arrangeEffectTime = (float)hit.Num1;
            }
            else if (hit.statVal2 > 0)
            {
                // Bulletデータ
                arrangeEffectTime = hit.statVal2;
            }
        }

        Setup(owner, arrangeEffectTime);
    }

    // 武器パラメータの時間を上書きする
    // 電気は、エフェクト時間を変更する
    public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
    {
        this.hit = hit;
        // パネルから書き換える文 
        float arrangeEffectTime = 3.0f; //デフォルト値を適用させる
        // Only weaponParamStatVal2 is read; a non-positive value leaves the 3 s default.
        if (weaponParamStatVal2 > 0 )
        {
            arrangeEffectTime = weaponParamStatVal2;
        }  

        Setup(owner, arrangeEffectTime);
    }

    private void Setup(Character owner, float time)
    {       
        // Stored before base.Setup, so any duration query made during that call already sees it.
        effectTime = time;

        // パラメーターの設定
        base.Setup(owner, hit, 401);

        statusId = (Refer.Status)19;
        // The owner is sent to idle, then a UserController also has its charge and normal-attack
        // combo index reset.
        this.owner.Idle();

        //待機姿勢に戻す
        UserController userController1 = owner.controller as UserController;
        if(userController1 != null)
        {
            //連続攻撃のリセットを実施
            userController1.ResetCharge();

            //通常攻撃モーションもリセットしておく
            userController1.NormalAttackIndex = 0;
        }
    }

    // 時間取得
    protected override float GetEffectTime()
    {
        // Values under 1 fall back to 3 s; for example, 0.5 becomes 3.
        return (effectTime >= 1.0f) ? effectTime : effectTimeDefault;
    }

    protected override float GetDefaultTime()
    {
        return (effectTime >= 1.0f) ? effectTime : effectTimeDefault;
    }
    protected override void PlayEffect(int id)
    {
        // The shock effect is played through PlayEffectGround instead of the base effect
        // placement.
        PlayEffectGround(id);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // When the shock is removed, an owner still in the Attack state is returned to idle.
        IState state = owner.StateContext.CurrentState;

        // 攻撃中だったら
        if (state != null && state.GetID() == (int)Player.StateID.Attack)
        {
            // ステータスを再設定
            owner.Idle();
        }
    }
}
