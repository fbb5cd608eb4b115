/*
 * Turns a puzzle switch's gamma state into a packet holding only the stage object id, and back.
 */
using UnityEngine;

/// <summary>
/// The attribute names Coop_Model_SwitchBaseInvalidate.Converter, not the Converter declared below.
/// </summary>
[StatePacketAttribute(typeof(PuzzleSwitchBase.PuzzleSwitchBaseStateGamma), typeof(Coop_Model_SwitchBaseInvalidate.Converter))]
public class Coop_Model_PuzzleSwitchBaseGamma : Coop_Model_StatePacket {
	public Coop_Model_PuzzleSwitchBaseGamma()
	{
		packet_type = PACKET_TYPE.SWITCHBASE_GAMMA;
	}
	
	public class Converter: IStatePacketConverter {
		
		public Converter(){}
		
		public IState ToState(Coop_Model_StatePacket packet){
			// The cast throws InvalidCastException if the id names a stage object that is not a
			// PuzzleSwitchBase.
			PuzzleSwitchBase					obj = (PuzzleSwitchBase) Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			PuzzleSwitchBase.PuzzleSwitchBaseStateGamma	s = new PuzzleSwitchBase.PuzzleSwitchBaseStateGamma(obj);
			return s;
		}
		
		public Coop_Model_StatePacket ToPacket(IState state){
			PuzzleSwitchBase.PuzzleSwitchBaseStateGamma		s = (PuzzleSwitchBase.PuzzleSwitchBaseStateGamma)state;
			Coop_Model_PuzzleSwitchBaseGamma		p = new Coop_Model_PuzzleSwitchBaseGamma();
			// No switch data travels; the owner's id is the payload.
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return p;
		}
	}
}
