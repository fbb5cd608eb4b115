/*
 * Runs a player's conditional SP regeneration, checked each frame once Setup has given the owner
 * and description. Update does nothing while a StageManager exists outside its playing state. The
 * effect follows the condition, created when it becomes met and destroyed when it stops or the
 * component goes. SP is given each time the timer reaches the interval.
 */
using UnityEngine;

/// <summary>
/// 条件付きリジェネ (パッシブスキル): while the player's HP meets the condition, it regains SP every
/// interval seconds (value, or value percent of its max SP for a rate) and shows the effect.
/// </summary>
public class PassiveSkillConditionRegen : MonoBehaviour
{
	/// <summary>条件 (パッシブスキルのサブカテゴリ)</summary>
	public enum ConditionType
	{
		HpOver = 0,		//!< HPの割合が conditionRate 以上
		HpUnder = 1,	//!< HPの割合が conditionRate 以下
	}

	/// <summary>スキルの内容</summary>
	public class Description
	{
		public ConditionType conditionkType;
		public float conditionRate;						//!< HPの割合 (0..1)
		public Refer.ValueType valueType;				//!< 値の種類 (固定値か率)
		public int value;								//!< 回復するSP
		public float interval = 5.0f;					//!< 回復の間隔 (秒)
		public EffectManager.Effect effect = EffectManager.Effect.SpRegen;
	}

	public EffectController effectController;			//!< 条件を満たしている間のエフェクト
	public bool isEffectEnabled;						//!< エフェクトを出しているか

	private Player owner;
	private Description description;
	private float timer;

	/// <summary>
	/// Until this is called, owner and description are null and Update returns at once.
	/// </summary>
	public void Setup(Player owner, Description description)
	{
		this.owner = owner;
		this.description = description;
		timer = 0.0f;
	}

	private bool IsConditionMet()
	{
		float hpRate = owner.HpRate;
		switch (description.conditionkType)
		{
		// An HP rate exactly equal to conditionRate meets either kind of condition.
		case ConditionType.HpOver:	return hpRate >= description.conditionRate;
		case ConditionType.HpUnder:	return hpRate <= description.conditionRate;
		default:					return false;
		}
	}

	private void Update()
	{
		if (owner == null || description == null || owner.IsDead())
		{
			return;
		}
		// Outside play the timer and the effect are left as they are, neither advanced nor reset.
		if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			return;
		}
		bool isMet = IsConditionMet();
		SetEffectEnabled(isMet);
		if (!isMet)
		{
			// Losing the condition restarts the interval, so the condition must hold a full
			// interval to give SP.
			timer = 0.0f;
			return;
		}
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		if (timer < description.interval)
		{
			return;
		}
		// The timer goes back to zero rather than dropping by the interval, so time past the
		// interval is lost.
		timer = 0.0f;
		int spHeal = description.value;
		if (description.valueType == Refer.ValueType.Rate)
		{
			// As a rate, value is a percent of max SP: max SP 250 and value 8 give 250 × 8 × 0.01
			// = 20 SP.
			spHeal = Util.Ftoi((int)owner.MaxSp * description.value * 0.01f);
		}
		owner.SpHeal(new SpHealData(spHeal, true, Refer.AttackTarget.Myself, owner));
	}

	private void SetEffectEnabled(bool isEnabled)
	{
		// Acting only on a change creates one effect each time the condition turns on.
		if (isEffectEnabled == isEnabled)
		{
			return;
		}
		isEffectEnabled = isEnabled;
		if (isEnabled)
		{
			effectController = Singleton<EffectManager>.I.Create(description.effect, owner.myTransform);
			if (effectController != null)
			{
				effectController.Parent = owner.myTransform;
				effectController.LocalPosition = Vector3.zero;
				effectController.isDependRotation = false;
			}
			CharacterEffect.SyncRegenEffect(owner);
		}
		else if (effectController != null)
		{
			Singleton<EffectManager>.I.Destroy(effectController);
			effectController = null;
		}
	}

	private void OnDestroy()
	{
		// An effect still showing is destroyed if EffectManager is still there.
		if (effectController != null && Singleton<EffectManager>.IsValid())
		{
			Singleton<EffectManager>.I.Destroy(effectController);
		}
	}
}
