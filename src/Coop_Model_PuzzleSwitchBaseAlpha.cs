/*
 * Turns a puzzle switch's alpha state into a packet that carries only the stage object id, and
 * back. The attribute pairs PuzzleSwitchBaseStateAlpha with
 * Coop_Model_SwitchBaseInvalidate.Converter, not with the Converter nested in this class.
 */
using UnityEngine;

/// <summary>
/// パズルのスイッチアルファAのクラス
/// </summary>
[StatePacketAttribute(typeof(PuzzleSwitchBase.PuzzleSwitchBaseStateAlpha), typeof(Coop_Model_SwitchBaseInvalidate.Converter))]
public class Coop_Model_PuzzleSwitchBaseAlpha : Coop_Model_StatePacket
{
	/// <summary>
	/// パズルのスイッチアルファAのクラス
	/// </summary>
	public Coop_Model_PuzzleSwitchBaseAlpha()
	{
		packet_type = PACKET_TYPE.SWITCHBASE_ALPHA;
	}
	
	/// <summary>
	/// 通信モデルのコンバータークラス
	/// </summary>
	public class Converter: IStatePacketConverter
	{
		/// <summary>
		/// 通信モデルのコンバータークラス
		/// </summary>
		public Converter(){}
		
		/// <summary>
		/// 通信モデルから情報処理
		/// </summary>
		/// <returns>パズルのステータス</returns>
		/// <param name="packet">通信モデル</param>
		public IState ToState(Coop_Model_StatePacket packet){
			// The cast throws InvalidCastException if the id names a stage object that is not a
			// PuzzleSwitchBase.
			PuzzleSwitchBase					obj = (PuzzleSwitchBase) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			PuzzleSwitchBase.PuzzleSwitchBaseStateAlpha	s = new PuzzleSwitchBase.PuzzleSwitchBaseStateAlpha(obj);
			return s;
		}
		
		/// <summary>
		/// パズルのステータスの情報処理
		/// </summary>
		/// <returns>通信モデル</returns>
		/// <param name="state">パズルのステータス</param>
		public Coop_Model_StatePacket ToPacket(IState state){
			PuzzleSwitchBase.PuzzleSwitchBaseStateAlpha		s = (PuzzleSwitchBase.PuzzleSwitchBaseStateAlpha)state;
			Coop_Model_PuzzleSwitchBaseAlpha		p = new Coop_Model_PuzzleSwitchBaseAlpha();
			// No switch data is copied; the owner's id is the whole payload.
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return p;
		}
	}
}
