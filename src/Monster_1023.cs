/*
 * Runs the head half of the two-part monster, finding its Monster_1022 body through the spawn
 * entry with the previous cluster id and following it every frame. The head cannot be targeted,
 * ignores damage, status and knockback, and stays off the minimap and boss name display. Each
 * Update snaps it to the body's Head_Pos child, copies the body's target, and picks a motion from
 * the body's state. An original or standalone head dies when its body is missing or dead.
 */
using System.Collections.Generic;
using UnityEngine;

//
// 合体する（ひっくり返る魔）
//
public class Monster_1023 : MiddleMonster
{
	private EnemyAIController				aiController;
	
	private AISystem.GameObjectParameter	bodyMonsterParameter;
	
	private InGameManager.Enemy				bodyEnemyData;
	
	private Monster_1022					bodyMonster;
	
	private Transform						bodyAttachTransform;
	
	protected override void Start()
	{
		base.Start();
		
		aiController = controller as EnemyAIController;
		if (null != aiController && null != aiController.aiRuntimeController)
		{
			bodyMonsterParameter = aiController.aiRuntimeController.controller.GetParameter("BodyMonster") as AISystem.GameObjectParameter;
			// bodyMonster is only assigned in Update, so on a fresh spawn the parameter gets its
			// value there once the body is found.
			if (null != bodyMonsterParameter && null != bodyMonster)
			{
				bodyMonsterParameter.Value = bodyMonster.gameObject;
			}
		}

		// 胴体にあたるスポーンデータを見つける
		foreach (KeyValuePair<int, InGameManager.Stage> stagesPair in Singleton<InGameManager>.I.stages)
		{
			if (!stagesPair.Value.enemies.Contains(stageEnemyData)) continue;
			
			List<InGameManager.Enemy> enemies = stagesPair.Value.enemies.FindAll((InGameManager.Enemy o) =>
			{
				return o.data.group == stageEnemyData.data.group;
			});
			
			// Mirror of the body's lookup: a head with cluster id 5 expects its body at cluster id
			// 4.
			int bodyEnemyDataClusterId = stageEnemyData.data.clusterId - 1;
			bodyEnemyData = enemies.Find((InGameManager.Enemy o) =>
			{
				return o.data.clusterId == bodyEnemyDataClusterId;
			});
			
			break;
		}

		SetHitMode(false);
		
		// ターゲットにはならない
		IsTargetable = false;
	}
	
	protected override void Update()
	{
		base.Update();

		if (null == aiController)
		{
			aiController = controller as EnemyAIController;
			if (null != aiController && null != aiController.aiRuntimeController)
			{
				bodyMonsterParameter = aiController.aiRuntimeController.controller.GetParameter("BodyMonster") as AISystem.GameObjectParameter;
				if (null != bodyMonsterParameter && null != bodyMonster)
				{
					bodyMonsterParameter.Value = bodyMonster.gameObject;
				}
				
				// 一応、生きてたら完全にアイドル状態にする
				if (IsAlive())
				{
					Idle();
				}
			}
		}
		
		if (null == bodyMonster)
		{
			if (null != bodyEnemyData)
			{
				bodyMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find((Character o) =>
				{
					return o.stageEnemyData == bodyEnemyData;
				}) as Monster_1022;
			}
			
			// A head without a body cannot be placed, so an original or standalone one dies and
			// every instance skips the rest of the frame.
			if (null == bodyMonster)
			{
				if (IsOriginal || IsStandalone)
				{
					Death();
				}
				return;
			}
			
			if (null != bodyMonsterParameter)
			{
				bodyMonsterParameter.Value = bodyMonster.gameObject;
			}
		}
		else
		{
			// 胴体が死亡したら道連れで死ぬ
			if (bodyMonster.IsDead() && !IsDead())
			{
				if (IsOriginal || IsStandalone)
				{
					Death();
				}
				return;
			}
			
			// ポジション調整
			if (null == bodyAttachTransform)
			{
				// The attach point is searched once; the head does not move on that frame and from
				// the next frame copies the point's world position and local scale.
				bodyAttachTransform = FindTransformInChildren(bodyMonster.myTransform, "Head_Pos");
			}
			else
			{
				// 位置を調整
				myTransform.position = bodyAttachTransform.position;
				myTransform.localScale = bodyAttachTransform.localScale;
				
				// ターゲットを同期させる
				if (bodyMonster.TargetObject != TargetObject)
				{
					SetTargetObject(bodyMonster.TargetObject);
				}
			}
			
			// スタン時はそれを反映させる
			if (bodyMonster.HaveBadStatus())
			{
				// While the body has any bad status the head plays motion 3 and stops tracking the
				// target.
				ChangePlayMotion(3);
			}
			else
			{
				if (StateContext.CurrentState is CharacterStateIdle)
				{
					ChangePlayMotion(0);
				}
				
				// ターゲットを注視する
				LookupTarget();
			}
			
			// オリジナルはダメージを反映させる
			if (IsOriginal || IsStandalone)
			{
				// Runs after the idle motion choice above, so a damaged body overrides it with
				// motion 2 on the same frame.
				if (bodyMonster.StateContext.CurrentState is CharacterStateDamage)
				{
					if (IsOriginal || IsStandalone)
					{
						Idle();
					}
					ChangePlayMotion(2);
				}
			}
		}
	}
	
	protected override void SetupShadow()
	{
		if (shadows.Count == 0)
		{
			string[] jointNames =
			{
				"body",
			};
			SearchShadows(jointNames, myTransform, ref shadows);
		}
		base.SetupShadow(0.75f);
	}
	
	private void ChangePlayMotion(int id)
	{
		string animationName = GetMotionName(id);
		// Skipping an unchanged name stops the per-frame calls from restarting the cross-fade.
		if (animationName == currentAnimationName) return;
		
		currentAnimationName = animationName;
		Motion.CrossFade(animation, currentAnimationName);
	}
	
	public override void Status(StatusData status)
	{
	}
	
	public override int Damage(DamageData damage)
	{
		// Every hit on the head deals zero damage, just as Status above ignores all status data.
		return 0;
	}
	
	protected override bool CanKnockBack()
	{
		return false;
	}
	
	public override bool IsShowNameBossAppear()
	{
		return false;
	}
	
	public override bool IsDisplayMinimap()
	{
		return false;
	}
}
