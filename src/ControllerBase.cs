using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラクターを動かすコントローラの基底 (ユーザー操作、AI).
/// The owner calls Thinking every frame while a stage or town runs.
/// </summary>
public class ControllerBase : MonoBehaviour
{
	public Character owner;										//!< 動かすキャラクター
	protected List<Character> insideCharacters = new List<Character>();	//!< 視野範囲内のキャラクター
	private Character leaderCharacter;							//!< ついていくキャラクター

	protected virtual void Awake()
	{
		AttachOwner();
	}

	protected virtual void OnEnable()
	{
	}

	/// <summary>
	/// 同じオブジェクトのキャラクターを動かす対象にする (the character's controller is then this one)
	/// </summary>
	public void AttachOwner()
	{
		owner = GetComponent<Character>();
		if (owner != null)
		{
			owner.controller = this;
		}
	}

	/// <summary>
	/// 思考. Updates the sensor and the hate map.
	/// </summary>
	public virtual bool Thinking()
	{
		if (owner == null || owner.IsDead())
		{
			return false;
		}
		UpdateSensorInside();
		UpdateHate();
		return true;
	}

	/// <summary>視野範囲内のキャラクターの更新</summary>
	protected virtual void UpdateSensorInside()
	{
	}

	/// <summary>ヘイトの更新 (時間による減衰)</summary>
	protected virtual void UpdateHate()
	{
		owner.UpdateHate();
	}

	/// <summary>ユーザー操作か</summary>
	public virtual bool IsUser()
	{
		return false;
	}

	/// <summary>キャラクターが待機状態になった</summary>
	public virtual void OnIdle()
	{
	}

	/// <summary>キャラクターが死んだ</summary>
	public virtual void Death()
	{
	}

	/// <summary>キャラクターがダメージを受けた</summary>
	public virtual void OnDamage(DamageData damage)
	{
	}

	/// <summary>アクションが終わった</summary>
	public virtual void OnActionEnd(ActionSkillTable.Data skill)
	{
	}

	/// <summary>状態異常で強制的に待機状態にされた</summary>
	public virtual void OnForceCharacterToIdle()
	{
	}

	/// <summary>
	/// アクションの連続が最後まで終わった. The owner goes back to idle.
	/// </summary>
	public virtual void OverStateActionArray(int skillId, float actionTimer)
	{
		owner.IdleFromAction(skillId, actionTimer);
	}

	/// <summary>
	/// アクション中のローリング入力の処理. True when the action was replaced by a roll.
	/// </summary>
	public virtual bool UpdateRolling()
	{
		return false;
	}

	public virtual void SetLeaderCharacter(Character leader)
	{
		leaderCharacter = leader;
	}

	public virtual Character GetLeaderCharacter()
	{
		return leaderCharacter;
	}
}
