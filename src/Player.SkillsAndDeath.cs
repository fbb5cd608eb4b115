/*
 * Handles a player character's action skills, sensor range, healing and SP changes, death, and
 * conversion into an enemy-controlled "puppet" and back. PlaySkill spends SP, broadcasts the
 * change in co-op, works out a charge-shot boost and then calls Skill to enter a
 * PlayerStateAction. GetSensorRadius later reads the charge mode back from that state. SetupPuppet
 * and ClearPuppet are a pair: the first stores the previous controller and fills stageEnemyData,
 * and the second restores both; OnCompleteDead calls ClearPuppet before deciding which death path
 * takes over. MeteorStrike and DropBullet take untyped argument arrays and spawn bullets above the
 * target or ahead of the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Character
{
	public bool PlaySkill(int actionSkillId, CharacterStateAction.SKILL_TYPE skillType = CharacterStateAction.SKILL_TYPE.NONE)
	{
		// A skill already in progress blocks a new one, so SP is not spent twice.
		if (IsSkillPlaying)
		{
			return false;
		}
		// SP is subtracted here without checking it first; HasSkillSp uses the same
		// GetNeedSPforActionSkill cost, so both agree on the amount.
		int needSPforActionSkill = GetNeedSPforActionSkill(actionSkillId);
		Sp = (XorInt)((int)Sp - needSPforActionSkill);
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		Coop_Model_Sp coop_Model_Sp;
		if (isCoop)
		{
			// The packet carries the SP change as a negative delta rather than the new total.
			coop_Model_Sp = new Coop_Model_Sp(-needSPforActionSkill);
			coop_Model_Sp.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			// Only the original instance broadcasts, so copies of this player on other clients do
			// not send the change again.
			if (IsOriginal)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(coop_Model_Sp, false, null);
			}
		}
		float upRate = actionUpRateTmp;
		float chargeUpRate = 0f;
		if (EquipWeapon != null)
		{
			// Weapon type enum values are shifted down by one to index the per-weapon tables, so a
			// type with value 1 reads entry 0.
			int weaponTypeIndex = (int)(EquipWeapon.type - 1);
			// The charge-shot boost applies only when a charge mode is set (not -1) and the
			// configured lists are long enough. Otherwise chargeUpRate stays 0 and adds no charge bonus.
			if (Singleton<GlobalDataManager>.I.m_Player.info.chargeShotAtkBoost.Count > weaponTypeIndex && chargeMode != -1 && Singleton<GlobalDataManager>.I.m_Player.info.chargeShotAtkBoost[weaponTypeIndex].boost.Count > chargeMode)
			{
				chargeUpRate = Singleton<GlobalDataManager>.I.m_Player.info.chargeShotAtkBoost[weaponTypeIndex].boost[chargeMode];
			}
		}
		if (ActionSkillTable.Datas[actionSkillId].IsActionSkill())
		{
			// A chargeMode of -1 means no charge and gets the plain skill camera sound; 0 and 1
			// have their own sounds, and every higher mode shares the third.
			if (-1 == chargeMode)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.skill_cam, false, 0f);
			}
			else
			{
				switch (chargeMode)
				{
				case 0:
					Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo1, false, 0f);
					break;
				case 1:
					Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo2, false, 0f);
					break;
				default:
					Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo3, false, 0f);
					break;
				}
			}
			PlayEffect(EffectManager.Effect.SkillCam, base.name, Vector3.zero);
		}
		// The camera sound and effect above play only for entries whose IsActionSkill() is true,
		// but the state is entered for any skill.
		CharacterStateAction characterStateAction = Skill(actionSkillId, skillType, upRate, chargeUpRate);
		// IsSkillPlaying is set even when Skill returns null for an invalid ID; the return value
		// is the only sign that no state was entered.
		IsSkillPlaying = true;
		return null != characterStateAction;
	}

	/// <summary>
	/// Builds and enters a PlayerStateAction, copying the boost rates and the current chargeMode
	/// into it so later code such as GetSensorRadius can read them from the state.
	/// </summary>
	public CharacterStateAction Skill(int skillId, CharacterStateAction.SKILL_TYPE skillType, float upRate = 0f, float chargeUpRate = 0f, bool isNoDamage = false)
	{
		if (!IsValidSkill(skillId))
		{
			Debug.LogError("Not Found! Skill ID : " + skillId);
			return null;
		}
		PlayerStateAction playerStateAction = new PlayerStateAction(this);
		playerStateAction.Setup(skillId);
		playerStateAction.SkillType = skillType;
		playerStateAction.ActionUpRate = upRate;
		playerStateAction.ChargeActionUpRate = chargeUpRate;
		playerStateAction.IsNoDamage = isNoDamage;
		playerStateAction.ActionChargeMode = chargeMode;
		StateContext.SetState(playerStateAction, true);
		Refer.WeaponType type = EquipWeapon.type;
		// Rod and Bow keep their IsFirstAttack flag across a skill; every other weapon type clears
		// it here.
		if (type != Refer.WeaponType.Rod && type != Refer.WeaponType.Bow)
		{
			IsFirstAttack = false;
		}
		return playerStateAction;
	}

	/// <summary>
	/// The base-class entry point uses no skill type, zero boost rates and normal damage.
	/// </summary>
	public override CharacterStateAction Skill(int skillId)
	{
		return Skill(skillId, CharacterStateAction.SKILL_TYPE.NONE);
	}

	/// <summary>
	/// Radius is the sensor base for the equipped weapon, run through GetSensorRadiusSkilled and
	/// then multiplied by a charge boost, for example base 4 with no skill bonuses and a boost of
	/// 1.5 gives 6.
	/// </summary>
	public override float GetSensorRadius()
	{
		// While the player is an enemy puppet, stageEnemyData holds the range set in SetupPuppet
		// (100) and the weapon rules below are bypassed.
		if (stageEnemyData != null)
		{
			return stageEnemyData.param.range;
		}
		float baseRadius = 4f;
		float rangeBoost = 1f;
		if (EquipWeapon != null)
		{
			int weaponTypeIndex = (int)(EquipWeapon.type - 1);
			if (Singleton<GlobalDataManager>.I.m_Player.info.sensorRadius.Count > weaponTypeIndex)
			{
				baseRadius = Singleton<GlobalDataManager>.I.m_Player.info.sensorRadius[weaponTypeIndex];
			}
			else
			{
				Refer.WeaponType type = EquipWeapon.type;
				// Used only when the config table has no entry for this weapon type; Rod and Bow
				// then get 6 instead of the default 4.
				if (type == Refer.WeaponType.Rod || type == Refer.WeaponType.Bow)
				{
					baseRadius = 6f;
				}
			}
			// This local hides the chargeMode field; the current action state's mode wins, and the
			// field is the fallback when no PlayerStateAction is running.
			int chargeMode = -1;
			bool isActionSkill = false;
			if (StateContext.CurrentState != null && StateContext.CurrentState is PlayerStateAction)
			{
				PlayerStateAction playerStateAction = StateContext.CurrentState as PlayerStateAction;
				chargeMode = playerStateAction.ActionChargeMode;
				isActionSkill = IsActionSkill(playerStateAction.SkillId);
			}
			else
			{
				chargeMode = this.chargeMode;
			}
			// Action skills look up chargeActionRangeBoost and everything else
			// chargeShotRangeBoost; both need a charge mode other than -1 and long enough lists,
			// or the boost stays 1.
			if (isActionSkill)
			{
				if (Singleton<GlobalDataManager>.I.m_Player.info.chargeActionRangeBoost.Count > weaponTypeIndex && -1 != chargeMode && Singleton<GlobalDataManager>.I.m_Player.info.chargeActionRangeBoost[weaponTypeIndex].boost.Count > chargeMode)
				{
					rangeBoost = Singleton<GlobalDataManager>.I.m_Player.info.chargeActionRangeBoost[weaponTypeIndex].boost[chargeMode];
				}
			}
			else if (Singleton<GlobalDataManager>.I.m_Player.info.chargeShotRangeBoost.Count > weaponTypeIndex && -1 != chargeMode && Singleton<GlobalDataManager>.I.m_Player.info.chargeShotRangeBoost[weaponTypeIndex].boost.Count > chargeMode)
			{
				rangeBoost = Singleton<GlobalDataManager>.I.m_Player.info.chargeShotRangeBoost[weaponTypeIndex].boost[chargeMode];
			}
		}
		return GetSensorRadiusSkilled(baseRadius) * rangeBoost;
	}

	private float GetSensorRadiusSkilled(float radius)
	{
		// Percentage bonus is applied before the flat bonuses: radius 4, sensorUpRate 0.5,
		// sensorUpValue 1 and sensorUpValueForAction 0 give 1.5 × 4 + 1 = 7.
		return (1f + sensorUpRate) * radius + sensorUpValue + sensorUpValueForAction;
	}

	private float GetShieldUpRate()
	{
		// Returns a multiplier, so a shieldUpRate of 0.25 yields 1.25.
		return 1f + shieldUpRate;
	}

	protected override void EvaluateHeal(int healValue, bool isDrawFont)
	{
		// The leader-skill rate adds a share of the heal on top of it: 100 at a rate of 0.2
		// becomes 100 + Ftoi(20) = 120 before the base class applies it.
		healValue += Util.Ftoi((float)healValue * Singleton<InGameManager>.I.InGameLeaderSkill.GetHealUpRate(EquipWeapon.type, unit.Card.TribeTypes));
		base.EvaluateHeal(healValue, isDrawFont);
		// Refreshes the HP slider after the base heal has changed HP.
		SetHpInfo();
	}

	protected override void EvaluateSpHeal(int spHealValue, bool isDrawFont)
	{
		// Dead characters gain no SP.
		if (IsDead())
		{
			return;
		}
		float spHealUpRate = Singleton<InGameManager>.I.InGameLeaderSkill.GetSpHealUpRate(EquipWeapon.type);
		spHealValue += Util.Ftoi((float)spHealValue * spHealUpRate);
		// The result is clamped to the range 0 to MaxSp: with MaxSp 300, Sp 280 and a boosted heal
		// of 50, Sp becomes 300.
		int newSp = Mathf.Min((int)MaxSp, (int)Sp + spHealValue);
		Sp = (XorInt)Mathf.Max(0, newSp);
		if (isDrawFont)
		{
			// The number shown is the boosted heal amount, not the amount actually gained after
			// clamping.
			DrawSpHealText(spHealValue);
		}
	}

	protected override void EvaluateSpDamage(int spDamageValue, bool isDrawFont, Vector3 attackerPosition)
	{
		if (!IsDead())
		{
			SetHitFlash();
			// SP damage never drives SP below 0.
			Sp = (XorInt)Mathf.Max(0, (int)Sp - spDamageValue);
			if (isDrawFont)
			{
				DrawSpDamageText(spDamageValue, attackerPosition);
			}
			Singleton<EffectManager>.I.Create(EffectManager.Effect.Damage, myTransform);
			Singleton<SoundManager>.I.Play(SoundManager.SE.damage, false, 0f);
			// Camera shake is only for the user-controlled character, not for AI allies or copies
			// of remote players.
			if (null != controller && controller.IsUser())
			{
				Singleton<StageManager>.I.mainCamera.Shake(Vector3.up * 0.2f, 0.3f, true);
			}
			// A negative slot number means the player has no UI slot, so no icon is shaken.
			if (0 <= PlayerSlotNo)
			{
				// Slot 4 is the helper's slot outside two-player co-op; in two-player co-op the
				// buddy slot stored by CoopManager is used instead.
				bool isHelperSlot = !Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == 4 && IsHelper;
				bool isBuddySlot = Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == Singleton<CoopManager>.I.buddyPlayerSlotNo;
				if (isHelperSlot || isBuddySlot)
				{
					Singleton<InGameManager>.I.InGameUI.ShakeHelperIcon();
				}
				else if (Singleton<CharacterManager>.I.myChara == this)
				{
					Singleton<InGameManager>.I.InGameUI.ShakeMyCharaIcon();
				}
				else
				{
					Singleton<InGameManager>.I.InGameUI.ShakeCharaIcon(PlayerSlotNo);
				}
			}
		}
	}

	protected override Vector3 GetHealFontPosition()
	{
		// When the character object is inactive in the scene, the heal number is placed on its UI
		// player panel instead of on the model.
		if (!base.gameObject.activeInHierarchy)
		{
			int uiSlotNo = PlayerSlotNo;
			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				// In two-player co-op the player slot is remapped to a UI slot before indexing
				// playerInfos.
				uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(uiSlotNo);
			}
			if (uiSlotNo >= 0 && uiSlotNo < Singleton<InGameManager>.I.InGameUI.playerInfos.Length)
			{
				UI_InGamePlayer uI_InGamePlayer = Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo];
				if (null != uI_InGamePlayer)
				{
					return uI_InGamePlayer.transform.position;
				}
			}
		}
		return base.GetHealFontPosition();
	}

	public override void PlayVoice(SoundManager.VoiceType type)
	{
		// The voice is chosen by the unit's card ID.
		PlayVoice(unit.Card.cardId, type);
	}

	public override void PlayVoice(int cardId, SoundManager.VoiceType type)
	{
		if (Singleton<SoundManager>.IsValid())
		{
			Singleton<SoundManager>.I.PlayVoice(cardId, type);
		}
	}

	public void SetHpInfo()
	{
		SetHpSlider();
	}

	public bool CanUseSkill()
	{
		// Checks the four skill slots: 0 and 1 are the card's action skills and 2 and 3 the
		// weapon's; an ID below 0 marks an empty slot.
		for (int i = 0; i < 4; i++)
		{
			int slotActionSkillId = GetSlotActionSkillId(i);
			if (slotActionSkillId >= 0 && HasSkillSp(slotActionSkillId))
			{
				return true;
			}
		}
		return false;
	}

	public int GetSlotActionSkillId(int slotNo)
	{
		int result = -1;
		// Any slot number below 2 takes this branch, so a negative slot also returns asId2; slots
		// above 3 return -1.
		if (slotNo < 2)
		{
			result = (int)((slotNo != 0) ? unit.Card.asId2 : unit.Card.asId1);
		}
		else if (slotNo == 2)
		{
			result = weaponActionSkill1;
		}
		else if (slotNo == 3)
		{
			result = weaponActionSkill2;
		}
		return result;
	}

	public CharacterStateAction.SKILL_TYPE GetSkillType(int slotNo)
	{
		// Mirrors the slot layout of GetSlotActionSkillId: slots up to 1 are character skills, 2
		// and 3 weapon skills.
		if (slotNo <= 1)
		{
			return CharacterStateAction.SKILL_TYPE.CHARA_ACTION_SKIL;
		}
		if (slotNo <= 3)
		{
			return CharacterStateAction.SKILL_TYPE.WEAPON_ACTION_SKILL;
		}
		return CharacterStateAction.SKILL_TYPE.NONE;
	}

	public bool HasSkillSp(int actionSkillId)
	{
		// Uses the same cost that PlaySkill deducts, so a true result means PlaySkill can spend
		// it.
		int needSp = GetNeedSPforActionSkill(actionSkillId);
		if ((int)Sp < needSp)
		{
			return false;
		}
		return true;
	}

	public int GetNeedSPforActionSkill(int actionSkillId)
	{
		if (ActionSkillTable.Datas.ContainsKey(actionSkillId))
		{
			// Reduction lowers the cost, while the condition and leader-skill rates raise it; for
			// example 1 − 0.3 + 0.1 + 0 = 0.8, so a 100 SP skill costs 80.
			float costRate = 1f - SpCostReductionRate + spConditionRate + spLeaderSkillRate;
			// The rate has a floor of 0.1, so even a reduction of 1 or more leaves a 100 SP skill
			// costing 10.
			if (costRate < 0.1f)
			{
				costRate = 0.1f;
			}
			float spCost = (float)ActionSkillTable.Datas[actionSkillId].sp * costRate;
			return Util.Ftoi(spCost);
		}
		// An unknown ID logs an error and costs 0, so HasSkillSp returns true for it.
		Debug.LogError("Key not Found! : " + actionSkillId);
		return 0;
	}

	public override CharacterState DamageBlast(Vector3 velocity)
	{
		PlayerStateDamageBlast playerStateDamageBlast = new PlayerStateDamageBlast(this);
		playerStateDamageBlast.Velocity = velocity;
		StateContext.SetState(playerStateDamageBlast, true);
		return playerStateDamageBlast;
	}

	public override CharacterState DamageUpper()
	{
		PlayerStateDamageUpper playerStateDamageUpper = new PlayerStateDamageUpper(this);
		StateContext.SetState(playerStateDamageUpper, true);
		return playerStateDamageUpper;
	}

	public override void PlayMotionDie()
	{
		base.PlayMotionDie();
		// The death animation is chosen from the weapon type and job style, and
		// currentAnimationName is updated through the ref argument.
		Motion.CrossFadeDie(base.animation, EquipWeapon.type, jobStyleScene, ref currentAnimationName);
	}

	protected override bool UpdateDie(DamageData damage)
	{
		// A puppet that is still a puppet at this point never runs the base die check from here.
		if (IsPuppet)
		{
			return false;
		}
		return base.UpdateDie(damage);
	}

	public override void Death(int skillId, StageObject attacker)
	{
		// In a scenario, deaths are ignored entirely: neither the base death nor CommonDeath runs.
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsScenario)
		{
			return;
		}
		base.Death(skillId, attacker);
		CommonDeath();
	}

	public override void Death()
	{
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsScenario)
		{
			return;
		}
		base.Death();
		CommonDeath();
	}

	private void CommonDeath()
	{
		// The helper in slot 4 is skipped outside two-player co-op; every other slotted player
		// gets its UI panel locked against character switching.
		if (PlayerSlotNo != -1 && Singleton<InGameManager>.IsValid() && (PlayerSlotNo != 4 || Singleton<CoopManager>.I.IsCoop2p || !IsHelper))
		{
			int uISlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(PlayerSlotNo);
			if (uISlotNo >= 0)
			{
				Singleton<InGameManager>.I.InGameUI.playerInfos[uISlotNo].IsPlayerChangeable = false;
			}
		}
		// Only the local user's own character closes the co-op dialogs, and not while it is an
		// enemy puppet.
		if (Singleton<CoopManager>.I.IsCoop && Singleton<CoopManager>.I.IsMyChara(PlayerSlotNo) && !IsEnemyPuppet)
		{
			Singleton<CoopManager>.I.CloseCoopDialogs();
		}
		if (IsGainBuffValid())
		{
			// Kill-based buff stacks are cleared on death.
			OnKillBuff.ClearStack();
		}
	}

	public override int MaxHp
	{
		get
		{
			// The puppet multiplier is applied on every read and never stored: a base of 2000
			// reads as 10000 while IsEnemyPuppet is true, and the setter writes the unmultiplied
			// base.
			int maxHp = base.MaxHp;
			if (IsEnemyPuppet)
			{
				maxHp *= 5;
			}
			return maxHp;
		}
		set
		{
			base.MaxHp = value;
		}
	}

	public void PrePuppet()
	{
		// The effect is attached to statusTransform at zero offset and unit scale and does not
		// follow its rotation; SetupPuppet later replaces it.
		puppetEffectCtrl = Singleton<EffectManager>.I.Create(EffectManager.Effect.PrePuppet, statusTransform);
		if (null != puppetEffectCtrl)
		{
			puppetEffectCtrl.Parent = statusTransform;
			puppetEffectCtrl.LocalPosition = Vector3.zero;
			puppetEffectCtrl.LocalScale = Vector3.one;
			puppetEffectCtrl.isDependRotation = false;
		}
	}

	public void SetupPuppet(int ringleaderObjectId)
	{
		// A second call while already a puppet does nothing.
		if (IsEnemyPuppet)
		{
			return;
		}
		// The flag is set before Hp = MaxHp so that HP fills to the boosted puppet maximum.
		IsEnemyPuppet = true;
		puppetRingleaderObjectId = ringleaderObjectId;
		Hp = MaxHp;
		Sp = MaxSp;
		Idle();
		SetHpInfo();
		ResetColor();
		base.collider.enabled = true;
		// The enemy data is built from the player's own stats; its range of 100 becomes the sensor
		// radius through GetSensorRadius.
		QuestGenerateModel.Stage.EnemyParam enemyParam = new QuestGenerateModel.Stage.EnemyParam();
		enemyParam.smonId = (XorInt)(-1);
		enemyParam.monsterId = (XorInt)30000000;
		enemyParam.hp = (XorInt)MaxHp;
		enemyParam.atk = (XorInt)AttackValue;
		enemyParam.def = (XorInt)defence.DefenseValue;
		enemyParam.hit = (XorInt)Hit;
		enemyParam.agi = (XorInt)Agi;
		enemyParam.scale = baseScale;
		enemyParam.level = (XorInt)unit.Level;
		enemyParam.weaponId = (XorInt)EquipWeapon.weaponId;
		enemyParam.range = 100f;
		QuestGenerateModel.Stage.Enemy enemy = new QuestGenerateModel.Stage.Enemy();
		enemy.id = -1;
		enemy.spawnId = -1;
		enemy.group = -1;
		enemy.smonId = -1;
		enemy.appear = 6;
		enemy.boss = 1;
		InGameManager.Enemy enemyData = new InGameManager.Enemy(enemyParam, enemy);
		enemyData.isItemDroped = true;
		stageEnemyData = enemyData;
		// Team 1 and the Monster layer make the player a target for its former allies; the hate
		// map is cleared so old threat does not carry over.
		TeamID = 1;
		IsTargetable = true;
		HateMap.Clear();
		if (0 <= TeamID && TeamID < Singleton<GlobalDataManager>.I.TeamColors.Length)
		{
			hpBar.color = Singleton<GlobalDataManager>.I.TeamColors[TeamID];
		}
		Util.SetLayerInChildren(base.transform, "Monster");
		// Only the standalone or original instance swaps in the puppet AI; remote copies keep
		// their controller. The previous controller is kept in prevPlayerController so ClearPuppet
		// can restore it.
		if (CoopMode == StageObject.CoopModeType.STANDALONE || CoopMode == StageObject.CoopModeType.ORIGINAL)
		{
			prevPlayerController = controller;
			prevPlayerController.enabled = false;
			EnemyAIController enemyAIController = base.gameObject.GetComponent<EnemyAIController>();
			if (null == enemyAIController)
			{
				enemyAIController = base.gameObject.AddComponent<EnemyAIController>();
			}
			enemyAIController.SetupAIController("AISystem/Player/EnemyAI_Puppet");
			controller = enemyAIController;
		}
		if (Singleton<EffectManager>.IsValid())
		{
			// Any effect left by PrePuppet is destroyed before the puppet effect replaces it.
			if (null != puppetEffectCtrl)
			{
				Singleton<EffectManager>.I.Destroy(puppetEffectCtrl, true);
				puppetEffectCtrl = null;
			}
			puppetEffectCtrl = Singleton<EffectManager>.I.Create(EffectManager.Effect.SetupPuppet, statusTransform);
			if (null != puppetEffectCtrl)
			{
				puppetEffectCtrl.Parent = statusTransform;
				puppetEffectCtrl.LocalPosition = Vector3.zero;
				puppetEffectCtrl.LocalScale = Vector3.one;
				puppetEffectCtrl.isDependRotation = false;
			}
		}
		// Recomputed after stageEnemyData is set, so the sensor takes the puppet range.
		if (null != SensorArea)
		{
			SensorArea.radius = GetSensorRadius();
		}
	}

	public void ClearPuppet()
	{
		// Calling this on a non-puppet does nothing, which lets OnCompleteDead call it
		// unconditionally.
		if (!IsEnemyPuppet)
		{
			return;
		}
		// stageEnemyData is cleared first so the sensor radius below falls back to the
		// weapon-based rules.
		stageEnemyData = null;
		TeamID = InGameManager.GetUserTeamId();
		IsTargetable = false;
		HateMap.Clear();
		if (0 <= TeamID && TeamID < Singleton<GlobalDataManager>.I.TeamColors.Length)
		{
			hpBar.color = Singleton<GlobalDataManager>.I.TeamColors[TeamID];
		}
		EnemyAIController enemyAIController = base.gameObject.GetComponent<EnemyAIController>();
		if (null != enemyAIController)
		{
			UnityEngine.Object.Destroy(enemyAIController);
		}
		// The local user's character gets its stored controller back; other players become friends
		// and either get a friend AI in single-player or have their stored controller restored.
		if (Singleton<CharacterManager>.I.myChara == this)
		{
			Util.SetLayerInChildren(base.transform, "Player");
			prevPlayerController.enabled = true;
			controller = prevPlayerController;
			prevPlayerController = null;
		}
		else
		{
			Util.SetLayerInChildren(base.transform, "Friend");
			if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsSinglePlayer())
			{
				FriendAIController friendAIController = base.gameObject.GetComponent<FriendAIController>();
				if (null == friendAIController)
				{
					friendAIController = base.gameObject.AddComponent<FriendAIController>();
				}
				// A friend AI reused from an earlier run may already have an owner, so AttachOwner
				// is called only when it has none.
				if (friendAIController.owner == null)
				{
					friendAIController.AttachOwner();
				}
				friendAIController.SetLeaderCharacter(Singleton<CharacterManager>.I.myChara);
				friendAIController.SetupAIController(EquipWeapon.type);
				controller = friendAIController;
				prevPlayerController = null;
			}
			else if (null != prevPlayerController)
			{
				prevPlayerController.enabled = true;
				controller = prevPlayerController;
				prevPlayerController = null;
			}
		}
		if (Singleton<EffectManager>.IsValid() && null != puppetEffectCtrl)
		{
			Singleton<EffectManager>.I.Destroy(puppetEffectCtrl, true);
			puppetEffectCtrl = null;
		}
		puppetEffectCtrl = Singleton<EffectManager>.I.Create(EffectManager.Effect.ClearPuppt, statusTransform);
		if (null != puppetEffectCtrl)
		{
			puppetEffectCtrl.Parent = statusTransform;
			puppetEffectCtrl.LocalPosition = Vector3.zero;
			puppetEffectCtrl.LocalScale = Vector3.one;
			puppetEffectCtrl.isDependRotation = false;
		}
		if (null != SensorArea)
		{
			SensorArea.radius = GetSensorRadius();
		}
		// IsEnemyPuppet is cleared last, so MaxHp still reads the boosted value until this point.
		IsEnemyPuppet = false;
		puppetRingleaderObjectId = -1;
	}

	protected override bool IsEnableReflectedResultValue()
	{
		// While a puppet, result values are not reflected.
		return !IsEnemyPuppet;
	}

	public override void OnCompleteDead()
	{
		if (hpBar != null)
		{
			hpBar.DispOff();
		}
		// isHandled collects every case in which another system takes over the death; the handover
		// to a living friend below runs only when none of them applies.
		bool isHandled = false;
		if (controller == null)
		{
			isHandled = true;
		}
		ClearPuppet();
		// Non-user characters finish through the base class only if stageEnemyData is still set
		// after ClearPuppet.
		if (controller != null && !controller.IsUser())
		{
			if (stageEnemyData != null)
			{
				base.OnCompleteDead();
			}
			isHandled = true;
		}
		bool isCoop4 = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4;
		if (isCoop4)
		{
			Singleton<CoopManager>.I.OnCoopCharacterDeath(this);
			isHandled = true;
		}
		if (Singleton<CharacterManager>.I.myChara != this)
		{
			isHandled = true;
		}
		if (Singleton<CoopManager>.I.IsCoop2p)
		{
			if (Singleton<CoopManager>.I.IsMyChara(PlayerSlotNo))
			{
				OnCompleteDeadCoopParty();
				isHandled = true;
			}
			else
			{
				OnBuddyDead();
				isHandled = true;
			}
		}
		// Reaching past here requires a user-controlled character that is myChara, outside
		// four-player and two-player co-op.
		if (isHandled)
		{
			return;
		}
		Character character = null;
		List<Character> list = Singleton<CharacterManager>.I.SearchAliveFriends();
		if (list.Count > 0)
		{
			int candidateIndex = 0;
			// The foreach casts each Character to Player; the first alive friend that is not a
			// helper or event helper takes over with 2 seconds of no-damage time.
			foreach (Player item in list)
			{
				if (item.IsHelper || item.IsEventHelper)
				{
					continue;
				}
				if (candidateIndex == 0)
				{
					// playerIndex is the candidate's index in the players list, which AppearPlayer
					// expects.
					Player player = (Player)(character = item);
					int playerIndex = 0;
					if (Singleton<InGameManager>.IsValid())
					{
						foreach (Player listedPlayer in Singleton<InGameManager>.I.players)
						{
							if (listedPlayer == player)
							{
								break;
							}
							playerIndex++;
						}
						InGameManager.AppearPlayerInfo appearPlayerInfo = new InGameManager.AppearPlayerInfo();
						appearPlayerInfo.noDamageTimer = 2f;
						Singleton<InGameManager>.I.AppearPlayer(playerIndex, appearPlayerInfo);
					}
				}
				else
				{
					// Every later candidate's controller is cast to FriendAIController and made to
					// follow the new leader.
					if (item.controller != null)
					{
						((FriendAIController)item.controller).SetLeaderCharacter(character);
					}
				}
				candidateIndex++;
			}
		}
		// With no one to take over, the dead character is recorded as the last playing player and
		// myChara is cleared.
		if (character == null && Singleton<CharacterManager>.IsValid() && Singleton<CharacterManager>.I.myChara == this)
		{
			if (Singleton<InGameManager>.IsValid())
			{
				Singleton<InGameManager>.I.LastPlayingPlayer = this;
			}
			Singleton<CharacterManager>.I.myChara = null;
		}
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// The two-player co-op version of the handover: the first alive party member takes over, and
	/// CoopManager is told of the character change.
	/// </summary>
	private void OnCompleteDeadCoopParty()
	{
		Character character = null;
		List<Player> list = Singleton<InGameManager>.I.partyMembers;
		if (list.Count > 0)
		{
			int candidateIndex = 0;
			foreach (Player item in list)
			{
				if (!item.IsAlive())
				{
					continue;
				}
				if (candidateIndex == 0)
				{
					Player player = (Player)(character = item);
					int playerIndex = 0;
					if (Singleton<InGameManager>.IsValid())
					{
						foreach (Player listedPlayer in Singleton<InGameManager>.I.players)
						{
							if (listedPlayer == player)
							{
								break;
							}
							playerIndex++;
						}
						InGameManager.AppearPlayerInfo appearPlayerInfo = new InGameManager.AppearPlayerInfo();
						appearPlayerInfo.noDamageTimer = 2f;
						Singleton<InGameManager>.I.AppearPlayer(playerIndex, appearPlayerInfo);
						Singleton<CoopManager>.I.OnCoopCharacterChange(playerIndex, true);
					}
				}
				else if (item.controller != null)
				{
					FriendAIController friendAIController = item.controller as FriendAIController;
					if (friendAIController != null)
					{
						friendAIController.SetLeaderCharacter(character);
					}
				}
				candidateIndex++;
			}
		}
		// No living party member means the whole party is dead; if the quest has already failed,
		// this object is left active.
		if (character == null)
		{
			Singleton<CoopManager>.I.OnCoopPartyDeath();
		}
		else
		{
			if (Singleton<CoopManager>.I.CheckCoopQuestFailed())
			{
				return;
			}
			base.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only in single-player: the first alive buddy is promoted, gets a fresh friend AI, is moved
	/// to the dead buddy's position and has its slot and unit recorded as the new buddy.
	/// </summary>
	private void OnBuddyDead()
	{
		if (Singleton<CoopManager>.I.IsSinglePlayer())
		{
			Player player = Singleton<InGameManager>.I.players[Singleton<InGameManager>.I.CurrentCharacterSlotNo];
			Character character = null;
			List<Player> list = Singleton<InGameManager>.I.buddyMembers;
			if (list.Count > 0)
			{
				int candidateIndex = 0;
				foreach (Player item in list)
				{
					if (!item.IsAlive())
					{
						continue;
					}
					if (candidateIndex == 0)
					{
						// playerIndex is the buddy's position in the players list, which is what
						// buddyPlayerSlotNo and the players[] lookup below expect.
						Player newBuddy = (Player)(character = item);
						int playerIndex = 0;
						if (Singleton<InGameManager>.IsValid())
						{
							foreach (Player listedPlayer in Singleton<InGameManager>.I.players)
							{
								if (listedPlayer == newBuddy)
								{
									break;
								}
								playerIndex++;
							}
							Player player4 = character as Player;
							UnityEngine.Object.Destroy(player4.controller);
							FriendAIController friendAIController = player4.gameObject.AddComponent<FriendAIController>();
							friendAIController.owner = character;
							friendAIController.SetupAIController(player4.EquipWeapon.type);
							player4.controller = friendAIController;
							player4.CoopMode = StageObject.CoopModeType.STANDALONE;
							Singleton<CoopManager>.I.buddyPlayerSlotNo = playerIndex;
							Singleton<CoopManager>.I.buddyPlayer = Singleton<InGameManager>.I.players[playerIndex].unit;
							player4.transform.position = base.transform.position;
							Singleton<InGameManager>.I.PlayAppearAnimation(player4);
							Singleton<InGameManager>.I.InGameUI.PlayAppearBuddyChara(player4);
							base.gameObject.SetActive(false);
						}
					}
					// Unlike the other handover loops, every alive buddy, the promoted one
					// included, is made to follow the currently controlled character.
					if (item.controller != null)
					{
						FriendAIController buddyAIController = item.controller as FriendAIController;
						if (buddyAIController != null)
						{
							buddyAIController.SetLeaderCharacter(player);
						}
					}
					candidateIndex++;
				}
			}
		}
		// The quest-failure check runs whether or not a buddy was promoted.
		if (Singleton<CoopManager>.I.CheckCoopQuestFailed())
		{
			return;
		}
	}

	public override void SetMulColor(Color color)
	{
		// A stealthed character keeps its stealth shader and ignores the requested tint.
		if (IsStealth())
		{
			UpdateStealthShader();
		}
		else
		{
			base.SetMulColor(color);
		}
	}

	public override void SetAddColor(Color color)
	{
		// The same additive color is also written to the _AddColor property of each weapon model
		// that exists.
		base.SetAddColor(color);
		if (EquipWeapon != null)
		{
			if (null != EquipWeapon.model)
			{
				EquipWeapon.renderer.material.SetColor("_AddColor", color);
			}
			if (null != EquipWeapon.model2)
			{
				EquipWeapon.renderer2.material.SetColor("_AddColor", color);
			}
		}
	}

	public void PlayCameraAnime(string path)
	{
		// Loads the prefab at the given Resources path and parents it to the player; each call
		// adds a new CameraAnimePlayer to the camera root to play it.
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));
		gameObject.transform.parent = myTransform;
		Singleton<CameraManager>.I.root3D.gameObject.AddComponent<CameraAnimePlayer>().Play(gameObject);
	}

	private void OAWeaponTrail(bool is_visible)
	{
		if (EquipWeapon != null)
		{
			EquipWeapon.SetTrailActive(is_visible);
		}
	}

	public Transform GetFootTransform(bool is_right)
	{
		return (!is_right) ? footL.transform : footR.transform;
	}

	public Vector3 GetFootPos(bool is_right)
	{
		return GetFootTransform(is_right).position;
	}

	public override float GetWalkSpeed()
	{
		// Both speeds scale with the same MoveSpeedCoefficient.
		return baseWalkSpeed * MoveSpeedCoefficient;
	}

	public override float GetRunSpeed()
	{
		return baseRunSpeed * MoveSpeedCoefficient;
	}

	/// <summary>
	/// args[0] is the hit index into currentAttack.hitDatas and args[1] the bullet scale.
	/// </summary>
	private void MeteorStrike(object[] args)
	{
		int hitIndex = (int)args[0];
		float scale = (float)args[1];
		// Spawns 2 units in front of the player, or over the target if there is one, and 5 units
		// up, aiming straight down.
		Vector3 startPos = myTransform.position + myTransform.rotation * (Vector3.forward * 2f);
		if (TargetObject != null)
		{
			startPos = TargetObject.myTransform.position;
		}
		startPos += Vector3.up * 5f;
		int skillId = -1;
		// The current action's skill ID is tagged onto the bullet's collision; it stays -1 when no
		// action state is running.
		if (StateContext != null && StateContext.CurrentState != null)
		{
			CharacterStateAction characterStateAction = StateContext.CurrentState as CharacterStateAction;
			if (characterStateAction != null)
			{
				skillId = characterStateAction.SkillId;
			}
		}
		int attackValue = GetAttackValue(currentAttack.hitDatas[hitIndex]);
		BulletController bulletController = Shoot(currentAttack.hitDatas[hitIndex], 17, scale, startPos, Util.LookRotation(Vector3.down), attackValue, Hit, myTransform);
		if (bulletController.attackCollision != null)
		{
			bulletController.attackCollision.skillId = skillId;
		}
	}

	private void DropBullet(object[] args)
	{
		int hitIndex = (int)args[0];
		float scale = (float)args[1];
		int bulletType = (int)args[2];
		float height = 5f;
		int yawMode = 0;
		float extraYaw = 0f;
		int overrideBulletId = -1;
		// The optional height, yaw mode, extra yaw and bullet ID are read only when args has at
		// least 7 entries; otherwise the height is 5 with no added yaw.
		if (6 < args.Length)
		{
			height = (float)args[3];
			yawMode = (int)args[4];
			extraYaw = (float)args[5];
			overrideBulletId = (int)args[6];
		}
		Vector3 startPos = myTransform.position + myTransform.rotation * (Vector3.forward * 2f);
		if (TargetObject != null)
		{
			startPos = TargetObject.myTransform.position;
		}
		startPos += Vector3.up * height;
		int skillId = -1;
		if (StateContext != null && StateContext.CurrentState != null)
		{
			CharacterStateAction characterStateAction = StateContext.CurrentState as CharacterStateAction;
			if (characterStateAction != null)
			{
				skillId = characterStateAction.SkillId;
			}
		}
		int attackValue = GetAttackValue(currentAttack.hitDatas[hitIndex]);
		Quaternion rhs = Util.LookRotation(Vector3.down);
		// Mode 1 adds the player's own yaw and 2 its opposite; modes 3 and 4 do the same with the
		// target's yaw and do nothing without a target.
		switch (yawMode)
		{
		case 1:
			rhs.eulerAngles = rhs.eulerAngles + Vector3.up * myTransform.localEulerAngles.y;
			break;
		case 2:
			rhs.eulerAngles = rhs.eulerAngles + Vector3.up * (myTransform.localEulerAngles.y + 180f);
			break;
		case 3:
			if (TargetObject != null)
			{
				rhs.eulerAngles = rhs.eulerAngles + Vector3.up * TargetObject.myTransform.localEulerAngles.y;
			}
			break;
		case 4:
			if (TargetObject != null)
			{
				rhs.eulerAngles = rhs.eulerAngles + Vector3.up * (TargetObject.myTransform.localEulerAngles.y + 180f);
			}
			break;
		}
		// The extra yaw is added in every mode: mode 2 with a player yaw of 30 and an extra of 15
		// turns the bullet by 225 degrees about Y.
		rhs.eulerAngles += Vector3.up * extraYaw;
		BulletController bulletController = Shoot(currentAttack.hitDatas[hitIndex], bulletType, scale, startPos, rhs, attackValue, Hit, myTransform);
		if (bulletController.attackCollision != null)
		{
			bulletController.attackCollision.skillId = skillId;
		}
		// A non-negative override replaces the bullet ID after the bullet is spawned.
		if (0 <= overrideBulletId)
		{
			bulletController.bulletId = overrideBulletId;
		}
	}
}
