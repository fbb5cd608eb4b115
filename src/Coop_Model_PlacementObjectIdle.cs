/*
 * Turns a placement object's idle state into a packet that carries only the stage object id, and
 * back. ToPacket resolves the state's owner to an id. ToState resolves the id to a PlacementObject
 * and wraps it in a new idle state, with no other data.
 */
using UnityEngine;

/// <summary>
/// プレイスメントオブジェクトを表現するクラス
/// </summary>
/// \ref Coop_Model_PlacementObjectCrush.cs
[StatePacketAttribute(typeof(PlacementObject.PlacementObjectStateIdle), typeof(Coop_Model_PlacementObjectIdle.Converter))]
public class Coop_Model_PlacementObjectIdle : Coop_Model_StatePacket
{
	/// <summary>
	/// プレイスメントオブジェクトの初期設定
	/// </summary>
	/// <remarks>
	/// プレイスメントオブジェクトを表現するための設定追加はここ 
	/// </remarks>
	public Coop_Model_PlacementObjectIdle()
	{
		// Every instance is tagged PLACEMENTOBJECT_IDLE, including the one ToPacket builds.
		packet_type = PACKET_TYPE.PLACEMENTOBJECT_IDLE;
	}
	
	//Converter::Converter////////////////////////////////////////////////////////
	//通信パッケージデータを設定からデータ変換を行うクラス
	//////////////////////////////////////////////////////////////////////////////
	public class Converter: IStatePacketConverter
	{
		public Converter(){}
		//ToState/////////////////////////////////////////////////////////////////
		//アイドリング状態のステート情報をパケット情報から設定をして返す
		//※ パケット　プレイスメントオブジェクトID
		//############################################################################
		public IState ToState(Coop_Model_StatePacket packet){
			// The cast throws InvalidCastException if the id points to a stage object of another
			// type.
			PlacementObject			obj = (PlacementObject)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			PlacementObject.PlacementObjectStateIdle	s = new PlacementObject.PlacementObjectStateIdle(obj);
			return s;
		}
		
		//ToPacket////////////////////////////////////////////////////////////////
		//設定されているデータをパケットで使用する情報へ変換する
		//############################################################################
		public Coop_Model_StatePacket ToPacket(IState state){
			PlacementObject.PlacementObjectStateIdle		s = (PlacementObject.PlacementObjectStateIdle)state;
			Coop_Model_PlacementObjectIdle		p = new Coop_Model_PlacementObjectIdle();
			// The owner's id is the whole payload of this packet.
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return p;
		}

	}
}
