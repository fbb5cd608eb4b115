/// <summary>
/// ボスの状態管理 (the room owner's original boss in coop).
/// </summary>
public class BossStateContext : StateContext<Monster>
{
}
