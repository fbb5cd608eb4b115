/// <summary>
/// キャラクターのモーション番号 (Character.PlayMotionDirect). The town carpenter plays these after
/// the monster motions (MonsterData.MotionType).
/// </summary>
public class PlayerMotion
{
	public enum ID
	{
		POSE_01 = 13,		//!< 跳び上がるポーズ
		TOWN_ACTION = 14,	//!< 街での作業 (大工の建築)
	}
}
