/// <summary>
/// ステージの敵の設定 (QuestGenerateModel.Stage.Enemy.stageParam)
/// </summary>
public class StageEnemyParamTable
{
	/// <summary>倒された時の扱い</summary>
	public enum StageParam
	{
		Normal = 0,		//!< 倒れて消える (演出あり)
		Disappear,		//!< 演出なしで消える
		Depop,			//!< 死体が残り、当たり判定が消える
	}
}
