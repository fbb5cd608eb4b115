/// <summary>
/// ステージ状態の基底
/// </summary>
public class StageManagerStateBase : StateBase<StageManager>
{
	public StageManagerStateBase(StageManager sm) : base(sm)
	{
	}
}
