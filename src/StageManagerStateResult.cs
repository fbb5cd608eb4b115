/// <summary>
/// ステージ状態
/// </summary>
public class StageManagerStateResult : StageManagerStateBase
{
	public StageManagerStateResult(StageManager sm) : base(sm)
	{
	}
}
