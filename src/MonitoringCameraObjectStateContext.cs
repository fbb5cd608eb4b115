/// <summary>
/// 監視カメラ (MonitoringCameraObjectBase) の状態管理.
/// </summary>
public class MonitoringCameraObjectStateContext : StateContext<MonitoringCameraObjectBase>
{
}
