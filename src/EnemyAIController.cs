/// <summary>
/// 敵のAI: 視界に入った相手を敵対リストへ入れ (AIControllerBase)、最もヘイトの高い相手を狙い、
/// 待機中は AI (AIRuntimeController) が次の行動を決める. A hit makes the attacker hated.
/// </summary>
public class EnemyAIController : AIControllerBase
{
	/// <summary>Seconds of fresh hate one hit adds.</summary>
	private const float HitVolatilization = 10f;

	public override bool Thinking()
	{
		if (!base.Thinking()) {
			return false;
		}

		// Copies of a coop original follow the target it sends.
		if (owner.IsOriginal || owner.IsStandalone) {
			UpdateTarget();
		}
		return true;
	}

	/// <summary>
	/// Aims at the hated object with a forced-target status first, otherwise at the one with the
	/// highest hate; without any, the target is lost.
	/// </summary>
	private void UpdateTarget()
	{
		StageObject best = null;
		bool bestForced = false;
		float bestScore = 0f;
		foreach (Character.HateWrapper hate in owner.HateMap) {
			StageObject key = hate.Key;
			if (key == null || key.IsDead() || !key.gameObject.activeInHierarchy || !key.IsTargetable) {
				continue;
			}
			bool forced = key.IsHighHateTarget();
			float score = hate.Value.Total;
			if (best == null || (forced && !bestForced) || (forced == bestForced && score > bestScore)) {
				best = key;
				bestForced = forced;
				bestScore = score;
			}
		}

		if (best != null) {
			if (best != owner.TargetObject) {
				owner.SetTargetObject(best);
			}
		} else if (owner.TargetObject != null) {
			owner.LostTarget();
		}
	}

	/// <summary>被ダメージ: the attacker is hated by the damage, scaled by its hate rates.</summary>
	public override void OnDamage(DamageData damage)
	{
		base.OnDamage(damage);

		StageObject attacker = damage.Attacker;
		if (attacker == null || attacker == owner) {
			return;
		}
		if (!owner.IsMatchedRerationShip(attacker, Relationship.Type.Enemy)) {
			return;
		}

		float amount = damage.DamageValue;
		Character chara = attacker as Character;
		if (chara != null) {
			amount = amount * chara.AddHateRatio + chara.AddHatePlus;
		}
		owner.AddHate(attacker, HitVolatilization, amount);
	}
}
