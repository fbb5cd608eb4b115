/// <summary>
/// ステージ状態
/// </summary>
public class StageManagerStateSetting : StageManagerStateBase
{
	public StageManagerStateSetting(StageManager sm) : base(sm)
	{
	}
}
