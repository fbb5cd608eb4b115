/*
 * Capsule that heals one player who walks into it and then closes. OnTriggerEnter checks the
 * capsule state, the stage state and the entering player. OnPlayerEnterCapsule then puts the
 * character into the in-capsule state at the capsule's position and switches the capsule to
 * CapsuleStatePlayerIn. That state's OnEnter starts the regen effect and a coroutine that, three
 * seconds later, returns the character to idle and switches to CapsuleStateClose.
 * CapsuleStateClose's OnEnter heals the character and may apply an attack. Each stage of the
 * sequence is saved in the quest data's stateId.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 入るとHP回復するカプセル
/// </summary>
public class RecoverCapsule : PlacementObject
{
    /// <summary> ステート </summary>
    public enum StateID
    {
        Idle, // 待機中
        PlayerIn, // プレイヤーが入っている状態.
        Close, // カプセルが閉まっている状態
    }

    /// <summary>
    /// The character being healed; once it is set, any further player is turned away.
    /// </summary>
    private Character target = null;
    private EffectController startEffect;
    private EffectController closeEffect;

    private StateID CurrentStateId
    {
        get
        {
            InGameManager.RecoverCapsuleData questdata = baseData as InGameManager.RecoverCapsuleData;

            // Without RecoverCapsuleData the capsule reads as Close, so OnTriggerEnter never
            // accepts anyone.
            if (null == questdata)
            {
                return StateID.Close;
            }
            
            return (StateID)questdata.stateId;

        }
        set
        {
            InGameManager.RecoverCapsuleData questdata = baseData as InGameManager.RecoverCapsuleData;

            if (null == questdata)
            {
                return;
            }
            
            questdata.stateId = (int)value;
        }
    }

    private int RecoverVal
    {
        get
        {
            // Example: atk 250 heals 250. An atk of 0 or below, or missing generate data, heals
            // 999.
            int defaultValue = 999;

            //クエストデータから、回復量を取り出す
            InGameManager.RecoverCapsuleData questdata = baseData as InGameManager.RecoverCapsuleData;

            if (null == questdata || null == questdata.generateData)
            {
                return defaultValue;
            }

            if (questdata.generateData.atk <= 0)
            {
                return defaultValue;
            }
            else
            {
                return questdata.generateData.atk;
            }
        }
    }

    private AttackTable.Data AttackData
    {
        get
        {
            //クエストデータから、攻撃データを取り出す
            InGameManager.RecoverCapsuleData questdata = baseData as InGameManager.RecoverCapsuleData;

            if (null == questdata || null == questdata.generateData)
            {
                return null;
            }

            int Id = questdata.generateData.atkId;
            
            //マスタにないIDなら、
            if (!AttackTable.Datas.ContainsKey(Id))
            {
                // An atkId that is not in the table is logged and no attack is applied. Missing
                // generate data also returns null, but without a log.
                Debug.LogError(this + "AttackMasterが未設定です objId=" + objectId + " atkId=" + Id);
                return null;
            }

            return AttackTable.Datas[Id];
        }
    }
    
    protected override void OnTriggerEnter(Collider collider)
    {
        //待機状態じゃなかったら、何もしない
        if (CurrentStateId != StateID.Idle)
        {
            return;
        }

        //既にプレイヤーが入っていたら、何もしない
        if (null != target)
        {
            return;
        }

        // Players are accepted only while the stage is in its Start state.
        if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Start)
        {
            return;
        }

        if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            //ぶつったった相手からステージオブジェクトへ
            StageObject stageObj = collider.gameObject.GetComponent<StageObject>();

            //Playerがいないなら、何もしない
            if (null == stageObj)
            {
                return;
            }

            Player player = stageObj as Player;
            // A player whose controller is disabled is not accepted.
            if (player != null && !player.controller.enabled)
            {
                return;
            }

            //ミラー及びパペットの場合は処理を抜ける
            if (stageObj.IsMirror || stageObj.IsPuppet)
            {
                return;
            }

            //処理開始
            OnPlayerEnterCapsule(player);
        }
    }

    //プレイヤーがカプセルに触れたら
    private void OnPlayerEnterCapsule(Character player)
    {
        //回復するキャラを格納
        target = player;

        //キャラの状態をカプセルに入っている状態へ
        CharacterStateInCapsule inCapsule = new CharacterStateInCapsule(target);
        // The character enters the in-capsule state before it is moved to the capsule. The capsule
        // state change that follows starts the recovery.
        target.StateContext.SetState(inCapsule, true);

        //キャラをカプセルの位置に強制移動
        target.transform.position = this.transform.position;

        //カプセルの状態をプレイヤーが入っている状態へ
        RecoverCapsule.CapsuleStatePlayerIn capsuleState = new RecoverCapsule.CapsuleStatePlayerIn(this);
        StateContext.SetState(capsuleState, true);
    }

    //カプセルが動き出す
    private void StartRecover()
    {
        //回復中のエフェクト
        startEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.Regen, transform);
        // Saving PlayerIn makes OnTriggerEnter reject any further player, since it requires Idle.
        CurrentStateId = StateID.PlayerIn;

        //一定時間後に、回復が終了する
        StartCoroutine(this.PlayRecoverAnimation());
    }

    private IEnumerator PlayRecoverAnimation()
    {
        //少し溜めがあるので、3秒後に
        yield return new WaitForSeconds(3f);

        //キャラを待機状態に
        if (null != target)
        {
            // The character is returned to idle before the capsule switches to Close, which is
            // what heals it.
            target.Idle(false);
        }

        //カプセルを閉じる状態へ
        RecoverCapsule.CapsuleStateClose capsuleState = new RecoverCapsule.CapsuleStateClose(this);
        StateContext.SetState(capsuleState, true);

    }

    //回復終了
    private void StopRecover()
    {
        //回復エフェクトを終了
        Singleton<EffectManager>.I.Destroy(startEffect);

        //カプセルを閉じるエフェクト
        Singleton<EffectManager>.I.Create(EffectManager.Effect.Bomb, transform);

        // Saved as Close, which this class never changes back to Idle, so the capsule works only
        // once.
        CurrentStateId = StateID.Close;

        //キャラが特定できていなかったら抜ける
        if (null == target)
        {
            return;
        }

        //回復したHP量
        HealData healdata = new HealData(RecoverVal, true, Refer.AttackTarget.Myself);

        //hpを回復
        target.Heal(healdata);

        // The heal always happens once there is a target. The attack follows only when the quest
        // data names an attack id found in the table.
        if (AttackData == null)
        {
            return;
        }

        AttackCollision ac = AttackCollision.CreateAttackBoxCollision(target, target.gameObject, AttackData);
        // The attack box is built on the healed character itself and marked sure-hit. It is then
        // applied through BeHurt with the capsule as the source.
        ac.attack.IsSurehit = true;

        target.BeHurt(gameObject, ac);
    }

    //このカプセルが機能中で、Playerが入っている時の状態
    public class CapsuleStatePlayerIn : PlacementObjectStateIdle
    {
        public CapsuleStatePlayerIn(RecoverCapsule m)
            : base(m)
        {
        }

        public override int GetID()
        {
            return (int)RecoverCapsule.StateID.PlayerIn;
        }

        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
            RecoverCapsule me = owner as RecoverCapsule;

            me.StartRecover();
        }

        public override IState Update()
        {
            IState state = base.Update();
            
            return state;
        }
    }

    //回復が終了して、カプセルが閉まっている状態
    public class CapsuleStateClose : PlacementObjectStateIdle
    {
        public CapsuleStateClose(RecoverCapsule m)
            : base(m)
        {
        }

        public override int GetID()
        {
            return (int)RecoverCapsule.StateID.Close;
        }

        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
            RecoverCapsule me = owner as RecoverCapsule;

            me.StopRecover();
        }

        public override IState Update()
        {
            IState state = base.Update();

            return state;
        }
    }
}
