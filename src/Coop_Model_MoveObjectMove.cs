/*
 * Sends a moving object's move state as its stage object id plus one direction vector. ToPacket
 * reads MoveDir and the owner's id from the state. ToState finds the MoveObject by id, builds a
 * new move state and gives it the received direction.
 */
using UnityEngine;

/// <summary>
/// 移動オブジェクトの通信モデル動作Class.
/// </summary>
[StatePacketAttribute(typeof(MoveObject.MoveObjectStateMove), typeof(Coop_Model_MoveObjectMove.Converter))]
public class Coop_Model_MoveObjectMove : Coop_Model_StatePacket
{
	/// <summary>
	/// Backing field for MoveDir. It is private, so the converter reaches it only through the
	/// property.
	/// </summary>
	private Vector3 mvd;
	
    /// <summary>
    /// 移動オブジェクトの移動パケット.
    /// </summary>
	public Coop_Model_MoveObjectMove()
	{
		packet_type = PACKET_TYPE.MOVEOBJECT_MOVE;
	}


	/// <summary>
    /// 移動方向の取得と設定を行う.
    /// </summary>
    /// <returns> 移動方向ベクトル.</returns>
    public Vector3 MoveDir
	{
		get	{ return mvd; }
		set	{ mvd = value; }
	}
	
    /// <summary>
    /// 変換の処理.
    /// </summary>
	public class Converter: IStatePacketConverter
	{
	    /// <summary>
	    /// コンバーター.
	    /// </summary>
		public Converter(){}
	    /// <summary>
	    /// パケット情報から移動オブジェクトの状態へ変換.
	    /// </summary>
	    /// <returns>移動オブジェクトの状態情報.</returns>
	    /// <param name="packet">パケット情報.</param>
		public IState ToState(Coop_Model_StatePacket packet){
			Coop_Model_MoveObjectMove			p = (Coop_Model_MoveObjectMove)packet;
			MoveObject				obj = (MoveObject)Singleton<StageManager>.I.GetStageObject(p.dest_object_id);
			MoveObject.MoveObjectStateMove 	s = new MoveObject.MoveObjectStateMove(obj);
			
			// Only the direction is restored. Every other part of the new move state keeps
			// whatever its constructor set.
			s.MoveDir = p.MoveDir;
			
			return s;
		}

	    /// <summary>
	    /// 移動オブジェクトの状態情報からパケット情報へ変換.
	    /// </summary>
	    /// <returns>パケット情報.</returns>
	    /// <param name="state">移動オブジェクトの状態情報.</param>
		public Coop_Model_StatePacket ToPacket(IState state){
			MoveObject.MoveObjectStateMove		s = (MoveObject.MoveObjectStateMove)state;
			Coop_Model_MoveObjectMove			p = new Coop_Model_MoveObjectMove();
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			p.MoveDir = s.MoveDir;
			return p;
		}
	}
}
