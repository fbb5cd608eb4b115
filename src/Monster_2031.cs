/*
 * Runs a boss with modes, a catch attack and a pulsing outline shader. The current mode goes to
 * the AI through the ModeId int parameter; ChangeMode enters a mode-change state, and OnModeChange
 * stores the new id and syncs it. While catcherRadius is above zero, Update catches every valid
 * friend within that radius of the catch transform. CatchDamage then hits the caught characters
 * plus any others within a second radius. Death is deferred: on the original or standalone side a
 * POWERDOWN skill runs first, and OnActionEnd then finishes it with base.Death.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Monster_2031 : BossMonster
{
	/// <summary>
	/// Mirrored into modeIdParameter whenever it changes.
	/// </summary>
	private int modeId = 0;//現在のモード
	/// <summary>
	/// Zero turns catching off. StartCatch sets it to the scaled range and EndCatch sets it back to
	/// zero.
	/// </summary>
	private float catcherRadius = 0;//キャッチの判定radius

	//AI
	private AIRuntimeController aiRuntimeController;
	private AISystem.IntParameter	modeIdParameter;
	private bool isLastSkill = false;
	/// <summary>
	/// Phase in radians that UpdateSpecialMaterial advances on each frame the boss is not dead.
	/// </summary>
	private float growTime = 0;
	
	override protected void Start ()
	{
		base.Start ();

		// キャラ用 AI Controller を取得する
		EnemyAIController enemyAiController = controller as EnemyAIController;
		if( null != enemyAiController )
		{
			aiRuntimeController = enemyAiController.aiRuntimeController;
			
			if( null != aiRuntimeController )
			{
				// 最初のモードにしておく
				modeIdParameter = aiRuntimeController.controller.GetParameter("ModeId") as AISystem.IntParameter;
				if( null != modeIdParameter )
				{
					// The AI starts in mode 0.
					modeIdParameter.Value = modeId;
				}
			}
		}
		
		//出現時、常にスキルを使う
		Skill(GetEnemySkillId((int)SkillID.FOODCHAIN));
	}
	
	override protected void Update ()
	{
		base.Update ();
		
		// キャッチしているキャラとの接触判定
		UpdateCatchChara ();

		UpdateSpecialMaterial();
	}
	
	/// <summary>
	/// 死ぬ
	/// </summary>
	public override void Death()
	{
		// A second call returns here, so drops and the death record happen once.
		if(isLastSkill)	return;

		DropItems(items.ToArray());
		DeathEnemyRecode();
		
		// イベントモードです。（他の行動は行なわず、スキルだけ実行）	
		Idle(false);
		
		isLastSkill = true;
		
		//ドロップ等以外では使わない
		if(IsOriginal || IsStandalone)
		{
			// When this runs, OnActionEnd finishes the death after the skill. When neither
			// IsOriginal nor IsStandalone is set, no skill starts here.
			Skill(GetEnemySkillId((int)SkillID.POWERDOWN));
		}
	}
	
	//キャッチしているキャラとのvsキャラ判定
	protected void UpdateCatchChara ()
	{
		// The AI retry further down is also skipped while catching is off.
		if(catcherRadius == 0 || null == CatchTransform)
		{
			return;
		}
		
		Vector3 CatchPos = CatchTransform.position;
		
		//判定を行うべきキャラを取得
		List<Character> fList = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach(var friend in fList)
		{
			if(!friend.IsOriginal && !friend.IsStandalone)
				continue;
				
			//捕食中の物は無視
			if(friend.StateContext.CurrentState is CharacterStatePredation)
			{
				continue;
			}
			
			//キャッチ範囲内
			if((friend.GetCenterPosition() - CatchPos).sqrMagnitude < (catcherRadius * catcherRadius)) 
			{
				// Compares squared distances to avoid a square root. For example, a radius of 2
				// catches anyone whose center is closer than 2, meaning squared distance below 4.
				CatchCharacter(friend);
			}
		}
		
		// AIを取れていない場合、ゲッとする
		if(null == aiRuntimeController)
		{
			// Once the AI is obtained, it also restores mode, rendering and hit detection, and
			// releases held characters.
			EnemyAIController enemyAiController = controller as EnemyAIController;
			if( null != enemyAiController )
			{
				aiRuntimeController = enemyAiController.aiRuntimeController;
							
				if( null != aiRuntimeController )
				{
					// 最初のモードにしておく
					modeIdParameter = aiRuntimeController.controller.GetParameter("ModeId") as AISystem.IntParameter;
					if( null != modeIdParameter )
					{
						modeIdParameter.Value = modeId;
					}

					SetShowRender(true);
					SetHitMode(true);
					
					//残ってるキャラは開放
					ReleaseAllCatchCharacter (false);
					
					//出オチ対策として Idle に設定
					Idle(false);					
				}
			}
		}
	}
	
	//キャッチ開始
	private void StartCatch( object[] args )
	{
		// args[0] is the name of the transform to catch with and args[1] is the range before the
		// model's scale is applied.
		if (2 > args.Length) 
		{
			return;
		}


		//対象とするTransform名
		string targetTransformName = (string)args [0];
		//生成範囲(モデルデータのスケールが掛る前の値)
		float appearRange = (float)args[1];
		
		//残ってる場合があるので先に解放処理を呼んでおく
		ReleaseAllCatchCharacter (false);
		
		// If the transform is not found, catcherRadius keeps whatever value it had before.
		Transform catchObj = SearchTransform (targetTransformName);
		if( null == catchObj ) 
		{
			return;
		}
		
		//キャッチオブジェクトをセットしてキャッチ開始
		SetCatchTransform (catchObj);
	
		// Scale falls back to 1 without stage data. For example, a range of 1.5 at scale 2 gives a
		// radius of 3.
		float Scale = 1f;
		if(null != stageEnemyData ) {
			Scale = stageEnemyData.param.scale;
		}

		//スケールは掛けて保存
		catcherRadius = Scale * appearRange;
	}
	
	//キャッチ終了
	private void EndCatch ()
	{
		// Only stops new catches; characters already held stay held.
		catcherRadius = 0;
	}
	
	//キャラをリリース
	private void ReleaseChara ()
	{
		// Stops catching first, so Update cannot catch the same characters again right after they
		// are released.
		EndCatch ();
		ReleaseAllCatchCharacter (true);
	}
	
	//キャッチしているキャラにダメージ
	public void CatchDamage( object[] args )
	{
		// Needs an active attack, a catch transform, and args holding a boxed int damage and a
		// boxed float unscaled radius.
		if(null == currentAttack)
		{
			return;
		}
		if(null == CatchTransform)
		{
			return;
		}
		if (2 > args.Length) 
		{
			return;
		}


		//判定位置
		Vector3 CatchPos = CatchTransform.position;
		float Scale = stageEnemyData.param.scale;
		//ダメージ量
		int damage = (int)args[0];

		//判定範囲
		float attackRadius = Scale * (float)args [1];

		// Starts from the caught characters and adds valid friends within scale times args[1]. The
		// Contains check keeps anyone from being hit twice.
		List<Character> targetList = new List<Character>(GetCatchCharacters());
		
		//判定を行うべきキャラを取得
		List<Character> fList = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach(var friend in fList)
		{
			if(!friend.IsOriginal && !friend.IsStandalone)
				continue;
				
			//すでに対象に入っている
			if(targetList.Contains(friend))
				continue;
				
			//判定範囲内
			if((friend.GetCenterPosition() - CatchPos).sqrMagnitude < (attackRadius * attackRadius)) {
				targetList.Add(friend);
			}
		}

		// One collision carrying args[0] damage is shared by every target.
		AttackCollision atkPhyCol = AttackCollision.CreateAttackBoxCollision(this, this.gameObject, currentAttack, damage);
		foreach (var targetChara in targetList)
		{					
			targetChara.BeHurt (targetChara.GetWeakPointTransform(this).gameObject, atkPhyCol);
		}
	}
	/// <summary>
	/// 遷移
	/// </summary>
	public void ChangeMode(int mode)
	{
		// Mode 0 passes skill id 0; every other mode uses the HEAVY_GRAVITY skill.
		int skillId = 0;
		if(mode != 0)
		{
			skillId = GetEnemySkillId((int)SkillID.HEAVY_GRAVITY);
		}
		
		var s = new MonsterStateModeChange(this);
		s.Setup(mode, skillId, 0.0f);
		StateContext.SetState(s, true);
	}

	public override void OnModeChange(int id) 
	{
		// Keeps the AI parameter in step with the mode.
		modeId = id;
		if( null != modeIdParameter )
		{
			modeIdParameter.Value = modeId;
		}
	}

	void SetStateCautionIdle ()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this), true);
	}
	
	/// <summary>
	/// action 終了
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);	
		
		//最終スキルを使用したら死亡する
		if(isLastSkill)
		{
			base.Death();
		}
	}

	/// <summary>
	/// 特殊マテリアルの更新
	/// </summary>
	private void UpdateSpecialMaterial()
	{
		// These values stay in place while the boss is dead: outline 0.0005 and bias 0.
		float outline  = 0.0005f;
		float grow_bias = 0f;
		
		if (StateContext.CurrentState is CharacterStateDead)
		{
		}
		else
		{
			// Adding DeltaTime3D times 2π makes the sine complete one cycle per second.
			// inverse_rate runs from 0 to 1, so the outline runs from 0.001 to 0.005 and the bias
			// from 0.5 to 1; at 0.5 they are 0.003 and 0.75.
			growTime += Singleton<TimeManager>.I.DeltaTime3D * Mathf.PI * 2;
			float inverse_rate = (0.5f + 0.5f * Mathf.Sin( growTime ));
			outline = Mathf.Lerp(0.001f, 0.005f, inverse_rate);
			grow_bias  = Mathf.Lerp(0.5f, 1.0f, inverse_rate);
		}
		SetSpecialShaderParams(outline, grow_bias);
	}

	/// <summary>
	/// 特殊マテリアルの値を設定します。
	/// </summary>
	private void SetSpecialShaderParams(float outline_size, float grow_bias)
	{
		if(!Application.isPlaying) return;
		// Only runs in play mode and when a CameraManager exists.
		if(!Singleton<CameraManager>.IsValid()) return;//stage only
	
		float curr_outline_size = outline_size;
	
		Camera camera = this.dispCamera;
		if (camera == null) {
			camera = Singleton<CameraManager>.I.root3D;
		}
		if (camera != null) {
			// Scales the outline with field of view relative to 60. For example, an FOV of 30
			// halves it.
			curr_outline_size *= camera.fieldOfView / 60.0f;
		}
	
		var renderers = GetComponentsInChildren<Renderer>();
		foreach (var renderer in renderers)
		{
			foreach(var mat in renderer.materials)
			{
				if(!isSpecialMaterial(mat))
					continue;
				mat.SetFloat ("_Outline", curr_outline_size);
				mat.SetFloat ("_RimRate", grow_bias);
			}
		}
	}
	
	private bool isSpecialMaterial(Material material)
	{
		if(null == material)
			return false;
		
		// Matches by substring, so both the material name and any suffix added to it still count.
		if(-1 != material.name.IndexOf("mns_mat_20000310_chef"))
		{
			return true;
		}
		
		return false;
	}
	
	// 乗算カラー
	public override void SetMulColor(Color color)
	{
		base.SetMulColor(color);
	
		if(!Application.isPlaying) return;
				
		var renderers = GetComponentsInChildren<Renderer>();
		foreach (var renderer in renderers)
		{
			foreach(var mat in renderer.materials)
			{
				if(!isSpecialMaterial(mat))
					continue;
				// Only special materials get the color in _Color; base.SetMulColor handles all the
				// others.
				mat.SetColor("_Color", color);
			}
		}

		return;
	}
	
	// 加算カラー
	public override void SetAddColor(Color color)
	{
		base.SetAddColor(color);
	
		if(!Application.isPlaying) return;
			
		var renderers = GetComponentsInChildren<Renderer>();
		foreach (var renderer in renderers)
		{
			foreach(var mat in renderer.materials)
			{
				if(!isSpecialMaterial(mat))
				continue;
				// Writes the same _Color property as SetMulColor, only for special materials.
				mat.SetColor("_Color", color);
			}
		}
	}
}
