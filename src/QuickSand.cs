/*
 * Sand pit that pulls players standing in its trigger toward its center until StopAnimation
 * switches it off. The trigger enter and stay callbacks add eligible players to a list. Every
 * frame, UpdateAttractPlayers drops players who no longer qualify and pushes the rest inward
 * through PushVelocity, while IsPlayerAttracted reports whether the list is non-empty. The on/off
 * state is kept in the quest data's stateId, so sand saved as STOP_ATTRACTING is switched off
 * again in Start. Once the sand is off, its collider is disabled only after every listed player
 * has left through OnTriggerExit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//引力ギミック
public class QuickSand : PlacementObject
{
    public enum StateID
    {
        ATTRACTING = 3,  // 引力発生中状態
        STOP_ATTRACTING, // 引力発生停止状態
        Max
    }

    // 引力速度
    private const float ATTRACT_SPEED = 2.5f;

    // 引力発生エフェクト
    private EffectController effectCtl;

    // 当たり判定を消したか
    bool isColliderDead = false;

    // 引力発生中か
    bool isAttractable = true;

    // 引力発生中の現在のプレイヤー
    private List<Player> attractedPlayers = new List<Player>();

    // プレイヤーの引力を検知しているか
    public bool IsPlayerAttracted { get; protected set; }

    private InGameManager.QuickSandData quickSandData
    {
        get
        {
            return baseData as InGameManager.QuickSandData;
        }
    }

    private StateID CurrentStateId
    {
        get
        {
            // Without QuickSandData the sand reads as attracting, and the setter keeps nothing.
            if (quickSandData == null)
            {
                return StateID.ATTRACTING;
            }
            return (StateID)quickSandData.stateId;
        }

        set
        {
            if (quickSandData == null)
            {
                return;
            }
            quickSandData.stateId = (int)value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        DoesKillShadowClone = false;
        IsHitShadowClone = false;
    }

    protected override void Start()
    {
        base.Start();

        // The effect is always created first, and StopAnimation destroys it again when the saved
        // state is STOP_ATTRACTING.
        PlayEffect();

        if(CurrentStateId == StateID.STOP_ATTRACTING)
        {
            StopAnimation();
        }
        IsPlayerAttracted = false;
    }

    protected override void Update()
    {
        base.Update();

        // 引力がなくなったら、
        if(!isColliderDead && !isAttractable && attractedPlayers.Count == 0)
        {
            // 当たり判定を消す
            gameObject.GetComponent<Collider>().enabled = false;

            // This flag makes the collider be disabled only once. After the sand stops, the list
            // can only empty through OnTriggerExit, because the other paths return early when the
            // sand is not attractable.
            isColliderDead = true;
        }

        UpdateAttractPlayers();
    }

    /// <summary>プレイヤーを引力の大きさで移動</summary>
    private void UpdateAttractPlayers()
    {
        if(!isAttractable)
        {
            return;
        }

        // i advances only when a player is kept, because RemoveAt shifts the next player into slot
        // i.
        for (int i = 0; i < attractedPlayers.Count;)
        {
            Player player = attractedPlayers[i];

            // 引力の対象外の状態なら、
            if (player == null || !player.gameObject.activeInHierarchy || player.IsFlying() || player.IsReturning || player.IsAppearing ||
                (player.StateContext.CurrentState is CharacterStatePredation) ||
                (player.StateContext.CurrentState is CharacterStateDamageBlast) ||
                (player.StateContext.CurrentState is CharacterStateDown) ||
                (player.StateContext.CurrentState is CharacterStateDead))
            {
                attractedPlayers.RemoveAt(i);
                // 引力にプレイヤーがいなくなったら、出力OFF
                if(attractedPlayers.Count == 0)
                {
                    IsPlayerAttracted = false;
                    break;
                }
            }
            else
            {
                // プレイヤー位置から引力中心位置を引いて、中心へ向けて移動
                Vector3 dir = player.transform.localPosition - transform.position;
                dir.Normalize();
                // The vertical part is dropped after normalizing, so the pull is horizontal.
                // Example: an offset of (3, 0, 4) normalizes to (0.6, 0, 0.8), and each frame
                // (1.5, 0, 2.0) is subtracted from PushVelocity.
                dir.y = 0.0f;
                player.PushVelocity -= dir * ATTRACT_SPEED;
                ++i;
            }
        }
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        if(!isAttractable)
        {
            return;
        }

        AddPlayerFromCollider(collider);

        // 引力にプレイヤーがいるなら、出力ON
        if (attractedPlayers.Count > 0)
        {
            IsPlayerAttracted = true;
        }
    }

    /// <summary>
    /// Stay also adds players, so a player who becomes eligible while already inside, for example
    /// by landing, is picked up. The Contains check keeps repeated calls from adding the same
    /// player again.
    /// </summary>
    protected void OnTriggerStay(Collider collider)
    {
        if (!isAttractable)
        {
            return;
        }

        AddPlayerFromCollider(collider);

        // 引力にプレイヤーがいるなら、出力ON
        if (attractedPlayers.Count > 0)
        {
            IsPlayerAttracted = true;
        }
    }

    protected void OnTriggerExit(Collider collider)
    {
        // Runs even after the sand has stopped, so players still inside can leave the list and let
        // Update disable the collider.
        RemovePlayerFromCollider(collider);

        // 引力にプレイヤーがいなくなったら、出力OFF
        if (attractedPlayers.Count == 0)
        {
            IsPlayerAttracted = false;
        }
    }

    /// <summary>コライダーからプレイヤーの参照を取得し、自身の影響を受けてるキャラクター一覧に加える</summary>
    /// <param name="collider">プレイヤーの Pusher</param>
    private void AddPlayerFromCollider(Collider collider)
    {
        GameObject pusher = collider.gameObject;

        // Only CharacterPusher colliders whose parent character is a Player are considered.
        if (pusher.layer == LayerMask.NameToLayer("CharacterPusher"))
        {
            //トリガーに触れたキャラクターの取得
            CharacterPushListener listener = pusher.GetComponent<CharacterPushListener>();

            Player player = listener.parentChara as Player;
            if (player == null)
            {
                return;
            }

            // 既にリストに入っていたら、何もしない
            if (attractedPlayers.Contains(player))
            {
                return;
            }

            // 敵チームの場合は関係ないので、処理を抜ける
            if (player.stageEnemyData != null)
            {
                return;
            }

            // 死んでいるなら、処理を抜ける
            if (player.IsDead())
            {
                return;
            }

            // 動けない状態なら、処理を抜ける
            if (player.IsAppearing || player.IsReturning)
            {
                return;
            }

            if (player.IsFlying())
            {
                return;
            }

            attractedPlayers.Add(player);
        }
    }

    /// <summary>プレイヤーの参照を、コライダから外す</summary>
    /// <param name="collider">プレイヤーの Pusher</param>
    private void RemovePlayerFromCollider(Collider collider)
    {
        GameObject pusher = collider.gameObject;

        if (pusher.layer == LayerMask.NameToLayer("CharacterPusher"))
        {
            //トリガーに触れたキャラクターの取得
            CharacterPushListener listener = pusher.GetComponent<CharacterPushListener>();
            Player player = listener.parentChara as Player;

            if (player == null)
            {
                return;
            }

            // リストになければ、何もしない
            if (!attractedPlayers.Contains(player))
            {
                return;
            }

            // 取り除く
            attractedPlayers.Remove(player);
        }
    }

    /// <summary>無効状態に変更する</summary>
    public void StopAnimation()
    {
        // アニメーションを止める
        Transform tf = transform.FindChild("sand_2");
        if (tf != null)
        {
            // The scroller component is looked up by its type name and only disabled, not removed.
            MonoBehaviour mb = tf.gameObject.GetComponent("SM_UVScroller") as MonoBehaviour;
            if (mb != null)
            {
                mb.enabled = false;
            }
        }

        // エフェクトを削除
        if(effectCtl != null)
        {
            Singleton<EffectManager>.I.Destroy(effectCtl);
        }

        // Clearing this flag stops the triggers from adding players and stops UpdateAttractPlayers
        // from pulling them.
        isAttractable = false;

        CurrentStateId = StateID.STOP_ATTRACTING;
    }

    /// <summary>エフェクト発生</summary>
    private void PlayEffect()
    {
        // The effect is parented to the sand with zero local offset and unit scale.
        const int EFFECT_ID = 2570;
        effectCtl = Singleton<EffectManager>.I.Create(EFFECT_ID, transform);

        if(effectCtl != null)
        {
            effectCtl.Parent = transform;
            effectCtl.LocalPosition = Vector3.zero;
            effectCtl.LocalScale = Vector3.one;
        }
    }
}
