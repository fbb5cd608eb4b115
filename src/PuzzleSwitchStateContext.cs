/// <summary>
/// 三色スイッチ (PuzzleSwitchBase) の状態管理.
/// </summary>
public class PuzzleSwitchStateContext : StateContext<PuzzleSwitchBase>
{
}
