/*
 * Turns a moving object's idle state into a packet that holds only the target's stage object id,
 * and turns such a packet back into a state. The receiver builds a fresh MoveObjectStateIdle for
 * the object found by that id.
 */
using UnityEngine;

/// <summary>
/// 移動オブジェクト通信モデルのアイドリングClass
/// </summary>
[StatePacketAttribute(typeof(MoveObject.MoveObjectStateIdle), typeof(Coop_Model_MoveObjectIdle.Converter))]
public class Coop_Model_MoveObjectIdle : Coop_Model_StatePacket
{
    /// <summary>
    /// 通信モデルのパケットタイプ.
    /// </summary>
	public Coop_Model_MoveObjectIdle()
	{
		packet_type = PACKET_TYPE.MOVEOBJECT_IDLE;
	}
	
    /// <summary>
    /// コンバーターClass（オブジェクト⇔通信モデルの切り替え）.
    /// </summary>
	public class Converter: IStatePacketConverter
	{
		public Converter(){}
		/// <summary>
		/// 受信情報から移動オブジェクトIdle情報へ変更.
		/// </summary>
		/// <returns>移動オブジェクトのRETURN情報.</returns>
		/// <param name="packet">受信情報.</param>
		public IState ToState(Coop_Model_StatePacket packet){
			// The cast to MoveObject throws InvalidCastException if the id names a different kind
			// of stage object.
			MoveObject				obj = (MoveObject)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			MoveObject.MoveObjectStateIdle	s = new MoveObject.MoveObjectStateIdle(obj);
			return s;
		}
		/// <summary>
		/// 移動オブジェクトIdle情報から受信情報へ変更.
		/// </summary>
		/// <returns>受信情報のRETURN情報.</returns>
		/// <param name="state">移動オブジェクトのIDLE情報.</param>
		public Coop_Model_StatePacket ToPacket(IState state){
			MoveObject.MoveObjectStateIdle		s = (MoveObject.MoveObjectStateIdle)state;
			Coop_Model_MoveObjectIdle	p = new Coop_Model_MoveObjectIdle();
			// The id is the only data this packet carries.
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return p;
		}
	}
}
