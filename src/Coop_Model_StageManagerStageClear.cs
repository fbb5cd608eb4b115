/*
 * Sends a stage clear as an IsSimple flag and a time-attack rest time. ToPacket copies both from a
 * StageManagerStateStageClear and addresses the packet to the fixed id 1001. ToState writes both
 * into a new state bound to the StageManager singleton.
 */
using UnityEngine;

/// <summary>
/// ステージがクリアされた時
/// </summary>
[StatePacketAttribute(typeof(StageManagerStateStageClear), typeof(Coop_Model_StageManagerStageClear.Converter))]
public class Coop_Model_StageManagerStageClear : Coop_Model_StatePacket
{
	/// <summary>
	/// iss backs IsSimple and tart backs TimeAttackRestTime. Each property reads and writes its
	/// field directly.
	/// </summary>
	public bool iss;
	public float tart;

    /// <summary>
    /// ステージクリアのパケットタイプを設定する
    /// </summary>
    public Coop_Model_StageManagerStageClear() {
        packet_type = PACKET_TYPE.STAGEMANAGER_CLEAR;
        // Every construction writes this message through Debug.LogError, including the packet that
        // each ToPacket call creates.
        Debug.LogError("Packet type set to Stage Cleared");
    }
	
	/// <summary>
	/// IsSimpleフラグの取得と設定を行う
	/// </summary>
	public bool IsSimple{
		get{ return iss;}
		set{ iss = value;}
	}
	
	/// <summary>
	/// タイム・アタック残存時間,
	/// ゲーム・モードがタイムアタックの場合は、残りの時間
	/// </summary>
	public float TimeAttackRestTime{
		get{ return tart;}
		set{ tart = value;}
	}
	
    /// <summary>
    /// 通信用パケット＜＞ステート回りのステージクリア
    /// 変更処理
    /// </summary>
    public class Converter: IStatePacketConverter
    {
        /// <summary>
        /// メソッド
        /// 変更の処理
        /// </summary>
        public Converter(){}
		
        /// <summary>
        /// 通信用パケットからステートに変更する
        /// </summary>
        /// <returns>変更</returns>
        /// <param name="packet">パケット</param>
        public IState ToState(Coop_Model_StatePacket packet){
            Coop_Model_StageManagerStageClear			p = (Coop_Model_StageManagerStageClear)packet;
            StageManagerStateStageClear				s = new StageManagerStateStageClear(Singleton<StageManager>.I);
            s.IsSimple = p.IsSimple;
            // The received rest time is assigned straight to the state's timeAttackRestTime field
            // rather than through a property.
            s.timeAttackRestTime = p.TimeAttackRestTime;
            return s;
        }
		
        /// <summary>
        /// ステートを通信パケットへ
        /// 変更の処理
        /// </summary>
        /// <returns>通信モデルパケット</returns>
        /// <param name="state">ステージクリア状態</param>
        public Coop_Model_StatePacket ToPacket(IState state){
            StageManagerStateStageClear				s = (StageManagerStateStageClear)state;
            Coop_Model_StageManagerStageClear				p = new Coop_Model_StageManagerStageClear();
            p.IsSimple = s.IsSimple;
            p.TimeAttackRestTime = s.timeAttackRestTime;
            // The fixed id 1001 is written; the state's owner is not consulted.
            p.dest_object_id = 1001;
            return p;
        }
    }
}
