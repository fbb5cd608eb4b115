/*
 * Applies SP heals, SP damage, party-regen heals and status recovery to characters, and decides
 * whether an attack collision affects this character and how much damage it does. Each public
 * entry point first checks for a co-op session. In co-op it builds a packet aimed at this object's
 * stage id: the original or standalone copy broadcasts the packet and applies the effect locally,
 * while a mirror only forwards the packet to the host. Without co-op, target-type rules choose
 * which friends get the effect. The matching *Reserves helpers extend friend-targeted effects to
 * the party or buddy member lists in two-player co-op. The damage helpers read correction tables
 * from the global player data, and m_AttenuatorMap must be filled by InitAttenuatorMap before bow
 * distance correction uses it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Character : StageObject {

	// パーティリジェネ状態の味方を回復する
	protected void RegenHealReserves(HealData healData)
	{
		// The buddy is the player in the co-op buddy slot; it is skipped below because it is not
		// healed through this party loop.
		Player buddy = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
		// Only the main character fans the heal out, so a friend-targeted regen heal reaches the
		// party once rather than once per member.
		if( this == characterManager.myChara )
		{
			if(healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				foreach (Character partyMember in Singleton<InGameManager>.I.partyMembers)
				{
					if (partyMember == this.characterManager.myChara) continue;        //自分
					if (partyMember == buddy)										// バディは除外
						continue;

					// Only members that currently hold the party regen status are healed; the
					// others are passed over without a heal.
					if ( partyMember.GetStatus(Refer.Status.PartyRegen) != null)		//味方戦回復状態だったら回復する。
					{
						partyMember.Heal(healData, false, false);
					}
				}
			}
		}
	}

	// SP回帰を行う、
	public void SpHeal(SpHealData spHealData, bool healReserves = false, bool coopReserves = true)
	{
		// In co-op the SP heal is replicated and then applied locally by the owning copy. Without
		// co-op it is resolved in place: the main character spreads friend-targeted heals to its
		// friends, and any other character applies the heal to itself when the target type names
		// it.
		bool isMultiCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		
		if (isMultiCoop)
		{
			Coop_Model_SpHeal spheal = new Coop_Model_SpHeal(spHealData, healReserves);
			// The receiving side uses dest_object_id to find this character, so the id must be set
			// before either send call.
			spheal.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

			if (IsOriginal || IsStandalone)
			{
				// The packet goes out before the local evaluation, so remote copies and this copy
				// receive the same heal data.
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(spheal, true, null);

				// 自分が回復した
				if (spHealData.Attacker == this)
				{
					if (spHealData.TargetType == Refer.AttackTarget.Myself || spHealData.TargetType == Refer.AttackTarget.Friend)
					{
						EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
					}
				}
				// 対象が仲間、という状況で自分が対象だった
				else if (spHealData.TargetType == Refer.AttackTarget.Friend || spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
				{
					EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
				}
			}
			else if (IsMirror)
			{
				// A mirror does not call EvaluateSpHeal itself; the heal is forwarded to the host.
				Singleton<CoopManager>.I.SendInGameEventPacketToHost(spheal, true, null);
			}

			// coopReserves lets callers such as SpRegenHealReserves pass false, so a heal that is
			// already being spread to reserves does not fan out again.
			if (Singleton<CoopManager>.I.IsCoop2p && coopReserves)
			{
				SpHealReserves(spHealData);
			}
		}
		else
		{
			// The as-cast yields null when the attacker is not a Character, and that null is what
			// IsHelper receives.
			Character attacker = spHealData.Attacker as Character;
			// ヘルパーが回復させた時
			if (Singleton<CharacterManager>.I.IsHelper(attacker))
			{
				// 回復したのは主人公
				if (this == characterManager.myChara)
				{
					if (spHealData.TargetType == Refer.AttackTarget.Friend ||
						spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself ||
						spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
					{
						// When a helper heals with a friend-type target, the main character
						// applies the heal to each friend returned by GetFriends except the helper
						// itself.
						foreach (var friend in Singleton<CharacterManager>.I.GetFriends(null))
						{
							// ヘルパーは除外
							if (friend == characterManager.helper) continue;

							friend.EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
						}
					}
				}
				// 主人公以外は対象が自分か仲間のときだけ回復する
				else if (spHealData.TargetType == Refer.AttackTarget.Myself ||
						 spHealData.TargetType == Refer.AttackTarget.Friend)
				{
					EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
				}
			}
			// シングル時
			else if (this == characterManager.myChara)
			{
				if (spHealData.TargetType == Refer.AttackTarget.Myself ||
					spHealData.TargetType == Refer.AttackTarget.Friend)
				{
					EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
				}

				if (spHealData.TargetType == Refer.AttackTarget.Friend ||
					spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself ||
					spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
				{
					// The main character was handled by the check above, and the helper is skipped
					// here as well, so neither is healed twice.
					foreach (Character partyMember in Singleton<CharacterManager>.I.GetFriends(null))
					{
						if (partyMember == this.characterManager.myChara) continue; // 主人公
						if (partyMember == characterManager.helper) continue; // ヘルパー
						partyMember.EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
					}
				}
			}
			// 対象が仲間、という状況で自分が対象だった
			else if (spHealData.TargetType == Refer.AttackTarget.Friend ||
					 spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself ||
					 spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
			{
				// A non-main character hit by a friend-targeted heal applies it to itself only.
				// The loops above run only for the main character, which prevents the heal from
				// being counted once per friend.
				EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
			}
		}
	}

	/// <summary>
	/// Spreads a friend-targeted SP heal to reserve members in two-player co-op. On the buddy side
	/// it heals buddyMembers with the damage font off; on the main side it heals partyMembers with
	/// the font setting from the data. Both sides skip the main character and the buddy, who
	/// receive the heal through SpHeal directly.
	/// </summary>
	protected void SpHealReserves(SpHealData spHealData)
	{
		Player buddy = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];

		// 自分が2P側
		if (this == buddy)
		{
			if (spHealData.TargetType == Refer.AttackTarget.Friend || spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
			{
				foreach (Character buddyPlayerMember in Singleton<InGameManager>.I.buddyMembers)
				{
					if (buddyPlayerMember == this.characterManager.myChara) continue;
					if (buddyPlayerMember == buddy) continue;

					buddyPlayerMember.EvaluateSpHeal(spHealData.HealValue, false);
				}
			}
		}

		// 自分が1P側
		if (this == characterManager.myChara)
		{
			if (spHealData.TargetType == Refer.AttackTarget.Friend || spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
			{
				foreach (Character partyMember in Singleton<InGameManager>.I.partyMembers)
				{
					if (partyMember == this.characterManager.myChara) continue;
					if (partyMember == buddy) continue;

					partyMember.EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
				}
			}
		}
	}

	// パーティSPリジェネ状態のキャラのSPを回復する
	public void SpRegenHeal(SpHealData healData, bool healReserves = false)
	{
		// Heals SP only for characters holding the party SP regen status. In co-op the owning copy
		// checks that status before broadcasting, and a mirror forwards the heal only when it
		// holds the status. Outside co-op, a call on a character other than the main one heals
		// without any status check.
		bool isMultiCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

		if (isMultiCoop)
		{
			Coop_Model_SpHeal spheal = new Coop_Model_SpHeal(healData, healReserves);
			spheal.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

			if (IsOriginal || IsStandalone)
			{
				// The status check comes before the broadcast, so characters without party SP
				// regen neither send a packet nor gain SP.
				if (GetStatus(Refer.Status.PartySPRegen) != null)
				{
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(spheal, true, null);
					EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
				}
			}
			else if (IsMirror && GetStatus(Refer.Status.PartySPRegen) != null)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketToHost(spheal, true, null);
			}

			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				// In two-player co-op the reserves are always handled first. The buddy is healed
				// here directly only in single-player mode, and only when the buddy holds the
				// status itself.
				SpRegenHealReserves(healData);

				if (Singleton<CoopManager>.I.IsSinglePlayer())
				{
					Player buddy = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
					if (buddy.GetStatus(Refer.Status.PartySPRegen) != null)
					{
						buddy.EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
					}
				}
			}
			else if (Singleton<CoopManager>.I.IsCoop)
			{
				if (!Singleton<CoopManager>.I.IsSinglePlayer())
				{
					// ホストがAIの仲間を回復する
					if (Singleton<CoopManager>.I.IsHostPlayer())
					{
						foreach (Character friend in Singleton<CharacterManager>.I.GetFriends(null))
						{
							if (friend.IsDead()) continue;

							// The as-cast leaves friendAI null for friends not controlled by
							// FriendAIController, and those friends are skipped.
							FriendAIController friendAI = friend.controller as FriendAIController;
							if (friendAI != null && friend.GetStatus(Refer.Status.PartySPRegen) != null)
							{
								friend.SpHeal(healData, false, true);
							}
						}
					}
				}
				else
				{
					// With a single human in a co-op session, every living friend except the main
					// character that holds the status is healed through SpHeal.
					foreach (Character friend in Singleton<CharacterManager>.I.GetFriends(null))
					{
						if (friend == Singleton<CharacterManager>.I.myChara) continue; // 主人公
						if (friend.IsDead()) continue;

						if (friend.GetStatus(Refer.Status.PartySPRegen) != null)
						{
							friend.SpHeal(healData, false, true);
						}
					}
				}
			}
		}
		else if (this == characterManager.myChara)
		{
			if (healData.TargetType == Refer.AttackTarget.Myself || healData.TargetType == Refer.AttackTarget.Friend)
			{
				if (GetStatus(Refer.Status.PartySPRegen) != null)
				{
					EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
				}
			}

			// Friend and FriendWithoutMyself reach the other friends, and only those that hold
			// party SP regen are healed.
			if (healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				foreach (Character friend in Singleton<CharacterManager>.I.GetFriends(null))
				{
					if (friend == characterManager.myChara) continue; // 主人公

					if (friend.GetStatus(Refer.Status.PartySPRegen) != null)
					{
						friend.EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
					}
				}
			}
		}
		else
		{
			EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
		}
	}

	/// <summary>
	/// Spreads a regen SP heal from the main character to party members that hold party SP regen,
	/// excluding the main character and the buddy. SpHeal is called with coopReserves false, so
	/// these calls do not re-enter the reserve spreading in SpHeal.
	/// </summary>
	protected void SpRegenHealReserves(SpHealData healData)
	{
		Player buddy = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];

		// 自分が1P側
		if (this == characterManager.myChara)
		{
			if (healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				foreach (Character partyMember in Singleton<InGameManager>.I.partyMembers)
				{
					if (partyMember == this.characterManager.myChara) continue;
					if (partyMember == buddy) continue;

					if (partyMember.GetStatus(Refer.Status.PartySPRegen) != null)
					{
						partyMember.SpHeal(healData, false, false);
					}
				}
			}
		}
	}

	// SP指定ダメージを与える
	public void SpDamage(SpDamageData spDamageData)
	{
		// This overload never marks the damage as reserve damage.
		SpDamage(spDamageData, false);
	}

	// SP指定ダメージを与える
	public void SpDamage(SpDamageData spDamageData, bool damageReserves)
	{
		// Follows the same co-op routing as SpHeal: the owning copy broadcasts and applies the
		// damage, and a mirror forwards it to the host without applying it locally.
		bool isMultiCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

		if (isMultiCoop)
		{
			Coop_Model_SpDamage spdamage = new Coop_Model_SpDamage(spDamageData, damageReserves);
			spdamage.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

			if (IsOriginal || IsStandalone)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(spdamage, true, null);

				EvaluateSpDamage(spDamageData.DamageValue, spDamageData.IsDrawFont, spDamageData.AttackerPosition);
			}
			else if (IsMirror)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketToHost(spdamage, true, null);
			}

			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				SpDamageReserves(spDamageData);
			}
		}
		else
		{
			// シングルプレイ時
			// 自分に対する指定
			if (this == characterManager.myChara)
			{
				// Enemy is accepted here alongside Myself and Friend, so the main character takes
				// SP damage from an enemy-targeted hit.
				if (spDamageData.TargetType == Refer.AttackTarget.Myself ||
					spDamageData.TargetType == Refer.AttackTarget.Friend ||
					spDamageData.TargetType == Refer.AttackTarget.Enemy)
				{
					EvaluateSpDamage(spDamageData.DamageValue, spDamageData.IsDrawFont, spDamageData.AttackerPosition);
				}

				// 仲間に対する指定
				if (spDamageData.TargetType == Refer.AttackTarget.Friend ||
					spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
				{
					// For friend-type targets the damage is copied to every friend except the main
					// character and the helper; the main character has already been handled above.
					foreach (Character member in Singleton<CharacterManager>.I.GetFriends(null))
					{
						if (member == characterManager.myChara) continue; // 主人公
						if (member == characterManager.helper) continue; // ヘルパー
						member.EvaluateSpDamage(spDamageData.DamageValue, spDamageData.IsDrawFont, spDamageData.AttackerPosition);
					}
				}
			}
			// 自分に対する指定以外
			else
			{
				// A non-main character takes the damage unconditionally, without checking the
				// target type.
				EvaluateSpDamage(spDamageData.DamageValue, spDamageData.IsDrawFont, spDamageData.AttackerPosition);
			}
		}
	}

	/// <summary>
	/// Spreads friend-targeted SP damage in two-player co-op, mirroring SpHealReserves. Buddy
	/// members always get the font flag false, while party members use the flag from the data. Only
	/// Friend and FriendWithoutMyself are spread.
	/// </summary>
	protected void SpDamageReserves(SpDamageData spDamageData)
	{
		Player buddy = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];

		// 自分が2P側
		if (this == buddy)
		{
			if (spDamageData.TargetType == Refer.AttackTarget.Friend || spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				foreach (var buddyPlayerMember in Singleton<InGameManager>.I.buddyMembers)
				{
					if (buddyPlayerMember == this.characterManager.myChara) continue;
					if (buddyPlayerMember == buddy) continue;

					buddyPlayerMember.EvaluateSpDamage(spDamageData.DamageValue, false, spDamageData.AttackerPosition);
				}
			}
		}

		// 自分が1P
		if (this == this.characterManager.myChara)
		{
			if(spDamageData.TargetType == Refer.AttackTarget.Friend || spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				foreach(var partyMember in Singleton<InGameManager>.I.partyMembers)
				{
					if(partyMember == this.characterManager.myChara) continue;
					if(partyMember == buddy) continue;

					partyMember.EvaluateSpDamage(spDamageData.DamageValue, spDamageData.IsDrawFont, spDamageData.AttackerPosition);
				}
			}
		}
	}

	// ステータス回復を回帰を行う
	public void StatusRecovery(StatusData status)
	{
		// 回数チェックのためだけに、先にデータを取得しておく
		AttackTable.HitData hitData = null;

		// The hit data is needed before routing, because single play decides the recipients from
		// hitData.target. An unknown AttackId logs an error and nothing is recovered.
		if (AttackTable.Datas.ContainsKey(status.AttackId))
		{
			hitData = AttackTable.Datas[status.AttackId].hitDatas[status.HitId];
		}
		else
		{
			Debug.LogError("AttackTable.Datas doesn't contain attackId: " + status.AttackId, this);
			return;
		}

		if (hitData == null)
		{
			Debug.LogError("AttackTable.Datas doesn't contain attackId: " + status.AttackId, this);
			return;
		}

		bool isMultiCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

		if (isMultiCoop)
		{
			// The packet carries the full StatusData, which the receiving side needs to repeat the
			// same lookup.
			Coop_Model_Status cmStatus = new Coop_Model_Status(status);
			cmStatus.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

			if (IsOriginal || IsStandalone)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(cmStatus, true, null);
				EvaluateStatusRecovery(status);
			}
			else if (IsMirror)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketToHost(cmStatus, true, null);
			}

			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				StatusRecoveryReserves(status);
			}
		}
		else
		{
			if (this == characterManager.myChara)
			{
				// Target values 1 and 2 apply recovery to the main character, and values 2 and 3
				// apply it to the other friends, so a value of 2 does both. Any other value does
				// nothing for the main character.
				if (hitData.target == 1 || hitData.target == 2)
				{
					EvaluateStatusRecovery(status);
				}
				if (hitData.target == 2 || hitData.target == 3)
				{
					foreach (Character member in Singleton<CharacterManager>.I.GetFriends(null))
					{
						if (member == characterManager.myChara) continue; // 主人公
						if (member == characterManager.helper) continue; // ヘルパー
						member.EvaluateStatusRecovery(status);
					}
				}
			}
			else
			{
				// A non-main character recovers without the target check. EvaluateStatusRecovery
				// still filters on the effect type.
				EvaluateStatusRecovery(status);
			}
		}
	}

	/// <summary>
	/// Repeats the hit-data lookup and spreads recovery to reserves when the target is 2 or 3. On
	/// the buddy side it uses buddyMembers, and on the main side partyMembers. Both sides skip the
	/// main character and the buddy.
	/// </summary>
	protected void StatusRecoveryReserves(StatusData status)
	{
		// 回数チェックのためだけに、先にデータを取得しておく
		AttackTable.HitData hitData = null;

		if (AttackTable.Datas.ContainsKey(status.AttackId))
		{
			hitData = AttackTable.Datas[status.AttackId].hitDatas[status.HitId];
		}
		else
		{
			Debug.LogError("AttackTable.Datas doesn't contain attackId: " + status.AttackId);
			return;
		}

		if (hitData == null)
		{
			return;
		}

		Player buddy = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];

		// 自分が2P側
		if (this == buddy)
		{
			if (hitData.target == 2 || hitData.target == 3)
			{
				foreach (var buddyPlayerMember in Singleton<InGameManager>.I.buddyMembers)
				{
					if (buddyPlayerMember == this.characterManager.myChara) continue;
					if (buddyPlayerMember == buddy) continue;

					buddyPlayerMember.EvaluateStatusRecovery(status);
				}
			}
		}

		// 自分が1P
		if (this == this.characterManager.myChara)
		{
			if (hitData.target == 2 || hitData.target == 3)
			{
				foreach (var partyMember in Singleton<InGameManager>.I.partyMembers)
				{
					if (partyMember == this.characterManager.myChara) continue;
					if (partyMember == buddy) continue;

					partyMember.EvaluateStatusRecovery(status);
				}
			}
		}
	}
	
	// ステータス回復を回帰を行う
	private void EvaluateStatusRecovery(StatusData status)
	{
		// ステータス回復の効果でなければ何もしない
		AttackTable.HitData hitData = null;

		if (AttackTable.Datas.ContainsKey(status.AttackId))
		{
			hitData = AttackTable.Datas[status.AttackId].hitDatas[status.HitId];
		}
		else
		{
			Debug.LogError("AttackTable.Datas doesn't contain attackId: " + status.AttackId);
			return;
		}

		if (hitData == null)
		{
			return;
		}
		// The effect id from the table is read as a status, and every effect other than
		// StatusRecovery is ignored.
		Refer.Status effect = (Refer.Status)hitData.effect;
		int kaifuku_syuturyoku;
		

		if (Refer.Status.StatusRecovery != effect) return;

		// For status recovery, Num0 holds how many statuses to clear; the cast to int drops any
		// fraction, so 2.7 becomes 2.
		kaifuku_syuturyoku = (int)hitData.Num0;        //ステータス回復の時、効果量　＝　回復する個数。

		ReflectStatusRecovery(kaifuku_syuturyoku);
	}

	// --------------------------------------------------------
	// ダメージ計算関連
	// --------------------------------------------------------
	// 攻撃が有効かどうかを調べる
	protected virtual bool IsValidAttackCollision(AttackCollision ac)
	{
		// A missing collision or missing hit data is treated as no hit.
		if (ac == null) return false;
		if (ac.hit == null) return false;

		bool isHitStageObject = false;

		// A collision with no attacker is handled like a stage-object hit.
		if (ac.Attacker == null)
		{
			isHitStageObject = true;
		}
		else
		{
			int attackerLayer = ac.Attacker.gameObject.layer;

			isHitStageObject |= attackerLayer == LayerMask.NameToLayer("StageAction");
			isHitStageObject |= attackerLayer == LayerMask.NameToLayer("StageObject");
			isHitStageObject |= attackerLayer == LayerMask.NameToLayer("BreakableStageObject");
			isHitStageObject |= attackerLayer == LayerMask.NameToLayer("HitStageOnly");
		}

		// Stage hits affect every character whose layer is not Monster, and they bypass the puppet
		// and relationship checks below.
		if (isHitStageObject)
		{
			// モンスター以外はステージオブジェクトの攻撃を喰らうようにする
			if (gameObject.layer != LayerMask.NameToLayer("Monster"))
			{
				return true;
			}

			return false;
		}

		// パペット状態の攻撃者からの攻撃は無効
		if ( IsAttackPuppet(ac) )
		{
			return false;
		}

		if (IsValidAttackRelationship(ac))
		{
			return true;
		}

		return false;
	}

	//攻撃者がパペット状態で、回復・強化系以外の攻撃かどうかを調べる
	protected virtual bool IsAttackPuppet(AttackCollision ac)
	{
		Character attackCharacter = ac.Attacker as Character;

		if (null == attackCharacter)
		{
			return false;
		}

		// Returns true only when the attacker is a puppet and the hit effect is not a heal,
		// reinforcement, status recovery or SP heal; supportive effects from a puppet still go
		// through.
		return !IsHealAttackCollision(ac.hit.effect) && !IsReinforcementAttackCollision(ac.hit.effect, ac.hit.value) && !IsStatusRecoveryAttackCollision(ac.hit.effect) && !IsSpHealAttackCollision(ac.hit.effect) && attackCharacter.IsPuppet;
	}


	/// <summary>
	/// Maps the hit's target type to a rule between the attacker and this character. Any type not
	/// listed, and an Enemy or Friend type with a null attacker, yields false.
	/// </summary>
	private bool IsValidAttackRelationship(AttackCollision ac)
	{
		StageObject attacker = ac.Attacker;
		Refer.AttackTarget acTargetType = (Refer.AttackTarget)ac.hit.target;

		switch (acTargetType)
		{
			case Refer.AttackTarget.All:
				return true;
			case Refer.AttackTarget.AllWithoutMyself:
				return attacker != this;
			case Refer.AttackTarget.Enemy:
				if (attacker != null)
				{
					// Enemy hits also require the race filter in IsValidAttackTargetType to match.
					return IsMatchedRerationShip(attacker, Relationship.Type.Enemy) && IsValidAttackTargetType(ac);
				}
				break;
			case Refer.AttackTarget.Friend:
				if (attacker != null)
				{
					return IsMatchedRerationShip(attacker, Relationship.Type.Friend);
				}
				break;
			case Refer.AttackTarget.FriendWithoutMyself:
				// Requires a friend relationship and excludes the attacker itself; a hit by this
				// character on itself returns false.
				if (attacker != null && IsMatchedRerationShip(attacker, Relationship.Type.Friend))
				{
					return attacker != this;
				}
				break;
			case Refer.AttackTarget.Myself:
				return attacker == this;
			case Refer.AttackTarget.FriendAndReservesWithoutMyself:
				// Any attacker with a friend relationship is accepted, with no separate comparison
				// against this character.
				if (attacker != null && IsMatchedRerationShip(attacker, Relationship.Type.Friend))
				{
					return true;
				}
				break;
		}

		return false;
	}

	//攻撃対象属性を調べる
	private bool IsValidAttackTargetType(AttackCollision ac)
	{
		//全体攻撃
		if( ac.hit.targetType == 0 )
		{
			return true;
		}

		// A nonzero targetType matches when it equals any of this character's three race fields.
		// For example, targetType 5 hits a character whose Race2 is 5.
		return ac.hit.targetType == Race || ac.hit.targetType == Race2 || ac.hit.targetType == Race3;
	}

	protected override int CalculateDamage(DamageData damage)
	{
		float playerDamageDown = 0.0f;
		float preBadStatusDamageAmp = 0.0f;

		// The base calculation runs first, but Invincible still returns 0 afterwards whatever that
		// result was.
		int final_damage = base.CalculateDamage(damage);

		if (null != GetStatus(Refer.Status.Invincible))
		{
			return 0;
		}

		//プレイヤー以外は被ダメージ減少の影響を受ける
		if (!(this is Player))
		{
			preBadStatusDamageAmp += GetStatusUpRate(Refer.Status.DamageDown);
		}
		
		final_damage = (int)(final_damage * (1.0f + playerDamageDown - preBadStatusDamageAmp));

		//ガード以外で計算しただめーじが０以下のときは1にする
		if( damage.IsGuard == false &&  damage.IsBarrier == false &&  damage.IsIgnoreDamage == false &&  final_damage <= 0 ){
			final_damage = 1;
		}

		return final_damage;
	}

	/// <summary>
	/// Adds up the extra damage multipliers for bad statuses on this character. Each applicable
	/// bonus is added and none take priority: sleep, freeze with a Beat attack from a Character,
	/// and the attacker's bad-status killer amps.
	/// </summary>
	protected float GetPreStatusDamageAmp(DamageData damageData)
	{
		float preBadStatusDamageAmp = 0.0f;

		float sleepDamageAmp = Singleton<GlobalDataManager>.I.m_Player.info.badstatusDamageUp.sleep;
		float freezeDamageAmp = Singleton<GlobalDataManager>.I.m_Player.info.badstatusDamageUp.freeze;

		//	優先順位・重複は、全て加算

		//　固定価の効果分を合算
		if (null != GetStatus(Refer.Status.Sleep))
		{
			preBadStatusDamageAmp += sleepDamageAmp;
		}

		if (null != damageData.Attacker)
		{
			//	キャラクターからのダメージで相手が凍結してて、Beat属性
			if (damageData.Attacker is Character && null != GetStatus(Refer.Status.Freeze) && damageData.AttackerWeaponAttribute == Refer.WeaponAttribute.Beat)
			{
				preBadStatusDamageAmp += freezeDamageAmp;
			}

			//	状態異常キラーの増幅値を合算
			if (damageData.Attacker.HasBadStatusKiller)
			{
				// 相手が状態異常なら一度だけLv.0のダメージアンプを加算し、各ステータスの分も加算する
				int statusListCount = 74;
				bool hasBadStatusKiller = false;
				// For each status slot holding an entry, the attacker's killer amp for that index
				// is added. The first entry that counts as a bad state also adds the level-0 amp
				// once. For example, a single bad status adds GetBadStatusKillerAmp(0) plus that
				// status's own amp.
				for (int i = 0; i < statusListCount; i++)
				{
					if (null != statusList[i])
					{
						if (!hasBadStatusKiller && CheckCharacterBadStates((Refer.Status)i))
						{
							preBadStatusDamageAmp += damageData.Attacker.GetBadStatusKillerAmp(0);
							hasBadStatusKiller = true;
						}

						preBadStatusDamageAmp += damageData.Attacker.GetBadStatusKillerAmp(i);
					}
				}
			}
		}
		return preBadStatusDamageAmp;
	}

	/// <summary>
	/// Rebuilds m_AttenuatorMap from the global bow range and amp lists, reusing the list when one
	/// already exists. Entries are paired by index. When the amp list is shorter, the extra ranges
	/// get 0; for example, three ranges and two amps give a third entry with val 0.
	/// </summary>
	private void InitAttenuatorMap()
	{
		if (null == m_AttenuatorMap)
		{
			m_AttenuatorMap = new List<AttenuatorData>();
		}
		m_AttenuatorMap.Clear();

		//レンジごとに減衰率を取る
		foreach (var range in Singleton<GlobalDataManager>.I.m_Player.info.bowAttenuatorRange)
		{
			// IndexOf returns the first match, so the pairing depends on finding each range's
			// position in the list.
			int index = Singleton<GlobalDataManager>.I.m_Player.info.bowAttenuatorRange.IndexOf(range);
			float amp = 0f;
			if (Singleton<GlobalDataManager>.I.m_Player.info.bowAttenuatorAmp.Count > index)
			{
				amp = Singleton<GlobalDataManager>.I.m_Player.info.bowAttenuatorAmp[index];
			}

			m_AttenuatorMap.Add(new AttenuatorData() { range = range, val = amp });
		}
	}

	/// <summary>
	/// Applies only to bow attacks from a player that come from a skill (SkillId not -1) that is
	/// not an action skill; every other attack returns 1.0.
	/// </summary>
	protected float GetBowDistanceCorrection(DamageData damage)
	{
		float distanceCorrection = 1.0f;

		var attackerPlayer = damage.Attacker as Player;

		if (attackerPlayer != null && attackerPlayer.EquipWeapon != null && attackerPlayer.EquipWeapon.type == Refer.WeaponType.Bow && damage.SkillId != -1 && false == attackerPlayer.IsActionSkill(damage.SkillId))
		{
			float dist = damage.Distance;

			// The last entry whose range is below the distance wins. With ranges 10 and 20, values
			// 0.9 and 0.8, and a distance of 25, the result is 0.8. A distance of 5 leaves 1.0.
			foreach (var data in m_AttenuatorMap)
			{
				if (data.range < dist)
				{
					distanceCorrection = data.val;
				}
			}
		}

		return distanceCorrection;
	}


	/// <summary>
	/// Returns a multiplier that shrinks with each hit of a player's skill. It is rate raised to
	/// the power of HitNum, and HitNum 0 gives 1.0.
	/// </summary>
	protected float GetSwordHitNumCorrection(DamageData damage)
	{
		float correction = 1.0f;

		var attackerPlayer = damage.Attacker as Player;

		if (attackerPlayer != null && attackerPlayer.EquipWeapon != null)
		{
			float hitCorrectionRate = 0.0f;
			// Without a configured rate list, only DoubleSword gets a built-in rate of 0.5, and
			// every other weapon keeps 1.0.
			if (null == Singleton<GlobalDataManager>.I.m_Player.info.hitsDownRate)
			{
				if (attackerPlayer.EquipWeapon.type == Refer.WeaponType.DoubleSword)
				{
					hitCorrectionRate = 0.5f;
				}
			}
			else
			{
				// The rate list is indexed by weapon type minus one; a list too short for the type
				// returns 1.0.
				int index = (int)attackerPlayer.EquipWeapon.type - 1;
				if (Singleton<GlobalDataManager>.I.m_Player.info.hitsDownRate.Count <= index)
				{
					return correction;
				}
				hitCorrectionRate = Singleton<GlobalDataManager>.I.m_Player.info.hitsDownRate[index];
			}

			// A rate of 0 is treated as no correction rather than one that zeroes the damage.
			if (0.0f == hitCorrectionRate)
			{
				return correction;
			}

			if (damage.SkillId != -1 && false == attackerPlayer.IsActionSkill(damage.SkillId))
			{
				// Each hit multiplies the correction by the rate. For example, a rate of 0.5 over
				// 3 hits gives 0.125.
				for (int cnt = 0; cnt < damage.HitNum; ++cnt)
				{
					correction *= hitCorrectionRate;
				}
			}
		}

		return correction;
	}

	/// <summary>
	/// Scales positive damage by the correction but keeps at least 1; for example, 10 * 0.05
	/// truncates to 0 and is raised to 1. Zero or negative damage is returned unchanged.
	/// </summary>
	protected int CalculateCorrectionDamage(DamageData damage, int damageValue, float correction)
	{
		if (damageValue > 0)
		{
			damageValue = (int)(damageValue * correction);
			if (damageValue < 1)
			{
				damageValue = 1;
			}
		}
		return damageValue;
	}
}
