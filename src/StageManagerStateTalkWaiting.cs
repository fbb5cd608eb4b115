/// <summary>
/// ステージ状態
/// </summary>
public class StageManagerStateTalkWaiting : StageManagerStateBase
{
	public StageManagerStateTalkWaiting(StageManager sm) : base(sm)
	{
	}
}
