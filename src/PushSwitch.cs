/*
 * Floor switch that counts the user-controlled characters standing on it. It turns valid while
 * that count is above zero and invalid when the count drops back to zero. The trigger callbacks
 * feed AddCharaFromCollider and RemoveCharaFromCollider, which keep a per-character list so each
 * character is counted once, and pass +1 or -1 to AddTotalUserCountOnSwitch. On a mirror copy that
 * delta is sent to the host instead of being applied, and the host applies it through
 * HandleCoopEvent. Update then compares the count with IsValid every frame. Subclasses change the
 * behaviour by overriding UpdateSwitchState and the trigger handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 押すことでギミックを動かせるスイッチの基底クラス。踏んでいる間だけ反応が起こる方と、踏むと反応が起こってOFFにならない方とは、
// 子クラスで実装する関数を変えることで切り替える。デフォルトは踏んでいる間だけ起こる方式。
public class PushSwitch : SwitchBase
{
    /// <summary>
    /// Net number of counted characters. On a mirror copy this class never changes it, since every
    /// delta goes to the host.
    /// </summary>
    protected int pushingCount;

    //自分に乗っているキャラクターリスト.複数乗りをしてきて乗った数をカウントするために用いる。
    private List<Character> usersOnMyself = new List<Character>();

    protected override void Awake()
    {
        base.Awake();

        // Objects whose name contains this string are BLUE; every other name gives RED.
        Color = name.Contains("obj_00150026") == false ? ColorType.RED : ColorType.BLUE;
    }

    protected override void Start()
    {
        base.Start();

        // Neither targetable nor attackable, so this switch reacts only to characters standing in
        // its trigger.
        IsTargetable = false;
        IsAttackable = false;
        pushingCount = 0;

        usersOnMyself.Clear();
    }

    protected override void Update()
    {
        base.Update();

        UpdateSwitchState();
    }

    protected virtual void OnTriggerStay(Collider collider)
    {
        // Using Stay rather than Enter lets a character be counted once a blocking condition ends,
        // such as landing after flying. The list check keeps repeated calls from adding the same
        // character again.
        AddCharaFromCollider(collider);
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        RemoveCharaFromCollider(collider);
    }

    /// <summary>コライダーからキャラクターの参照を取得し、自身に乗ってる一覧に加える</summary>
    /// <param name="collider">プレイヤーの Pusher</param>
    protected void AddCharaFromCollider(Collider collider)
    {
        GameObject myself = collider.gameObject;

        // Only colliders on the CharacterPusher layer are considered; any other collider is
        // ignored.
        if (myself.layer == LayerMask.NameToLayer("CharacterPusher"))
        {
            //トリガーに触れたキャラクターの取得
            CharacterPushListener listener = myself.GetComponent<CharacterPushListener>();
            Character touchedChara = listener.parentChara;

            if (null == touchedChara)
            {
                return;
            }

            if (touchedChara.IsEnemy())
            {
                return;
            }

            if (!touchedChara.controller.IsUser())
            {
                return;
            }

            if (CoopMode == StageObject.CoopModeType.MIRROR && !touchedChara.IsOriginal)
            {
                return;
            }

            if (touchedChara.IsFlying())
            {
                return;
            }

            Player player = touchedChara as Player;
            if (player != null)
            {
                // A player who is appearing, returning or at 0 HP is taken off the switch, so the
                // count drops as if that player had left.
                if (player.IsAppearing || player.IsReturning || player.Hp == 0)
                {
                    RemoveCharaFromCollider(collider);
                    return;
                }
            }

            //死んでいるキャラクターなら、処理を抜ける
            if (touchedChara.IsDead())
            {
                return;
            }

            //既にリストにいるなら、何もしない
            if (usersOnMyself.Contains(touchedChara))
            {
                return;
            }

            usersOnMyself.Add(touchedChara);

            AddTotalUserCountOnSwitch(1);
        }
    }

    /// <summary>Characterの参照を、コライダから外す</summary>
    /// <param name="collider">プレイヤーの Pusher</param>
    protected void RemoveCharaFromCollider(Collider collider)
    {
        GameObject myself = collider.gameObject;

        if (myself.layer == LayerMask.NameToLayer("CharacterPusher"))
        {
            //トリガーに触れたキャラクターの取得
            CharacterPushListener listener = myself.GetComponent<CharacterPushListener>();
            Character touchedChara = listener.parentChara;

            if (null == touchedChara)
            {
                return;
            }

            if (!touchedChara.controller.IsUser())
            {
                return;
            }
            
            //既にCharacterがリストにいないなら、何もしない
            if (!usersOnMyself.Contains(touchedChara))
            {
                return;
            }

            if (CoopMode == StageObject.CoopModeType.MIRROR && !touchedChara.IsOriginal)
            {
                return;
            }

            usersOnMyself.Remove(touchedChara);

            AddTotalUserCountOnSwitch(-1);
        }
    }

    protected override void Validate()
    {
        if (!IsValid)
        {
            // The sound plays only on a real off-to-on change. Invalidate plays the same sound
            // only on a real on-to-off change.
            Singleton<SoundManager>.I.Play(SoundManager.SE.floor_switch_valid, false);
        }

        base.Validate();
    }

    protected override void Invalidate()
    {
        if (IsValid)
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.floor_switch_valid, false);
        }

        base.Invalidate();
    }

    private void AddTotalUserCountOnSwitch(int count)
    {
        // Example on a host copy: two players stepping on send +1 and +1, giving pushingCount 2.
        // One of them leaving gives 1, so the switch stays valid.
        if (CoopMode == StageObject.CoopModeType.MIRROR)
        {
            Coop_Model_Integer packet = new Coop_Model_Integer();
            packet.IntegerValue = count;
            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
            Singleton<CoopManager>.I.SendInGameEventPacketToHost(packet);
        }
        else
        {
            pushingCount += count;
        }
    }

    /// <summary>
    /// Runs every frame from Update. For example, a count going from 1 to 0 while valid calls
    /// Invalidate, and a count going from 0 to 1 while invalid calls Validate. Any other
    /// combination changes nothing.
    /// </summary>
    protected virtual void UpdateSwitchState()
    {
        //乗ってる人がいなくなったら初期状態に戻す。(pushingCountは乗ったキャラの数を計上してる)
        if (IsValid && pushingCount == 0)
        {
            Invalidate();
        }
        else if (!IsValid && 0 < pushingCount)
        {
            Validate();
        }
    }

    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        switch (model.packet_type)
        {
            case PACKET_TYPE.INTEGER:
                {
                    Coop_Model_Integer packet = model as Coop_Model_Integer;
                    // IntegerValue is the +1 or -1 delta that a mirror sent from
                    // AddTotalUserCountOnSwitch.
                    int Count = packet.IntegerValue;
                    
                    AddTotalUserCountOnSwitch(Count);
                    break;
                }
            default:
                return base.HandleCoopEvent(model);
        }
        // Returns true when the packet was handled here; any other packet type goes to the base
        // class.
        return true;
    }
}
