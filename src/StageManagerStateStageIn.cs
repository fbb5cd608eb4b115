/// <summary>
/// ステージ状態
/// </summary>
public class StageManagerStateStageIn : StageManagerStateBase
{
	public StageManagerStateStageIn(StageManager sm) : base(sm)
	{
	}
}
