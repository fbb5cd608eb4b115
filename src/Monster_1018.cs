/*
 * Drives a middle monster that can be tripped and can grab nearby player-side characters. Start,
 * or the first Update that finds an EnemyAIController, binds the IsTackled and IsTackle AI flags.
 * Each Update then runs the trip countdown and, while a catch radius is set, grabs friends near
 * the catch transform. StartCatch and EndCatch switch that per-frame grabbing on and off,
 * CatchDamage hurts whoever is held, and ReleaseChara lets them go.
 */
using System.Collections.Generic;
using UnityEngine;

//
// 踏み潰し魔
//
public class Monster_1018 : MiddleMonster
{
	/// <summary>
	/// Seconds the monster stays tripped once IsTackled turns true; at a 3D delta of 0.02 per frame
	/// the countdown lasts 125 frames.
	/// </summary>
	private const float TackleTime	= 2.5f;
	
	private EnemyAIController				aiController;
	private AISystem.BoolParameter			isTackledParameter;
	private AISystem.BoolParameter			isTackleParameter;
	
	private float							tackleTimer;
	/// <summary>
	/// Catch range already multiplied by the spawn scale; zero or less turns off grabbing in
	/// UpadteCatch.
	/// </summary>
	private float							catcherRadius;
	
	public enum StateID
	{
		Guard				= 28,
		Max					,
	}
	
	protected override void Start()
	{
		base.Start();

		aiController = controller as EnemyAIController;
		if (null != aiController && null != aiController.aiRuntimeController)
		{
			isTackledParameter = aiController.aiRuntimeController.controller.GetParameter("IsTackled") as AISystem.BoolParameter;
			isTackleParameter = aiController.aiRuntimeController.controller.GetParameter("IsTackle") as AISystem.BoolParameter;
		}
	}
	
	public override CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning state = new CharacterStateMoveTurning(this);

		state.timer = Random.Range(0.5f, 1f);
		state.speed = 1f;
		
		StateContext.SetState(state);
		return state;
	}
	
	protected override void Update()
	{
		base.Update();

		// The controller may only be assigned after Start, so the parameters are bound on the
		// first frame a matching controller appears, and the trip state is reset then.
		if (null == aiController)
		{
			aiController = controller as EnemyAIController;
			if (null != aiController && null != aiController.aiRuntimeController)
			{
				isTackledParameter = aiController.aiRuntimeController.controller.GetParameter("IsTackled") as AISystem.BoolParameter;
				isTackleParameter = aiController.aiRuntimeController.controller.GetParameter("IsTackle") as AISystem.BoolParameter;

				tackleTimer = 0f;
				isTackledParameter.Value = false;
				isTackleParameter.Value = false;
				
				// 据え置き側にした時に念のためにReleaseしておかないとバグる
				ReleaseAllCatchCharacter(false);
				
				// 一応、生きてたら完全にアイドル状態にする
				if (IsAlive())
				{
					Idle();
				}
			}
		}
		
		UpdateTackle();
		UpadteCatch();
	}
	
	protected void UpdateTackle()
	{
		if (null == isTackledParameter) return;
		
		if (!isTackledParameter.Value)
		{
			// 通常時
			return;
		}

		// 足を引っ掛けられたら一定の時間は歩行できない
		if (tackleTimer < TackleTime)
		{
			// Counts up only while IsTackled stays true; after 2.5 seconds the flag and timer are
			// cleared and a living monster goes back to idle.
			tackleTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if (tackleTimer >= TackleTime)
			{
				tackleTimer = 0f;
				isTackledParameter.Value = false;

				if (IsAlive())
				{
					Idle();
				}
			}
		}
	}
	
	protected void UpadteCatch()
	{
		if (0f >= catcherRadius) return;
		if (null == CatchTransform) return;
		
		Vector3 position = CatchTransform.position;
		List<Character> characters = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach (Character character in characters)
		{
			if (!character.IsOriginal && !character.IsStandalone) continue;
			
			// 捕食状態の対象は除外
			if (character.StateContext.CurrentState is CharacterStatePredation) continue;
			
			// Squared distances avoid a square root: with a radius of 3, a character 2.9 units
			// away gives 8.41 < 9 and is caught.
			if ((character.GetCenterPosition() - position).sqrMagnitude < catcherRadius * catcherRadius)
			{
				CatchCharacter(character);
			}
		}
	}
	
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		
		// 万が一待機行動中以外で終了する事が会ったら行動終了する
		if (null != isTackleParameter && isTackleParameter.Value &&
			0f != tackleTimer && tackleTimer < TackleTime)
		{
			// Reached only when IsTackle is set and the timer lies strictly between zero and 2.5
			// seconds, so an untouched or finished countdown leaves both flags alone.
			isTackleParameter.Value = false;
			tackleTimer = 0f;
			if (null != isTackledParameter)
			{
				isTackledParameter.Value = false;
			}
		}
	}
	
	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		// The base release is skipped only when no action is running and the ending skill matches
		// GetEnemySkillId(7).
		if (!IsActingAction() && GetEnemySkillId(7) == skill.skillId) return;
		
		base.OnActionEndRelease(skill);
	}
	
	private void StartCatch(object[] args)
	{
		string idName	= (string)args[0];
		float radius	= (float)args[1];
		
		// A missing transform leaves catcherRadius as it was, so an earlier catch keeps running.
		Transform transform = SearchTransform(idName);
		if (null == transform) return;
		
		SetCatchTransform(transform);
		
		// Example: a radius of 2 on a monster spawned at scale 1.5 stores 3; without spawn data
		// the raw radius is used.
		float scale = 1f;
		if (null != stageEnemyData) scale = stageEnemyData.param.scale;
		
		// 移動乗ってると距離ではじくのでスケールをここで乗算しておく
		catcherRadius = scale * radius;
	}
	
	private void EndCatch()
	{
		catcherRadius = 0f;
	}
	
	private void ReleaseChara()
	{
		ReleaseAllCatchCharacter(true);
	}
	
	public void CatchDamage(int attackId)
	{
		// Nothing is hurt without a current attack, and held characters are never released by this
		// method.
		if (null == currentAttack) return;
		
		AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(
			this,
			gameObject,
			currentAttack,
			attackId,
			Vector3.zero,
			Vector3.one,
			string.Empty
		);
		
		Character[] characters = GetCatchCharacters();
		if (null != characters)
		{
			foreach (Character character in characters)
			{
				// One collision is shared by every held character, each hit at its own weak point
				// relative to this monster.
				character.BeHurt(character.GetWeakPointTransform(this).gameObject, attackCollision);
			}
		}
	}
}
