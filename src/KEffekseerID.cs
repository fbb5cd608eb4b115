/// <summary>
/// Effekseer エフェクトID that the gimmicks play by number (EffectManager.Create(int)).
/// </summary>
public enum KEffekseerID
{
	FLOOR_SPEED_UP = 1497,		//!< 属性ゾーン上で移動速度が速くなってる状態 (EffectManager.Effect.ElementFloorSpeedUp)
	FLOOR_SPEED_DOWN = 1498,	//!< 属性ゾーン上で移動速度が遅くなってる状態 (EffectManager.Effect.ElementFloorSpeedDown)
	TUBE_ENERMY = 1660,			//!< 敵の入った筒が割れる
	SAMPLE_FIREWORKS = 1700,	//!< 花火
}
