/*
 * Sends a player's step-in state as the player's stage object id plus a forward vector. ToPacket
 * takes the forward vector from the owner's transform. ToState finds the Player by id and gives a
 * new PlayerStateStepIn that vector as its Forward.
 */
using System;
using UnityEngine;

/// <summary>
/// プレイヤーの前進状態の通信に利用するモデル.
/// </summary>
[StatePacketAttribute(typeof(PlayerStateStepIn), typeof(Coop_Model_PlayerStepIn.Converter))]
public class Coop_Model_PlayerStepIn : Coop_Model_StatePacket
{
    /// <summary>
    /// Backing field for Forward. The property reads and writes it directly.
    /// </summary>
    public Vector3 forward;

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public Coop_Model_PlayerStepIn()
    {
        packet_type = PACKET_TYPE.PLAYER_SETP_IN;
    }

    /// <summary>
    /// Forwardを設定する
    /// forwardはプレイヤーの向きを更新する
    /// </summary>
    public Vector3 Forward
    {
        get	{ return forward; }
        set	{ forward = value; }
    }

    /// <summary>
    /// パケットとプレイヤーの前進状態の変更を行うclass.
    /// </summary>
    public class Converter: IStatePacketConverter
    {
        public Converter(){}
        /// <summary>
        /// パケットから状態情報の変更.
        /// </summary>
        /// <returns>状態.</returns>
        /// <param name="packet">受信したパケット.</param>
        public IState ToState(Coop_Model_StatePacket packet){
            Coop_Model_PlayerStepIn	p = (Coop_Model_PlayerStepIn)packet;
            Player			obj = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            PlayerStateStepIn		s = new PlayerStateStepIn(obj);
            // Forward is the only value restored on the new state.
            s.Forward = p.Forward;
            return s;
        }

        /// <summary>
        ///  状態からパケットの変更.
        /// </summary>
        /// <returns>送るパケット.</returns>
        /// <param name="state">現在の状態.</param>
        public Coop_Model_StatePacket ToPacket(IState state){
            PlayerStateStepIn		s = (PlayerStateStepIn)state;
            Coop_Model_PlayerStepIn	p = new Coop_Model_PlayerStepIn();
            // The forward vector sent is read from the owner's transform when the packet is built,
            // not from the state's own Forward property.
            p.Forward = s.owner.myTransform.forward;
            p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
            return p;
        }
    }
}
