/// <summary>
/// 監視カメラの停止状態. The packet carries only the object's id.
/// </summary>
[StatePacketAttribute(typeof(MonitoringCameraObjectBase.McoStateStop), typeof(Coop_Model_MonitoringCameraObjectStop.Converter))]
public class Coop_Model_MonitoringCameraObjectStop : Coop_Model_StatePacket
{
	public Coop_Model_MonitoringCameraObjectStop()
	{
		packet_type = PACKET_TYPE.MONITORING_CAMERA_OBJECT_STOP;
	}

	public class Converter : IStatePacketConverter
	{
		public Converter(){}

		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The id is looked up on the receiver; an object of another type throws on this cast.
			MonitoringCameraObjectBase obj = (MonitoringCameraObjectBase)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new MonitoringCameraObjectBase.McoStateStop(obj);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MonitoringCameraObjectBase.McoStateStop s = (MonitoringCameraObjectBase.McoStateStop)state;
			Coop_Model_MonitoringCameraObjectStop p = new Coop_Model_MonitoringCameraObjectStop();
			// The owner is sent as its stage object id.
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return p;
		}
	}
}
