/// <summary>
/// 花のベル (FlowerBell) の状態管理: synced changes go to the other coop players.
/// </summary>
public class FlowerBellStateContext : PlacementObjectStateContext<FlowerBell>
{
}
