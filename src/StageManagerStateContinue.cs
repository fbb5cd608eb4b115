/// <summary>
/// ステージ状態
/// </summary>
public class StageManagerStateContinue : StageManagerStateBase
{
	public StageManagerStateContinue(StageManager sm) : base(sm)
	{
	}
}
