public partial class EffectManager
{
	/// <summary>
	/// エフェクトではない攻撃の効果 (AttackTable.HitData.effect の値)
	/// </summary>
	public enum AttackStatus
	{
		Stock = 63,		//!< 分散攻撃 (当たった数で割る、AttackCollision.SetDivergenceNumber)
	}
}
