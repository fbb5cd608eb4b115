/*
 * Runs a boss that calls reinforcements and releases satellite bullets, with both driven through
 * AI bool parameters. Start looks up the stage entry for the next reinforcement and fetches the
 * IsValidSpawn and IsValidSateliteBullets parameters, setting both to false. Each Update sets the
 * bullet flag while any satellite bullets are tracked, and allows spawning only while no live
 * enemy matches that entry. PopEnemy places copies of the entry in a ring around the boss,
 * corrects their positions with raycasts, and in coop only the room owner spawns them and
 * broadcasts their positions. Death is deferred: on the original or standalone side a final skill
 * runs first, and OnActionEnd then calls base.Death.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Monster_2030 : BossMonster
{
	//最終スキルを使用したかどうか
	private bool isLastSkill = false;
	//追加で生成する敵の情報
	private InGameManager.Enemy popMonsterData = null;
	//AI
	private AIRuntimeController aiRuntimeController;
	//湧いていいかどうか
	private AISystem.BoolParameter	isValidSpwnParameter;
	/// <summary>
	/// Update sets this to true while sateliteBullets holds at least one bullet, and to false
	/// otherwise.
	/// </summary>
	private AISystem.BoolParameter	isValidSateliteBulletsParameter;
	//アマリに出てくる弾
	List<SatelliteBulletController> sateliteBullets = new List<SatelliteBulletController>();


	protected override void Start () 
	{
		//スタートの処理
		base.Start();

		// If the current stage id is unknown, popMonsterData stays null, and both
		// UpdateSpwnMonster and PopEnemy then do nothing.
		if(Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId))
		{
			var	currentStage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
			if(null != currentStage)
			{
				//データがある場合
				if(0 == stageEnemyData.data.appear)
				{
					//自分
					popMonsterData =  currentStage.enemies.Find ( o =>
					{
						// When appear is 0 the chain follows val1. For example, a boss with val1 2
						// picks the first DEFINITE entry in the same group that has val1 3.
						return (o.data.group == stageEnemyData.data.group &&
						        o.data.appear == (int)InGameManager.Enemy.AppearType.DEFINITE &&
						        o.data.val1 == (stageEnemyData.data.val1 + 1));
					});
				}
				else
				{
					//敵増援
					popMonsterData = currentStage.enemies.Find (o =>
					{
						// For any other appear value the chain follows val2 the same way: the
						// entry whose val2 is one above this enemy's own.
						return (o.data.group == stageEnemyData.data.group &&
						        o.data.appear == (int)InGameManager.Enemy.AppearType.DEFINITE &&
						        o.data.val2 == (stageEnemyData.data.val2 + 1));
					});
				}
			}
		}

		// The AI controller may not exist yet at Start. Update retries while aiRuntimeController
		// is still null.
		EnemyAIController enemyAiController = controller as EnemyAIController;
		if( null != enemyAiController )
		{
			aiRuntimeController = enemyAiController.aiRuntimeController;

			if( null != aiRuntimeController )
			{
				isValidSpwnParameter = aiRuntimeController.controller.GetParameter("IsValidSpawn") as AISystem.BoolParameter;
				if( null != isValidSpwnParameter )
				{
					// Spawning starts disallowed, and UpdateSpwnMonster decides it again on each
					// frame.
					isValidSpwnParameter.Value = false;
				}
				isValidSateliteBulletsParameter =  aiRuntimeController.controller.GetParameter("IsValidSateliteBullets") as AISystem.BoolParameter;
				if( null != isValidSateliteBulletsParameter )
				{
					isValidSateliteBulletsParameter.Value = false;
				}
			}
		}
	}

	protected override void Update () 
	{
		//アップデートの処理
		base.Update();

		//死んでもAIは生きている
		if(null == aiRuntimeController)
		{
			// When the AI is obtained after Start, the boss also releases any caught characters,
			// turns rendering and hit detection back on, and goes idle.
			EnemyAIController enemyAiController = controller as EnemyAIController;
			if( null != enemyAiController )
			{
				aiRuntimeController = enemyAiController.aiRuntimeController;

				if( null != aiRuntimeController )
				{
					isValidSpwnParameter = aiRuntimeController.controller.GetParameter("IsValidSpawn") as AISystem.BoolParameter;
					if( null != isValidSpwnParameter )
					{
						isValidSpwnParameter.Value = false;
					}
					isValidSateliteBulletsParameter =  aiRuntimeController.controller.GetParameter("IsValidSateliteBullets") as AISystem.BoolParameter;
					if( null != isValidSateliteBulletsParameter )
					{
						isValidSateliteBulletsParameter.Value = false;
					}
					
					
					ReleaseAllCatchCharacter (false);
					SetShowRender(true);
					SetHitMode(true);
					
					//出オチ対策として Idle に設定
					Idle(false);
				}
			}
		}

		if( null != isValidSateliteBulletsParameter )
		{
			// Kept in step with the list, which CreateSatelliteBullet fills and
			// ClearSatelliteBullet empties.
			isValidSateliteBulletsParameter.Value = (0<sateliteBullets.Count);
		}

		//増援を呼び出します
		UpdateSpwnMonster();
	}

	/// <summary>
	/// 増援を呼び出します
	/// </summary>
	protected void UpdateSpwnMonster()
	{
		// Without a reinforcement entry or the spawn parameter there is nothing to gate.
		if(popMonsterData == null || null == isValidSpwnParameter)
		{
			return;
		}

		List<Character> popMonster = new List<Character>();

		//Case : Myself
		if(0 == stageEnemyData.data.appear)
		{
			// Counts live enemies that share the entry's group, appear and chain value (val1 here,
			// val2 in the other branch). The flag set after this is true only when the count is
			// zero, so a new wave cannot be called while one is still alive.
			popMonster =  Singleton<CharacterManager>.I.GetEnemies().FindAll (o =>
			 {
				return (o.stageEnemyData.data.group == popMonsterData.data.group && 
				        o.stageEnemyData.data.val1 == popMonsterData.data.val1 &&
				        o.stageEnemyData.data.appear == popMonsterData.data.appear);
			});
		}
		//Case : Enemy
		else
		{
			popMonster = Singleton<CharacterManager>.I.GetEnemies().FindAll (o =>
			 {
				return (o.stageEnemyData.data.group == popMonsterData.data.group && 
				        o.stageEnemyData.data.val2 == popMonsterData.data.val2 &&
				        o.stageEnemyData.data.appear == popMonsterData.data.appear);
			});
		}


		//増援の湧いていいかどうか
		isValidSpwnParameter.Value = (0 == popMonster.Count);
	}

	public override void Death ()
	{
		// A second Death call does nothing, so items are dropped and the death is recorded once.
		if(isLastSkill)	return;

		isLastSkill = true;

		DropItems(items.ToArray());
		DeathEnemyRecode();
		
		//ドロップ等以外では使わない
		if(!IsOriginal && !IsStandalone) 
		{
			// When neither IsOriginal nor IsStandalone is set, only the drop and the record happen
			// here, and no final skill starts.
			return;
		}
		
		// イベントモードです。（他の行動は行なわず、スキルだけ実行）	
		Idle(false);
		// The end of this skill reaches OnActionEnd, which finishes the death through base.Death.
		Skill(GetEnemySkillId((int)SkillID.LAST_PRESENT));
	}

	void SetStateCautionIdle ()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this), true);
	}

	//死亡アニメーションは１回再生
	public override void PlayMotionDieLoop ()
	{
		// Cross-fades once into the DIE_LOOP1 motion.
		currentAnimationName = GetMotionName(GS_ConstValue.MOTION_TYPE_DIE_LOOP1);
		Motion.CrossFade (animation, currentAnimationName);
	}
	
	//action 終了処理
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		//最終スキルを使用したら死亡する
		if(isLastSkill)
		{
			// Calls base.Death and not this override, because the override would return at once
			// now that isLastSkill is set.
			base.Death();
		}
	}

	//増援の生成
	private void PopEnemy ( object[] args )
	{
		// args[0] must be a boxed int holding the count and args[1] a boxed float holding the
		// unscaled range. An unboxing cast of any other type throws.
		if(popMonsterData == null)
		{
			return;
		}

		if (2 > args.Length) 
		{
			return;
		}

		//生成数
		int appearCount = (int)args [0];

		//生成範囲
		float appearRange = (float)args[1];

		// In coop only the room owner spawns and then broadcasts positions; a solo game continues
		// past this point.
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool isRoomOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
		
		if(isCoop && !isRoomOwner)
		{
			return;
		}
		
		// The boss's own data and spawn point must exist, even though the spawned copies use
		// popMonsterData's spawnId.
		InGameManager.Enemy enemyBaseData = this.baseData as InGameManager.Enemy;
		if(enemyBaseData == null)
		{
			return;
		}
		
		QuestGenerateModel.Stage.Enemy data = enemyBaseData.data;
		if(data == null)
		{
			return;
		}
		
		//Spawn ポイントを探す
		EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(data.spawnId);
		if (null == spawnPoint)
		{
			return;
		}

		// The map only ever holds popMonsterData's spawnId, so the loop below runs once. Every
		// copy shares that entry's param and data.
		Dictionary<int, List<InGameManager.Enemy>> spawnMap = new Dictionary<int, List<InGameManager.Enemy>> ();

		if( !spawnMap.ContainsKey(popMonsterData.data.spawnId) ) {
			spawnMap.Add (popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
		}
		
		//敵を生み出し、スポーンリストに格納
		for (int i = 0; i < appearCount; ++i)
		{
			InGameManager.Enemy enemy = new InGameManager.Enemy(popMonsterData.param, popMonsterData.data);
			//このスポーンが呼ばれているのは敵がドロップした時なので、ドロップしたとする
			enemy.isItemDroped = true;
			spawnMap[enemy.data.spawnId].Add(enemy);
		}
		
		//スポーン リストによる敵の生成
		foreach (var item in spawnMap)
		{
			// Returns the ids of the spawned objects; a null result skips this spawn group.
			var userdatas = Singleton<StageManager>.I.SpawnEnemies(item, false);
			
			if(null == userdatas)
			{
				continue;
			}
			
			// The index from Select gives each spawned enemy its own place in the ring.
			foreach (var tuple in userdatas.Select((v, i) => new { v, i }))
			{
				var obj = Singleton<StageManager>.I.GetStageObject(tuple.v);
				Character populatedCharacter = obj as Character;
				
				if(null == populatedCharacter)
				{
					continue;
				}
				
				// If this boss has no characterController, every spawned enemy is left where
				// SpawnEnemies put it.
				if(null == characterController)
				{
					continue;
				}
				
				// The ring is split evenly. For example, 4 spawns give 90 degrees, at 0, 90, 180
				// and 270 from the boss's facing, each appearRange times scale away, so range 3
				// with scale 2 gives 6 units.
				float angle = 360f / userdatas.Count();
				
				//position
				Vector3 pos = this.myTransform.position +
					(
						//rotateY 
						( 
							( this.myTransform.rotation * Quaternion.Euler(0, (angle * tuple.i), 0) ) * 
							Vector3.forward * 
							( appearRange * this.stageEnemyData.param.scale ) 
						)
					);

				//見た目の大きさによる補正
				if (null != populatedCharacter.characterController) 
				{
					//障害物として視界を通らないように
					int visibleLayerMask = 0;
					// The & 31 keeps each shift between 0 and 31; an unknown layer name gives -1,
					// which becomes bit 31.
					visibleLayerMask |= (1 << (LayerMask.NameToLayer ("Stage") & 31));
					visibleLayerMask |= (1 << (LayerMask.NameToLayer ("StageAction") & 31));
					visibleLayerMask |= (1 << (LayerMask.NameToLayer ("StageObject") & 31));
					visibleLayerMask |= (1 << (LayerMask.NameToLayer ("BreakableStageObject") & 31));
					visibleLayerMask |= (1 << (LayerMask.NameToLayer ("StageCharaHit") & 31));
					visibleLayerMask |= (1 << (LayerMask.NameToLayer ("HitStageOnly") & 31));

					//自分の方向に対しRay を飛ばして補正をかける
					Vector3 dir = (pos - this.myTransform.position);
					Ray ray = new Ray (this.myTransform.position, dir);	
					
					RaycastHit hit = new RaycastHit ();
					// If stage geometry lies between the boss and the target point, the spawn
					// moves back from the hit point toward the boss by 4 times its controller
					// radius (radius 0.5 gives 2 units), with y kept at 0 or above.
					if( Physics.Raycast (ray, out hit, dir.magnitude, visibleLayerMask) ) 
					{
						Vector3 adjupos = hit.point + ( ( dir * -1 ).normalized * ( populatedCharacter.characterController.radius * 4.0f ) );	
						if( 0 > adjupos.y )
						{
							adjupos.y = 0;
						}
						pos = adjupos;
					}
				}


				//高さ調整
				int layerMask = 0;
				layerMask |= (1 << (LayerMask.NameToLayer ("Stage") & 31));
				layerMask |= (1 << (LayerMask.NameToLayer ("StageCharaHit") & 31));

				var terapos = pos;
				// The point must have Stage or StageCharaHit geometry below it and in all four
				// horizontal directions. If any one of the five rays misses, the spawn is placed
				// on the boss's position.
				if (!Physics.Raycast (new Ray(pos, Vector3.down), float.PositiveInfinity, layerMask) 
				    || !Physics.Raycast (new Ray(pos, Vector3.forward), float.PositiveInfinity, layerMask)
				    || !Physics.Raycast (new Ray(pos, Vector3.back), float.PositiveInfinity, layerMask)
				    || !Physics.Raycast (new Ray(pos, Vector3.right), float.PositiveInfinity, layerMask)
				    || !Physics.Raycast (new Ray(pos, Vector3.left), float.PositiveInfinity, layerMask)) 
				{
					terapos = this.myTransform.position;
				}
				
				
				populatedCharacter.myTransform.position = terapos;
				
				//向いている方向
				populatedCharacter.myTransform.rotation = this.myTransform.rotation;

				//ヘイトも追加しておく
				if(null != TargetObject)
				{
					// Spawns start out aimed at the boss's current target.
					populatedCharacter.AddHate(TargetObject);
				}
				
				//協力プレイなら位置と方向情報を通知
				if(isCoop)
				{
					// Other clients receive the final position and yaw of each spawn, looked up by
					// its stage object id.
					Coop_Model_Position param = new Coop_Model_Position();
					param.position = populatedCharacter.myTransform.position;
					param.direction = populatedCharacter.myTransform.rotation.eulerAngles.y;
					param.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(populatedCharacter);
					
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(param);
				}
			}
		}
	}

	private void CreateSatelliteBullet ( int actId )
	{
		//残っている場合があるので先に解放処理を呼んでおく
		ClearSatelliteBullet ();

		// Fires three bullets and sets their DefaultAngle to 0, 120 and 240 degrees. Shots that
		// are not SatelliteBulletController are not tracked.
		for( int j = 0; 3 > j; j++ )
		{
			BulletController bullet = Shoot( actId, 49, 2.0F );
			SatelliteBulletController sateliteBullet = bullet as SatelliteBulletController;
			if( null != sateliteBullet )
			{
				sateliteBullet.DefaultAngle = 120.0F * j;
				sateliteBullets.Add(sateliteBullet);
			}
		}
	}

	private void ClearSatelliteBullet ()
	{
		//生成してある弾が有る場合は消去しておく
		foreach(var elm in sateliteBullets)
		{
			// Each tracked bullet is released before the list is emptied, so the
			// IsValidSateliteBullets flag turns false on the next Update.
			elm.Release();
		}
		
		sateliteBullets.Clear();
	}
}
