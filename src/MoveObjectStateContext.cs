/// <summary>
/// 押して動かすブロック (MoveObject) の状態管理.
/// </summary>
public class MoveObjectStateContext : StateContext<MoveObject>
{
}
