/*
 * Turns the stage manager's continue state into a packet with no payload, and back. Neither
 * direction reads the object it is given. ToState always builds the state on the StageManager
 * singleton, and ToPacket always addresses the packet to the fixed id 1001.
 */
using UnityEngine;

/// <summary>
/// コンテニュー画面
/// </summary>
[StatePacketAttribute(typeof(StageManagerStateContinue), typeof(Coop_Model_StageManagerContinue.Converter))]
public class Coop_Model_StageManagerContinue : Coop_Model_StatePacket
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Coop_Model_StageManagerContinue() {
        packet_type = PACKET_TYPE.STAGEMANAGER_CONTINUE;
    }

    /// <summary>
    /// 取得設定変更するクラス
    /// </summary>
    public class Converter: IStatePacketConverter
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Converter(){}

        /// <summary>
        /// 通信モデルをステージマネージャコンティニュー状態へ設定する
        /// </summary>
        /// <returns>ステージマネージャコンティニュー状態</returns>
        /// <param name="packet">通信モデル</param>
        public IState ToState(Coop_Model_StatePacket packet){
            // The packet's fields are not read. The new state is always bound to the current
            // StageManager singleton.
            StageManagerStateContinue			s = new StageManagerStateContinue(Singleton<StageManager>.I);
            return s;
        }

        /// <summary>
        /// ステートをパケットへ設定する
        /// </summary>
        /// <returns>パケットを設定する</returns>
        /// <param name="state">ステート状態</param>
        public Coop_Model_StatePacket ToPacket(IState state){
            Coop_Model_StageManagerContinue			p = new Coop_Model_StageManagerContinue();
            // The fixed id 1001 is written instead of looking up the state's owner.
            p.dest_object_id = 1001;
            return p;
        }
    }
}
