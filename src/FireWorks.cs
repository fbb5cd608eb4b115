/*
 * Plays a fireworks effect once at Start, attached to this object's transform at zero local offset
 * and unit scale. SetEffectId keeps any id already above zero.
 */
using UnityEngine;

public class FireWorks : PlacementObject
{
	int effectId = -1;

	protected override void Start()
	{
		base.Start();

		SetEffectId();
		PlayEffect();
	}
	

	private void SetEffectId() {
		if(effectId > 0) {
			return;
		}
		effectId = (int)KEffekseerID.SAMPLE_FIREWORKS;
	}

	private void PlayEffect() {
		if(effectId < 0) {
			Debug.LogError("FireWorksのエフェクトIDが設定されていません.");
			return;
		}
		EffectController ec = Singleton<EffectManager>.I.Create(effectId, transform);
		if(ec != null) {
			ec.Parent = transform;
			ec.LocalPosition = Vector3.zero;
			ec.LocalScale = Vector3.one;
		}
	}
}
