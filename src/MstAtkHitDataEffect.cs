/// <summary>
/// 攻撃ヒットデータの効果 (AttackTable.HitData.effect, numbered as Refer.Status) that the enchant
/// gimmicks read.
/// </summary>
public enum MstAtkHitDataEffect
{
	ENCHANT_SPEED_UP = (int)Refer.Status.SpeedUp,				//!< 移動速度上昇
	ENCHANT_ELEM = (int)Refer.Status.ElementUp,					//!< 属性付与
	ENCHANT_SPEED_DOWN = (int)Refer.Status.DebuffSpeedDown,		//!< 移動速度低下
}
