/// <summary>
/// ステージ状態
/// </summary>
public class StageManagerStatePlaying : StageManagerStateBase
{
	public StageManagerStatePlaying(StageManager sm) : base(sm)
	{
	}
}
