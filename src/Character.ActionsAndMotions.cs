/*
 * Runs a character's per-frame movement and turning through its CharacterController, and builds
 * the fan-shaped AngleArea objects that serve as a sensor area and as an action's attack area. An
 * action creates the attack area with CreateAngleArea. AttackInsideArea later hits every character
 * and placement object inside it and fades it out, and OnActionEnd removes any area still left.
 * State changes such as moving, idling, guarding and skills each build a new CharacterState and
 * hand it to StateContext.SetState. Boost statuses add attack value, target changes can be
 * broadcast in co-op, death is handled, and many empty virtual motion hooks are left for
 * subclasses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


/// <summary>
/// キャラクタ
/// とりあえずここに全部まとめちゃう
/// </summary>
public partial class Character : StageObject
{
	/// <summary>
	/// 位置更新
	/// </summary>
	public virtual void UpdatePosition()
	{
		// Without a CharacterController the method returns before rotation as well as before
		// movement.
		if ( null == characterController ) return;

		// Velocity is in units per second and is rebuilt from scratch every frame.
		Vector3 velocity = MoveDirection * MoveSpeed;

		if( IsGravity )
		{
			// Gravity is added as a fixed velocity each frame rather than accumulated, so falling
			// speed never grows beyond the magnitude of Physics.gravity.
			velocity += Physics.gravity;
		}

		// Movement uses Unity's smoothDeltaTime, while UpdateRotation uses the TimeManager's
		// DeltaTime3D, so the two can run on different clocks.
		float deltaTime = Time.smoothDeltaTime;

		// Rotation happens before the enabled and active checks, so a character whose controller
		// is disabled can still turn.
		if( IsEnableRotate() )
		{
			UpdateRotation();
		}

		if( ! characterController.enabled )
		{
			return;
		}

		if( ! gameObject.activeInHierarchy )
		{
			return;
		}

		velocity += PushVelocity;
		// A push counts for one processed frame only. When an earlier return skips this line, the
		// push is kept until a frame gets this far.
		PushVelocity = Vector3.zero;

		// 状態異常のノックバック
		if( statusAilments != null && statusAilments.IsDuringKnockBackPushed )
		{
			velocity += statusAilments.KnockBackPushedVelocity;
		}

		// スリップしていたら前フレームのvelocityを反映させて慣性がついたように見せる
		if( isSlipping )
		{
			// The lerp factor is the frame time. With deltaTime 0.016 the result is 98.4% of last
			// frame's velocity and 1.6% of the new one, so changes build up over many frames.
			velocity = Vector3.Lerp( prevVelocity, velocity, deltaTime );
		}

		// This zeroes everything, including gravity, knockback and the push that was already
		// cleared.
		if( IsInvalidDirection )
		{
			velocity = Vector3.zero;
		}

		if( velocity != Vector3.zero )
		{
			// CharacterController.Move takes a displacement, hence velocity times the frame time.
			characterController.Move( velocity * deltaTime );
		}

		// The final velocity, zero included, is stored for the next frame's slip lerp. It is not
		// updated on the early returns above.
		prevVelocity = velocity;
	}

	protected virtual void UpdateRotation()
	{
		// Quaternion.Lerp clamps its factor to 1. For example, RotateSpeed 10 at 0.02 s covers 20%
		// of the remaining angle per frame, and RotateSpeed times deltaTime of 1 or more snaps
		// straight to TargetRotate.
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;

		myTransform.rotation =
			Quaternion.Lerp( myTransform.rotation, TargetRotate, RotateSpeed * deltaTime );
	}

	/// <summary>
	/// 扇状のエリアを作る
	/// args [0]:degree [1]:radius [2]:time [3]:Color
	/// </summary>
	/// <param name="args">Arguments.</param>
	public AngleArea CreateAngleArea( object[] args )
	{
		// These are direct unboxing casts, so each element must be a boxed float (a boxed int or
		// double throws), and args[3] must be a Vector3 that is read as RGB.
		float		degree	= (float)args[0];
		float		radius	= (float)args[1];
		float		time	= (float)args[2];
		Vector3		color3	= (Vector3)args[3];

		// Only one action area is kept per character, so any earlier one is destroyed before it is
		// replaced.
		if( null != effectArea )
		{
			GameObject.Destroy( effectArea.gameObject );
		}
		// The alpha is always forced to 1 here.
		effectArea = CreateAngleArea( degree, radius, time, new Color( color3.x, color3.y, color3.z, 1f ) );

		// The area stays hidden in game but is still used for hit tests by AttackInsideArea.
		if(Singleton<InGameManager>.IsValid())
		{
			effectArea.renderer.enabled =false;//見えてたら邪魔なので
		}

		return effectArea;
	}

	public AngleArea CreateAngleArea( float degree, float radius, float time, Color color )
	{
		UnityEngine.Object prefab = Resources.Load( "Common/Prefabs/AngleArea" );
		GameObject instance = GameObject.Instantiate( prefab ) as GameObject;
		AngleArea result = instance.GetComponent<AngleArea>();
		// The area knows its owning character, and its colour is stored on the component as well
		// as on the material below.
		result.owner = this;
		result.color = color;

		result.renderer.enabled = true;
		// Parenting at zero offset and identity rotation makes the area follow the character's
		// position and facing.
		result.transform.parent = myTransform;
		result.transform.localPosition = Vector3.zero;
		result.transform.localRotation = Quaternion.identity;

		// A time of zero or less gives a full-size area at once.
		if( time <= 0f )
		{
			result.radius = radius;
			result.degree = degree;
		}
		else
		{
			// A sector narrower than 360 degrees also appears at full size even when a time is
			// given; only full circles grow over time.
			if( degree < 360f )
			{
				result.radius = radius;
				result.degree = degree;
				result.endValue = degree;
			}
			else
			{
				// A full circle starts at radius 0, and endValue carries the target radius. The
				// tween drives 0 to 1 with easeOutQuad and calls OnUpdateCreateRadius on the
				// area's GameObject each update.
				result.radius = 0f;
				result.degree = 360f;
				result.endValue = radius;
				iTween.ValueTo( result.gameObject, iTween.Hash(
					"from", 0f,
					"to", 1f,
					"time", time,
					"easetype", iTween.EaseType.easeOutQuad,
					"onupdate", "OnUpdateCreateRadius"
				));
			}
		}

		// The scale follows the radius, so an animated full circle starts at scale zero.
		result.transform.localScale = Vector3.one * result.radius;

		result.renderer.material.color = color;
		// The shader receives the sector width in degrees through _Angle.
		result.renderer.material.SetFloat( "_Angle", result.degree );

		return result;
	}

	protected void EraseAngleArea( AngleArea target, float time )
	{
		// A null target is ignored, so callers may pass effectArea unchecked.
		if( null == target ) return;

		if( time <= 0f )
		{
			// A time of zero or less destroys the area at once. Otherwise the area's OnUpdateErase
			// and OnCompleteErase handlers receive a 0 to 1 progress over the given time.
			GameObject.Destroy( target.gameObject );
		}
		else
		{
			iTween.ValueTo( target.gameObject, iTween.Hash(
				"from", 0f,
				"to", 1f,
				"time", time,
				"onupdate", "OnUpdateErase",
				"oncomplete", "OnCompleteErase"
			));
		}
	}

	/// <summary>
	/// 視野範囲のセットアップ
	/// </summary>
	public virtual void SetupSensorArea()
	{
	}

	/// <summary>
	/// 視野範囲を最新の状態に更新する.
	/// </summary>
	/// <param name="color">Color.</param>
	/// <param name="degree">Degree.</param>
	/// <param name="radius">Radius.</param>
	protected void SetupSensorArea( Color color, float degree, float radius )
	{
		// The sensor area is created once, with time 0 so it is full size at once, and is then
		// reused by later calls.
		if( null == SensorArea )
		{
			SensorArea = CreateAngleArea( degree, radius, 0f, color );
		}

		if( null != SensorArea )
		{
			// The object is reactivated here because CleanupSensorArea only deactivates it.
			SensorArea.gameObject.SetActive( true );
			// CreateAngleArea enables the renderer, so it is hidden again here.
			SensorArea.renderer.enabled = false;
			// The component's degree and radius are overwritten on every call, so later reads see
			// the latest sensor values.
			SensorArea.degree = degree;
			SensorArea.radius = radius;
			SensorArea.transform.parent = myTransform;
			SensorArea.transform.localPosition = Vector3.zero;
			// The sensor colour keeps its RGB, but its alpha is fixed at 0.25.
			SensorArea.renderer.material.color = new Color( color.r, color.g, color.b, 0.25f );
		}
	}

	public void CleanupSensorArea()
	{
		if( null != SensorArea )
		{
			// The sensor area is deactivated rather than destroyed, so SetupSensorArea can bring
			// it back.
			SensorArea.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// 影を作る
	/// </summary>
	public override GameObject SetupShadow( float radius )
	{
		// ShadowRoot is made once with a neutral local transform and the character's layer, and
		// later calls reuse it.
		if( null == ShadowRoot )
		{
			ShadowRoot = new GameObject( "ShadowRoot" );

			ShadowRoot.transform.parent = myTransform;
			ShadowRoot.transform.localScale = Vector3.one;
			ShadowRoot.transform.localRotation = Quaternion.identity;
			ShadowRoot.transform.localPosition = Vector3.zero;
			ShadowRoot.layer = this.gameObject.layer;
		}

		// Each call adds one shadow per entry in shadows, so calling it again adds another set.
		foreach( GameObject wop in shadows )
		{
			GameObject obj = GameObject.Instantiate( Resources.Load( "Common/Prefabs/Shadow" ) ) as GameObject;
			obj.transform.parent = ShadowRoot.transform;
			obj.GetComponent<CircleShadow>().Parent = wop.transform;
			// The scale is twice the radius, i.e. the diameter; for example, radius 0.5 gives
			// scale 1.
			obj.transform.localScale = Vector3.one * radius * 2f;
			obj.layer = this.gameObject.layer;
		}

		return ShadowRoot;
	}

	/// <summary>
	/// 影設置配置
	/// </summary>
	protected void SearchShadows( string[] targets, Transform parent , ref List<GameObject> list)
	{
		// GetComponentsInChildren returns the parent and all active descendants. The recursion
		// below visits deeper nodes again, and the Contains check keeps the list free of
		// duplicates.
		foreach( Transform child in parent.GetComponentsInChildren<Transform>() )
		{
			// Skips the parent's own Transform, which GetComponentsInChildren includes.
			if( child == parent ) continue;

			// Only exact name matches against targets are collected.
			if( Array.IndexOf( targets, child.name ) != -1 )
			{
				if( list.Contains( child.gameObject ) ) continue;

				list.Add( child.gameObject );
			}

			SearchShadows( targets, child, ref list );
		}
	}

	/// <summary>
	/// ウェポンのセットアップ
	/// </summary>
	public virtual void SetupWeapon( int id )
	{
	}

	public virtual void OnCompleteWarpEffect()
	{
		// Lets every status react to the end of the warp effect.
		ForEachStatus( s => s.OnCompleteWarpEffect() );
	}

	public virtual int GetAttackValue(AttackTable.HitData hit)
	{
		// The base AttackValue plus any AtkUpTimes boost for this hit.
		int value = AttackValue;
		value += GetAttackValueAtkUpTimes(hit);
		return value;
	}

	/// <summary>
	/// Hits whose effect heals, reinforces, recovers status or heals SP are treated as support and
	/// get no attack boost.
	/// </summary>
	private bool IsSupportAttackCollision(AttackTable.HitData hit)
	{
		//防具やサポートスキルの回復エフェクトのだった場合はスキップ
		if (IsHealAttackCollision(hit.effect) ||
		    IsReinforcementAttackCollision(hit.effect , hit.value) ||
		    IsStatusRecoveryAttackCollision(hit.effect) ||
		    IsSpHealAttackCollision(hit.effect))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// ブーストの攻撃力計算
	/// </summary>
	/// <param name="value"></param>
	private int GetAttackValueAtkUpTimes(AttackTable.HitData hit)
	{
		if (IsSupportAttackCollision(hit))
		{
			return 0;
		}

		int add = 0;
		// The boost applies when the status has no category (negative), when no action skill is
		// running, or when the running action skill is in that category. Normal attacks therefore
		// always qualify.
		var skillAtkUp = GetStatus(Refer.Status.AtkUpTimes) as CharacterStatusAtkUpTimes;
		if (skillAtkUp != null)
		{
			var categoty = skillAtkUp.GetCategoty();
			var isNotActionSkill = !IsDuringActionSkill();
			//リベンジ対象技じゃない場合もしくはリベンジ対象外の技の場合はブースト適用外
			var isTargetAction = IsDuringActionSkillCategory(categoty);
			if (categoty < 0 || isNotActionSkill || isTargetAction)
			{
				// The boost is computed from baseAttackValue, not from AttackValue. OnAttack runs
				// each time the boost is added, so calling GetAttackValue twice for one hit
				// notifies the status twice.
				add = GetStatusUpValue((int)baseAttackValue, Refer.Status.AtkUpTimes);
				skillAtkUp.OnAttack();
			}
		}
		return add;
	}

	/// <summary>
	/// ブーストの攻撃力計算
	/// </summary>
	/// <param name="value"></param>
	private int GetAttackValueSkillAtkUpTimes( AttackTable.HitData hit )
	{
		if( IsSupportAttackCollision( hit ) )
		{
			return 0;
		}

		int add = 0;
		// The SkillAtkUpTimes boost is added only while an action skill runs, and the status is
		// marked active so that ActionSkillFinish can report the skill's end.
		var skillAtkUp = GetStatus( Refer.Status.SkillAtkUpTimes ) as CharacterStatusSkillAtkUpTimes;
		if( skillAtkUp != null )
		{
			if( IsDuringActionSkill() )
			{
				add = GetStatusUpValue( (int)baseAttackValue, Refer.Status.SkillAtkUpTimes );
				skillAtkUp.isActivate = true;
			}
		}
		return add;
	}

	/// <summary>
	/// ブーストの攻撃力計算
	/// </summary>
	/// <param name="value"></param>
	public float GetSkillAtkUpTimesRate( AttackTable.HitData hit )
	{
		if( IsSupportAttackCollision( hit ) )
		{
			return 0;
		}

		float rate = 0.0f;
		// The rate is the status rate plus BuffBoostRate during an action skill, and 0 otherwise
		// or for support hits. Like the method above, it also marks the status active.
		var skillAtkUp = GetStatus( Refer.Status.SkillAtkUpTimes ) as CharacterStatusSkillAtkUpTimes;
		if( skillAtkUp != null )
		{
			if( IsDuringActionSkill() )
			{
				rate = skillAtkUp.GetRate() + BuffBoostRate;
				skillAtkUp.isActivate = true;
			}
		}
		return rate;
	}

	/// <summary>
	/// ガードで軽減される被ダメージを計算
	/// </summary>
	/// <param name="weaponAttribute"></param>
	/// <returns></returns>
	protected virtual int GetGuardValue( Refer.WeaponAttribute weaponAttribute )
	{
		// The base character reduces no damage by guarding; subclasses return their own value.
		return 0;
	}

	private void AttackInsideArea( string orderNos )
	{
		// The input is a comma list, and one entry is picked uniformly because Random.Range's int
		// maximum is exclusive. For example, "3,7" uses attack 3 or 7.
		string[] ROs = orderNos.Split( ',' );
		int r = UnityEngine.Random.Range( 0, ROs.Length );
		int index = 0;
		// An entry that cannot be parsed, including the single empty entry from an empty string,
		// leaves index at 0.
		int.TryParse( ROs[r], out index );
		AttackInsideArea( index );
	}

	public void AttackInsideArea( int attackId )
	{
		// Hits characters only, unless the hit itself is a Stock effect.
		AttackInsideArea_Impl( attackId , false );
	}

	public void AttackInsideAreaWithPlacement( int attackId )
	{
		// Also hits placement objects inside the area.
		AttackInsideArea_Impl( attackId , true );
	}

	/// <summary>
	/// アクション時に設定されている扇エリア内にいる対象に攻撃する
	/// </summary>
	/// <param name="atkId"></param>
	public void AttackInsideArea_Impl( int attackId , bool hasIncludePlacementObject )
	{
		// A local copy is used so that a Stock effect can add to it below.
		bool hasIncludePlacementObject__ = hasIncludePlacementObject;

		// With no area there is nothing to hit, and nothing is erased.
		if (effectArea == null)
		{
			return;
		}

		// Without a current attack, no hit is applied, but the area is still erased below.
		if( null != currentAttack )
		{
			// The AttackCollision is added as a component on the area's own GameObject and goes
			// away with it.
			AttackCollision ac = effectArea.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker( this );
			// attackId must index an existing hit entry. Otherwise the method returns early,
			// leaving effectArea in place with the collision attached.
			if (attackId < currentAttack.hitDatas.Count &&
				null != currentAttack.hitDatas[attackId])
			{
				ac.hit = currentAttack.hitDatas[attackId];
			}
			else
			{
				return;
			}

			int atkval = GetAttackValue(ac.hit);
			// The attack value passed here already includes the AtkUpTimes boost for this hit.
			ac.SetCollisionData(1, atkval, Hit );

			if( StateContext.CurrentState != null )
			{
				if( StateContext.CurrentState is CharacterStateAction )
				{
					// The collision records the skill id only when the current state is an action.
					ac.skillId = ( StateContext.CurrentState as CharacterStateAction ).SkillId;
				}
			}

			// For Others and Another targets, FilterOwner is passed to the search; all other
			// targets search with no filter.
			bool isSkip = ( ac.hit.target == AttackTable.HitData.Target.Others || ac.hit.target == AttackTable.HitData.Target.Another );
			// The cache lists are shared across calls, so they are cleared before each use.
			cacheCharaList.Clear();
			if( !isSkip )
			{
				effectArea.GetCharactersInside( ref cacheCharaList, null );
			}
			else
			{
				effectArea.GetCharactersInside( ref cacheCharaList, effectArea.FilterOwner );
			}

			cachePlacementObjectList.Clear();
			// A Stock effect always takes placement objects into account.
			hasIncludePlacementObject__ |= (ac.hit.effect == (int)EffectManager.AttackStatus.Stock);
			if( hasIncludePlacementObject__ )
			{
				effectArea.GetPlacementObjectsInside( ref cachePlacementObjectList );
			}

			// The divergence number defaults to 1. For Stock it becomes the count of valid
			// targets, which can be 0 if every candidate is filtered out.
			ac.SetDivergenceNumber( 1 );
			if( ac.hit.effect == (int)EffectManager.AttackStatus.Stock )
			{
				if( cacheCharaList.Count > 0 || cachePlacementObjectList.Count > 0 )
				{
					int cnt = CountDivergenceTargetInAngleArea( cacheCharaList, cachePlacementObjectList, ac );
					ac.SetDivergenceNumber( cnt );
				}
			}

			for( int i = 0 ; i < cacheCharaList.Count ; ++i )
			{
				// Each character is hit once at its main weak point, then once more for each extra
				// weak point that lies inside the area, all with the same collision.
				cacheCharaList[i].BeHurt(cacheCharaList[i].GetWeakPointTransform(null).gameObject, ac);
				List<Character.ExtWeakPointInfo> extpoints = cacheCharaList[i].GetExtWeakPointsTransform(null);
				if (extpoints != null)
				{
					foreach( Character.ExtWeakPointInfo info in extpoints )
					{
						if( effectArea.IsInside( info ) )
						{
							cacheCharaList[i].BeHurt(info.transform.gameObject, ac);
						}
					}
				}
			}

			if( hasIncludePlacementObject__ )
			{
				foreach( PlacementObject po in cachePlacementObjectList )
				{
					if( null != po )
					{
						po.BeHurt( ac );
					}
				}
			}
		}

		// The area fades out over 0.5 and the reference is dropped, so the next action creates a
		// fresh one.
		EraseAngleArea( effectArea, 0.5f );
		effectArea = null;
	}

	/// <summary>
	/// 分散攻撃時の分散数計算
	/// </summary>
	/// <param name="charaList"></param>
	/// <param name="ac"></param>
	protected int CountDivergenceTargetInAngleArea( List<Character> charaList, List<PlacementObject> poList, AttackCollision ac )
	{
		// For example, two live characters with a valid relationship plus one breakable object
		// with MaxHp 10 give 3.
		int cnt = 0;

		foreach( Character chara in charaList )
		{
			if( null == chara ) continue;
			if( chara.IsDead() ) continue;
			if( !chara.IsValidAttackRelationship( ac ) ) continue;

			cnt++;
		}
		foreach( PlacementObject po in poList )
		{
			if( null == po ) continue;
			if( po.IsDead() ) continue;
			// Objects with MaxHp of 1 or less, and objects that are not BreakableObjectBase, are
			// not counted.
			if( po.MaxHp <= 1 ) continue;
			if( (po as BreakableObjectBase) == null ) continue;

			if( !po.IsValidAttackRelationship( ac ) ) continue;

			cnt++;
		}

		return cnt;
	}

	/// <summary>
	/// ターゲットの方を向く
	/// </summary>
	public virtual Vector3 GetTargetPosition()
	{
		// Without a target object, the stored TargetPosition is used unchanged.
		if( null == TargetObject ) return TargetPosition;

		Vector3 position = TargetObject.GetWeakPointTransform(null).position;
		// The point is flattened to the character's own height so that facing stays horizontal.
		position.y = myTransform.position.y;

		return position;
	}

	/// <summary>
	/// AIで攻撃などの対象となる（ネットワークで届いたターゲットを持つ）オブジェクトを取得.
	/// ※ターゲットは必ずしもインゲームでハンドリング可能ではないのでこちらを使用
	/// </summary>
	/// <returns></returns>
	public virtual StageObject GetHandlingTargetObject()
	{
		// The base character has no handling target; subclasses supply one.
		return null;
	}

	/// <summary>
	/// ターゲットを設定.
	/// </summary>
	/// <param name="target"></param>
	public void SetTargetObject( StageObject target )
	{
		// Only the original or a standalone instance changes its target locally here.
		if( IsOriginal || IsStandalone )
		{
			SetTargetObjectImpl( target );
		}

		// In co-op, only the original broadcasts, and only for a non-null, non-standalone target.
		// Clearing the target is never sent.
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool isSendTarget = (target != null) && !target.IsStandalone;
		if( isCoop && IsOriginal )
		{
			if( isSendTarget )
			{
				var packetTarget = new Coop_Model_Target();
				packetTarget.TargetObjectId = Singleton<StageManager>.I.GetStageObjectId(target);
				packetTarget.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Target>( packetTarget, false, null );
			}
		}
	}

	/// <summary>
	/// ターゲットを設定.
	/// </summary>
	/// <param name="target"></param>
	private void SetTargetObjectImpl( StageObject target )
	{
		StageObject beforeTarget = TargetObject;

		TargetObject = target;

		// Setting the same target again, or clearing it, leaves the sensor area alone.
		if( TargetObject == beforeTarget )
		{
			return;
		}

		if( TargetObject == null )
		{
			return;
		}

		// The sensor area is hidden only when a new, non-null target is acquired.
		CleanupSensorArea();
	}

	/// <summary>
	/// 指定座標に移動
	/// </summary>
	/// <param name="targetPosition">ターゲットの座標</param>
	public virtual CharacterStateMoveToPos MovePos( Vector3 targetPosition, bool use_path_find, bool forcedRun )
	{
		// A dead character gets no new state and null is returned.
		if( IsDead() ) return null;

		CharacterStateMoveToPos move = new CharacterStateMoveToPos( this );
		move.goalPosition = targetPosition;
		move.IsUsePathFinding = use_path_find;
		move.IsForcedRun = forcedRun;
		// SetState replaces whatever state is current.
		StateContext.SetState( move );

		return move;
	}

	/// <summary>
	/// アイドル
	/// </summary>
	public virtual void Idle( bool isSkillWaitingMode = false )
	{
		CharacterStateIdle idle = new CharacterStateIdle( this );
		// Setup receives whether the idle is a skill-waiting idle.
		idle.Setup( isSkillWaitingMode );
		StateContext.SetState( idle );
	}

	public virtual void IdleFromAction(int skillId , float actionTimer )
	{
		CharacterStateIdle idle = new CharacterStateIdle( this );
		idle.Setup( false );
		// The idle state carries the previous skill id and action time for later use.
		idle.PrevSkillId = skillId;
		idle.PrevActionTime = actionTimer;
		StateContext.SetState( idle );
	}

	/// <summary>
	/// 移動
	/// </summary>
	public virtual void Move()
	{
	}

	/// <summary>
	/// リーダーに寄っていく
	/// </summary>
	public virtual void MoveToLeader()
	{
		// The leader is followed with path finding and without forced running.
		if( null != controller.GetLeaderCharacter() )
		{
			MovePos( controller.GetLeaderCharacter().myTransform.position, true, false );
		}
	}

	/// <summary>
	/// ターゲットの方向を向く
	/// </summary>
	public void LookupTarget()
	{
		if( null == TargetObject ) return;

		// This only sets the goal; UpdateRotation turns toward it over later frames.
		Vector3 diff = GetTargetPosition() - myTransform.position;
		diff.y = 0.0f;

		TargetRotate = Util.LookRotation( diff );
	}

	/// <summary>
	/// 即座にターゲットに体の向きを合わせます
	/// </summary>
	public void FoceLookupTarget()
	{
		if ( null == TargetObject ) return;

		Vector3 diff = GetTargetPosition() - myTransform.position;
		diff.y = 0.0f;
		
		// Both the goal and the actual rotation are set, so there is no interpolation.
		TargetRotate = myTransform.rotation = Util.LookRotation( diff );
	}
	
	/// <summary>
	/// ターゲットに移動
	/// </summary>
	public virtual CharacterStateMoveToTarget MoveToTarget()
	{
		return MoveToTarget( true, false );
	}

	public CharacterStateMoveToTarget RunToTarget()
	{
		return MoveToTarget( true, true );
	}

	/// <summary>
	/// ターゲットに移動
	/// </summary>
	public virtual CharacterStateMoveToTarget MoveToTarget( bool use_path_find, bool forcedRun )
	{
		// When the current state is already moving to the target with path finding requested, it
		// is returned as is, and forcedRun is not applied to it.
		if( IsDead() ) return null;

		// 既にCharacterStateMoveToTargetで、経路探索を使うなら
		// 現在のStateのままにしましょう.
		if( StateContext.CurrentState.GetID() ==
			CharacterState.ID.MOVE_TO_TARGET ) {
			if( use_path_find ) {
				return StateContext.CurrentState as CharacterStateMoveToTarget;
			}
		}

		CharacterStateMoveToTarget move = new CharacterStateMoveToTarget( this );
		move.IsUsePathFinding = use_path_find;
		move.IsForcedRun = forcedRun;
		StateContext.SetState( move );

		return move;
	}

	/// <summary>
	/// コンストラクタ指定に stop_distance という引数を追加.
	/// （CharacterStateMoveToTarget.StopDistance にどうぞ.）
	/// </summary>
	public virtual CharacterStateMoveToTarget MoveToTarget( bool use_path_find, bool forcedRun, float stopDistance )
	{
		// When the existing state is reused, neither forcedRun nor stopDistance is applied to it.
		if( IsDead() ) return null;

		// 既にCharacterStateMoveToTargetで、経路探索を使うなら
		// 現在のStateのままにしましょう.
		if( StateContext.CurrentState.GetID() ==
			CharacterState.ID.MOVE_TO_TARGET )
		{
			if( use_path_find ) {
				return StateContext.CurrentState as CharacterStateMoveToTarget;
			}
		}

		CharacterStateMoveToTarget move = new CharacterStateMoveToTarget( this );
		move.IsUsePathFinding = use_path_find;
		move.IsForcedRun = forcedRun;
		move.StopDistance = stopDistance;
		StateContext.SetState( move );

		return move;
	}

	/// <summary>
	/// Unlike MoveToTarget, this skips the death check and always creates a new state.
	/// </summary>
	public CharacterStateMoveToTarget MoveToTargetForced()
	{
		CharacterStateMoveToTarget move = new CharacterStateMoveToTarget( this );
		move.IsUsePathFinding = true;
		move.IsForcedRun = false;
		StateContext.SetState( move );
		
		return move;
	}

	/// <summary>
	/// ターゲットまで経路探索して移動
	/// </summary>
	public virtual CharacterStateMoveToTargetPaths MoveToTargetPaths(List<Vector3> paths)
	{
		// While already following paths, the new paths are ignored and the current state is
		// returned.
		if( StateContext.CurrentState is CharacterStateMoveToTargetPaths )
		{
			return StateContext.CurrentState as CharacterStateMoveToTargetPaths;
		}

		CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths( this );
		// The points are copied one by one into the state's own list.
		foreach (var path in paths)
		{
			state.paths.Add(path);
		}
		StateContext.SetState( state );

		return state;
	}

	/// <summary>
	/// ターゲットに向かって移動
	/// </summary>
	public virtual CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning state = new CharacterStateMoveTurning( this );
		StateContext.SetState( state );

		return state;
	}

	/// <summary>
	/// ターゲットから離れる方向に移動
	/// </summary>
	public virtual CharacterStateMoveBack MoveBack()
	{
		CharacterStateMoveBack state = new CharacterStateMoveBack( this );
		StateContext.SetState( state );

		return state;
	}

	/// <summary>
	/// ステップイン（瞬間的な移動）
	/// </summary>
	/// <param name="dir"></param>
	public virtual void StepIn( Vector3 dir )
	{
	}
	/// <summary>
	/// アクションする（スキル指定）
	/// </summary>
	/// <param name="skillId">Skill ID.</param>
	public virtual CharacterStateAction Skill( int skillId )
	{
		// -1 is passed as the attack id.
		return Skill( skillId, -1 );
	}

	/// <summary>
	/// アクションする（スキル指定）
	/// </summary>
	/// <param name="skillId">Skill ID.</param>
	/// <param name="attackId">Attack ID.</param>
	public virtual CharacterStateAction Skill( int skillId, int attackId )
	{
		// An unknown skill is logged and null is returned with no state change.
		if( !IsValidSkill( skillId ) )
		{
			Debug.LogError( "Not Found! Skill ID : " + skillId );
			return null;
		}
		
		CharacterStateAction action = new CharacterStateAction( this );
		action.Setup( skillId, attackId );
		StateContext.SetState( action );

		return action;
	}

	/// <summary>
	/// 攻撃してる時の装飾
	/// </summary>
	public void SetupAttackFlash(Refer.ActionSkillCategory skillCategory)
	{
		// NonAlert skills get no attack decoration.
		if(skillCategory == Refer.ActionSkillCategory.NonAlert)
		{
			return;
		}

		// Any earlier flash and warning are stopped first. StopCoroutine by name works because the
		// coroutine is also started by name below.
		iTween.StopByName( gameObject, "HitFlash" );

		StopEffect( EffectManager.Effect.AlwaysHitAttackWarning );
		StopCoroutine( "UpdateAlwaysHitAttackColor" );

		if( skillCategory == Refer.ActionSkillCategory.ThrowAttack ||
			skillCategory == Refer.ActionSkillCategory.AlwaysHitAttack )
		{
			EffectController ec = PlayEffect( EffectManager.Effect.AlwaysHitAttackWarning, name, Vector3.zero );
			if( null != ec && null != characterController )
			{
				// The warning effect is four times the character radius across and flat in Y, and
				// it ignores the character's scale and rotation.
				float radius = GetRadius() * 4.0f;
				ec.LocalScale = new Vector3( radius, 0f, radius );
				ec.isDependScale = false;
				ec.isDependRotation = false;
			}

			StartCoroutine( "UpdateAlwaysHitAttackColor" );
		}
		else
		{
			// The additive flash fades from 1 to 0 over 0.5, with OnUpdateAttackColor applying
			// each value. The counter makes each tween id unique.
			SetAddColor( attackFlashColor );
			iTween.ValueTo( gameObject, iTween.Hash(
				"id", "attack" + totalAttackCount,
				"name", "AttackFlash",
				"from", 1.0f,
				"to", 0.0f,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeInQuad,
				"onupdate", "OnUpdateAttackColor"
			));
		}

		totalAttackCount++;

		// The counter wraps to 0 when it reaches int.MaxValue.
		if( totalAttackCount >= int.MaxValue )
		{
			totalAttackCount = 0;
		}
	}

	IEnumerator UpdateAlwaysHitAttackColor()
	{
		SetAddColor( Color.red );

		// This runs four pulses. Each half steps time by fixedDeltaTime while waiting 0.02 s, so
		// the number of steps depends on fixedDeltaTime.
		for( int i = 0; i < 4; ++i )
		{
			float time = 0f;
			while( 0.1f > time )
			{
				time += Time.fixedDeltaTime;
				// While time stays at or below 0.1, 0.1/time is 1 or more and Color.Lerp clamps
				// it. With a fixedDeltaTime of 0.02, the factors run 5, 2.5, 1.67, 1.25 and 1.
				SetMulColor( Color.Lerp( Color.white, alwaysHitAttackFlashMulColor, 0.1f / time ) );
				yield return new WaitForSeconds( 0.02f );
			}

			time = 0f;
			while( 0.1f > time )
			{
				time += Time.fixedDeltaTime;
				SetMulColor( Color.Lerp( alwaysHitAttackFlashMulColor, Color.white, 0.1f / time ) );
				yield return new WaitForSeconds( 0.02f );
			}
		}

		// The multiply and additive colours are restored to neutral at the end.
		SetMulColor( Color.white );
		SetAddColor( Color.black );
	}

	void OnUpdateAttackColor( float value )
	{
		// A value of 1 gives the full attackFlashColor and 0 gives black, i.e. no added colour.
		SetAddColor( Color.Lerp( Color.black, attackFlashColor, value ) );
	}

	/// <summary>
	/// 指定したアクションされたアクションする
	/// </summary>
	public CharacterStateAction PlayActionObjectTable( ActionObjectTable aot, int skillId )
	{
		CharacterStateAction action = new CharacterStateAction( this );
		// The action table is applied before Setup runs.
		action.SetupActionObjectTable( aot );
		action.Setup( skillId );
		StateContext.SetState( action );

		return action;
	}

	public CharacterStateAction PlayActionPath( string skillPath , ActingActionMode actingActiong = ActingActionMode.Normal ,bool isNoDamage = false )
	{
		CharacterStateAction action = new CharacterStateAction( this );
		action.SetupSkillPath( skillPath , actingActiong );
		// IsNoDamage is set on the action after the skill path is set up.
		action.IsNoDamage = isNoDamage;
		StateContext.SetState( action );

		return action;
	}

	public virtual void OnActionEnd( ActionSkillTable.Data skill )
	{
		// Only action skills report their finish to the SkillAtkUpTimes status.
		if( skill != null && skill.IsActionSkill() )
		{
			ActionSkillFinish();
		}

		// Per-action flags are reset here, so anything that reads them later sees a character that
		// is no longer acting.
		IsShoot = false;
		IsSkillPlaying = false;
		m_IsInOrderMove = false;
		m_IsManualDirection = false;
		if ( EquipWeapon != null )
		{
			EquipWeapon.SetTrailActive ( false );
		}

		if( null != controller )
		{
			controller.OnActionEnd( skill );
		}

		// AngleAreaをクリア
		if( null != effectArea )
		{
			// Any attack area left over is destroyed at once instead of fading.
			EraseAngleArea( effectArea, 0f );
			effectArea = null;
		}

		// アクションディレイのリセット
		InitThinkDelayCounter();

		ResetSensorUp();
	}

	private void ActionSkillFinish()
	{
		var skillAtkUp = GetStatus( Refer.Status.SkillAtkUpTimes ) as CharacterStatusSkillAtkUpTimes;
		if( skillAtkUp != null )
		{
			skillAtkUp.OnSkillFinish();
		}
	}

	/// <summary>
	/// スローエネミーの影響下にあるかどうか
	/// </summary>
	/// <returns>The think delay active.</returns>
	public virtual bool IsThinkDelayActive()
	{
		// The delay is active while any time remains.
		return m_ThinkDelayTimeRemain > 0f;
	}
	
	/// <summary>
	/// スローエネミーの影響度にしたがって初期化する
	/// </summary>
	public virtual void InitThinkDelayCounter()
	{
		// The counter is refilled only while the player's slow-think-delay flag is on; otherwise
		// it is left as it was.
		if( Singleton<GlobalDataManager>.IsValid() &&
			Singleton<GlobalDataManager>.I.m_Player.info.IsActiveSlowThinkDelay )
		{
			m_ThinkDelayTimeRemain = m_ThinkDelayTimeMax;
		}
	}
	
	/// <summary>
	/// 思考ディレイの減算
	/// </summary>
	public virtual void UpdateThinkDelayCounter()
	{
		// The counter counts down on the 3D delta time, can go slightly below zero, and then
		// stops.
		if( m_ThinkDelayTimeRemain > 0f && Singleton<TimeManager>.IsValid() )
		{
			m_ThinkDelayTimeRemain -= Singleton<TimeManager>.I.DeltaTime3D;
		}
	}

	public virtual void OnActionEndAfter( IState state )
	{
	}

	/// <summary>
	/// ガード
	/// </summary>
	public virtual void Guard()
	{
		// Guards with a time of 1.
		Guard( 1f );
	}

	public virtual void Guard( float time )
	{
		CharacterStateGuard state = new CharacterStateGuard( this );
		state.time = time;
		StateContext.SetState( state );
	}

	public virtual void OnGuardEnd()
	{
	}

	/// <summary>
	/// 操作なしの時のモーションを再生する
	/// </summary>
	public virtual void PlayMotionIdle()
	{
	}

	/// <summary>
	/// チャージだけ行ってる時のモーションを再生する
	/// </summary>
	public virtual void PlayMotionIdleCharge()
	{
	}

	public virtual void PlayMotionIdleStun()
	{
	}

	public virtual void PlayMotionEmergencyDetour()
	{
	}

	public virtual void PlayMotionSkillWaiting()
	{
	}

	public virtual void PlayMotionGuard()
	{
	}

	public virtual void PlayMotionGuardEnd()
	{
	}

	/// <summary>
	/// 歩行モーションを再生する
	/// </summary>
	public virtual void PlayMotionWalk()
	{
	}

	/// <summary>
	/// チャージ歩行モーションを再生する。
	/// チャージ中の場合は移動速度が遅くなるモーション。
	/// </summary>
	public virtual void PlayChargeWalk()
	{
	}

	public virtual void PlayWalkStealthily( bool isRight )
	{
	}

	/// <summary>
	/// 走行モーションを再生する
	/// </summary>
	public virtual void PlayMotionRun()
	{
	}

	/// <summary>
	/// 被弾時のモーションを再生する
	/// </summary>
	public virtual void PlayMotionDamage()
	{
	}

	/// <summary>
	/// 死亡時のモーションを再生する
	/// </summary>
	public virtual void PlayMotionDie()
	{
	}

	public virtual void PlayMotionDieLoop()
	{
	}

	/// <summary>
	/// 勝利時のモーションを再生する
	/// </summary>
	public virtual void PlayMotionWin()
	{
	}

	/// <summary>
	/// 入場モーションを再生する
	/// </summary>
	public virtual void PlayMotionStepIn()
	{
	}

	public virtual void PlayMotionStandUp()
	{
	}

	public virtual void PlayMotionDownStart()
	{
	}

	public virtual void PlayMotionDown()
	{
	}

	public virtual void PlayMotionDownEnd()
	{
	}

	public virtual void PlayMotionStartFlying()
	{
	}

	public virtual void PlayMotionStartLanding()
	{
	}

	/// <summary>
	/// モーション名を直接指定して再生する
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void PlayMotionDirect( int id )
	{
		// The name is stored so that PlayCurrentMotion can replay it.
		currentAnimationName = GetMotionName( id );
		Motion.CrossFade( animation, currentAnimationName );
	}

	/// <summary>
	/// 再生中のモーション再生をやり直す
	/// </summary>
	public void PlayCurrentMotion()
	{
		Motion.CrossFade( animation, currentAnimationName );
	}

	/// <summary>
	/// キャラクタ毎の実装:ID指定からモーション名を作る
	/// </summary>
	/// <param name="id">Identifier.</param>
	protected virtual string GetMotionName( int id )
	{
		// In {0,00000000} the part after the comma is an alignment of 0, not a format, so there is
		// no zero padding; for example, id 12 gives "anm_12".
		return string.Format( "anm_{0,00000000}", id );
	}

	/// <summary>
	/// 視野範囲内にいるキャラクタを取得
	/// </summary>
	public virtual List<Character> GetCharactersInsideSensorArea()
	{
		// The base character senses nothing and returns a new empty list on each call.
		return new List<Character>() { };
	}

	/// <summary>
	/// 視野範囲内にいる最も優先度が高いキャラクタを取得
	/// </summary>
	/// <param name="targetRelation">ターゲット関係</param>
	/// <returns>優先度が最も高いキャラクタ</returns>
	public virtual Character GetNearestCharacterInsideSensorArea( Relationship.Type targetRelation )
	{
		return null;
	}

	public virtual void LostTarget()
	{
		// The character returns to idle only if a target was actually lost while it was moving to
		// a target.
		bool notify = ( null != TargetObject );

		TargetObject = null;

		if( StateContext.CurrentState != null &&
			StateContext.CurrentState.GetID() == CharacterState.ID.MOVE_TO_TARGET )
		{
			if( notify ) { Idle(); }
		}
	}

	public virtual void OnCompleteDead()
	{
		if( null != stageEnemyData )
		{
			if( null != DepopCharacter )
			{
				// With the Depop parameter, the body stays with hits off and loops its death
				// motion; otherwise it is removed. Without a DepopCharacter handler, nothing is
				// removed.
				if( stageEnemyData.data.stageParam == ( int )StageEnemyParamTable.StageParam.Depop )
				{
					DepopCharacter( this, false );	// 消さない
					SetHitMode( false );			// 当たり判定消す
					PlayMotionDieLoop();			// ループモーション
				} else {
					DepopCharacter( this, true );	// 消す
				}
			}

			// The death time is recorded from the in-game playing timer.
			stageEnemyData.deadTime = Singleton<InGameManager>.I.playingTimer;

			// The death effect and sound play for every stage parameter except Disappear and
			// Depop.
			if( stageEnemyData.data.stageParam != ( int )StageEnemyParamTable.StageParam.Disappear
				&& stageEnemyData.data.stageParam != ( int )StageEnemyParamTable.StageParam.Depop )
			{
				EffectController ec =
					Singleton<EffectManager>.I.Create( EffectManager.Effect.Dead, myTransform );
				if( null != ec )
				{
					ec.PlayDefault();
				}

				Singleton<SoundManager>.I.Play( SoundManager.SE.dead, false, 0f );
			}
		}
		else
		{
			// A character without stage enemy data is always removed when a handler exists.
			if( null != DepopCharacter )
			{
				DepopCharacter( this, true );	// 消す
			}
		}
	}

	public virtual float GetSensorRadius()
	{
		// A negative value means not yet computed. The value is cached once (for example,
		// baseScale 1.5 gives 6.0), so later baseScale changes do not affect it.
		if( _sensorRadius < 0 )
		{
			_sensorRadius = 4.0f * baseScale;
		}
		return _sensorRadius;
	}

	public override float GetRadius()
	{
		if( null != characterController )
		{
			// The result is cached once; for example, a controller radius of 0.5 with baseScale 2
			// gives 1.0.
			if( _radius < 0 )
			{
				_radius = characterController.radius * baseScale;
			}
			return _radius;
		}

		// Without a controller, the base radius is returned and nothing is cached.
		return base.GetRadius();
	}

	/// <summary>
	/// アニメを再生する
	/// </summary>
	public void PlayAnime( string anime_name )
	{
		Motion.CrossFade( animation, anime_name );
	}

	public void SetMoveDecelerate( object[] args )
	{
		// Both elements must be boxed floats.
		float value = ( float )args[0];
		float time	= ( float )args[1];

		SetMoveDecelerate( value, time );
	}

	public void SetMoveDecelerate( float speed, float time )
	{
		// Deceleration applies only while an action state is current; otherwise the call is
		// ignored.
		var action = StateContext.CurrentState as CharacterStateAction;
		if( null == action ) return;
		action.StartMoveDecelerate( speed, time );
	}

	public void SetMoveEaseInQuad( object[] args )
	{
		// Each wrapper fixes an iTween ease type and passes the same argument array on.
		SetMoveEase( args, iTween.EaseType.easeInQuad );
	}

	public void SetMoveEaseOutQuad( object[] args )
	{
		SetMoveEase( args, iTween.EaseType.easeOutQuad );
	}

	public void SetMoveEaseInOutQuad( object[] args )
	{
		SetMoveEase( args, iTween.EaseType.easeInOutQuad );
	}

	public void SetMoveEase( object[] args, iTween.EaseType easeType)
	{
		// The array holds value, time and delay, all as boxed floats, and is passed to the
		// four-argument overload.
		float value = ( float )args[0];
		float time	= ( float )args[1];
		float delay = ( float )args[2];

		SetMoveEase( value, time, delay, easeType );
	}
}
