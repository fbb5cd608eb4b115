/// <summary>
/// 花のベル (FlowerBell) の状態管理.
/// </summary>
public class FlowerBellStateContext : StateContext<FlowerBell>
{
}
