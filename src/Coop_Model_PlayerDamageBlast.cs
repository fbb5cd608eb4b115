/*
 * Sends a player's blast damage state as the player's stage object id plus one velocity vector.
 * ToPacket copies Velocity and the owner's id from the state. ToState finds the Player by id and
 * gives a new PlayerStateDamageBlast the received velocity.
 */
using System;
using UnityEngine;

/// <summary>
/// プレイヤーのブラスト状態の通信に利用するモデル.
/// </summary>
[StatePacketAttribute(typeof(PlayerStateDamageBlast), typeof(Coop_Model_PlayerDamageBlast.Converter))]
public class Coop_Model_PlayerDamageBlast : Coop_Model_StatePacket
{
    /// <summary>
    /// Backing field for Velocity. The property reads and writes it directly.
    /// </summary>
    public Vector3 v;

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public Coop_Model_PlayerDamageBlast()
    {
        packet_type = PACKET_TYPE.PLAYER_DAMAGE_BLAST;
    }

    /// <summary>
    /// プレイヤーVelocityプロパティ
    /// </summary>
    public Vector3 Velocity
    {
        get	{ return v; }
        set	{ v = value; }
    }

    /// <summary>
    /// パケットとプレイヤーのブラスト状態の変更を行うclass.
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
            Coop_Model_PlayerDamageBlast	p = (Coop_Model_PlayerDamageBlast)packet;
            // The cast throws InvalidCastException if the id names a stage object that is not a
            // Player.
            Player			obj = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            PlayerStateDamageBlast	s = new PlayerStateDamageBlast(obj);
            // Velocity is the only value restored. The rest of the state is as its constructor
            // leaves it.
            s.Velocity = p.Velocity;

            return s;
        }

        /// <summary>
        ///  状態からパケットの変更.
        /// </summary>
        /// <returns>送るパケット.</returns>
        /// <param name="state">現在の状態.</param>
        public Coop_Model_StatePacket ToPacket(IState state){
            PlayerStateDamageBlast	s = (PlayerStateDamageBlast)state;
            Coop_Model_PlayerDamageBlast	p = new Coop_Model_PlayerDamageBlast();
            p.Velocity = s.Velocity;
            // The id is what ToState on the other side uses to find the Player.
            p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);

            return p;
        }
    }
}
