/*
 * Extends the player with its own state IDs, private holders for passive skill and status ailment
 * conditions, and checks that block pushing or rotating during cannon warp states. It also holds
 * the attraction logic. Attracted only stores a flag, radius and speed. UpdateAttracted, while
 * that flag is set, pulls opposing characters horizontally toward this player each time it is
 * called.
 */
using UnityEngine;

// プレイヤー
public partial class Player : Character {

	/// <summary>
	/// Values run Attack 28, AttackEnd 29, Skill 30 and Max 31. The carpenter states return Attack
	/// and AttackEnd as their IDs.
	/// </summary>
	public enum StateID {
		Attack = 28, // 攻撃
		AttackEnd, //攻撃終わり
		Skill, // アクティブスキル
		Max,
	}
#region パッシブスキル用
	// 指定hp以上だった場合に
	private class PassiveSkillCondition
	{
		public int invokeHp;
		public float invokeHpRate;
		public float boostRate;
	};
	// パッシブスキル（複数）
	private class PassiveSkillMultiCondition
	{
		public int   invokeHp;
		public float invokeHpRate;
		public float boostRate;
		public float atkBoostRate;
		public float defBoostRate;
		public float hitBoostRate;
		public float atkSpeedBoostRate;
		public float moveSpeedBoostRate;
		// 追加　SP上限（％）変化
		public float spBoostRate;
	};
	private class PassiveSkillMultiSpCondition
	{
		public int   invokeSp;
		public float invokeSpRate;
		public float attackBoostRate;
		public float actionBoostRate;
	}
	
	private class StatusAilmentCondition
	{
		public Refer.Status targetStatus;
		public int	atkUpValue;
		public int	defUpValue;
		public int	hitUpValue;
		public	float		atkUpRate;
		public 	float		defUpRate;
		public 	float		hitUpRate;
		/// <summary>
		/// ValueType chooses flat values or percentages. A stored percentage of 15 becomes a rate
		/// of 0.15. Any other ValueType leaves all six fields at zero.
		/// </summary>
		public StatusAilmentCondition(PassiveSkill ps)
		{
			targetStatus = 	(Refer.Status)ps.StatusAilmentUpTarget;
			switch(ps.ValueType)
			{
				case (int)eAilDropValueType.Value:
					atkUpValue	= ps.StatusAilmentUpAttack;
					defUpValue	= ps.StatusAilmentUpDef;
					hitUpValue	= ps.StatusAilmentUpHit;
					break;
				case (int)eAilDropValueType.Per:
					atkUpRate	= (float)ps.StatusAilmentUpAttack/100.0f;
					defUpRate	= (float)ps.StatusAilmentUpDef/100.0f;
					hitUpRate	= (float)ps.StatusAilmentUpHit/100.0f;
					break;
			}
		}
	};
	private class StatusAilmentConditionDown
	{
		public Refer.Status targetStatus;
		public int	atkDownValue;
		public int	defDownValue;
		public int	hitDownValue;
		public float		atkDownRate;
		public float 		defDownRate;
		public float 		hitDownRate;
		/// <summary>
		/// Uses the same value-or-percentage split as the up variant, but reads the down fields.
		/// </summary>
		public StatusAilmentConditionDown(PassiveSkill ps)
		{
			targetStatus = 	(Refer.Status)ps.StatusAilmentDownTarget;
			switch(ps.ValueType)
			{
				case (int)eAilDropValueType.Value:
					atkDownValue	= ps.StatusAilmentDownAttack;
					defDownValue	= ps.StatusAilmentDownDef;
					hitDownValue	= ps.StatusAilmentDownHit;
					break;
				case (int)eAilDropValueType.Per:
					atkDownRate	= (float)ps.StatusAilmentDownAttack/100.0f;
					defDownRate	= (float)ps.StatusAilmentDownDef/100.0f;
					hitDownRate	= (float)ps.StatusAilmentDownHit/100.0f;
					break;
			}
			
		}
	};
#endregion
	// 種族スキルのデータ
	public class RaceKillerSkillData {
		public int groupId;
	}

	// ツッコミ能力スキルのバージョン (要リテストなので、戻せる用に定義は残す。)
	private enum TapSkillVersion {
		eTapSkillVer_1 = 1, // 連打に対して、敵の動きが減速(一定時間固定)し

		eTapSkillVer_2 = 2, // 基本はこちらのバージョン
	}

	#region Override
	public override bool IsEnablePush()
	{
		// Having no state context or no current state counts as not pushable.
		if(StateContext == null || StateContext.CurrentState == null) {
			return false;
		}
		// Only the cannon warp standby and warp states block pushing; every other state allows it.
		switch((Character.StateID)StateContext.CurrentState.GetID()) {
			case Character.StateID.StandbyCannonWarp: // キャノンワープ 準備
			case Character.StateID.CannonWarp: // キャノンワープ
				return false;
		}
		return true;
	}

	#endregion

	protected override bool IsEnableRotate()
	{
		if(StateContext.CurrentState == null)
		{
			return false;
		}
		// Rotation is blocked only while preparing a cannon warp, not during the warp itself.
		switch((Character.StateID)StateContext.CurrentState.GetID()) {
			case Character.StateID.StandbyCannonWarp: // キャノンワープ準備中
				return false;
		}
		return true;
	}

	protected void Attracted(object[] args)
	{
		// Expects a bool, a float and a float in that order. The casts throw if the types differ
		// or the array is shorter.
		Attracted((bool)args[0], (float)args[1], (float)args[2]);
	}

	#region 吸い寄せ
	// 吸い寄せ状態を設定する
	protected void Attracted(bool isAttracted, float attractRadius = 0.0f, float attractSpeed = 5.0f)
	{
		this.isAttracted   = isAttracted;
		this.attractRadius = attractRadius;
		this.attractSpeed  = attractSpeed;
	}

	// 吸い寄せ状態を更新
	protected void UpdateAttracted()
	{
		if(!isAttracted) {
			return;
		}

		// Targets the opposing side: enemies when this player is on the user team, user players
		// otherwise.
		var targetCharacters = (TeamID == InGameManager.GetUserTeamId())? Singleton<CharacterManager>.I.GetEnemies(): Singleton<CharacterManager>.I.GetUserPlayers();
		if(targetCharacters == null) {
			return;
		}

		// 吸い寄せ半径が0以上なら
		if(0.0f < attractRadius) {
			targetCharacters = targetCharacters.FindAll(delegate (Character o) {
				return IsInsideRadius(o, attractRadius, 360.0f);
			});
		}

		foreach(var character in targetCharacters)
		{
			if(character == null) {
				continue;
			}

			// アクティブでないプレイヤーなら
			if(!character.gameObject.activeInHierarchy) {
				continue;
			}

			// 死んでいるプレイヤーなら
			if(character.IsDead()) {
				continue;
			}

			// キャラクターコントローラが稼働中でないなら
			if(!character.characterController.enabled) {
				continue;
			}

			// 吸い寄せ無効なら
			if(!character.IsAttractEnabled) {
				continue;
			}

			// ヒット状態でないなら
			if(!character.IsHitMode()) {
				continue;
			}

			// プレイヤーで押し出し無効状態なら
			if(character is Player && !character.IsEnablePush()) {
				continue;
			}

			var v = myTransform.position - character.myTransform.position;
			// Zeroing y keeps the pull horizontal, even between characters at different heights.
			v.y = 0.0f;
			// The velocity is capped at attractSpeed. With speed 5, a target 8 units away gets
			// magnitude 5, while one 3 units away gets 3, so the pull weakens as targets close in.
			var moveValue = (attractSpeed < v.magnitude)? v.normalized * attractSpeed: v;
			character.characterController.SimpleMove(moveValue);

		} // foreach
	}
	#endregion 吸い寄せ

	// モデルが出現した時
	public void OnAppear()
	{
		CharacterStatusOrchestraBuff.CheckBGM(this);
	}
}
