/*
 * Breakable tube that releases its stage enemies when destroyed. Death plays the break effect and
 * hands base.Death a crush state whose Start calls SpawnEnemy. SpawnEnemy picks the stage enemies
 * whose spawnId equals this object's EventID and whose appear type is ENEMY_TUBE.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EnemyTube : BreakableObjectBase {
	public class EnemyTubeStateCrush : BreakableObjectBase.BreakableObjectStateCrush
	{
		public EnemyTubeStateCrush(PlacementObject p) : base(p) { }
		
		public override void Start()
		{
			base.Start();
			
			EnemyTube et = owner as EnemyTube;
			if (et == null) return;

			et.SpawnEnemy();
		}
	}

    public override void PlayBreakEffect()
    {
        Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakWood, myTransform);
    }

	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.box);
	}
	
	protected override void SetupItems()
	{
	}

	public override void Death()
	{
        PlayBreakEffect();
		// The extra tube effect is used only in Quality graphics mode; -1 is passed otherwise.
		int effctID = -1;
		if( Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Quality)
		{
			effctID = (int)KEffekseerID.TUBE_ENERMY;
		}

		base.Death(effctID, new EnemyTubeStateCrush(this),true);

	}
	
	public void SpawnEnemy()
	{
		var spawnMap = new List<InGameManager.Enemy>();

		int targetSpawnId = this.EventID;
		var enemies = Singleton<StageManager>.I.CurrentStage.enemies.Where(p => p.data.spawnId == targetSpawnId
		                                                                   && p.data.appear == (int)InGameManager.Enemy.Appear.ENEMY_TUBE).ToArray();
		foreach (var enem in enemies) {
			// Hp is refilled to maxHp before spawning, so the enemies start at full health.
			enem.questData.hp = enem.questData.maxHp;
			spawnMap.Add (enem);
		}
		Singleton<StageManager>.I.SpawnEnemies(new KeyValuePair<int, List<InGameManager.Enemy>>(targetSpawnId, spawnMap), false);
	}
}
