/*
 * Sends a player's upper damage state as nothing but the player's stage object id. ToPacket
 * resolves the state's owner to that id. ToState resolves the id back to a Player and wraps it in
 * a new PlayerStateDamageUpper.
 */
using System;
using UnityEngine;

/// <summary>
/// プレイヤーのダメージアッパー状態の通信に利用するモデル.
/// </summary>
[StatePacketAttribute(typeof(PlayerStateDamageUpper), typeof(Coop_Model_PlayerDamageUpper.Converter))]
public class Coop_Model_PlayerDamageUpper : Coop_Model_StatePacket
{
    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public Coop_Model_PlayerDamageUpper()
    {
        packet_type = PACKET_TYPE.PLAYER_DAMAGE_UPPER;
    }

    /// <summary>
    /// パケットとプレイヤーのダメージアッパー状態の変更を行うclass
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
            // The cast throws InvalidCastException if the id resolves to something other than a
            // Player.
            Player			obj = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            PlayerStateDamageUpper	s = new PlayerStateDamageUpper(obj);

            return s;
        }

        /// <summary>
        ///  状態からパケットの変更.
        /// </summary>
        /// <returns>送るパケット.</returns>
        /// <param name="state">現在の状態.</param>
        public Coop_Model_StatePacket ToPacket(IState state){
            PlayerStateDamageUpper	s = (PlayerStateDamageUpper)state;
            Coop_Model_PlayerDamageUpper	p = new Coop_Model_PlayerDamageUpper();
            // No damage data is copied; the owner's id is the whole payload.
            p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);

            return p;
        }
    }
}
