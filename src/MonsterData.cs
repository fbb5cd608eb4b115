/// <summary>
/// モンスターのデータ定義.
/// </summary>
public static class MonsterData
{
	/// <summary>
	/// Motion numbers of a monster: its clips are "anm_" + (modelId * 1000 + number), 8 digits, e.g.
	/// model 10019 idle = anm_10019000; start, loop and end parts add "_s", "_l", "_e". Number 5 is
	/// each monster's own (mimicry, warp, down), which its class names itself.
	/// </summary>
	public static class MotionType
	{
		public const int Idle		= 0;
		public const int Walk		= 1;
		public const int Damage		= 2;
		public const int Stun		= 3;	//!< 気絶・状態異常
		public const int Run		= 4;
		public const int Die		= 6;
		public const int DieLoop	= GS_ConstValue.MOTION_TYPE_DIE_LOOP1;
		public const int Down		= 8;
		public const int StandUp	= 9;
		public const int Angry		= 10;
		public const int Guard		= 11;
		public const int StepIn		= 12;
	}
}
