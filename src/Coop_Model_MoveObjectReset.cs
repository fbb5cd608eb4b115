/*
 * Turns a moving object's reset state into a packet that carries only the stage object id, and
 * back. On receipt, a new MoveObjectStateReset is built for the object found by that id.
 */
using UnityEngine;

/// <summary>
/// 移動オブジェクトのリセットClass.
/// </summary>
[StatePacketAttribute(typeof(MoveObject.MoveObjectStateReset), typeof(Coop_Model_MoveObjectReset.Converter))]
public class Coop_Model_MoveObjectReset : Coop_Model_StatePacket
{
    /// <summary>
    /// 通信パケットのリセットClass.
    /// </summary>
	public Coop_Model_MoveObjectReset()
	{
		packet_type = PACKET_TYPE.MOVEOBJECT_RESET;
	}
	
    /// <summary>
    /// コンバート処理Class.
    /// </summary>
	public class Converter: IStatePacketConverter
	{
	    /// <summary>
	    /// コンバーター.
	    /// </summary>
		public Converter(){}
	    /// <summary>
	    /// パケット情報からリセット状態情報へ変換.
	    /// </summary>
	    /// <returns>リセット状態情報.</returns>
	    /// <param name="packet">リセットのパケット情報.</param>
		public IState ToState(Coop_Model_StatePacket packet){
			// The cast throws InvalidCastException if the id resolves to something other than a
			// MoveObject.
			MoveObject				obj = (MoveObject)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			MoveObject.MoveObjectStateReset	s = new MoveObject.MoveObjectStateReset(obj);
			return s;
		}
		
	    /// <summary>
	    /// リセット状態情報からパケット情報へ変換.
	    /// </summary>
	    /// <returns>リセットパケット情報.</returns>
	    /// <param name="state">リセット状態情報.</param>
		public Coop_Model_StatePacket ToPacket(IState state){
			MoveObject.MoveObjectStateReset		s = (MoveObject.MoveObjectStateReset)state;
			Coop_Model_MoveObjectReset	p = new Coop_Model_MoveObjectReset();
			// No reset data is copied. The owner's id is the whole payload.
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return p;
		}
	}
}
