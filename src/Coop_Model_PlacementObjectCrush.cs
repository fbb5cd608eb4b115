/*
 * Turns a placement object's crush state into a packet that holds only the stage object id, and
 * back. The receiving side creates a new PlacementObjectStateCrush on the object found by that id.
 */
using UnityEngine;

/// <summary>
/// プレイスメントオブジェクトの崩壊処理.
/// </summary>
[StatePacketAttribute(typeof(PlacementObject.PlacementObjectStateCrush), typeof(Coop_Model_PlacementObjectCrush.Converter))]
public class Coop_Model_PlacementObjectCrush : Coop_Model_StatePacket
{
	/// <summary>
	/// プレイスメントオブジェクトの崩壊処理.
	/// </summary>
	public Coop_Model_PlacementObjectCrush()
	{
		packet_type = PACKET_TYPE.PLACEMENTOBJECT_CRUSH;
	}
	
	/// <summary>
	/// コンバーター処理
	/// </summary>
	public class Converter: IStatePacketConverter
	{
		/// <summary>
		/// コンバーター処理
		/// </summary>
		public Converter(){}
		
		/// <summary>
		/// パケット情報をプレイスメントオブジェクトの崩壊処理に変換.
		/// </summary>
		/// <returns>プレイスメントオブジェクトの崩壊処理.</returns>
		/// <param name="packet">パケット情報.</param>
		public IState ToState(Coop_Model_StatePacket packet){
			// The object is fetched as a StageObject first and then cast. The cast throws
			// InvalidCastException if it is not a PlacementObject.
			StageObject tmpObj = Singleton<StageManager>.I.GetStageObject(packet.dest_object_id); 
			PlacementObject							obj = (PlacementObject) tmpObj;
			PlacementObject.PlacementObjectStateCrush			s = new PlacementObject.PlacementObjectStateCrush(obj);
			return s;
		}
		/// <summary>
		/// プレイスメントオブジェクトの崩壊処理をパケット情報に変換.
		/// </summary>
		/// <returns>プレイスメントオブジェクトの崩壊処理.</returns>
		/// <param name="state">プレイスメントオブジェクトの状態.</param>
		public Coop_Model_StatePacket ToPacket(IState state){
			PlacementObject.PlacementObjectStateCrush		s = (PlacementObject.PlacementObjectStateCrush)state;
			Coop_Model_PlacementObjectCrush		p = new Coop_Model_PlacementObjectCrush();
			// No crush parameters are sent; only the owner's id is written.
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return p;
		}
	}
}
