/// <summary>
/// 三色スイッチ (PuzzleSwitchBase) の状態管理: synced changes go to the other coop players.
/// </summary>
public class PuzzleSwitchStateContext : PlacementObjectStateContext<PuzzleSwitchBase>
{
}
