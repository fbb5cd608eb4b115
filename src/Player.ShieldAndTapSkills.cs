/*
 * Works out race-killer damage multipliers, drives the player's shield state and its particle
 * effect, and runs the tap-on-skill sessions: a plain tap sequence and a rhythm variant with
 * intervals, early taps and a reserved miss action. It also handles kill rewards, quest handicaps
 * and passive penetration. The tap code keeps its session state in shared fields (tapIndexes,
 * tapNumOnSkill, maxTapNumOnSkill, touchableTimer). A Start method fills that state, tap callbacks
 * and the per-frame Update methods advance it, and the Stop/End methods clear it. In coop, the
 * owning or standalone player broadcasts shield and tap events, and OnPuppetTapOnSkill replays
 * received taps without sending them again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Player.
/// </summary>
public partial class Player
	: Character
{
	/// <summary>
	/// 種族キラーの効果取得
	/// </summary>
	/// <param name="targetRace">Target race.</param>
	/// <param name="groupId">Group identifier.</param>
	public bool IsRaceKillerTarget(int targetRace, int groupId) {
		// Race 0 or group 0 never counts as a target. Otherwise the global race-killer master is
		// searched for the group and then for an entry for this race, and any match returns true.
		if(targetRace == 0) { return false; }

		if(groupId == 0) { return false; }

		RaceKillerMasterModel.Param param = Singleton<GlobalDataManager>.I.m_RaceKillerMaster;

		// List.Find returns null when no group has this id, which leads to false.
		RaceKillerMasterModel.TargetGroup target = param.groups.Find(
			(RaceKillerMasterModel.TargetGroup grp) => grp.groupId == groupId);
		if(target != null) {
			RaceKillerMasterModel.RaceParam raceParam = target.raceParams.Find(
				(RaceKillerMasterModel.RaceParam rcp) => rcp.race == targetRace);

			if(raceParam != null) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 敵（単体）に対する種族キラー倍率を取得
	/// </summary>
	/// <returns>The race killer rate.</returns>
	/// <param name="race">Race.</param>
	/// <param name="groupId">Group identifier.</param>
	private float getRaceKillerRateTarget(int race, int groupId)
	{
		// Zero race or zero group gives a rate of 0, the same value as a race with no entry in the
		// group.
		if(race == 0) { return 0; }

		if(groupId == 0) { return 0; }

		// When the same race appears more than once in a group, the largest ratio wins. For
		// example, entries 150 and 120 give 1.5.
		float maxRate = 0;
		bool validRate = false;

		RaceKillerMasterModel.Param param = Singleton<GlobalDataManager>.I.m_RaceKillerMaster;

		RaceKillerMasterModel.TargetGroup target = param.groups.Find(
			(RaceKillerMasterModel.TargetGroup grp) => grp.groupId == groupId);
		if(target != null) {
			foreach(RaceKillerMasterModel.RaceParam raceParam in target.raceParams) {
				if(raceParam.race == race) {
					// The ratio is stored as a percentage, so 150 becomes 1.5.
					float rate = (float)raceParam.ratio / 100.0f;
					// validRate makes the first matching entry be taken even when its rate is not
					// above 0. Later entries replace it only when larger.
					if(maxRate < rate || !validRate) {
						maxRate = rate;
						validRate = true;
					}
				}
			}
		}

		return maxRate;
	}

	/// <summary>
	/// パッシブ 敵（複数）に対する種族キラー倍率を取得
	/// </summary>
	/// <returns>The race killer rate.</returns>
	/// <param name="targetRaces">Target races.</param>
	public float GetRaceKillerRatePS(List<int> targetRaces)
	{
		// Each passive race-killer skill adds only its best rate among the enemy's races, and the
		// skills' best rates are summed. For example, two skills scoring 1.5 and 0.3 give 1.8.
		float ret = 0;

		foreach(RaceKillerSkillData skillData in psRaceKillerSkillData) {
			// 種族キラー対象に該当するか判定
			bool isValidRace = false;
			float maxRate = 0; // グループ中の最大倍率
			bool validRate = false;
			// Every race of the target is tried, so an enemy with several races uses whichever
			// race gives this skill the highest rate.
			foreach(int race in targetRaces) {
				if(IsRaceKillerTarget(race, skillData.groupId)) {
					isValidRace = true;
					float rate = getRaceKillerRateTarget(race, skillData.groupId);
					if(maxRate < rate || !validRate) {
						maxRate = rate;
						validRate = true;
					}
				}
			}
			// A skill whose group matches none of the races adds nothing, not even a zero or
			// negative rate.
			if(isValidRace) {
				ret += maxRate;
			}
		}

		return ret;
	}

	/// <summary>
	/// アクション 敵（複数）に対する種族キラー倍率を取得（種族キラーを持っていた際）
	/// </summary>
	/// <returns>The race killer rate.</returns>
	/// <param name="targetRaces">Target races.</param>
	/// <param name='hitData'>The hit data (employs Num0).</param>
	public float GetRaceKillerRateAS(List<int> targetRaces, AttackTable.HitData hitData)
	{
		float ret = 0;

		// The group id comes from the hit data's Num0, truncated to an int.
		int groupId = (int)hitData.Num0;

		// 種族キラー対象に該当するか判定
		bool isValidRace = false;
		float maxRate = 0; // グループ中の最大倍率
		bool validRate = false;
		foreach(int race in targetRaces) {
			if(IsRaceKillerTarget(race, groupId)) {
				isValidRace = true;
				float rate = getRaceKillerRateTarget(race, groupId);
				if(maxRate < rate || !validRate) {
					maxRate = rate;
					validRate = true;
				}
			}
		}
		// Returns 0 when none of the target races belongs to the hit's group.
		if(isValidRace) {
			ret += maxRate;
		}

		return ret;
	}

	/// <summary>
	/// アクション 敵（複数）に対する種族キラー倍率を取得（加算バフ）
	/// </summary>
	/// <returns>The race killer rate.</returns>
	/// <param name="targetRaces">Target races.</param>
	public float GetRaceKillerRateAdd(List<int> targetRaces)
	{
		float ret = 0;

		// The group comes from the RaceKillerAdd status. Without that status the result is 0.
		CharacterStatusRaceKillerAdd raceKillerAdd = GetStatus(Refer.Status.RaceKillerAdd) as CharacterStatusRaceKillerAdd;
		if(raceKillerAdd != null) {
			int groupId = raceKillerAdd.GroupId;

			// 種族キラー対象に該当するか判定
			bool isValidRace = false;
			float maxRate = 0; // グループ中の最大倍率
			bool validRate = false;
			foreach(int race in targetRaces) {
				if(IsRaceKillerTarget(race, groupId)) {
					isValidRace = true;
					float rate = getRaceKillerRateTarget(race, groupId);
					if(maxRate < rate || !validRate) {
						maxRate = rate;
						validRate = true;
					}
				}
			}
			if(isValidRace) {
				// Unlike the passive sum, this assigns a single value, and BuffBoostRate is added
				// only when a race matched. For example, a best rate of 1.5 with a boost of 0.2
				// gives 1.7.
				ret = maxRate + BuffBoostRate;
			}
		}

		return ret;
	}

	/// <summary>
	/// ボイスSEの再生（ボイス音量が0なら再生しない）
	/// </summary>
	/// <param name="se">SE名.</param>
	private void PlaySEVoice( string se )
	{
		// A voice volume of zero or below skips playback entirely instead of playing silently.
		if( Singleton<GlobalDataManager>.I.m_Config.volumeVoice <= 0.0f ) {
			return;
		}

		Singleton<SoundManager>.I.PlaySE( se, false, 0.0f, true );
	}

	/// <summary>
	/// 現在シールドが効いている状態かどうか.
	/// </summary>
	/// <returns>効いているなら true.</returns>
	public bool IsShieldActive()
	{
		// 破壊されたら無効化
		if( IsShieldBreak ) {
			return false;
		}

		// シールド値が０の時は無効化
		if( (int)ShieldValue <= 0 ) {
			return false;
		}

		// 有効な状態か
		int nStateID = ( null != StateContext && null != StateContext.CurrentState ) ? StateContext.CurrentState.GetID() : -1;
		// Only state ids 0 and 2 let the shield work. Any other state disables it even if shield
		// value remains.
		switch( nStateID ) {
		case 0 :
		case 2 :
			break;
		default :
			return false;
		}

		// シールド演出中
		return isShielding;
	}

	/// <summary>
	/// シールドの設定をする
	/// </summary>
	public void SetShielding( bool isEnable, bool isSync = true ) {

		// シールド取得可能状態でないなら処理を行わない
		if( (int)ShieldValueMax <= 0 ) {
			return;
		}

		isShielding = isEnable;

		if( isEnable ) {
			// シールドエフェクトの生成
			CreateShieldEffect();
		}
		else {
			// シールドエフェクトの削除
			DeleteShieldEffect();
		}
		
		// The change is broadcast only in coop and only when isSync is true. Passing false applies
		// it locally without sending a packet.
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop) {
			if (isSync) {
				// ネットワーク同期
				Coop_Model_Shield coopModel = new Coop_Model_Shield();
				coopModel.isShield = isEnable;
				// The stage object id tells the other clients which player the shield packet
				// belongs to.
				coopModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Shield>(coopModel);
			}
		}
	}

	/// <summary>
	/// シールドエフェクトの生成
	/// </summary>
	protected void CreateShieldEffect() {
		// 重複を防ぐために念のため
		DeleteShieldEffect();

		// エフェクトを生成する
		m_ShieldEffect = Singleton<EffectManager>.I.Create( EffectManager.Effect.Shield, myTransform );
		// The effect follows the player's position at its origin but keeps its own rotation.
		m_ShieldEffect.Parent = myTransform;
		m_ShieldEffect.LocalPosition = Vector3.zero;
		m_ShieldEffect.isDependRotation = false;

		// The materials' starting colour and alpha power are saved so UpdateShieldEffect can blend
		// away from them. If several particles have the property, the last one read wins.
		foreach( ParticleSystem ps in m_ShieldEffect.particles ) {
			if( ps.renderer.material.HasProperty( "_InnerColor" ) ) {
				m_ShieldEffectDefaultColor = ps.renderer.material.GetColor( "_InnerColor" );
			}
			if( ps.renderer.material.HasProperty( "_AlphaPower" ) ) {
				m_ShieldEffectDefaultAlphaPower = ps.renderer.material.GetFloat( "_AlphaPower" );
			}
		}

		// After 0.2 seconds of 3D time, UpdateShieldEffect swaps this start effect for the
		// UpdateShield effect.
		shieldGenerateEffectTimer = 0.2f;

		// Applies the colour and alpha immediately so the first frame already reflects the
		// remaining shield.
		UpdateShieldEffect();
	}

	/// <summary>
	/// シールドエフェクトの更新
	/// </summary>
	protected void UpdateShieldEffect() {
		if( m_ShieldEffect == null ) {
			return;
		}

		// エフェクトの発生直後は一定時間エフェクトを生成し、
		// 時間経過で構成物の追加プレハブを利用して変化させる.
		// それ用の動作を処理している.
		if( shieldGenerateEffectTimer > 0.0f ) {
			// Because the timer stops at zero or below, the swap to the UpdateShield effect and
			// the re-read of its default material values happen only once per CreateShieldEffect.
			shieldGenerateEffectTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			if( shieldGenerateEffectTimer <= 0.0f ) {
				DeleteShieldEffect();

				m_ShieldEffect = Singleton<EffectManager>.I.Create( EffectManager.Effect.UpdateShield, myTransform );
				m_ShieldEffect.Parent = myTransform;
				m_ShieldEffect.LocalPosition = Vector3.zero;
				m_ShieldEffect.isDependRotation = false;

				foreach( ParticleSystem ps in m_ShieldEffect.particles ) {
					if( ps.renderer.material.HasProperty( "_InnerColor" ) ) {
						m_ShieldEffectDefaultColor = ps.renderer.material.GetColor( "_InnerColor" );
					}
					if( ps.renderer.material.HasProperty( "_AlphaPower" ) ) {
						m_ShieldEffectDefaultAlphaPower = ps.renderer.material.GetFloat( "_AlphaPower" );
					}
				}
			}
		}



		// The hit timer counts down with 3D time and is clamped at zero so the alpha blend below
		// cannot overshoot.
		shieldHitEffectTimer -= Singleton<TimeManager>.I.DeltaTime3D;
		if( shieldHitEffectTimer < 0.0f ) {
			shieldHitEffectTimer = 0.0f;
		}

		foreach( ParticleSystem ps in m_ShieldEffect.particles ) {
			if( false == ps.renderer.material.HasProperty( "_AlphaPower" ) ) {
				continue;
			}

			// プレハブ作成値からヒット時値に向かって値を線形補間して透過値を決める.
			float stdPower = m_ShieldEffectDefaultAlphaPower;
			float hitEffectPower = 0.2f;
			// The alpha moves linearly from 0.2 at a full hit timer back to the default at zero.
			// For example, a default of 1.0 at half the timer gives 1.0 + (0.2 - 1.0) * 0.5 = 0.6.
			float setAlpha = stdPower + ( hitEffectPower - stdPower ) * ( shieldHitEffectTimer / shieldHitEffectTimerMax );
			ps.renderer.material.SetFloat( "_AlphaPower", setAlpha );
		}


		// 残存シールド数に応じて赤くしていく
		Color setColor = new Color();
		Color white = Color.red;
		Color stdColor = m_ShieldEffectDefaultColor;
		// colorPower is the remaining fraction of the shield. For example, 3 of 4 gives 0.75 of
		// the default colour plus 0.25 of red, with alpha fixed at 0.5. Zero capacity gives full
		// red.
		float colorPower = (int)ShieldValueMax <= 0 ? 0.0f : (float)(int)ShieldValue / (float)(int)ShieldValueMax;
		setColor = stdColor * colorPower + white * ( 1.0f - colorPower );
		setColor.a = 0.5f;

		foreach( ParticleSystem ps in m_ShieldEffect.particles ) {
			if( ps.renderer.material.HasProperty( "_InnerColor" ) ) {
				ps.renderer.material.SetColor( "_InnerColor", setColor );
			}
			if( ps.renderer.material.HasProperty( "_TintColor" ) ) {
				ps.renderer.material.SetColor( "_TintColor", setColor );
			}
		}

	}

	/// <summary>
	/// シールドエフェクトの削除
	/// </summary>
	protected void DeleteShieldEffect() {
		// Calling this with no effect does nothing, which lets CreateShieldEffect call it first to
		// avoid leaving an old effect behind.
		if( m_ShieldEffect != null ) {
			Singleton<EffectManager>.I.Destroy( m_ShieldEffect );
			m_ShieldEffect = null;
		}
	}

	//----------

	//アクションの対象をスキップ
	public void SkipCurrentActionObject( object[] args ) {
		// Only a PlayerStateAction can be skipped. The coroutine is tied to the action id playing
		// at this moment.
		PlayerStateAction state = StateContext.CurrentState as PlayerStateAction;
		if (state == null) {
			return;
		}

		StartCoroutine(SkipCurrentPlayActionObject(args, state.nowPlayingActionId));
	}

	private IEnumerator SkipCurrentPlayActionObject( object[] args, int targetActionId) {
		// args[0] is a boxed int holding the condition. For TARGET_DISTANCE, args[1] must be a
		// boxed float, because unboxing needs the exact type.
		CharacterStateAction.SKIP_ACTION_OBJECT_CONDITION condition = (CharacterStateAction.SKIP_ACTION_OBJECT_CONDITION)(int)args[0];

		while( true ) {
			// The condition is checked once per frame at end of frame. The coroutine stops as soon
			// as the state changes or a different action starts.
			yield return new WaitForEndOfFrame();

			PlayerStateAction state = StateContext.CurrentState as PlayerStateAction;
			if (state == null) {
				yield break;
			}

			if (state.nowPlayingActionId != targetActionId) {
				yield break;
			}

			switch (condition) {
				case CharacterStateAction.SKIP_ACTION_OBJECT_CONDITION.TARGET_DISTANCE: {
						if ( TargetObject == null) {
							yield break;
						}

						float targetDistance = (float)args[1];
						// Measures the gap to the target's surface: the centre distance minus the
						// target's radius. For example, centres 5 apart with a radius of 2 give 3,
						// so a threshold of 3.5 triggers the skip.
						float distance = (TargetObject.myTransform.position - myTransform.position).magnitude - TargetObject.GetRadius();

						if ( targetDistance > distance) {
							// Calls the int overload, which looks up the state again and asks it
							// to skip the object for this action id.
							SkipCurrentPlayActionObject( targetActionId);
							yield break;
						}

						break;
					}
				// Any unhandled condition ends the coroutine on its first frame without skipping.
				default:
					yield break;
			}
			
		}
	}

	private void SkipCurrentPlayActionObject(int targetActionId) {
		PlayerStateAction state = StateContext.CurrentState as PlayerStateAction;
		if (state == null) {
			return;
		}

		state.SkipCurrentActionObject(targetActionId);
	}

	//マップ類の操作を有効にする
	public void SetCanUserControll() {
		// Only a UserController is changed. Other controller types leave the call with no effect.
		UserController controller = this.controller as UserController;

		if (controller == null) {
			return;
		}

		controller.CanControll = true;
		controller.FixedPosition = false;
	}

	//マップ類の操作を利用不可にする（位置fix）
	public void SetCanUserControllFixedPos() {
		UserController controller = this.controller as UserController;

		if( controller == null ) {
			return;
		}

		controller.CanControll = true;
		// Control stays on, but the position is fixed, unlike SetCanUserControll.
		controller.FixedPosition = true;
	}

	//マップ類の操作を無効にする
	public void ResetCanUserControll() {
		UserController controller = this.controller as UserController;

		if( controller == null ) {
			return;
		}

		controller.CanControll = false;
		controller.FixedPosition = false;
	}



	//タップ有効
	public void StartTapOnSkill( object[] args ) {
		//パラメータ
		string indexes				= (string)args[0];	//タップ可能なアクションオブジェクトインデックス群 （数値を"," で区切ったもの）
		// args holds a comma-separated index string and a boxed float time limit.
		float limitTime				= (float)args[1];	//タップ最大有効時間

		IsTouchableOnSkill = true;

		// インデックス配列の取得
		foreach( string s in indexes.Split( ',' ) ) {
			// int.TryParse writes 0 when it fails, so an unparsable entry is added as index 0.
			// Only negative numbers are dropped.
			int index = -1;
			int.TryParse( s, out index );
			if( 0 <= index ) {
				// Indexes are appended, not replaced. EndTapOnSkill clears the list, so a previous
				// session must have ended first.
				tapIndexes.Add( index );
			}
		}
		// The maximum tap count equals the number of kept indexes. For example, "3,5" allows two
		// taps.
		maxTapNumOnSkill	= tapIndexes.Count();	//最大タップ回数

		touchableLimitTime	= limitTime;


		UserController controller = this.controller as UserController;
		if( controller != null ) {
			// StopTapOnSkill removes this handler again.
			controller.OnShortTapDelegate += OnTapOnSkill;
			return;
		}
	}

	//行動アクションのタップ受付
	private void OnTapOnSkill(Vector2 pos) {

		// A tap is accepted only while touch is enabled, a skill is playing and the current state
		// is a CharacterStateAction.
		if( !IsTouchableOnSkill ) {
			return;
		}

		if( !IsSkillPlaying ) {
			return;
		}

		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if( state == null ) {
			return;
		}

		// Once every index has been used, the next tap ends the session instead of playing
		// anything.
		if( maxTapNumOnSkill <= tapNumOnSkill ) {
			StopTapOnSkill();
			return;
		}

		//1回目のタップだったらキャッシュ
		if( tapNumOnSkill == 0 ) {
			// On the first tap, the current action object is cached before tap actions take its
			// place.
			state.CacheCurrentActionObject();
		}

		//有効タップ回数加算
		++tapNumOnSkill;
		
		//タップ対象アクションの有効化
		int index = tapIndexes[tapNumOnSkill-1];
		// The nth accepted tap plays the nth parsed index. With "3,5", the first tap plays 3.
		state.PlayTapActionObject( index );

		// Only the owning or standalone player broadcasts. Version 1 with no invalid time selects
		// the plain branch of OnPuppetTapOnSkill on receivers.
		if( Singleton<CoopManager>.I.IsCoop ) {
			if (IsOriginal || IsStandalone) {
				Coop_Model_SkillTouch coopModel = new Coop_Model_SkillTouch ();
				coopModel.index = index;
				coopModel.invalidTime = 0.0f;
				coopModel.version = 1;
				coopModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SkillTouch>(coopModel);
			}
		}
	}


	//行動アクションのタップ受付（受信）
	private void OnPuppetTapOnSkill( int index, float invalidTime, int version ) {

		// Replays a received tap. It does not check IsSkillPlaying or the interval gates that
		// local taps use.
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if( state == null ) {
			return;
		}

		// Version 2 mirrors rhythm taps. A miss index plays its action but does not count toward
		// tapNumOnSkill.
		if (version == 2) {
			// タップMISSのインデックスならフラグ更新
			bool missTap = (index == MISS_ACTION_INDEX);
			// 強制終了時にタップミスのアクションが再生中だったら停止する
			if (missTap && forceEndFlag) {
				// With forceEndFlag, a received miss first ends any tap action still playing.
				if (state.IsPlayingTapActionObject()) {
					state.EndTapActionObject();
				}
			}
			// 最初のタップアクションなら、リズムアクションキャッシュ開始
			else if (tapNumOnSkill == 0) {
				// The first received non-miss tap caches the action object and turns rhythm touch
				// on, mirroring the sender's session.
				state.CacheCurrentActionObject();
				IsTouchableOnSkill2 = true;
			}
			// Setting the skip flag makes local OnTapOnSkill2 input ignore taps while remote taps
			// drive this character.
			IsSkipMissAction = true;

			if (!missTap) {
				tapNumOnSkill += 1;
			}
			// sendPackt is false so a received tap is never broadcast again.
			PlayTapAction(state, index, invalidTime, false);
		} else {
			//1回目のタップだったらキャッシュ
			if (tapNumOnSkill == 0) {
				// The first version-1 tap caches the action and enables touch, then the same limit
				// check as OnTapOnSkill applies.
				state.CacheCurrentActionObject();
				IsTouchableOnSkill = true;
			}

			if (maxTapNumOnSkill <= tapNumOnSkill) {
				StopTapOnSkill();
				return;
			}

			//有効タップ回数加算
			++tapNumOnSkill;

			//タップ対象アクションの有効化
			state.PlayTapActionObject(index);
		}
	}


	//タップ有効をやめる
	public void StopTapOnSkill() {
		// Clears the session through EndTapOnSkill and unsubscribes the handler added in
		// StartTapOnSkill.
		IsTouchableOnSkill = false;
		EndTapOnSkill();

		UserController controller = this.controller as UserController;
		if( controller != null ) {
			controller.OnShortTapDelegate -= OnTapOnSkill;
		}
	}

	//可能時間が終わったかチェックする
	private void UpdateTouchableStateOnSkill() {

		// The window runs on 3D delta time and closes when the timer reaches the limit.
		touchableTimer += Singleton<TimeManager>.I.DeltaTime3D;
		if( touchableTimer >= touchableLimitTime ) {
			StopTapOnSkill();
		}

		//自動操作の際はサーバからリクエストされたタイミングでタップの入力を擬似的に再現する
		if( controller is FriendAIController ) {

			// AI control spaces taps evenly: with a span of limit divided by maximum taps, tap k+1
			// fires once the timer reaches (k+1) times the span. For example, 3 seconds and 3 taps
			// give taps at 1, 2 and 3 seconds.
			float span = this.touchableLimitTime / this.maxTapNumOnSkill;
			if( touchableTimer >= ( tapNumOnSkill + 1 ) * span ) {
				this.OnTapOnSkill(new Vector2());
			}
		}
	}


	//スキルタップの終了
	private void EndTapOnSkill() {

		// Resets every counter so the next StartTapOnSkill begins from an empty list.
		tapIndexes.Clear();		//今回用に用意した配列をクリア

		tapNumOnSkill				= 0;
		maxTapNumOnSkill			= 0;
		touchableLimitTime			= 0.0f;
		touchableTimer				= 0.0f;

		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if( state != null ) {
			// Ends any tap action still playing in the current action state.
			state.EndTapActionObject();
		}
	}




	#region 2014-12-15 リズムアクション追加案
	//タップ判定の有効コマンドが存在する行動を実行可能かどうか
	private bool IsTouchableOnSkill2 { get; set; }
	
	//立て続けに行動不能になるタップミスを抑止するフラグ
	private bool IsStartMissAction { get; set; }
	/// <summary>
	/// IsSkipMissAction blocks local rhythm taps after a miss action has started or a remote rhythm
	/// tap has arrived. EndTapOnSkill2 and StartTapOnSkill2 clear it.
	/// </summary>
	private bool IsSkipMissAction { get; set; }
	
	//今回用の配列をセットアップ後の状態
	private void TapSkillSetup(string indexes, string tapInvalidTime, float limitTime) {
		//タップインデックス配列の取得
		string[] t = indexes.Split(',');

		//各タップインデックスに対応するリズムアクションが実行できない時間の取得
		string[] u = tapInvalidTime.Split(',');

		// The index list and the invalid-time list should pair one to one. If they differ, only
		// the first min(count) pairs are read. For example, "0,3,4" with "0.5,0.5" uses two pairs.
		int c = t.Length;
		if (c != u.Length) {
			Debug.LogError( "[Player.TapSkillSetup] タップ数指定とタップ間隔指定は同じ数である必要があります。");
			//このままだと例外なので、整合性があれば行動自体は継続できるようにはしておく
			c = Mathf.Min(c, u.Length);
		}

		//タップインデックス配列を取得
		for (int i = 0; i < c; ++i) {
			string r = t[i];
			int index = -1;
			int.TryParse(r, out index);
			// As in StartTapOnSkill, a failed parse gives 0 and is kept, while negative indexes
			// are dropped. Dropping from one list only can leave the two lists at different
			// lengths.
			if (0 <= index) {
				tapIndexes.Add(index);
			}
			
			//タップ不可時間を取得
			r = u[i];
			float inv = 0.0f;
			float.TryParse(r, out inv);
			// A failed parse gives 0, so only negative invalid times are skipped.
			if (0 <= inv) {
				tapInvalidLimitTimeList.Add(inv);
			}
		}

		//有効なタップインデックス数
		int l = tapIndexes.Count();

		if (c != u.Length) {
			Debug.LogError("[Player.TapSkillSetup] タップ数指定とタップ間隔指定は同じ数である必要があります。マイナス値が入っている可能性があります ");
			//このままだと例外なので、整合性があれば行動自体は継続できるようにはしておく
			c = Mathf.Min(l, tapInvalidLimitTimeList.Count());
		}

		// This count still includes the miss entry at position 0. StartTapOnSkill2 subtracts it
		// afterwards.
		maxTapNumOnSkill			= l;	//最大タップ回数
		touchableLimitTime			= limitTime;
		touchableTimer				= 0.0f;
		// Both timers restart here, so a new rhythm session begins with no interval pending.
		tapInvalidTimer				= 0.0f;
	}

	//アクション完了後 or 入力ミス後
	private void EndTapOnSkill2() {
		//解除するデリゲートの判定用
		int prevTapNum = tapNum;

		//通常の終了
		EndTapOnSkill();
		
		//リズムアクション用に作成した情報をクリア
		tapInvalidLimitTimeList.Clear();
		
		tapInvalidTimer = 0.0f;
		tapNum			= 0;
		successTime		= 0.0f;
		missNum			= 0;
		forceEndFlag	= false;

		IsTouchableOnSkill2 = false;
		IsStartMissAction = false;
		IsSkipMissAction = false;
		
		UserController controller = this.controller as UserController;
		//タップ入力のデリゲートを解除
		if (controller != null) {
			// tapNum chose which delegate was subscribed, so it is saved before the reset. The
			// value 2 means OnDFShortTapDelegate; anything else means OnShortTapDelegate.
			switch (prevTapNum) {
				case 2:
					controller.OnDFShortTapDelegate -= OnTapOnSkill2;
					break;
				default:
					controller.OnShortTapDelegate -= OnTapOnSkill2;
					break;
			}
		}
	}
	
	//リズムアクションのタップ受付有効
	public void StartTapOnSkill2(object[] args) {
		// args must hold seven boxed values in this order and these exact types: string, string,
		// float, int, float, int, bool.
		string indexes				= (string)args[0];	//タップ可能なアクションオブジェクトインデックス群 （数値を"," で区切ったもの）
		string tapInvalidTime		= (string)args[1];	//タップ操作不能期間
		float limitTime				= (float)args[2];	//タップ最後の入力判定後残り時間
		tapNum						= (int)args[3];		//失敗として扱われる残りのタップ回数
		successTime					= (float)args[4];	//成功として扱われる受付開始までの時間
		missNum						= (int)args[5];		//入力エラーと判定されるタップエラーの数
		forceEndFlag				= (bool)args[6];	//強制終了時に行う。
		
		// リズムアクション用のタップインデックスのセットアップ
		TapSkillSetup(indexes, tapInvalidTime, limitTime);

		// Setup needs at least two kept indexes with index 0 first, as the miss entry, or the
		// session is torn down. maxTapNumOnSkill then drops by one. For example, "0,2,3" gives 2
		// successful taps.
		if (maxTapNumOnSkill <= 1 || tapIndexes[0] != 0) {
			Debug.LogError("[Player.StartTapOnSkill2] インデックスの設定数が少ないか失敗アクションのインデックスが「0」になっていません");
			EndTapOnSkill2();
			return;
		}
		//ミスアクションの分を最大タップ回数から除く
		--maxTapNumOnSkill;

		UserController controller = this.controller as UserController;
		if (controller != null) {
			// This subscription must mirror the switch in EndTapOnSkill2, otherwise the handler
			// would stay attached.
			switch (tapNum) {
				case 2:
					controller.OnDFShortTapDelegate += OnTapOnSkill2;
					break;
				default:
					controller.OnShortTapDelegate += OnTapOnSkill2;
					break;
			}
		}
		
		IsTouchableOnSkill2 = true;
		IsStartMissAction = false;
		IsSkipMissAction = false;
	}
	
	//行動アクションのタップ受付
	private void OnTapOnSkill2(Vector2 pos) {
		//立て続けにもう一度アクションを起動する場合
		if (IsSkipMissAction) {
			return;
		}

		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if ( ! CheckTapAction(state)) {
			return;
		}

		//2回目以降の呼び出しで最大回数を超えていた場合
		if (maxTapNumOnSkill <= tapNumOnSkill) {
			// Taps beyond the limit go to StopTapOnSkill2, which may queue a miss instead of
			// ending.
			StopTapOnSkill2();
			return;
		}

		//入力の受付「成功」判定以下の場合
		if (successTime > touchableTimer) {
			// A tap before successTime counts as early. It plays nothing now but queues a miss for
			// the next update.
			IsStartMissAction = true;
			return;
		}

		//1回目のタップだったらキャッシュ
		if (tapNumOnSkill == 0) {
			// The action object is cached once, before the first successful tap changes it.
			state.CacheCurrentActionObject();
		}
		
		//有効タップ回数加算
		++tapNumOnSkill;
		
		//タップ対象アクションの有効化
		int tapTestIndex = tapIndexes[tapNumOnSkill];
		// After the increment, counting starts at 1, so entry 0, the miss action, is skipped. For
		// example, with "0,2,3", the first success plays 2 with the second invalid time.
		float tapInvalidTimeTest = tapInvalidLimitTimeList[tapNumOnSkill];

		PlayTapAction(state, tapTestIndex, tapInvalidTimeTest, true);
	}

	private bool OnTapOnMiss() {
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		// A miss needs the same gates as a tap, so it cannot fire during an interval or outside a
		// session.
		if ( ! CheckTapAction(state)) {
			return false;
		}

		//　アクション中のアクションを停止して行っていた行動を叩かれる
		if (forceEndFlag) {
			// With forceEndFlag, the playing tap action is cut off before the miss plays.
			// Otherwise only a first-ever miss caches the action.
			if (state.IsPlayingTapActionObject()) {
				state.EndTapActionObject();
			}
		}
		//最初のタップアクションなら、リズムアクションキャッシュ開始
		else if (tapNumOnSkill == 0) {
			state.CacheCurrentActionObject();
		}

		// A miss does not change tapNumOnSkill, so the success count stays as it was.
		int tapTestIndex = tapIndexes[MISS_ACTION_INDEX];
		float tapInvalidTimeTest = tapInvalidLimitTimeList[MISS_ACTION_INDEX];
		
		// sendPackt defaults to true, so the miss is broadcast like a tap.
		PlayTapAction(state, tapTestIndex, tapInvalidTimeTest);
		return true;
	}

	private bool CheckTapAction( CharacterStateAction csa) {
		if (csa == null) {
			return false;
		}
		
		//リズムアクション有効中でないなら何もしない
		if (!IsTouchableOnSkill2) {
			return false;
		}
		
		//リズムアクションが再生中でないなら何もしない
		if (!IsSkillPlaying) {
			return false;
		}

		//リズムアクションがインターバル中のため受付できないなら何もしない
		if (tapInvalidTimer > 0) {
			return false;
		}
		return true;
	}

	private void PlayTapAction(CharacterStateAction csa, int tapActionIndex, float invalidTime, bool sendPackt = true) {
		csa.PlayTapActionObject(tapActionIndex);
		//リズムアクションが実行できなくなるまでの時間のカウント開始
		tapInvalidTimer = invalidTime;
		touchableTimer -= invalidTime;
		//今回のタップ入力が敵行動の終了間近による行動の中断ではない場合ネットワーク経由で同期する。
		if (sendPackt && Singleton<CoopManager>.I.IsCoop) {
			// Only the owner or a standalone player sends. Version 2 selects the rhythm branch of
			// OnPuppetTapOnSkill.
			if (IsOriginal || IsStandalone) {
				Coop_Model_SkillTouch coopModel = new Coop_Model_SkillTouch ();
				coopModel.index = tapActionIndex;
				coopModel.invalidTime = invalidTime;
				coopModel.version = 2;
				coopModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SkillTouch>(coopModel);
			}
		}
	}
	
	//リズムアクション停止
	public void StopTapOnSkill2() {
		//前回のリズムアクションを普通に終了させる
		if (!IsTouchableOnSkill2) {
			// Without an active rhythm session there is nothing to stop.
			return;
		}

		//戯れにボタンが足らなくて叩いてしまう場合だと、実質操作を許さない場合があるので、この閾値を超えない場合は入力操作の受付をし続ける。
		if (tapNumOnSkill <= missNum && !IsSkipMissAction) {
			IsStartMissAction = true;
			return;
		}
		EndTapOnSkill2();
	}
	
	//可能時間が終わったかチェックする
	private void UpdateTouchableStateOnSkill2() {
		//ミスアクションを色々設定した後に、次のフレームからアクションを行わせるために設計
		if (IsStartMissAction) {
			// A queued miss plays on the next update. If it plays, timers are not advanced this
			// frame. If the gates reject it, the request is dropped.
			if (OnTapOnMiss()) {
				IsSkipMissAction = true;
				return;
			}
			else {
				IsStartMissAction = false;
			}
		}

		float delta = Singleton<TimeManager>.I.DeltaTime3D;
		// The window timer and the interval timer both advance by the same 3D delta.
		touchableTimer += delta;
		if (tapInvalidTimer > 0) {
			tapInvalidTimer -= delta;
		}
		if (touchableTimer >= touchableLimitTime) {
			// Reaching the limit may queue a miss rather than end the session, as StopTapOnSkill2
			// decides.
			StopTapOnSkill2();
		}
		
		//自動操作の際はサーバからリクエストされたタイミングでタップの入力を擬似的に再現する
		if (controller is FriendAIController) {
			//タップ不可時間は毎回均等？なのでかなり適当に実行した。
			float span = this.touchableLimitTime / this.maxTapNumOnSkill;
			// AI taps fire at multiples of the span, starting at zero, but never before
			// successTime. For example, a limit of 4 with 2 taps gives a span of 2.
			if (touchableTimer >= tapNumOnSkill * span) {
				//成功出来る時間内であれば何もしない。
				if (successTime > touchableTimer) {
					return;
				}
				this.OnTapOnSkill2(new Vector2());
			}
		}
	}
	#endregion

	/// <summary>
	/// 改造無効ステータスを変更済みにする
	/// </summary>
	public void enableRuleNoChange()
	{
		// Does nothing when the player has no RuleNoChange status.
		if( GetStatus( Refer.Status.RuleNoChange ) == null ) {
			return;
		}

		CharacterStatusRuleNoChange ruleNoChange = GetStatus( Refer.Status.RuleNoChange ) as CharacterStatusRuleNoChange;
		ruleNoChange.setChanged();
	}

	/// <summary>
	/// キルイベント発生
	/// </summary>
	/// <param name="character">Character.</param>
	public void OnKill(Character character)
	{
		// A null victim grants nothing.
		if (character == null) { return; }

		OnKillGain();
	}

	public void OnKillGain()
	{
		// HP and SP change together under one flag, while the kill buff has its own flag.
		if(hasKIllGain) {GainHP();GainSP();}
		if(hasKillBuff) GainBuff();
	}

	/// <summary>
	/// キルバフ獲得可能かどうか
	/// </summary>
	bool IsGainBuffValid() {
		// A buff can be stacked only with the kill-buff flag set and a buff object present.
		return hasKillBuff && OnKillBuff != null ? true : false;
	}

	/// <summary>
	/// キルバフ獲得
	/// </summary>
	void GainBuff() {
		if(IsGainBuffValid() == false) { return; }
		// The effect plays only when StackBuff reports that a stack was added.
		bool add = OnKillBuff.StackBuff();
		if (add) {
			int nEffect = 1497;
			EffectController eff = Singleton<EffectManager>.I.Create(nEffect, myTransform);
			if (eff != null) {
				eff.Parent = myTransform;
				eff.LocalPosition = Vector3.zero;
				eff.LocalScale = new Vector3(1.0f, 1.0f, 1.0f);
				eff.isDependRotation = false;
			}
		}
	}

	/// <summary>
	/// 九越し発動時のHP変動
	/// </summary>
	void GainHP()
	{
		float rate = hpKillGainRate;
		// The change is MaxHp times the rate plus a flat value. For example, 1000 × 0.1 − 50 = 50
		// HP healed.
		int value = Util.Ftoi(MaxHp * rate + hpKillGainValue);

		if (value > 0) {
			HealData data = new HealData(value, true, Refer.AttackTarget.Myself);
			Heal(data);
		}
		else if (value <= -1) {
			int number = Mathf.Abs(value);
			AttackCollision.Attack attack = new AttackCollision.Attack();
			attack.AttackValue =  number;
			DamageData heal = new DamageData();
			heal.Setup(attack, null, -1, defence, null, false, true, false, DamageFont.ColorType.ToUser, true);
			heal.IsDestruct = true;
			Damage(heal);
		}
	}

	/// <summary>
	/// 九越し発動時のSP変動
	/// </summary>
	void GainSP()
	{
		float rate = spKillGainRate;
		// Same formula on MaxSp: positive values heal SP, negative values deal SP damage of the
		// absolute amount, and zero does nothing.
		int value = Util.Ftoi((int)MaxSp * rate + spKillGainValue);

		if (value > 0) {
			Refer.AttackTarget target = Refer.AttackTarget.Myself;
			SpHealData heal = new SpHealData(value, true, target, this);
			SpHeal(heal, false, true);
		}
		else if (value <= -1) {
			SpDamageData heal = new SpDamageData(Mathf.Abs(value), true, Refer.AttackTarget.Myself, new Vector3());
			SpDamage(heal);
		}
	}

	/* クエストハンデキャップ関連 */

	/// <summary>
	/// クエストハンデキャップデータの取得 ハンデの初期化
	/// </summary>
	public void SetupHandicap()
	{
		// The handicap is cleared on every call. Without an InGameManager, no handicap applies.
		questHandicap = null;
		if(Singleton<InGameManager>.IsValid()) {
			questHandicap = Singleton<InGameManager>.I.generate.handicap;
		}

		if(questHandicap != null && questHandicap.IsHandicap) {
			// 初期HP上書き
			if(questHandicap.IsHandicapHP) {
				// The initial HP is at least 1 and capped at MaxHp.
				Hp = Mathf.Max(1, (int)questHandicap.InitHP);
				if(Hp > MaxHp) {
					Hp = MaxHp;
				}
			}

			// 初期SP上書き
			if(questHandicap.IsHandicapSP) {
				// The initial SP is at least 0 and capped at MaxSp.
				Sp = (XorInt)Mathf.Max(0, (int)questHandicap.InitSP);
				if((int)Sp > (int)MaxSp) {
					Sp = MaxSp;
				}

			}

			// 変身数加算
			if((int)questHandicap.AddSPR != 0) {
				// A value of 0 leaves handicapSpr as it was.
				handicapSpr = (int)questHandicap.AddSPR;
			}

			// スキル使用不可バフの構築
			SetBanSkill();
		}
	}

	#region // ハンデキャップ「スキル使用不可」関連
	void SetBanSkill()
	{
		if(questHandicap == null) {
			return;
		}

		// The ban list is rebuilt from scratch, so repeated setup does not pile up slots.
		HandicapBanSkillSlotList.Clear();

		handicapSkillBanned = false;

		// Checks four slots. A negative skill id means the slot is empty and is skipped.
		for(int i = 0; i < 4; i++) {
			int actionSkillId = GetSlotActionSkillId(i);
			if(actionSkillId >= 0) {
				ActionSkillTable.Data actionSkillData = ActionSkillTable.Datas[actionSkillId];

				// Only these four categories can be banned. Any other category stays usable.
				switch(actionSkillData.category) {
					case Refer.ActionSkillCategory.Heal:
						if(questHandicap.IsBanOnHeal) {
							AddBanSlot(i);
						}
						break;
					case Refer.ActionSkillCategory.NearAttack:
						if(questHandicap.IsBanOnNearAttack) {
							AddBanSlot(i);
						}
						break;
					case Refer.ActionSkillCategory.FarAttack:
						if(questHandicap.IsBanOnFarAttack) {
							AddBanSlot(i);
						}
						break;
					case Refer.ActionSkillCategory.Reinforcement:
						if(questHandicap.IsBanOnReinforcement) {
							AddBanSlot(i);
						}
						break;
				}
			}
		}
	}

	private void AddBanSlot(int slotNo)
	{
		// Duplicates are ignored. handicapSkillBanned becomes true once any slot is banned.
		if(!HandicapBanSkillSlotList.Contains(slotNo)) {
			HandicapBanSkillSlotList.Add(slotNo);
			handicapSkillBanned = true;
		}
	}

	public bool IsBanSkillBySlotNo(int slotNo)
	{
		if(HandicapBanSkillSlotList.Contains(slotNo)) {
			return true;
		} else {
			return false;
		}
	}
	#endregion

	void UpdatePassiveSkillPenetrate(PassiveSkill ps) {
		// Keeps the strongest type seen. ALWAYS_IGNORE_REGIST is final. ALWAYS gives way only to
		// it. For example, ONCRITICAL followed by ALWAYS gives ALWAYS, and a later ONCRITICAL
		// keeps ALWAYS.
		switch(m_penetrateType) {
			case PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST:
				return; // 更新終了
			case PassiveSkill.PenetrateType.ALWAYS:
				if(ps.penetrateType == PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST) {
					m_penetrateType = ps.penetrateType;
				}
				break;// 更新終了
			case PassiveSkill.PenetrateType.ONCRITICAL_IGNORE_REGIST:
				// ONCRITICAL_IGNORE_REGIST is replaced by any type other than NONE, ONCRITICAL or
				// itself.
				if(ps.penetrateType != PassiveSkill.PenetrateType.NONE &&
					ps.penetrateType != PassiveSkill.PenetrateType.ONCRITICAL &&
					ps.penetrateType != PassiveSkill.PenetrateType.ONCRITICAL_IGNORE_REGIST) {
					m_penetrateType = ps.penetrateType;
				}
				break;// 更新終了
			case PassiveSkill.PenetrateType.ONCRITICAL: // 会心の貫通
				if(ps.penetrateType != PassiveSkill.PenetrateType.NONE) {
					m_penetrateType = ps.penetrateType;
				}
				break;// 更新終了
			default:
				// Any other current value, such as NONE, takes whatever the skill has.
				m_penetrateType = ps.penetrateType;
				break;
		}
		return; // 更新なし
	}

	/// <summary>
	/// パッシブスキルによる貫通効果
	/// </summary>
	/// <param name="IsCritical">返り値</param>
	public override bool IsPenetrate(bool IsCritical) {
		// Both ALWAYS types always penetrate. Both critical types penetrate only on a critical
		// hit.
		if (m_penetrateType == PassiveSkill.PenetrateType.ALWAYS || m_penetrateType == PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST) {
			return true;
		}
		if (m_penetrateType == PassiveSkill.PenetrateType.ONCRITICAL || m_penetrateType == PassiveSkill.PenetrateType.ONCRITICAL_IGNORE_REGIST) {
			return IsCritical;
		}
		return false;
	}

	/// <summary>
	/// パッシブスキルによる種族有効度無視貫通効果
	/// </summary>
	/// <param name="IsCritical">返り値</param>
	public override bool IsPenetrateWeaponRegist(bool IsCritical) {
		// Only the IGNORE_REGIST types bypass the regist. The critical one does so only on a
		// critical hit.
		if (m_penetrateType == PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST) {
			return true;
		}
		if (m_penetrateType == PassiveSkill.PenetrateType.ONCRITICAL_IGNORE_REGIST) {
			return IsCritical;
		}
		return false;
	}
}
