/*
 * Sends a stage change as a stage id, an event id, a time-attack rest time and a maximum stage
 * object id. ToPacket copies the four values from a StageManagerStateStageChange and addresses the
 * packet to the fixed id 1001. ToState copies them into a new state bound to the StageManager
 * singleton, without reading the packet's id.
 */
using UnityEngine;

/// <summary>
/// ステージ変更を通信するパケットの定義、StageManagerを表現する
/// </summary>
[StatePacketAttribute(typeof(StageManagerStateStageChange), typeof(Coop_Model_StageManagerStageChange.Converter))]
public class Coop_Model_StageManagerStageChange : Coop_Model_StatePacket
{
	public int 		stageId;
	public int		eventId;
	public float    		timeAttackRestTime;
	/// <summary>
	/// maxStageObjectsId starts at -1 and keeps that value unless ToPacket copies one in from the
	/// state.
	/// </summary>
	public	int					maxStageObjectsId = -1;

    /// <summary>
    /// ステージマネージャー、コンストラクタ
    /// パケットタイプを識別
    /// </summary>
    public Coop_Model_StageManagerStageChange() {
        packet_type = PACKET_TYPE.STAGEMANAGER_STAGE_CHANGE;
    }
	
    /// <summary>
    /// 通信用パケット ＜＞　ステージ変更
    /// </summary>
    public class Converter: IStatePacketConverter
    {

        /// <summary>
        /// Converter
        ///
        /// 変更の処理
        /// StageChangeの処理
        /// </summary>
        public Converter(){}
		
        /// <summary>
        /// ToState
        ///
        /// パケットから変更の処理
        /// </summary>
        /// <returns>ステージ変更ステート</returns>
        /// <param name="packet">パケット</param>
        public IState ToState(Coop_Model_StatePacket packet){
            // The cast throws InvalidCastException if a packet of another type is passed in.
            Coop_Model_StageManagerStageChange				p = (Coop_Model_StageManagerStageChange)packet;
            StageManagerStateStageChange			s = new StageManagerStateStageChange(Singleton<StageManager>.I);
            // The four values are copied as received, with no range checks.
            s.StageId = p.stageId;
            s.EventId = p.eventId;
            s.MaxStageObjectsId = p.maxStageObjectsId;
            s.TimeAttackRestTime = p.timeAttackRestTime;
            return s;
        }
		
        /// <summary>
        /// ToPacket
        ///
        /// 通信用パケットに変更の処理
        /// </summary>
        /// <returns>パケット情報</returns>
        /// <param name="state">ステート</param>
        public Coop_Model_StatePacket ToPacket(IState state){
            StageManagerStateStageChange			s = (StageManagerStateStageChange)state;
            Coop_Model_StageManagerStageChange				p = new Coop_Model_StageManagerStageChange();
            p.stageId = s.StageId;
            p.eventId = s.EventId;
            p.maxStageObjectsId = s.MaxStageObjectsId;
            p.timeAttackRestTime = s.TimeAttackRestTime;
            // The fixed id 1001 is used rather than a lookup of the state's owner.
            p.dest_object_id = 1001;
            return p;
        }
    }
}
