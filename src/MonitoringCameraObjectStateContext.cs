/// <summary>
/// 監視カメラ (MonitoringCameraObjectBase) の状態管理: synced changes go to the other coop players.
/// </summary>
public class MonitoringCameraObjectStateContext : PlacementObjectStateContext<MonitoringCameraObjectBase>
{
}
