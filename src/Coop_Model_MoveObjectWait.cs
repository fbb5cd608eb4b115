/*
 * Sends a moving object's wait state as its stage object id, a move direction and a current
 * position. ToPacket reads both vectors from the state through its properties. ToState finds the
 * MoveObject by id and writes both vectors into a new wait state.
 */
using UnityEngine;

/// <summary>
/// 移動オブジェクトの動作停止.
/// </summary>
[StatePacketAttribute(typeof(MoveObject.MoveObjectStateWait), typeof(Coop_Model_MoveObjectWait.Converter))]
public class Coop_Model_MoveObjectWait : Coop_Model_StatePacket
{
	/// <summary>
	/// mvd backs MoveDir and cp backs CurrentPos. Both are private, so the converter goes through
	/// the properties.
	/// </summary>
	private Vector3 mvd;
	private Vector3 cp;
	
    /// <summary>
    /// 通信パケットの移動オブジェクト停止状態.
    /// </summary>
	public Coop_Model_MoveObjectWait()
	{
		packet_type = PACKET_TYPE.MOVEOBJECT_WAIT;
	}
	
    /// <summary>
    /// 移動方向の取得と設定を行う.
    /// </summary>
	public Vector3 MoveDir
	{
		get	{ return mvd; }
		set	{ mvd = value; }
	}

    /// <summary>
    /// 現在位置の取得と設定を行う.
    /// </summary>
	public Vector3 CurrentPos
	{
		get	{ return cp; }
		set	{ cp = value; }
	}
	
    /// <summary>
    /// パケットと状態の変換を行うクラス.
    /// </summary>
	public class Converter: IStatePacketConverter
	{
	    /// <summary>
	    /// コンバーター.
	    /// </summary>
		public Converter(){}
		/// <summary>
		/// 受信したパケットから移動オブジェクトの状態に変換を行う.
		/// </summary>
		/// <returns>移動オブジェクトの状態.</returns>
		/// <param name="packet">受信したパケット.</param>
		public IState ToState(Coop_Model_StatePacket packet){
			Coop_Model_MoveObjectWait			p = (Coop_Model_MoveObjectWait)packet;
			MoveObject				obj = (MoveObject)Singleton<StageManager>.I.GetStageObject(p.dest_object_id);
			MoveObject.MoveObjectStateWait 	s = new MoveObject.MoveObjectStateWait(obj);
			
			s.MoveDir = p.MoveDir;
			// The position recorded by the sender when the packet was built is handed to the
			// receiver's new wait state.
			s.CurrentPos = p.CurrentPos;
			
			return s;
		}
		/// <summary>
		/// 現在の移動オブジェクトから送信用パケット情報を得る.
		/// </summary>
		/// <returns>送信用のパケット情報.</returns>
		/// <param name="state">移動オブジェクトの状態.</param>
		public Coop_Model_StatePacket ToPacket(IState state){
			MoveObject.MoveObjectStateWait		s = (MoveObject.MoveObjectStateWait)state;
			Coop_Model_MoveObjectWait			p = new Coop_Model_MoveObjectWait();
			// The owner is converted to its stage object id so that ToState on the other side can
			// find the same object.
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			p.MoveDir = s.MoveDir;
			p.CurrentPos = s.CurrentPos;
			return p;
		}
	}
}
