/*
 * Runs the body half of a two-part monster whose head is a Monster_1023 spawned in the same group
 * with the next cluster id. Start finds the head's spawn entry, and Update resolves the live head
 * from it, rebinds a late controller, and stops a locally controlled body near its target.
 * BuffAbsorbStart strips eight buffs and debuffs from the current target and keeps copies of their
 * hit data; BuffAbsorb then applies those copies to this monster, so the two must run in that
 * order. Running reuses the walk motion and speed.
 */
using System.Collections.Generic;
using UnityEngine;

//
// 混ぜる魔
//
public class Monster_1022 : MiddleMonster
{
	private EnemyAIController				aiController;
	private InGameManager.Enemy				headEnemyData;
	private Monster_1023					headMonster;
	
	/// <summary>
	/// Filled by BuffAbsorbStart and consumed by BuffAbsorb, which always sets it back to null.
	/// </summary>
	private List<AttackTable.HitData>		absorbBuffHitDatas;
	
	// 吸収するバフ一覧
	private static readonly Refer.Status[]	AbsorbBuffStatusTypeListMaster =
	{
		// range for 1
		Refer.Status.AtkUp,
		Refer.Status.AtkDown,
	
		// range for 2
		Refer.Status.DefUp,
		Refer.Status.DefDown,
	
		// range for 3
		Refer.Status.SpeedUp,
		Refer.Status.SpeedDown,
	
		// range for 4
		Refer.Status.AttackSpeedUp,
		Refer.Status.AttackSpeedDown,
	};
	
	protected override void Start()
	{
		base.Start();
		
		aiController = controller as EnemyAIController;
		
		// 頭部にあたるスポーンデータを見つける
		foreach (KeyValuePair<int, InGameManager.Stage> stagesPair in Singleton<InGameManager>.I.stages)
		{
			// Only the stage whose enemy list holds this monster's own spawn entry is searched,
			// and the loop stops after it whether or not a head was found.
			if (!stagesPair.Value.enemies.Contains(stageEnemyData)) continue;
			
			List<InGameManager.Enemy> enemies = stagesPair.Value.enemies.FindAll((InGameManager.Enemy o) =>
			{
				return o.data.group == stageEnemyData.data.group;
			});
			
			// Example: a body with cluster id 4 looks for cluster id 5 in its group; if none
			// exists headEnemyData stays null and Update never looks for a head.
			int headEnemyDataClusterId = stageEnemyData.data.clusterId + 1;
			headEnemyData = enemies.Find((InGameManager.Enemy o) =>
			{
				return o.data.clusterId == headEnemyDataClusterId;
			});
			
			break;
		}
	}
	
	protected override void Update()
	{
		base.Update();

		if (null == aiController)
		{
			aiController = controller as EnemyAIController;
			if (null != aiController && null != aiController.aiRuntimeController)
			{
				// 一応、生きてたら完全にアイドル状態にする
				if (IsAlive())
				{
					Idle();
				}
			}
		}
		
		// 未取得なら検索する
		if (null == headMonster && null != headEnemyData)
		{
			// Retried every frame until found; the as cast gives null if the matching character is
			// not a Monster_1023.
			headMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find((Character o) =>
			{
				return o.stageEnemyData == headEnemyData;
			}) as Monster_1023;
		}
		
		// オリジナルインスタンスであるならば
		if (IsOriginal || IsStandalone)
		{
			if (StateContext.CurrentState is CharacterStateMoveToTarget)
			{
				// Distance ignores height: a target offset of (2, 5, 2) gives 4 + 4 = 8, within 3
				// squared = 9, so the body goes idle.
				float NearDist = 3f;
				
				Vector3 diff = GetTargetPosition() - myTransform.position;
				diff.y = 0f;
				if (diff.sqrMagnitude <= NearDist * NearDist)
				{
					Idle();
				}
			}
		}
	}
	
	protected void BuffAbsorbStart()
	{
		// Without a Character target nothing is copied and any list left from an earlier call is
		// kept.
		if (null == TargetObject) return;
		
		Character characterTarget = TargetObject as Character;
		if (null == characterTarget) return;
		
		absorbBuffHitDatas = new List<AttackTable.HitData>();
		foreach (Refer.Status statusType in AbsorbBuffStatusTypeListMaster)
		{
			CharacterStatus stat = characterTarget.GetStatus(statusType);
			if (null == stat) continue;
			
			AttackTable.HitData hitData = new AttackTable.HitData();

			hitData.attackId		= stat.hit.attackId;
			hitData.orderId			= stat.hit.orderId;
			hitData.knockBack		= stat.hit.knockBack;
			hitData.knockBackSpeed	= stat.hit.knockBackSpeed;
			hitData.faint			= stat.hit.faint;
			hitData.stat			= stat.hit.stat;
			hitData.statGain		= stat.hit.statGain;
			hitData.statVal1		= stat.hit.statVal1;
			hitData.statVal2		= stat.hit.statVal2;
			hitData.value			= stat.hit.value;
			hitData.num0			= stat.hit.num0;
			hitData.num1			= stat.hit.num1;
			hitData.num2			= stat.hit.num2;
			hitData.targetType		= stat.hit.targetType;
			hitData.target			= stat.hit.target;
			hitData.effect			= stat.hit.effect;
			hitData.type			= stat.hit.type;
			hitData.placementObjectId = stat.hit.placementObjectId;
			hitData.elem			= stat.hit.elem;
			hitData.elemAtk			= stat.hit.elemAtk;
			hitData.attribute		= stat.hit.attribute;
			// Num1 is set to 30 instead of copied, so every absorbed status is set up with that
			// value.
			hitData.Num1			= 30f;
			
			absorbBuffHitDatas.Add(hitData);
			
			// The target loses the status here, at the start of the absorb, while this monster
			// gains it only later in BuffAbsorb.
			stat.End();
			characterTarget.RemoveStatus(statusType);
		}
		
		// The effect on the target appears only when at least one status was taken.
		if (0 >= absorbBuffHitDatas.Count) return;

		EffectController effectController = Singleton<EffectManager>.I.Create(EffectManager.Effect.BulletDropPoint, TargetObject.myTransform);
		effectController.Parent = targetObject.myTransform;
	}
	
	protected void BuffAbsorb()
	{
		if (null != absorbBuffHitDatas && 0 < absorbBuffHitDatas.Count)
		{
			EffectController effectController = Singleton<EffectManager>.I.Create(EffectManager.Effect.BulletDropPoint, myTransform);
			effectController.Parent = myTransform;
			
			foreach (AttackTable.HitData hitData in absorbBuffHitDatas)
			{
				SetupStatus(hitData);
			}
		}
		
		absorbBuffHitDatas = null;
	}
	
	protected CharacterStatus SetupStatus(AttackTable.HitData hitData)
	{
		// The hit data's effect value picks the status type; an existing component of that type is
		// set up again, otherwise a new one is added.
		Refer.Status type = (Refer.Status)hitData.effect;
		CharacterStatus stat = GetStatus(type);
		if (null == stat)
		{
			switch (type)
			{
			case Refer.Status.AtkUp:			stat = gameObject.AddComponent<CharacterStatusAtkUp>();			break;
			case Refer.Status.AtkDown:			stat = gameObject.AddComponent<CharacterStatusAtkDown>();		break;
			case Refer.Status.DefUp:			stat = gameObject.AddComponent<CharacterStatusDefUp>();			break;
			case Refer.Status.DefDown:			stat = gameObject.AddComponent<CharacterStatusDefDown>();		break;
			case Refer.Status.SpeedUp:			stat = gameObject.AddComponent<CharacterStatusSpeedUp>();		break;
			case Refer.Status.SpeedDown:		stat = gameObject.AddComponent<CharacterStatusSpeedDown>();		break;
			case Refer.Status.AttackSpeedUp:	stat = gameObject.AddComponent<CharacterStatusAttackSpeedUp>();	break;
			case Refer.Status.AttackSpeedDown:	stat = gameObject.AddComponent<CharacterStatusAttackSpeedDown>();break;
			
			// Any type outside the eight absorbable ones adds nothing and returns null.
			default:															return null;
			}
		}
		
		stat.Setup(this, hitData);
		
		AddStatus(stat);
		return stat;
	}
	
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}
	
	public override float GetRunSpeed()
	{
		return GetWalkSpeed();
	}
}
