/*
 * Handles co-op packets and hate and status bookkeeping for a character. HandleCoopEvent routes
 * incoming position, status, target, hate, heal and crush packets: when IsOriginal the character
 * applies the full effect and rebroadcasts some packet types, otherwise it only evaluates the
 * result locally. Hate lives in HateMap as a list of key/value wrappers that AddHate fills and
 * UpdateHate decays each frame, pruning null or dead keys. Status effects are resolved from
 * AttackTable hit data by SetupStatusImpl or SetupStatusImplFromAilments, gated by defence flags,
 * then registered through AddStatus in SetupStatus. Stealth rendering swaps shaders and keeps the
 * originals in materialShaderMap so ResetStealthShader can restore them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Coop;
using UnityEngine;

public partial class Character : StageObject
{
	/// <summary>
	/// Returns true for every packet type handled here, even when the packet was ignored (cannon
	/// warp, dead character, missing component or bomb); any other type falls through to the base
	/// StageObject handler.
	/// </summary>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type)
		{
		case PACKET_TYPE.POSITION:
		{
			if (StateContext != null)
			{
				IState currentState = StateContext.CurrentState;
				// While the character is in either cannon warp state the incoming position is
				// consumed without moving the character.
				if (currentState is CharacterStateCannonWarp || currentState is CharacterStateStandbyCannonWarp)
				{
					return true;
				}
			}
			Coop_Model_Position positionModel = (Coop_Model_Position)model;
			myTransform.position = new Vector3(positionModel.position.x, positionModel.position.y, positionModel.position.z);
			// Direction is a yaw angle in degrees about the world up axis, so any pitch or roll is
			// reset to zero.
			myTransform.rotation = Quaternion.AngleAxis(positionModel.direction, Vector3.up);
			// Only the owning side relays the packet to the other peers; a copy that receives it
			// just applies it.
			if (IsOriginal)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, model.GetType());
			}
			return true;
		}
		case PACKET_TYPE.STATUS:
		{
			Coop_Model_Status coop_Model_Status = (Coop_Model_Status)model;
			StatusData statusData = coop_Model_Status.ConvertToStatusData();
			// The packet is decoded before the death check, but a dead character ignores it
			// entirely.
			if (IsDead())
			{
				return true;
			}
			// effect stays -1 when the attack id or the hit index is unknown, which sends the
			// status through the default branch.
			int effect = -1;
			AttackTable.HitData value = null;
			if (AttackTable.Datas.ContainsKey(statusData.AttackId))
			{
				// ElementAtOrDefault gives null instead of throwing when HitId is past the end of
				// hitDatas.
				value = AttackTable.Datas[statusData.AttackId].hitDatas.ElementAtOrDefault(statusData.HitId);
				if (value != null)
				{
					effect = value.effect;
				}
			}
			else
			{
				Debug.LogError("AttackTable.Datas doesn't contain attackId: " + statusData.AttackId);
			}
			switch (effect)
			{
			default:
				// The owner runs the full Status application; a non-owner only evaluates the
				// status data locally.
				if (IsOriginal)
				{
					Status(statusData);
				}
				else
				{
					EvaluateStatusData(statusData);
				}
				break;
			// Hit effect 27 is treated as a status recovery rather than a status application, with
			// the same owner and non-owner split.
			case 27:
				if (IsOriginal)
				{
					StatusRecovery(statusData);
				}
				else
				{
					EvaluateStatusRecovery(statusData);
					// In two-player co-op a non-owner also records the recovery through
					// StatusRecoveryReserves.
					if (Singleton<CoopManager>.I.IsCoop2p)
					{
						StatusRecoveryReserves(statusData);
					}
				}
				break;
			}
			return true;
		}
		case PACKET_TYPE.TARGET:
		{
			Coop_Model_Target targetModel = (Coop_Model_Target)model;
			StageObject stageObject = Singleton<StageManager>.I.GetStageObject(targetModel.TargetObjectId);
			// Whatever GetStageObject returns for TargetObjectId is passed to SetTargetObjectImpl
			// without a check here.
			SetTargetObjectImpl(stageObject);
			if (IsOriginal)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, model.GetType());
			}
			return true;
		}
		case PACKET_TYPE.HATE:
		{
			Coop_Model_Hate coop_Model_Hate = (Coop_Model_Hate)model;
			// The received map replaces the whole hates field rather than merging into it.
			hates = coop_Model_Hate.HateMap;
			if (IsOriginal)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, model.GetType());
			}
			return true;
		}
		case PACKET_TYPE.HEAL:
		{
			Coop_Model_Heal coop_Model_Heal = (Coop_Model_Heal)model;
			HealData healData = coop_Model_Heal.ConvertToHealData();
			if (IsDead())
			{
				return true;
			}
			if (IsOriginal)
			{
				Heal(healData);
			}
			else
			{
				EvaluateHeal(healData.HealValue, healData.IsDrawFont);
				// Reserved healing is applied only in two-player co-op and only when the packet
				// sets HealReserves.
				if (Singleton<CoopManager>.I.IsCoop2p && coop_Model_Heal.HealReserves)
				{
					HealReserves(healData);
				}
			}
			return true;
		}
		case PACKET_TYPE.SHADOW_CLONE_CRUSH:
		{
			Coop_Model_ShadowCloneCrush shadowCloneCrush = model as Coop_Model_ShadowCloneCrush;
			// Only a CharacterStatusShadowClone component on this object is asked to destroy the
			// clone with the given body id; without that component the packet does nothing.
			CharacterStatusShadowClone shadowClone = GetComponent<CharacterStatusShadowClone>();
			if (shadowClone != null)
			{
				shadowClone.DestroyShadowClone(shadowCloneCrush.bodyId);
			}
			return true;
		}
		case PACKET_TYPE.PUMPKINBOM_CRUSH:
		{
			Coop_Model_PumpkinBomCrush pumpkinBomCrush = model as Coop_Model_PumpkinBomCrush;
			PumpkinBomb pumpkinBomb = null;
			// Linear search of this character's bullets for the first PumpkinBomb whose Id matches
			// bodyId; bullets without the component are skipped.
			foreach (GameObject bullet in bullets)
			{
				PumpkinBomb bomb = bullet.GetComponent<PumpkinBomb>();
				if (!(bomb == null) && bomb.Id == pumpkinBomCrush.bodyId)
				{
					pumpkinBomb = bomb;
					break;
				}
			}
			if (pumpkinBomb != null)
			{
				pumpkinBomb.Burst();
			}
			return true;
		}
		case PACKET_TYPE.STATUS_END:
		{
			Coop_Model_StatusEnd coop_Model_StatusEnd = model as Coop_Model_StatusEnd;
			// GetStatus returns null for an out-of-range id and the slot itself may be empty, so
			// ending a status that isn't present does nothing.
			CharacterStatus status = GetStatus(coop_Model_StatusEnd.Status);
			if (status != null)
			{
				status.End();
			}
			return true;
		}
		}
		return base.HandleCoopEvent(model);
	}

	public bool IsPlaying()
	{
		return Motion.IsPlaying(base.animation, currentAnimationName);
	}

	protected override bool CurrentStateCanDie()
	{
		// A character in the Predation state can't die; every other state defers to the base rule.
		StateID stateID = (StateID)StateContext.CurrentState.GetID();
		if (stateID == StateID.Predation)
		{
			return false;
		}
		return base.CurrentStateCanDie();
	}

	public virtual void SetMulColor(Color color)
	{
		// Renderer.material hands out a per-renderer material instance; outside play mode nothing
		// is touched.
		if (!Application.isPlaying)
		{
			return;
		}
		foreach (Renderer toonRenderer in toonRenderers)
		{
			// Null entries in toonRenderers are skipped.
			if (null != toonRenderer)
			{
				toonRenderer.material.SetColor("_Color", color);
			}
		}
	}

	public virtual void SetAddColor(Color color)
	{
		if (!Application.isPlaying)
		{
			return;
		}
		// Writes _AddColor on every toon renderer's material instance; SetupAttackUpFlash and
		// OnUpdateAttackUpColor drive this value.
		foreach (Renderer toonRenderer in toonRenderers)
		{
			toonRenderer.material.SetColor("_AddColor", color);
		}
	}

	protected bool IsValidSkill(int skillId)
	{
		// A skill is valid only when its id is a key in ActionSkillTable.Datas and the stored
		// entry is non-null.
		if (!ActionSkillTable.Datas.ContainsKey(skillId))
		{
			return false;
		}
		ActionSkillTable.Data data = ActionSkillTable.Datas[skillId];
		if (data == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Per-frame pass over HateMap: entries whose key is null or dead are removed, entries whose
	/// key object is inactive in the hierarchy are kept untouched, and every other entry has its
	/// Volatilization reduced by the 3D delta time and clamped at zero. Accumulation is never
	/// changed here.
	/// </summary>
	public void UpdateHate()
	{
		float deltaTime3D = Singleton<TimeManager>.I.DeltaTime3D;
		deleteList.Clear();
		int i = 0;
		while (i < HateMap.Count)
		{
			HateWrapper hateWrapper = HateMap[i];
			// After RemoveAt the next entry shifts into index i, so i isn't advanced on this path.
			if (hateWrapper.Key == null || hateWrapper.Key.IsDead())
			{
				HateMap.RemoveAt(i);
				continue;
			}
			if (!hateWrapper.Key.gameObject.activeInHierarchy)
			{
				i++;
				continue;
			}
			// Example: Volatilization 0.3 with a delta of 0.5 becomes -0.2 and is clamped to 0; a
			// value already at 0 is skipped.
			if (0f < hateWrapper.Value.Volatilization)
			{
				hateWrapper.Value.Volatilization -= deltaTime3D;
				if (hateWrapper.Value.Volatilization < 0f)
				{
					hateWrapper.Value.Volatilization = 0f;
				}
			}
			i++;
		}
	}

	/// <summary>
	/// 一定量のヘイトを加える (蓄積 1).
	/// </summary>
	public void AddHate(StageObject chara)
	{
		// Adds no volatilization, so this hate gives UpdateHate nothing to decay.
		AddHate(chara, 0f, 1f);
	}

	/// <summary>
	/// When chara is a player in a party slot whose relationship to this character matches Enemy,
	/// the hate is spread over every living member of that player's side instead of chara alone;
	/// any other object gets the hate directly.
	/// </summary>
	public void AddHate(StageObject chara, float volatilization, float accumulation)
	{
		Player player = chara as Player;
		if (player != null && IsPartyChara(player.PlayerSlotNo) && IsMatchedRerationShip(player, Relationship.Type.Enemy))
		{
			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				// In two-player co-op the side is chosen by ownership: a locally owned player
				// spreads hate over partyMembers, a remote one over buddyMembers.
				IEnumerable<Player> enumerable = ((!Singleton<CoopManager>.I.IsMyChara(player.PlayerSlotNo)) ? Singleton<InGameManager>.I.buddyMembers : Singleton<InGameManager>.I.partyMembers);
				foreach (Player item in enumerable)
				{
					if (item != null && item.IsAlive())
					{
						AddHateToHateMap(item, volatilization, accumulation);
					}
				}
			}
			else
			{
				// Outside two-player co-op slots 0 to 3 of InGameManager.players are each
				// credited; empty slots and dead players are skipped.
				for (int i = 0; i < 4; i++)
				{
					Player member = Singleton<InGameManager>.I.players[i];
					if (member != null && member.IsAlive())
					{
						AddHateToHateMap(member, volatilization, accumulation);
					}
				}
			}
		}
		else
		{
			AddHateToHateMap(chara, volatilization, accumulation);
		}
	}

	/// <summary>
	/// Adds volatilization and accumulation onto the entry found for chara, or creates an entry
	/// from a fresh Hate when none exists. A character never hates itself, and a Character with an
	/// active Stealth status gets nothing.
	/// </summary>
	protected void AddHateToHateMap(StageObject chara, float volatilization, float accumulation)
	{
		if (chara == this)
		{
			return;
		}
		Character character = chara as Character;
		if (character != null && character.GetStatus(Refer.Status.Stealth) != null)
		{
			return;
		}
		HateWrapper hateWrapper = HateMap.Find((HateWrapper h) => h.Key == chara);
		if (hateWrapper == null)
		{
			Hate hate = new Hate();
			hate.Volatilization += volatilization;
			hate.Accumulation += accumulation;
			HateMap.Add(new HateWrapper(chara, hate));
		}
		else
		{
			hateWrapper.Value.Volatilization += volatilization;
			hateWrapper.Value.Accumulation += accumulation;
		}
	}

	public bool IsPartyChara(int playerSlotNo)
	{
		// In two-player co-op every slot number counts as a party character; otherwise only slots
		// 0 to 3 do, so -1 or 4 returns false.
		if (Singleton<CoopManager>.I.IsCoop2p)
		{
			return true;
		}
		return 0 <= playerSlotNo && playerSlotNo < 4;
	}

	public override HealData CreateHealData(AttackTable.HitData hit, float upRate, bool isDrawFont)
	{
		// The attacker's own heal-up rate is raised by upRate, e.g. 0.2 plus an upRate of 0.1
		// gives 0.3, and is packed with its flat heal-up value and AttackValue into the HealData.
		float healUpRate = GetHealUpRate();
		healUpRate += upRate;
		int healUpValue = GetHealUpValue();
		return new HealData(AttackValue, hit, 0f, isDrawFont, healUpRate, healUpValue);
	}

	public override SpHealData CreateSpHealData(AttackTable.HitData hit, float upRate, bool isDrawFont, StageObject attacker)
	{
		// Unlike CreateHealData, upRate is passed through unchanged and no heal-up bonus is added.
		return new SpHealData(AttackValue, hit, upRate, isDrawFont, attacker);
	}

	public override SpDamageData CreateSpDamageData(AttackTable.HitData hit, float upRate, bool isDrawFont, Vector3 attackerPosition)
	{
		return new SpDamageData(AttackValue, hit, upRate, isDrawFont, attackerPosition);
	}

	/// <summary>
	/// The base version ignores the flag.
	/// </summary>
	public virtual void SetHitMode(bool bHit)
	{
	}

	public virtual bool IsHitMode()
	{
		return true;
	}

	public virtual bool IsEnemy()
	{
		// Being an enemy is decided only by whether stageEnemyData is set.
		if (stageEnemyData != null)
		{
			return true;
		}
		return false;
	}

	public virtual bool IsDisplayMinimap()
	{
		return true;
	}

	/// <summary>
	/// Gives the zero-based HP bar segment the current HP falls in. With hpBarNum 3 and Hp 50 of
	/// 100, 0.5 × 3 = 1.5 rounds up to 2 and gives index 1; full HP gives 2, zero HP gives -1.
	/// Missing enemy data gives 0, and a non-positive bar count is treated as one bar.
	/// </summary>
	public int GetHpBarIndex()
	{
		if (stageEnemyData == null || stageEnemyData.param == null)
		{
			return 0;
		}
		int hpBarNum = stageEnemyData.param.hpBarNum;
		if (hpBarNum <= 0)
		{
			hpBarNum = 1;
		}
		float f = (float)Hp / (float)MaxHp * ((float)hpBarNum);
		return Mathf.CeilToInt(f) - 1;
	}

	public void SetJustTouchTime(bool isEnable)
	{
		if (isEnable)
		{
			// The dodge collider prefab is loaded and instantiated only on first enable, then
			// reused. It is parented under InGameManager rather than this character, so it only
			// takes the character's position at the moment it is enabled.
			if (m_JustDodgeCollider == null)
			{
				UnityEngine.Object original = Resources.Load("Character/Prefabs/JustDodgeCollider");
				GameObject gameObject = UnityEngine.Object.Instantiate(original) as GameObject;
				m_JustDodgeCollider = gameObject.GetComponent<JustDodgeCollider>();
				m_JustDodgeCollider.onTriggerEnter = OnEnterJustDodge;
				m_JustDodgeCollider.transform.parent = Singleton<InGameManager>.I.transform;
				m_JustDodgeCollider.transform.localScale = Vector3.one;
			}
			if (m_JustDodgeCollider != null)
			{
				m_JustDodgeCollider.gameObject.SetActive(true);
				m_JustDodgeCollider.transform.position = base.transform.position;
			}
		}
		else if (m_JustDodgeCollider != null)
		{
			m_JustDodgeCollider.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Stops any running HitFlash tween on this object, snaps the additive colour to
	/// attackUpFlashColor, then tweens a value from 1 to 0 with ease-in-quad over time seconds,
	/// calling OnUpdateAttackUpColor by name on each step.
	/// </summary>
	public void SetupAttackUpFlash(float time)
	{
		iTween.StopByName(base.gameObject, "HitFlash");
		SetAddColor(attackUpFlashColor);
		iTween.ValueTo(base.gameObject, iTween.Hash("name", "AttackUpFlash", "from", 1f, "to", 0f, "time", time, "easetype", iTween.EaseType.easeInQuad, "onupdate", "OnUpdateAttackUpColor"));
	}

	private void OnUpdateAttackUpColor(float value)
	{
		// Value 1 gives the full flash colour and 0 gives black, so the flash fades out as the
		// tween ends.
		SetAddColor(Color.Lerp(Color.black, attackUpFlashColor, value));
	}

	public virtual bool IsShowNameBossAppear()
	{
		return true;
	}

	public override bool IsStealth()
	{
		// An active Stealth status makes the character stealthy regardless of the base rule.
		if (null != GetStatus(Refer.Status.Stealth))
		{
			return true;
		}
		return base.IsStealth();
	}

	/// <summary>
	/// Switches non-shadow mesh and skinned mesh materials on this object to the stealth shader,
	/// recording each material's first-seen shader in materialShaderMap for ResetStealthShader.
	/// Effect controllers are detached from their parents while this runs, keeping their renderers
	/// out of GetComponentsInChildren, and are reattached to the same parents at the end.
	/// </summary>
	public override void SetupStealthShader()
	{
		SetStealthColor();
		EffectController[] effectControllers = GetComponentsInChildren<EffectController>();
		Transform[] parents = new Transform[effectControllers.Length];
		for (int i = 0; i < effectControllers.Length; i++)
		{
			parents[i] = effectControllers[i].myTransform.parent;
			effectControllers[i].myTransform.parent = null;
		}
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer meshRenderer in meshRenderers)
		{
			// Only the renderer's first material is tested against the shadow material, while
			// every entry of materials is switched.
			if (Singleton<GraphicsManager>.I.IsShadowMaterial(meshRenderer.material))
			{
				continue;
			}
			Material[] materials = meshRenderer.materials;
			foreach (Material material in materials)
			{
				// Only the first shader recorded for a material is kept, so calling this again
				// while stealthed doesn't overwrite the original shader with the stealth one.
				if (!materialShaderMap.ContainsKey(material))
				{
					materialShaderMap[material] = material.shader;
				}
				SetStealthShader(material);
			}
			IsActiveStealthShader = true;
		}
		SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
		{
			// Skinned renderers have only their first material switched.
			if (!Singleton<GraphicsManager>.I.IsShadowMaterial(skinnedMeshRenderer.material))
			{
				if (!materialShaderMap.ContainsKey(skinnedMeshRenderer.material))
				{
					materialShaderMap[skinnedMeshRenderer.material] = skinnedMeshRenderer.material.shader;
				}
				SetStealthShader(skinnedMeshRenderer.material);
			}
		}
		for (int i = 0; i < effectControllers.Length; i++)
		{
			effectControllers[i].myTransform.parent = parents[i];
		}
	}

	private void SetStealthShader(Material material)
	{
		// Overwrites the shader and main colour, and keeps the outline colour's RGB while
		// replacing only its alpha with StealthOutlineAlpha.
		material.shader = Singleton<CharacterManager>.I.stealthShader;
		material.SetColor("_Color", StealthMainColor);
		Color color = material.GetColor("_OutlineColor");
		color.a = StealthOutlineAlpha;
		material.SetColor("_OutlineColor", color);
	}

	/// <summary>
	/// Reapplies the stealth shader and the current status colour to every material recorded by
	/// SetupStealthShader; materials not in the map are left alone.
	/// </summary>
	protected void UpdateStealthShader()
	{
		SetStealthColor();
		foreach (Material key in materialShaderMap.Keys)
		{
			SetStealthShader(key);
		}
	}

	private void SetStealthColor()
	{
		// The main stealth colour is StatusColor with its alpha replaced by StealthMainColorAlpha.
		Color statusColor = StatusColor;
		statusColor.a = StealthMainColorAlpha;
		StealthMainColor = statusColor;
	}

	/// <summary>
	/// Restores each recorded material's original shader and resets _Color to white, then empties
	/// the map so a later SetupStealthShader records shaders afresh. The active flag is cleared
	/// only when at least one material was recorded.
	/// </summary>
	public void ResetStealthShader()
	{
		foreach (Material key in materialShaderMap.Keys)
		{
			key.SetColor("_Color", Color.white);
			Shader shader = materialShaderMap[key];
			key.shader = shader;
			IsActiveStealthShader = false;
		}
		materialShaderMap.Clear();
	}

	public virtual void ShowExplamationMark()
	{
		// Without a status transform no exclamation mark is requested.
		if (null != statusTransform)
		{
			Singleton<InGameManager>.I.InGameUI.RequestExplamationMark(statusTransform);
		}
	}

	public virtual bool IsRunning()
	{
		if (MoveState == MoveStateType.Run)
		{
			return true;
		}
		return false;
	}

	public virtual bool IsRolling()
	{
		// Only CharacterStateAction states can report rolling; any other current state counts as
		// not rolling.
		CharacterStateAction characterStateAction = StateContext.CurrentState as CharacterStateAction;
		if (characterStateAction != null && characterStateAction.IsRolling)
		{
			return true;
		}
		return false;
	}

	public virtual bool IsPredation()
	{
		StateID stateID = (StateID)StateContext.CurrentState.GetID();
		if (stateID == StateID.Predation)
		{
			return true;
		}
		return false;
	}

	public virtual bool IsFlying()
	{
		return false;
	}

	public virtual bool IsUseDirectRotatePathfinding()
	{
		return true;
	}

	/// <summary>
	/// Tests whether the target's weak point lies within radius plus the weak point's own radius on
	/// the horizontal plane and inside a cone of degree around this character's forward. Example:
	/// degree 90 gives a threshold of cos 45° ≈ 0.707, i.e. within 45° either side. With the
	/// default 360 the threshold is -1, so every direction except exactly behind passes.
	/// </summary>
	protected bool IsInsideRadius(StageObject obj, float radius, float degree = 360f)
	{
		Vector3 toTarget = obj.GetWeakPointTransform(null).position - base.transform.position;
		// Height difference is ignored by zeroing y before the distance test.
		toTarget.y = 0f;
		float range = radius + obj.GetWeakPointRadius();
		// Squared lengths are compared, so no square root is taken.
		if (toTarget.sqrMagnitude < range * range)
		{
			float dot = Vector3.Dot(myTransform.forward, toTarget.normalized);
			return dot > Mathf.Cos(degree * ((float)Math.PI / 180f) * 0.5f);
		}
		return false;
	}

	public Color StatusColor
	{
		get
		{
			return _statusColor;
		}
		set
		{
			_statusColor = value;
		}
	}

	public CharacterStatus GetStatus(Refer.Status statusId)
	{
		int index = (int)statusId;
		// Out-of-range ids give null instead of an exception; in-range slots return whatever
		// statusList holds, possibly null.
		if (index < 0 || index >= statusList.Length)
		{
			return null;
		}
		return statusList[index];
	}

	public void ForEachStatus(Action<CharacterStatus> visit)
	{
		if (statusList != null)
		{
			// Visits slots 0 to 73 of statusList; the Unity bool conversion skips null and
			// destroyed status components.
			for (int i = 0; i < 74; i++)
			{
				CharacterStatus characterStatus = statusList[i];
				if ((bool)characterStatus)
				{
					visit(characterStatus);
				}
			}
		}
	}

	public bool HaveBadStatus()
	{
		// Returns at the first present status whose IsBad is true; empty slots are skipped by the
		// Unity bool check.
		for (int i = 0; i < 74; i++)
		{
			CharacterStatus status = GetStatus((Refer.Status)i);
			if ((bool)status && status.IsBad())
			{
				return true;
			}
		}
		return false;
	}

	public CharacterStatus[] GetStatusList()
	{
		// Returns the array itself, so callers see and can change the same slots.
		return statusList;
	}

	/// <summary>
	/// Picks an ailment from stun when isFaint is set, otherwise from the hit's stat field or the
	/// attacker's equipped weapon, and builds the matching status only when defence doesn't prevent
	/// ailments and that ailment's block entry is non-zero. Returns null when nothing applies or
	/// the hit lookup fails; the status is not registered with AddStatus here.
	/// </summary>
	protected CharacterStatus SetupStatusImplFromAilments(StageObject attacker, int attackId, int hitId, bool isFaint, bool isFromHit)
	{
		AttackTable.HitData value = null;
		Refer.AbnormalState abnormalState = Refer.AbnormalState.None;
		int weaponParamStatVal = 0;
		int weaponParamStatVal2 = 0;
		if (isFaint)
		{
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.faint != 0)
			{
				// Stun is called with null hit data on this path.
				return Stun(value);
			}
		}
		else
		{
			// From a hit, the ailment comes from the hit data's stat field and both weapon values
			// stay 0.
			if (isFromHit)
			{
				if (AttackTable.Datas.ContainsKey(attackId))
				{
					value = AttackTable.Datas[attackId].hitDatas.ElementAtOrDefault(hitId);
					if (value == null)
					{
						return null;
					}
					abnormalState = (Refer.AbnormalState)value.stat;
				}
				else
				{
					Debug.LogError("AttackTable.Datas doesn't contain attackId: " + attackId);
					return null;
				}
			}
			else
			{
				// Not from a hit, the attacker's weapon supplies the ailment and its two stat
				// values; a non-Character attacker or one without a weapon leaves the ailment at
				// None, so null is returned.
				Character character = attacker as Character;
				if (character != null && character.EquipWeapon != null)
				{
					WeaponModel.Param param = character.EquipWeapon.param;
					weaponParamStatVal = param.statVal1;
					weaponParamStatVal2 = param.statVal2;
					abnormalState = (Refer.AbnormalState)param.stat;
				}
			}
			switch (abnormalState)
			{
			case Refer.AbnormalState.Dark:
				if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.dark != 0)
				{
					// Darkness takes no weapon values, and the hit data is null when the ailment
					// came from the weapon.
					return SetupDarkness(value);
				}
				break;
			case Refer.AbnormalState.Flame:
				if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.flame != 0)
				{
					return SetupBurning(value, isFromHit, weaponParamStatVal, weaponParamStatVal2);
				}
				break;
			case Refer.AbnormalState.Freeze:
				if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.freeze != 0)
				{
					return Freeze(value, isFromHit, weaponParamStatVal, weaponParamStatVal2);
				}
				break;
			case Refer.AbnormalState.Poison:
				if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.poison != 0)
				{
					return Poison(value, isFromHit, weaponParamStatVal, weaponParamStatVal2);
				}
				break;
			case Refer.AbnormalState.SpPoison:
				if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.spPoison != 0)
				{
					return SpPoison(value, isFromHit, weaponParamStatVal);
				}
				break;
			case Refer.AbnormalState.Shock:
				if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.shock != 0)
				{
					return Shock(value, isFromHit, weaponParamStatVal, weaponParamStatVal2);
				}
				break;
			case Refer.AbnormalState.Slow:
				if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.slow != 0)
				{
					return SpeedDown(value, isFromHit, weaponParamStatVal, weaponParamStatVal2);
				}
				break;
			case Refer.AbnormalState.Sleep:
				if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.sleep != 0)
				{
					return Sleep(value, isFromHit, weaponParamStatVal, weaponParamStatVal2);
				}
				break;
			}
		}
		return null;
	}

	/// <summary>
	/// Maps the hit's effect field to a status setup call. Ailments are gated by
	/// defence.IsPreventStatusAilments plus a matching non-zero StatusAilmentsBlock entry,
	/// Stickiness only by the prevent flag, and buffs such as AtkUp or Invincible aren't gated at
	/// all. Returns null for an unknown attack or hit, a blocked ailment or an unlisted effect.
	/// </summary>
	protected CharacterStatus SetupStatusImpl(StageObject attacker, float upRate, int attackId, int hitId)
	{
		AttackTable.HitData value = null;
		if (AttackTable.Datas.ContainsKey(attackId))
		{
			value = AttackTable.Datas[attackId].hitDatas.ElementAtOrDefault(hitId);
			if (value == null)
			{
				return null;
			}
		}
		else
		{
			Debug.LogError("AttackTable.Datas doesn't contain attackId: " + attackId);
			return null;
		}
		switch ((Refer.Status)value.effect)
		{
		case Refer.Status.Stun:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.faint != 0)
			{
				return Stun(value);
			}
			break;
		case Refer.Status.Freeze:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.freeze != 0)
			{
				return Freeze(value);
			}
			break;
		case Refer.Status.Shock:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.shock != 0)
			{
				return Shock(value);
			}
			break;
		case Refer.Status.Poison:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.poison != 0)
			{
				return Poison(value);
			}
			break;
		case Refer.Status.SpPoison:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.spPoison != 0)
			{
				return SpPoison(value);
			}
			break;
		case Refer.Status.SpeedDown:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.slow != 0)
			{
				return SpeedDown(value);
			}
			break;
		case Refer.Status.Sleep:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.sleep != 0)
			{
				return Sleep(value);
			}
			break;
		case Refer.Status.DebuffSpeedDown:
			return SetupDebuffSpeedDown(value);
		case Refer.Status.SpeedUp:
			return SpeedUp(value);
		case Refer.Status.AttackSpeedUp:
			return AttackSpeedUp(value);
		case Refer.Status.AttackSpeedDown:
			return AttackSpeedDown(value);
		case Refer.Status.Conversion:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.conversion != 0)
			{
				// Conversion and BeeInfest cast the attacker directly, so the attacker must be a
				// Character or a Beehive respectively, or the cast throws.
				Character chara = (Character)attacker;
				return Conversion(chara, value);
			}
			break;
		case Refer.Status.BeeInfest:
		{
			Beehive beehive = (Beehive)attacker;
			return beehive.SetupInfestToChara(this, value);
		}
		case Refer.Status.DamageDown:
			return SetupDamageDown(value);
		case Refer.Status.DamageReflection:
			return SetupDamageReflection(value);
		case Refer.Status.Invincible:
			return SetupInvincible(value);
		case Refer.Status.Stealth:
			return SetupStealth(value);
		case Refer.Status.ForceTarget:
			return SetupForceTarget(value);
		case Refer.Status.Burning:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.flame != 0)
			{
				return SetupBurning(value);
			}
			break;
		case Refer.Status.Darkness:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.dark != 0)
			{
				return SetupDarkness(value);
			}
			break;
		case Refer.Status.Stickiness:
			if (!defence.IsPreventStatusAilments)
			{
				return SetupStickiness(value);
			}
			break;
		case Refer.Status.AtkUp:
			return SetupAtkUp(value);
		case Refer.Status.AtkDown:
			return SetupAtkDown(value);
		case Refer.Status.DefUp:
			return SetupDefUp(value);
		case Refer.Status.DefDown:
			return SetupDefDown(value);
		case Refer.Status.HitUp:
			return SetupHitUp(value);
		case Refer.Status.ElementDamageUp:
			return SetupElementDamageUp(value);
		case Refer.Status.HealUp:
			return SetupHealUp(value);
		case Refer.Status.AtkUpTimes:
			return SetupAtkUpTimes(value);
		case Refer.Status.RaceKillerAdd:
			return SetupRaceKillerAdd(value);
		case Refer.Status.AttackDrain:
			return SetupAttackDrain(value);
		case Refer.Status.DamageCut:
			return SetupDamageCut(value);
		case Refer.Status.Smart:
			return SetupSmart(value);
		case Refer.Status.Regen:
		{
			// Regen healing is computed by the attacker's CreateHealData with upRate; a
			// non-Character attacker yields no status.
			Character character = attacker as Character;
			if (character != null)
			{
				return SetupRegen(character.CreateHealData(value, upRate, true), value);
			}
			break;
		}
		case Refer.Status.PartyRegen:
		{
			Character character = attacker as Character;
			if (character != null)
			{
				return SetupPartyRegen(character.CreateHealData(value, upRate, true), value, true);
			}
			break;
		}
		case Refer.Status.ShadowClone:
			return SetupShadowClone(value);
		case Refer.Status.SkillBan:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.skillBan != 0)
			{
				return SetupSkillBan(value);
			}
			break;
		case Refer.Status.ElementUp:
			return SetupElementUp(value);
		case Refer.Status.DamageBarrier:
			return SetupDamageBarrier(value);
		case Refer.Status.RevengeBarrier:
			return SetupRevengeBarrier(value);
		case Refer.Status.RuleNoSkill:
			return SetupRuleNoSkill(value, 0, true);
		case Refer.Status.RuleNoRolling:
			return SetupRuleNoRolling(value, 0, true);
		case Refer.Status.RuleNoChange:
			return SetupRuleNoChange(value, 0, true);
		case Refer.Status.RuleNoRun:
			return SetupRuleNoRun(value, 0, true);
		case Refer.Status.PartySPRegen:
		{
			Character character = attacker as Character;
			if (character != null)
			{
				return SetupPartySpRegen(character.CreateSpHealData(value, upRate, true, attacker), value, true);
			}
			break;
		}
		case Refer.Status.SkillAtkUpTimes:
			return SetupSkillAtkUpTimes(value);
		// All six orchestra variants share one setup call with the same arguments.
		case Refer.Status.OrchestraBuff:
		case Refer.Status.OrchestraAtkBuff:
		case Refer.Status.OrchestraDefBuff:
		case Refer.Status.OrchestraSpeedBuff:
		case Refer.Status.OrchestraAtkSpeedBuff:
		case Refer.Status.OrchestraDamageCutBuff:
			return SetupOrchestraBuff(value, true);
		}
		return null;
	}

	/// <summary>
	/// Builds a status with SetupStatusImpl, then registers it through AddStatus, whose return
	/// value replaces it and is null-checked; only a registered status is counted in the user's
	/// TotalBadStatusNum and synced through CharacterEffect.
	/// </summary>
	public CharacterStatus SetupStatus(StageObject attacker, float upRate, int attackId, int hitId)
	{
		CharacterStatus characterStatus = null;
		characterStatus = SetupStatusImpl(attacker, upRate, attackId, hitId);
		if (characterStatus != null)
		{
			characterStatus = AddStatus(characterStatus);
			if (characterStatus != null)
			{
				if ((bool)controller && controller.IsUser() && CheckCharacterBadStates((Refer.Status)characterStatus.statusId))
				{
					InGameManager.Result result = Singleton<InGameManager>.I.result;
					result.TotalBadStatusNum++;
				}
				CharacterEffect.SyncEffect(this, (Refer.Status)characterStatus.statusId);
			}
		}
		return characterStatus;
	}

	/// <summary>
	/// Ailment counterpart of SetupStatus: it counts bad statuses for the user the same way but
	/// doesn't call CharacterEffect.SyncEffect.
	/// </summary>
	public CharacterStatus SetupStatusFromAilments(StageObject attacker, int attackId, int hitId, bool isFaint, bool isFromeHit)
	{
		CharacterStatus characterStatus = null;
		characterStatus = SetupStatusImplFromAilments(attacker, attackId, hitId, isFaint, isFromeHit);
		if (characterStatus != null)
		{
			characterStatus = AddStatus(characterStatus);
			if ((bool)characterStatus && (bool)controller && controller.IsUser() && CheckCharacterBadStates((Refer.Status)characterStatus.statusId))
			{
				InGameManager.Result result = Singleton<InGameManager>.I.result;
				result.TotalBadStatusNum++;
			}
		}
		return characterStatus;
	}

	public static bool CheckCharacterBadStates(Refer.Status status)
	{
		// Linear membership test against the static badStatuses array.
		return Array.IndexOf(badStatuses, status) >= 0;
	}

	/// <summary>
	/// An existing poison status is returned unchanged, so another poisoning neither restarts nor
	/// restacks it here; otherwise a new component is added and configured from the hit or, when
	/// not from a hit, from the weapon's two stat values.
	/// </summary>
	public CharacterStatusPoison Poison(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusPoison characterStatusPoison = GetStatus(Refer.Status.Poison) as CharacterStatusPoison;
		if (characterStatusPoison == null)
		{
			characterStatusPoison = base.gameObject.AddComponent<CharacterStatusPoison>();
			if (isFromHit)
			{
				characterStatusPoison.Setup(this, hit);
			}
			else
			{
				characterStatusPoison.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
		}
		return characterStatusPoison;
	}

	/// <summary>
	/// Same reuse rule as Poison, taking only the first weapon stat value.
	/// </summary>
	public CharacterStatusSpPoison SpPoison(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1)
	{
		CharacterStatusSpPoison characterStatusSpPoison = GetStatus(Refer.Status.SpPoison) as CharacterStatusSpPoison;
		if (characterStatusSpPoison == null)
		{
			characterStatusSpPoison = base.gameObject.AddComponent<CharacterStatusSpPoison>();
			if (isFromHit)
			{
				characterStatusSpPoison.Setup(this, hit);
			}
			else
			{
				characterStatusSpPoison.Setup(this, hit, weaponParamStatVal1);
			}
		}
		return characterStatusSpPoison;
	}

	/// <summary>
	/// Hit-only overload used by SetupStatusImpl; it behaves like the four-argument Poison with
	/// isFromHit true.
	/// </summary>
	public CharacterStatusPoison Poison(AttackTable.HitData hit)
	{
		CharacterStatusPoison characterStatusPoison = GetStatus(Refer.Status.Poison) as CharacterStatusPoison;
		if (characterStatusPoison == null)
		{
			characterStatusPoison = base.gameObject.AddComponent<CharacterStatusPoison>();
			characterStatusPoison.Setup(this, hit);
		}
		return characterStatusPoison;
	}
}
