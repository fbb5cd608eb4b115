/// <summary>
/// 監視カメラの監視状態. The packet carries only the object's id.
/// </summary>
[StatePacketAttribute(typeof(MonitoringCameraObjectBase.McoStateMonitoring), typeof(Coop_Model_MonitoringCameraObjectMonitoring.Converter))]
public class Coop_Model_MonitoringCameraObjectMonitoring : Coop_Model_StatePacket
{
	public Coop_Model_MonitoringCameraObjectMonitoring()
	{
		packet_type = PACKET_TYPE.MONITORING_CAMERA_OBJECT_MONITORING;
	}

	public class Converter : IStatePacketConverter
	{
		public Converter(){}

		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The id is looked up on the receiver; an object that is not a
			// MonitoringCameraObjectBase throws on this cast.
			MonitoringCameraObjectBase obj = (MonitoringCameraObjectBase)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new MonitoringCameraObjectBase.McoStateMonitoring(obj);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MonitoringCameraObjectBase.McoStateMonitoring s = (MonitoringCameraObjectBase.McoStateMonitoring)state;
			Coop_Model_MonitoringCameraObjectMonitoring p = new Coop_Model_MonitoringCameraObjectMonitoring();
			// The owner is sent as its stage object id; ToState turns it back into an object.
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return p;
		}
	}
}
