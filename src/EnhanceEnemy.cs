/*
 * Breakable object that periodically powers up every living monster. SetupQuestData reads the
 * attack id and an optional interval from the generate data. Update adds 3D delta time and, once
 * the interval is reached, gives each monster the enhancement effect, a sound and a sure-hit
 * attack applied directly through BeHurt.
 */
using UnityEngine;

public class EnhanceEnemy : BreakableObjectBase
{
	private const float collisionLifeTime = 1f;
	private int atkId = -1;
	/// <summary>
	/// Seconds between pulses. It is replaced by generateData.def when that is positive, so a def
	/// of 3 pulses every 3 seconds.
	/// </summary>
	private float interval = 5f;
	private float checkTime;

	private AttackTable.Data attackData;
	private EffectController enhanceEffect;

	public override void PlayBreakEffect()
	{
        if(Singleton<GlobalDataManager>.I.m_Config.graphicsMode ==ConfigModel.Param.GraphicsModeType.Quality){
            Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakWood, myTransform);
        }
	}

	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.box);
	}
	
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		InGameManager.PlacementObject iomData = baseData as InGameManager.PlacementObject;
		if (iomData.generateData == null)
		{
			Debug.LogError(this + "StageObjectMasterが未設定です objId=" + objectId);
			return;
		}
		
		atkId = iomData.generateData.atkId;
		if (!AttackTable.Datas.ContainsKey(atkId))
		{
			Debug.LogError(this + "AttackMasterが未設定です objId=" + objectId + " atkId=" + atkId);
			return;
		}
		if(iomData.generateData.def>0)
		{
			interval = iomData.generateData.def;
		}
		
		attackData = AttackTable.Datas[atkId];
	}

	protected override void Update()
	{
		base.Update();

		checkTime += Singleton<TimeManager>.I.DeltaTime3D;
		if(checkTime < interval) {
			return;
		}
		// Reset to zero rather than reduced by the interval, so overshoot is dropped. With an
		// interval of 5, a jump from 4.98 to 5.01 restarts at 0.
		checkTime = 0;
		var characters =  Singleton<CharacterManager>.I.GetEnemies();
		foreach(var c in characters) {
			Monster monster = c as Monster;
			if(monster == null)
			{
				continue;
			}
			if(monster.IsDead())
			{
				continue;
			}
			CreateAttackCollision (monster);
		}
	}

	private void CreateAttackCollision(Monster monster)
	{	
		if (attackData == null)
		{
			Debug.LogError(this + "AttackMasterが未設定です atkId=" + atkId);
			return;
		}
		// Only one effect handle is held, so in a pulse over several monsters each new effect
		// destroys the previous one and only the last monster keeps it.
		Singleton<EffectManager>.I.Destroy(enhanceEffect, true);
		enhanceEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.ElementFloorSpeedUp, monster.myTransform);
		if(enhanceEffect != null) {
			enhanceEffect.LocalScale = Vector3.one;
			enhanceEffect.isDependRotation = false;
		}
		Singleton<SoundManager>.I.Play(SoundManager.SE.enchant_speedUp);
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision(monster, monster.gameObject, attackData, 0,
		                                                              Vector3.zero, Vector3.zero,
		                                                              string.Empty, 1f);
		ac.attack.IsSurehit = true;
		monster.BeHurt(gameObject, ac);
	}
}
