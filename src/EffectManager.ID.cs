public partial class EffectManager
{
	/// <summary>
	/// 街のエフェクトID (Create(int id, ...)), next to Effect.CompleteBuilding and SetBuilding.
	/// </summary>
	public static class ID
	{
		public const int EFFECT_EFFORT_LOVE_INCREASE_MANIFEST_GREET = 67;	//!< 挨拶で好感度が上がった
	}
}
