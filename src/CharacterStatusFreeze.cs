/*
 * Freezes the owner until it taps its way out or the timer runs down. Setup picks a duration,
 * idles the owner and, when a UserController drives it, subscribes to short taps and clears charge
 * and the normal attack index. Each single-finger short tap uses up one of ten remaining touches
 * and spawns a tap effect. Update destroys the component once no touches remain, and the base
 * update handles the timer. OnDestroy unsubscribes and re-idles the owner, and a re-summon moves
 * the subscription to the new controller.
 */
using UnityEngine;

/// <summary>
/// 充填値減少状態異常
/// </summary>
public class CharacterStatusFreeze : CharacterStatus
{

    //-------------------------------------------------------------------
    // 内部定数.
    //-------------------------------------------------------------------
    // 時間系　秒間.
    private const float effectTimeDefaultEnemy = 8f;

    // 時間系　秒間.
    private const float effectTimeDefaultPlayer = 10f;


    /// <summary>
    /// Kept so that the controller that got the tap subscription is the one unsubscribed later.
    /// </summary>
    private UserController  controller;
    private int remainTouchCount = 0;       // 残りのタッチ数

    private float effectTime;           // 効果時間

    /// <summary>
    /// Duration precedence is a positive hit.Num1, then a positive hit.statVal2, then 10 seconds.
    /// For example, Num1 = 0 and statVal2 = 6 gives 6 seconds, and a null hit keeps 10.
    /// </summary>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        this.hit = hit;
        float time = effectTimeDefaultPlayer;

        if (hit != null)
        {
            if (hit.Num1 > 0)
            {
                time = (float)hit.Num1;
            }
            else if (hit.statVal2 > 0)
            {
                time = hit.statVal2;
            }
        }
        Setup(owner, time);
    }

    /// <summary>
    /// 準備.
    /// </summary>
    public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
    {
        // Only a positive weaponParamStatVal2 replaces the 10-second default.
        this.hit = hit;
        float time = effectTimeDefaultPlayer;

        if (weaponParamStatVal2 > 0)
        {
            time = weaponParamStatVal2;
        }
        Setup(owner, time);
    }

    /// <summary>
    /// Reads this.hit, so callers assign hit first. effectTime and timer are set before base.Setup,
    /// and 400 is passed as the effect id.
    /// </summary>
    private void Setup(Character owner, float time, int touchCount = 10)
    {
        effectTime = time;
        timer = time;
        base.Setup(owner, hit, 400);
        statusId = Refer.Status.Freeze;

        remainTouchCount = touchCount;

        // this.owner is read here after base.Setup has run with the owner.
        this.owner.Idle(false);

        controller = owner.controller as UserController;
        if (controller != null)
        {
            controller.OnShortTapDelegate += OnShortTap;
            controller.ResetCharge();
            controller.NormalAttackIndex = 0;
        }
    }
    /// <summary>
    /// Any stored time under 1 second falls back to the 10-second player default.
    /// </summary>
    protected override float GetEffectTime()
    {
        return effectTime < 1f ? effectTimeDefaultPlayer : effectTime;
    }

    protected override float GetDefaultTime()
    {
        // Owners with stageEnemyData fall back to 8 seconds instead of 10 when the stored time is
        // under 1.
        if (owner.stageEnemyData != null)
        {
            return effectTime < 1f ? effectTimeDefaultEnemy : effectTime;
        }

        return effectTime < 1f ? effectTimeDefaultPlayer : effectTime;
    }

    /// <summary>
    /// 足元にエフェクト再生.
    /// </summary>
    /// <param name="id"></param>
    protected override void PlayEffect(int id)
    {
        PlayEffectGround(id);
    }

    /// <summary>
    /// 更新.
    /// </summary>
    protected override void Update()
    {
        // The base update runs first, so timer handling still happens on the frame the touches run
        // out.
        base.Update();

        if (remainTouchCount <= 0)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// 再召喚完了時の処理
    /// </summary>
    public override void OnCompleteCharaChangeApper()
    {
        base.OnCompleteCharaChangeApper();
        // ユーザー操作の場合.
        if (owner != null)
        {
            if (controller != null)
            {
                // The handler is detached from the old controller before reassignment, so it is
                // not left subscribed to a controller no longer in use.
                controller.OnShortTapDelegate -= OnShortTap;
            }
            controller = owner.controller as UserController;

            if (controller != null)
            {
                controller.OnShortTapDelegate += OnShortTap;
            }
        }
    }

    /// <summary>
    /// 削除.
    /// </summary>
    protected override void OnDestroy()
    {
        if (controller != null)
        {
            controller.OnShortTapDelegate -= OnShortTap;
        }

        base.OnDestroy();
        // Runs after base.Setup's counterpart base.OnDestroy and re-enters idle only if the owner
        // is currently in the IDLE state.
        if (owner.StateContext.CurrentState != null &&
            owner.StateContext.CurrentState.GetID() == (int)CharacterState.ID.IDLE)
        {
            owner.Idle();
        }
    }

    private void OnShortTap(Vector2 pos)
    {
        // A tap while more than one finger is down does not count.
        if (Input.touchCount > 1)
        {
            // 2本指が無効
            return;
        }

        // Stops the count from going below zero, so extra taps after it hits zero spawn no effect.
        if (remainTouchCount > 0)
        {
            remainTouchCount--;
            Transform tra = owner.statusTransform;
            Singleton<EffectManager>.I.Create(EffectManager.Effect.FreezeTap, tra);
        }
    }
}
