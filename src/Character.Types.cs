/*
 * Adds nested data types and enums to Character, plus status queries that read the character's
 * active statuses. IsDebuff resolves a status record through AttackTable to the effect of one hit,
 * then looks that effect up in debuffStatuses. IsBuffBoostableStatus does the same lookup in
 * buffBoostableStatuses. IsDisableThinkingByBadStatus combines GetStatus results with
 * IsThinkDelayActive to decide whether the character may not act. SetStatusList passes a status on
 * to AddStatus.
 */
using UnityEngine;

/*
=========================================================================================================
【Character】
=========================================================================================================
◆ステート管理・・・・キャラクター本体の更新処理
◆アクション管理・・・アクションの管理と簡単な更新処理
◆アニメーション制御・・アニメーション管理とアニメーションイベントの管理

上記３つの要素と＋α を管理する  ※各クラスからアクセス可能

◆ ＋α・・・・各ステートまたはアクション内で行われる処理
===========================================================================================================
*/
public partial class Character : StageObject
{
    /// <summary>
    /// Holds one stage object together with its Hate value as a key/value pair.
    /// </summary>
    public class HateWrapper
    {
        public StageObject Key;
        public Hate Value;

        public HateWrapper(StageObject key, Hate value)
        {
            Key = key;
            Value = value;
        }
    }

    /// <summary>
    /// 行動するか否かのモード
    /// </summary>
    public enum ActingActionMode
    {
        None,       // 行動しない
        Normal,     // 通常の行動をする
        IsCancelable,   // 行動中でもキャンセルして行動をする
    }

    private class AttenuatorData
    {
        public float range;
        public float val;
    }

    /// <summary>
    /// 弱点の情報
    /// </summary>
    public struct ExtWeakPointInfo
    {
        public Transform transform;
        public float radius;
    }

    /// <summary>
    /// 移動の種類
    /// </summary>
    public enum MoveStateType
    {
        Stop,
        Walk,
        Run,

        /// <summary>
        /// Max comes after the three move types, so its value is 3, which equals their count.
        /// </summary>
        Max,
    }


    /// <summary>
    /// 状態異常の回復種類
    /// </summary>
    public enum StatusRecoveryType
    {
        RECOVERY_ALL = -2,              // 全て回復
        RECOVERY_BAD_ALL = -3,              // バットステータスを全て回復
        RECOVERY_NOT_BAD_ALL = -4,      // デバフを除く全てのステータスを回復（現在は無し）
        RECOVERY_AILMENTS_STATUS_ALL = -5,  // バグによって増殖した汎用ステータスを一掃する
    }


    /// <summary>
    /// キャラクターの状態のID
    /// </summary>
    public enum StateID
    {
        Idle,
        Action,
        Move,
        MoveToTarget,
        MoveToPos,
        MoveToPaths,
        MoveTurning,
        MoveBackward,
        Damage,
        DamageBlast,
        DamageUpper,
        Down,
        Stun,
        Dead,
        Rolling,
        Rotate,
        SkillWaiting,   // スキルの発動を待つ
        StepIn,
        Guard,
        Predation, //丸飲みスキル用
        Warp,   // ワープする
        AngryExpression, // 怒る(挑発されたとき、意味もなく怒ったりするやつら専用 ex.ワームちゃん, ぽえぽえ)
        ModeChange, // モード変化（仮状態ID）
        MoveBack,   // 戻る
        StandbyCannonWarp, // 大砲などに入って待機する
        CannonWarp, // 大砲ワープするとき専用
        Immobile,   // 動けない(使用目的：バフキャラをタワーディフェンスに配置したとき)
        InCapsule,  // カプセル状態（元気玉）
        /// <summary>
        /// Max is 28 because 28 states come before it. Adding a state before Max raises it by one.
        /// </summary>
        Max,
    }

    protected bool IsDebuff(StatusData statusData)
    {
        // An attack id with no entry in AttackTable.Datas is not a debuff, and no further lookup
        // is done.
        if (!AttackTable.Datas.ContainsKey(statusData.AttackId)) {
            return false;
        }

        var attackData = AttackTable.Datas[statusData.AttackId];
        // The status comes from the effect of the hit that HitId indexes within the attack data.
        // That status is then looked up in debuffStatuses.
        var hitData = attackData.hitDatas[statusData.HitId];

        var status = (Refer.Status)hitData.effect;

        return System.Array.Exists(debuffStatuses, n => n == status);
    }

    /// <summary>バフ効果増幅対象のステータスか</summary>
    public bool IsBuffBoostableStatus(Refer.Status status)
    {
        // An IndexOf result of 0 or more means the status is in buffBoostableStatuses.
        return System.Array.IndexOf(buffBoostableStatuses, status) >= 0;
    }

    /// <summary>行動をとれなくしているステータスがかかっているかどうか</summary>
    public virtual bool IsDisableThinkingByBadStatus()
    {
        // Any one of stun, freeze, shock, sleep or stickiness blocks thinking, whatever other
        // statuses are present.
        if (GetStatus(Refer.Status.Stun) != null    // スタン
            || GetStatus(Refer.Status.Freeze) != null        // 凍結
            || GetStatus(Refer.Status.Shock) != null         // 感電（寝ている状態）
            || GetStatus(Refer.Status.Sleep) != null        // 睡眠
            || GetStatus(Refer.Status.Stickiness) != null   // 粘液
            ) {

            return true;
        }

        // SpeedDown alone does not block thinking. It blocks only while IsThinkDelayActive also
        // returns true.
        if (GetStatus(Refer.Status.SpeedDown) != null       // 移動不能（緊縛）
            && IsThinkDelayActive())      // 考える間隔を徐々に長くするフラグがONのとき
        {
            return true;
        }

        return false;
    }

    public void SetStatusList(CharacterStatus status)
    {
        // A null status is ignored, so a call with null changes nothing.
        if (status != null) {
            AddStatus(status);
        }
    }

}
