/*
 * Sends a player's move state as a direction, a speed, a position and a skill-waiting flag,
 * addressed by the player's stage object id. ToPacket always copies all four values. ToState
 * chooses between two Setup overloads depending on whether the position is Vector3.zero.
 */
using System;
using UnityEngine;

/// <summary>
/// プレイヤーの移動状態の通信モデル.
/// </summary>
[StatePacketAttribute(typeof(PlayerStateMove), typeof(Coop_Model_PlayerMove.Converter))]
public class Coop_Model_PlayerMove : Coop_Model_StatePacket
{
    public Vector3 direction;
    public float speed;
    /// <summary>
    /// pos defaults to Vector3.zero, which is the value ToState treats as no position.
    /// </summary>
    public Vector3 pos = Vector3.zero;
    public bool isSkillWaiting;

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public Coop_Model_PlayerMove()
    {
        packet_type = PACKET_TYPE.PLAYER_MOVE;
    }

    /// <summary>
    /// プレイヤーのDirection情報のプロパティ.
    /// </summary>
    public Vector3 Direction
    {
        get	{ return direction; }
        set	{ direction = value; }
    }

    /// <summary>
    /// プレイヤーSpeed情報のプロパティ.
    /// </summary>
    public float Speed
    {
        get	{ return speed; }
        set	{ speed = value; }
    }

    /// <summary>
    /// プレイヤーの位置情報のプロパティ.
    /// ゼロ以外の場合は位置付きでステートを設定する.
    /// </summary>
    public Vector3 Position
    {
        get	{ return pos; }
        set	{ pos = value; }
    }

    /// <summary>
    /// プレイヤーがスキルを入力させて,キャラクターが動いてるかどうかの説明のプロパティ.
    /// </summary>
    public bool IsSkillWaiting
    {
        get	{ return isSkillWaiting; }
        set	{ isSkillWaiting = value; }
    }

    /// <summary>
    /// パケットとプレイヤーの移動状態の変更を行うclass.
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
            Coop_Model_PlayerMove	p = (Coop_Model_PlayerMove)packet;
            // The cast throws InvalidCastException if the id resolves to a stage object that is
            // not a Player.
            Player			obj = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            PlayerStateMove	s = new PlayerStateMove(obj);

            // A zero Position selects the Setup overload without a position. For example, a player
            // standing exactly at (0,0,0) sends Position (0,0,0), and the receiver handles it as
            // if no position had been sent.
            if( p.Position != Vector3.zero ){
                s.Setup(p.Speed, p.Direction, p.Position, p.IsSkillWaiting);
            }else{
                s.Setup(p.Speed, p.Direction, p.IsSkillWaiting);
            }

            return s;
        }

        /// <summary>
        ///  状態からパケットの変更.
        /// </summary>
        /// <returns>送るパケット.</returns>
        /// <param name="state">現在の状態.</param>
        public Coop_Model_StatePacket ToPacket(IState state){
            PlayerStateMove	s = (PlayerStateMove)state;
            Coop_Model_PlayerMove	p = new Coop_Model_PlayerMove();
            p.Direction = s.Direction;
            p.Speed = s.Speed;
            // PlayerPosition is always copied. The choice between the two Setup overloads is made
            // only by its value on the receiving side.
            p.Position = s.PlayerPosition;
            p.IsSkillWaiting = s.IsSkillWaiting;
            p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);

            return p;
        }
    }
}
