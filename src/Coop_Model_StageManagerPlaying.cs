using UnityEngine;

/// <summary>
/// プレイング中に変更ステートを更新する
/// </summary>
[StatePacketAttribute(typeof(StageManagerStatePlaying), typeof(Coop_Model_StageManagerPlaying.Converter))]
public class Coop_Model_StageManagerPlaying : Coop_Model_StatePacket
{
    /// <summary>
    /// パケットプレイイング（StageManagerStatePlaying）の提携用
    /// </summary>
    public Coop_Model_StageManagerPlaying() {
        // Playing carries no data beyond the fixed target id.
        packet_type = PACKET_TYPE.STAGEMANAGER_PLAYING;
    }

    /// <summary>
    /// StageManagerStatePlayingに変更するクラス
    /// </summary>
    public class Converter: IStatePacketConverter
    {
        /// <summary>
        /// StageManagerStatePlayingに変更するクラス
        /// </summary>
        public Converter(){}

        /// <summary>
        /// パケットからState変更
        /// </summary>
        /// <returns>返却　プレイ中のステージマネージャ</returns>
        /// <param name="packet">パケット</param>
        public IState ToState(Coop_Model_StatePacket packet){
            // The packet is ignored; the state always targets the local StageManager singleton.
            StageManagerStatePlaying			s = new StageManagerStatePlaying(Singleton<StageManager>.I);
            return s;
        }

        /// <summary>
        /// TOPacket
        ///
        /// パケットに変換を行う
        /// </summary>
        /// <returns>返却　パケット</returns>
        /// <param name="state">状態</param>
        public Coop_Model_StatePacket ToPacket(IState state){
            Coop_Model_StageManagerPlaying		p = new Coop_Model_StageManagerPlaying();
            // Fixed id, the same one every StageManager packet here writes.
            p.dest_object_id = 1001;
            return p;
        }
    }
}
