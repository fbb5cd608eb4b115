using UnityEngine;

/// <summary>
/// ステージ回りのパケット情報ステージを通信しているパケットの定義、ステージマネージャーを表現する
/// </summary>
[StatePacketAttribute(typeof(StageManagerStateStageIn), typeof(Coop_Model_StageManagerStageIn.Converter))]
public class Coop_Model_StageManagerStageIn : Coop_Model_StatePacket
{
    /// <summary>
    /// ステージイン、パケットタイプを識別
    /// パケットタイプを識別
    /// </summary>
    public Coop_Model_StageManagerStageIn() {
        // Stage in carries no data beyond the fixed target id.
        packet_type = PACKET_TYPE.STAGEMANAGER_STAGE_IN;
    }

    /// <summary>
    /// 通信ステートパケット＜＞通信モデル
    /// </summary>
    public class Converter: IStatePacketConverter
    {
        /// <summary>
        /// Converter
        ///
        /// 通信ステートパケット＜＞通信モデル
        /// ステージマネージャーステート所属
        /// </summary>
        public Converter(){}

        /// <summary>
        /// TOState
        ///
        /// 通信パケットからステージ状態に
        /// </summary>
        /// <returns>状態</returns>
        /// <param name="packet">パケット</param>
        public IState ToState(Coop_Model_StatePacket packet){
            // The packet is ignored; the state always targets the local StageManager singleton.
            StageManagerStateStageIn					s = new StageManagerStateStageIn(Singleton<StageManager>.I);
            return s;
        }

        /// <summary>
        /// ステージ状態から通信用パケットに
        /// </summary>
        /// <returns>パケット</returns>
        /// <param name="state">ステージの状態</param>
        public Coop_Model_StatePacket ToPacket(IState state){
            Coop_Model_StageManagerStageIn					p = new Coop_Model_StageManagerStageIn();
            // Fixed id shared by all StageManager packets here.
            p.dest_object_id = 1001;
            return p;
        }
    }
}
