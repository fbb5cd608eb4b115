/*
 * Makes a companion player fight beside its leader, using the enemies that UpdateSensorInside
 * gathers into insideCharacters. Thinking makes a decision every ThinkInterval of 3D time, and
 * only while the unit is idle or moving to a target. It chooses a target, tries an action skill,
 * then either attacks or closes in. With no target it drops its current one and walks back when
 * the leader is over FollowDistance away.
 */
using UnityEngine;

/// <summary>
/// 味方 (助っ人や控えのプレイヤー) のAI.
/// It follows its leader; with an enemy in sight it closes in and attacks with its normal
/// combo, and uses an action skill whenever it has the SP for one.
/// </summary>
public class FriendAIController : ControllerBase
{
	private const float FollowDistance = 3.0f;		//!< これより離れるとリーダーに寄る
	private const float ThinkInterval = 0.3f;		//!< 考える間隔 (秒)

	private Player player;
	private float attackRange = 1.5f;				//!< 攻撃する距離 (武器で変わる)
	private float thinkTimer;
	private int comboIndex;

	/// <summary>
	/// 武器に合わせた準備: rods and bows attack from further away.
	/// </summary>
	public void SetupAIController(Refer.WeaponType weaponType)
	{
		if (owner == null)
		{
			AttachOwner();
		}
		// player stays null when the owner is not a Player, and Thinking then returns false, so
		// this must run before the AI can act.
		player = owner as Player;
		attackRange = (weaponType == Refer.WeaponType.Rod || weaponType == Refer.WeaponType.Bow) ? 5.0f : 1.5f;
	}

	/// <summary>
	/// 視野範囲内の敵
	/// </summary>
	protected override void UpdateSensorInside()
	{
		insideCharacters.Clear();
		float radius = owner.GetSensorRadius();
		foreach (Character enemy in Singleton<CharacterManager>.I.GetEnemies())
		{
			if (enemy == null || enemy.IsDead() || enemy.IsStealth())
			{
				continue;
			}
			if (!owner.IsMatchedRerationShip(enemy, Relationship.Type.Enemy))
			{
				continue;
			}
			// The sensor radius is widened by the enemy's own radius, so a large enemy counts once
			// its edge enters the circle.
			if ((enemy.myTransform.position - owner.myTransform.position).magnitude <= radius + enemy.GetRadius())
			{
				insideCharacters.Add(enemy);
			}
		}
	}

	public override bool Thinking()
	{
		if (!base.Thinking() || player == null)
		{
			return false;
		}
		if (Singleton<StageManager>.IsValid() && !Singleton<StageManager>.I.IsUserControlable())
		{
			return false;
		}
		if (owner.IsDisableThinkingByBadStatus() || owner.IsThinkDelayActive())
		{
			return false;
		}
		thinkTimer += Singleton<TimeManager>.I.DeltaTime3D;
		// Between decisions it still returns true, so the AI counts as running.
		if (thinkTimer < ThinkInterval)
		{
			return true;
		}
		thinkTimer = 0.0f;
		// Only an idle or approaching unit gets new orders, so an attack or skill already playing
		// is not cut off.
		if (!(owner.StateContext.CurrentState is CharacterStateIdle) && !(owner.StateContext.CurrentState is CharacterStateMoveToTarget))
		{
			return true;
		}

		Character target = ChoiceTarget();
		if (target != null)
		{
			owner.SetTargetObject(target);
			if (TryActionSkill())
			{
				return true;
			}
			Vector3 diff = target.myTransform.position - owner.myTransform.position;
			diff.y = 0.0f;
			// This is the gap between the two bodies on the ground plane. Centres 3.0 apart with
			// radii 0.5 and 0.8 leave 1.7, beyond a 1.5 melee range, so it moves in to 1.2.
			if (diff.magnitude - owner.GetRadius() - target.GetRadius() <= attackRange)
			{
				Attack();
			}
			else
			{
				owner.MoveToTarget(true, true, attackRange * 0.8f);
			}
			return true;
		}

		owner.LostTarget();
		Character leader = GetLeaderCharacter();
		if (leader != null && leader != owner && !leader.IsDead())
		{
			if ((leader.myTransform.position - owner.myTransform.position).magnitude > FollowDistance)
			{
				owner.MoveToLeader();
			}
		}
		return true;
	}

	/// <summary>一番近い敵 (強制ターゲットが居ればそれ)</summary>
	private Character ChoiceTarget()
	{
		Character best = null;
		float bestDistance = float.MaxValue;
		foreach (Character chara in insideCharacters)
		{
			if (chara.IsHighHateTarget())
			{
				return chara;
			}
			// Squared distance ranks the same as distance without a square root.
			float distance = (chara.myTransform.position - owner.myTransform.position).sqrMagnitude;
			if (distance < bestDistance)
			{
				bestDistance = distance;
				best = chara;
			}
		}
		return best;
	}

	/// <summary>SPが足りるスキルを使う</summary>
	private bool TryActionSkill()
	{
		if (owner.IsSkillPlaying || owner.IsSkillBanned())
		{
			return false;
		}
		// Slots are tried in order, and the first skill with enough SP that is not banned is
		// played.
		for (int slotNo = 0; slotNo < 4; slotNo++)
		{
			int skillId = player.GetSlotActionSkillId(slotNo);
			if (skillId >= 0 && player.HasSkillSp(skillId) && !player.IsBanSkillBySlotNo(slotNo))
			{
				return player.PlaySkill(skillId, player.GetSkillType(slotNo));
			}
		}
		return false;
	}

	/// <summary>通常攻撃 (コンボを順に)</summary>
	private void Attack()
	{
		owner.FoceLookupTarget();
		// Max avoids a modulo by zero. With ComboNum 3 the attacks cycle through 0, 1, 2, 0.
		int comboNum = Mathf.Max(1, player.ComboNum);
		int skillId = player.GetNormalAttackSkillId(comboIndex % comboNum);
		comboIndex = (comboIndex + 1) % comboNum;
		if (ActionSkillTable.Datas.ContainsKey(skillId))
		{
			player.Skill(skillId);
		}
	}
}
