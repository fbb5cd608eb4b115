/// <summary>
/// 花のベルが鳴る. The packet carries only the object's id.
/// </summary>
[StatePacketAttribute(typeof(FlowerBell.FlowerBellRingingState), typeof(Coop_Model_FlowerBellRinging.Converter))]
public class Coop_Model_FlowerBellRinging : Coop_Model_StatePacket
{
	public Coop_Model_FlowerBellRinging()
	{
		packet_type = PACKET_TYPE.FLOWER_BELL_RINGING;
	}

	public class Converter : IStatePacketConverter
	{
		public Converter(){}

		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The id is looked up on the receiver; an object that is not a FlowerBell throws on
			// this cast.
			FlowerBell obj = (FlowerBell)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new FlowerBell.FlowerBellRingingState(obj);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			FlowerBell.FlowerBellRingingState s = (FlowerBell.FlowerBellRingingState)state;
			Coop_Model_FlowerBellRinging p = new Coop_Model_FlowerBellRinging();
			// The owner is sent as its stage object id.
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return p;
		}
	}
}
