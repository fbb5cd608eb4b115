/*
 * Controls a middle monster that grabs nearby player-side characters, has its own down motions and
 * a set turn speed, and restores its visibility after every skill end but two. CatchChara grabs
 * once around a named transform and reports the result to the IsCatches AI flag. CatchDamage then
 * hurts and releases whoever is held and clears the flag, and while it is set OnActionEndRelease
 * skips the base release. SetObjVisible switches the model and its shadow root together, and
 * poison on this monster gets a fixed damage rate.
 */
using System.Collections.Generic;
using UnityEngine;

public class Monster_1024 : MiddleMonster
{
	
	private EnemyAIController				aiController;
	private AISystem.BoolParameter			isTackledParameter;

	/// <summary>
	/// True while characters grabbed by CatchChara are held; mirrored into the IsCatches parameter.
	/// </summary>
	private bool							isCatches;
	
	private AISystem.BoolParameter			isCatchesParameter;
	
	private GameObject shadowRoot;
	
	protected override void Awake()
	{
		base.Awake();
		RotateSpeed = 3f;
	}
	
	protected override void SetupShadow()
	{
		if (shadows.Count == 0)
		{
			string[] jointNames =
			{
				"Spine",
				"Mouth",
				"Wing2_L",
				"Wing2_R",
				"Wing3_L",
				"Wing3_R",
				"Tail1",
				"Tail3",
			};
			// Shadows are searched only on the first setup; the root from the base call is kept
			// for SetObjVisible, so SetupShadow has to run before it.
			SearchShadows(jointNames, myTransform, ref shadows);
		}
		shadowRoot = base.SetupShadow(0.75f);
	}
	
	public override CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning state = new CharacterStateMoveTurning(this);

		// Each turn lasts a random 0.5 to 1 second at speed 1.
		state.timer = Random.Range(0.5f, 1f);
		state.speed = 1f;
		
		StateContext.SetState(state);
		return state;
	}

	protected override void Start()
	{
		base.Start();

		aiController = controller as EnemyAIController;
		if (null != aiController && null != aiController.aiRuntimeController)
		{
			isTackledParameter = aiController.aiRuntimeController.controller.GetParameter("IsTackled") as AISystem.BoolParameter;
			isCatchesParameter = aiController.aiRuntimeController.controller.GetParameter("IsCatches") as AISystem.BoolParameter;
		}
	}
	
	protected override void Update()
	{
		base.Update();

		// Rebinds when a controller appears after Start, clearing both AI flags and the catch flag
		// and making the monster visible, hittable and empty-handed.
		if (null == aiController)
		{
			aiController = controller as EnemyAIController;
			if (null != aiController && null != aiController.aiRuntimeController)
			{
				isTackledParameter = aiController.aiRuntimeController.controller.GetParameter("IsTackled") as AISystem.BoolParameter;
				isTackledParameter.Value = false;
				
				isCatches = false;
				isCatchesParameter = aiController.aiRuntimeController.controller.GetParameter("IsCatches") as AISystem.BoolParameter;
				isCatchesParameter.Value = false;
				
				SetHitMode(true);
				SetObjVisible(true);
				
				// 据え置き側にした時に念のためにReleaseしておかないとバグる
				ReleaseAllCatchCharacter(true);
				
				// 一応、生きてたら完全にアイドル状態にする
				if (IsAlive())
				{
					Idle();
				}
			}
		}
	}
	
	private void Down()
	{
		// Down duration is drawn from 1.0 to 1.5.
		Down(Random.Range(1.0f, 1.5f));
	}
	
	public override void PlayMotionDownStart()
	{
		currentAnimationName = "anm_11024005_s";
		Motion.CrossFade(animation, currentAnimationName);
	}
	
	public override void PlayMotionDown()
	{
		currentAnimationName = "anm_11024005_l";
		Motion.CrossFade(animation, currentAnimationName);
	}
	
	public override void PlayMotionDownEnd()
	{
		currentAnimationName = "anm_11024005_e";
		Motion.CrossFade(animation, currentAnimationName);
	}
	
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}
	
	public void SetObjVisible(bool isVisible)
	{
		// この形態の場合は影を消す
		shadowRoot.SetActive(isVisible);
		
		SetVisible(isVisible);
	}
	
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		
		// 捕まえて振り回すスキルが終了したなら非表示は解除する
		if (GetEnemySkillId(5) == skill.skillId ||
			GetEnemySkillId(7) == skill.skillId)
		{
		}
		else
		{
			// Skill ends matching GetEnemySkillId(5) or (7) leave hit mode and visibility as they
			// are; every other skill end restores both.
			SetHitMode(true);
			SetObjVisible(true);
		}
	}
	
	public void CatchChara(object[] args)
	{
		string idName	= (string)args[0];
		float radius	= (float)args[1];
		
		Transform transform = SearchTransform(idName);
		if (null == transform) return;
		
		SetCatchTransform(transform);
		
		// Recomputed on every call, so a call that grabs nobody clears an earlier success.
		isCatches = false;
		
		List<Character> characters = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach (Character character in characters)
		{
			if (!character.IsOriginal && !character.IsStandalone) continue;
			
			// Checked once per call against the radius as given, with no spawn scale: a radius of
			// 2 catches a character whose center is 1.9 units away, since 3.61 < 4.
			if ((character.GetCenterPosition() - transform.position).sqrMagnitude < radius * radius)
			{
				// Only a CatchCharacter call that returns true sets the flag.
				if (CatchCharacter(character))
				{
					isCatches = true;	
				}
			}
		}
		
		if (null != isCatchesParameter)
		{
			isCatchesParameter.Value = isCatches;
		}
	}
	
	public void CatchDamage(int attackId)
	{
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
				character.BeHurt(character.GetWeakPointTransform(this).gameObject, attackCollision);
			}
		}
		
		// Everyone is released right after the hit, so each grab deals this damage once and the
		// flag is cleared for the base release to run again.
		ReleaseAllCatchCharacter(true);
		
		isCatches = false;
		
		if (null != isCatchesParameter)
		{
			isCatchesParameter.Value = false;
		}
	}
	
	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		// While characters are held, the base handling at action end is skipped.
		if (isCatches) return;
		
		base.OnActionEndRelease(skill);
	}
	
	public override CharacterStatus AddStatus(CharacterStatus status)
	{
		if (status is CharacterStatusPoison)
		{
			CharacterStatusPoison stat = status as CharacterStatusPoison;
			// Poison on this monster always uses a damage rate of 10, set before the base method
			// adds it.
			stat.DamageRate = 10f;
		}
		return base.AddStatus(status);
	}
}
