using UnityEngine;

/// <summary>
/// 状態異常・バフの基底クラス.
/// One component per status on the owner's object; the owner keeps it in its status list under
/// statusId. The timer runs down while the stage is playing and the status ends when it reaches
/// zero.
/// </summary>
public class CharacterStatus : MonoBehaviour
{
	private const float defaultEffectTime = 10.0f;	//!< 時間の指定がない場合の効果時間

	public Character owner;						//!< かかっているキャラクター
	public AttackTable.HitData hit;				//!< 状態をかけたヒット (無い場合は null)
	public Refer.Status statusId;				//!< 状態の種類
	public EffectController effect;				//!< 表示中のエフェクト

	protected float timer;						//!< 残り時間
	private int effectId = -1;					//!< 表示するエフェクトのID
	private bool isGroundEffect;				//!< エフェクトを足元に出しているか
	private bool isEnded;

	public virtual void Setup(Character owner, AttackTable.HitData hit)
	{
		Setup(owner, hit, -1);
	}

	/// <summary>
	/// 準備. The timer restarts from GetEffectTime and the effect with effectId (when positive) is
	/// shown.
	/// </summary>
	public virtual void Setup(Character owner, AttackTable.HitData hit, int effectId)
	{
		this.owner = owner;
		this.hit = hit;
		this.effectId = effectId;
		isEnded = false;
		timer = GetEffectTime();
		if (effectId > 0)
		{
			PlayEffect(effectId);
		}
	}

	/// <summary>効果の率 (0.01 で 1%)</summary>
	public virtual float GetRate()
	{
		return (hit != null) ? hit.Num0 * 0.01f : 0.0f;
	}

	/// <summary>悪い状態か</summary>
	public virtual bool IsBad()
	{
		return true;
	}

	protected virtual void Start()
	{
	}

	/// <summary>
	/// 更新. Nothing advances while a stage is not playing.
	/// </summary>
	protected virtual void Update()
	{
		if (owner == null)
		{
			return;
		}
		if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			return;
		}
		OnAlwaysEffect();
		UpdateTimer();
	}

	/// <summary>毎フレームの効果</summary>
	protected virtual void OnAlwaysEffect()
	{
	}

	/// <summary>
	/// 時間経過. The status ends when the timer runs out.
	/// </summary>
	protected virtual void UpdateTimer()
	{
		timer -= Singleton<TimeManager>.I.DeltaTime3D;
		if (timer <= 0.0f)
		{
			End();
		}
	}

	/// <summary>
	/// 効果時間. Hit data names it in Num1 (blend data) or statVal2 (weapon or master data);
	/// otherwise GetDefaultTime is used.
	/// </summary>
	protected virtual float GetEffectTime()
	{
		return GetEffectTime(true);
	}

	/// <summary>
	/// 効果時間. With isUseHitTime false the hit's time is not read and the default time is used.
	/// </summary>
	protected float GetEffectTime(bool isUseHitTime)
	{
		if (isUseHitTime && hit != null)
		{
			if (hit.Num1 > 0.0f)
			{
				return hit.Num1;
			}
			if (hit.statVal2 > 0)
			{
				return hit.statVal2;
			}
		}
		return GetDefaultTime();
	}

	/// <summary>時間の指定が無い場合の効果時間</summary>
	protected virtual float GetDefaultTime()
	{
		return defaultEffectTime;
	}

	/// <summary>
	/// 状態を受けている (ダメージや回復を受けられる) 状態か. A dead or invincible owner takes no slip damage.
	/// </summary>
	protected virtual bool IsDamagedState()
	{
		if (owner == null || owner.IsDead())
		{
			return false;
		}
		return !owner.IsNoDamage && owner.GetStatus(Refer.Status.Invincible) == null;
	}

	/// <summary>
	/// 頭上にエフェクト再生. The same effect already shown is kept.
	/// </summary>
	protected virtual void PlayEffect(int id)
	{
		PlayEffectAt(id, owner.statusTransform, false);
	}

	/// <summary>
	/// 足元にエフェクト再生.
	/// </summary>
	protected void PlayEffectGround(int id)
	{
		PlayEffectAt(id, owner.transform, true);
	}

	private void PlayEffectAt(int id, Transform parent, bool isGround)
	{
		if (effect != null && !effect.IsDestroyed)
		{
			if (effect.Id == id)
			{
				return;
			}
			DestoryEffect();
		}
		if (parent == null)
		{
			parent = owner.transform;
		}
		isGroundEffect = isGround;
		effect = Singleton<EffectManager>.I.Create(id, parent);
		if (effect != null)
		{
			effect.Parent = parent;
			effect.LocalPosition = Vector3.zero;
			effect.LocalScale = Vector3.one;
			effect.isDependRotation = false;
		}
	}

	/// <summary>エフェクトを消す</summary>
	protected void DestoryEffect()
	{
		if (effect != null && Singleton<EffectManager>.IsValid())
		{
			Singleton<EffectManager>.I.Destroy(effect);
		}
		effect = null;
	}

	/// <summary>
	/// キャラチェンジで再登場した時. The effect is shown again on the reappeared model.
	/// </summary>
	public virtual void OnCompleteCharaChangeApper()
	{
		ReplayEffect();
	}

	/// <summary>
	/// ワープエフェクトで移動した時.
	/// </summary>
	public virtual void OnCompleteWarpEffect()
	{
		ReplayEffect();
	}

	private void ReplayEffect()
	{
		if (effectId <= 0 || owner == null)
		{
			return;
		}
		DestoryEffect();
		if (isGroundEffect)
		{
			PlayEffectGround(effectId);
		}
		else
		{
			PlayEffect(effectId);
		}
	}

	/// <summary>
	/// 終了. The status leaves the owner's list and its component is destroyed.
	/// </summary>
	public virtual void End()
	{
		if (isEnded)
		{
			return;
		}
		isEnded = true;
		if (owner != null)
		{
			owner.RemoveStatus(this);
		}
		Destroy(this);
	}

	protected virtual void OnDestroy()
	{
		DestoryEffect();
		if (owner != null)
		{
			owner.RemoveStatus(this);
		}
	}
}
