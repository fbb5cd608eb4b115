/// <summary>
/// ゲーム共通の定数.
/// </summary>
public static class GS_ConstValue
{
	/// <summary>死亡ループモーションの番号 (MonsterData.MotionType)</summary>
	public const int MOTION_TYPE_DIE_LOOP1 = 7;
}
