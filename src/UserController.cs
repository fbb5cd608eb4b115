/*
 * Turns the player's touch, tap and swipe input into character actions: stick movement, holding
 * still to charge, releasing to fire a skill or a charge attack, tapping to chain combo attacks,
 * and swiping to roll. OnEnable loads the equipped weapon's cancel times and charge thresholds
 * from the player info in GlobalDataManager, falling back to the built-in table. Thinking runs
 * every frame to refresh the target, camera and combo lockout. The touch handlers share flags such
 * as isChargeDone, NormalAttackIndex and IsInvokeNextNormalAttack. An action queued by a tap or
 * swipe is carried out later, when the running action ends (OverStateActionArray) or becomes
 * cancelable (UpdateRolling).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ユーザーコントローラ.
/// プレイヤー用操作系
/// </summary>
public class UserController : UserControllerBase
{
	/// <summary>
	/// Hold time needed to finish a charge when the skill gauge is usable, or whenever
	/// shortageSPisPuniconOpenLonger is off.
	/// </summary>
	const float ChargeShortTime = 0.18f;									// チャージ時間(ショート)
	/// <summary>
	/// Hold time needed to finish a charge when shortageSPisPuniconOpenLonger is on and the player
	/// cannot use a skill.
	/// </summary>
	const float ChargeLongTime = 1.0f; 										// チャージ時間(ロング)
	/// <summary>
	/// A swipe only rolls if the touch has been held no longer than this. EndSkillCamera also waits
	/// this long before its cut-in.
	/// </summary>
	const float EnableRollingTime = 0.2f;									// ローリング入力を許可するまでの時間
	/// <summary>
	/// After the last hit of a combo ends, taps that would start a normal attack are ignored for
	/// this long.
	/// </summary>
	const float ComboStiffTime = 0.3f;										// コンボ入力硬直時間
	/// <summary>
	/// Combo slot of the most recently started normal attack. IsCancelableActionStateToRolling uses
	/// it to look up that hit's cancel time in attackCancelTimes.
	/// </summary>
	int rollingNormalAttackIndex;
	/// <summary>
	/// Time spent holding the stick near its centre, counted toward ChargeShortTime or
	/// ChargeLongTime. ResetCharge and InvalidatePunicon clear it.
	/// </summary>
	float curretnChargeTime;												// ちゃーじたいむ
	/// <summary>
	/// Grows while the touch is held and is cleared on touch down. Once it passes
	/// EnableRollingTime, swipes no longer roll.
	/// </summary>
	float currentEnableRollingTime;											// '0.2秒タッチしたらローリング可能になる' の為の時間
	float currentComboStiffTimer;											// コンボへの入力硬直
	bool isLastComboAttack;													// 最後のコンボ攻撃かどうか.
	/// <summary>
	/// Set when the last combo hit ends. UpdateComboStiffTime clears it after ComboStiffTime.
	/// </summary>
	bool isDuringComboStiffTime;
	/// <summary>
	/// In Normal acting mode, false blocks stick movement, and true makes the small-stick path skip
	/// charging.
	/// </summary>
	public bool CanControll;                                                // コマンド入力可能状態か
    /// <summary>
    /// Movement still turns the character toward the stick but sets its speed to 0 instead of
    /// moving it.
    /// </summary>
    public bool FixedPosition;                                              // 位置を固定させる

	#region 関数
	/// <summary>
	/// Set to no-op lambdas in Awake, so these delegates can be invoked without a null check unless
	/// a caller assigns null.
	/// </summary>
	public System.Action<Vector2> OnShortTapDelegate { get; set; }
	public System.Action<Vector2> OnDFShortTapDelegate{ get; set; }
	public System.Action OnRollingDelegate { get; set; }
	#endregion

	/// <summary>
	/// Flattened, normalized roll direction from the last swipe. Rolling reads it, so a queued roll
	/// uses the swipe made when it was requested.
	/// </summary>
	Vector3 stickDirectionOnSwiping;
	/// <summary>
	/// Index passed to GetSpecialAttackSkillId. Charge levels use 0 up to
	/// chargeAttackTimes.Count-1, a best-timed charge uses Count, and TimingAttack uses Count or
	/// Count+1.
	/// </summary>
	int specialAttackIndex;														//特殊攻撃の番号
	float chargeAttackTime;														//チャージ攻撃進行時間
	/// <summary>
	/// Highest charge level reached, with -1 meaning none. ChargeAttack does nothing while it is
	/// -1.
	/// </summary>
	int chargeAttackIndex;														//チャージ攻撃回数
	bool isChargeAttack;														//チャージ攻撃になっているか？
	/// <summary>
	/// End of the best-timing window, in seconds since the charge finished. The window is checked
	/// only when both this and chargeBestAttackBestTime are above 0.
	/// </summary>
	float chargeBestAttackLimitTime;												//ベストチャージ攻撃開始時間
	float chargeBestAttackBestTime;												//ベストチャージ攻撃タイミング
	/// <summary>
	/// Seconds since the charge finished, compared against the best-timing window.
	/// </summary>
	float chargeBestAttackTime;													//ベストチャージ攻撃既定待機時間
	bool isChargeBestAttackBestTiming;											//ベストチャージ攻撃成功タイミング
	/// <summary>
	/// Fallback cancel times, one row per weapon and indexed by weaponIndex (weapon type minus
	/// one). Each value is the action time a hit must pass before a roll can cancel it. Rows have
	/// different lengths, so the combo index is bounds-checked before use.
	/// </summary>
	float[][]														//通常攻撃キャンセル時間
		defaultCancelableTimes = new float[][]{									//空白、鍛冶、料理、釣り、採取、サカナ、オモチャ
			new float[]{ 0.30f, 0.35f, 0.30f, 0.20f, 0.45f, 0.35f, 0.30f, 0.23f, 1.00f },
			// コンボ1Hit, 2Hit, 3Hit, 4Hit, 5Hit, 6Hit, 7Hit, 8Hit, ジャンプ
			new float[]{ 0.46f, 0.53f, 0.26f, 0.20f, 0.20f, 0.30f, 0.20f, 0.20f, 0.25f, 0.00f, 0.57f, 0.20f, 0.00f, 0.00f, 0.65f },
			// コンボ1Hit, 2Hit, 3Hit, 4Hit, 5Hit, 6Hit, ジャンプ        Sniper
			new float[]{ 1.30f, 0.65f, 0.70f, 1.10f, 1.30f, 1.85f },
			// コンボ1Hit, 2Hit, 3Hit, 4Hit, 5Hit, 6Hit                 ChargeLance
			new float[]{ 0.80f, 0.85f, 0.90f, 0.00f, 0.55f, 1.50f, 1.30f },
			// コンボ1Hit, 2Hit, 3Hit, 4Hit, 5Hit, 6Hit, ジャンプ        MachineGun
			new float[]{ 0.55f, 0.70f, 0.80f, 0.90f, 0.60f, 1.45f },
			// コンボ1Hit, 2Hit, 3Hit, 4Hit, 5Hit, ジャンプ             Spear
			new float[]{ 0.95f, 0.90f, 0.65f, 0.90f, 0.65f, 1.50f },
			// コンボ1Hit, 2Hit, 3Hit, 4Hit, 5Hit, ジャンプ             TwinBlade
			new float[]{ 0.60f, 0.50f, 0.50f, 0.70f, 0.80f, 1.00f },
			// コンボ1Hit, 2Hit, 3Hit, 4Hit, 5Hit, ジャンプ             FengClub
			new float[]{ 0.60f, 0.30f, 0.30f, 0.80f, 0.30f, 0.35f, 0.55f, 0.67f, 1.00f },
		};
	/// <summary>
	/// Per-hit cancel times for the equipped weapon, filled in OnEnable, either from player info or
	/// from the matching defaultCancelableTimes row.
	/// </summary>
	List<float> attackCancelTimes = new List<float>();							//通常攻撃キャンセル時間(Wait時間)
	/// <summary>
	/// Cancel times for special attacks, indexed by specialAttackIndex. Without player data it
	/// holds only the first normal cancel time.
	/// </summary>
	List<float> exAttackCancelTimes = new List<float>();						//FengClub用の最後の攻撃のキャンセル時間(Wait時間)
	/// <summary>
	/// Seconds of charging needed to reach each charge level, with index 0 being the first level. A
	/// zero entry stops further levels.
	/// </summary>
	List<float> chargeAttackTimes = new List<float>();							//チャージ攻撃時間
	#region プロパティ
	/// <summary>
	/// True once a hold has charged fully. Release then goes to ControlInvokeSkill instead of a
	/// normal attack.
	/// </summary>
	public bool isChargeDone { get; private set; }                              // カットインが出たタイミング
    /// <summary>
    /// Next combo hit to play. InvokeNormalAttack advances it modulo ComboNum, and most movement,
    /// skill and cancel paths reset it to 0.
    /// </summary>
    public int NormalAttackIndex { get; set; }
    /// <summary>
    /// Queues one more normal attack. OverStateActionArray starts it when the current action
    /// finishes.
    /// </summary>
    public bool IsInvokeNextNormalAttack { get; private set; }
	/// <summary>
	/// Set when a swipe arrives before the current action can be cancelled. UpdateRolling rolls
	/// once cancelling becomes possible.
	/// </summary>
	public bool IsInvokeNextRolling { get; set; }
	#endregion
	#region 初期化系
	protected override void Awake()
	{
		base.Awake();

		// Starts with a fresh combo, no queued actions and no-op callbacks.
		NormalAttackIndex = 0;
		IsInvokeNextNormalAttack = false;
		IsInvokeNextRolling = false;
		targetMode = TargetMode.FrontAndDistance;
		OnShortTapDelegate = ( pos ) => { };
		OnDFShortTapDelegate = ( pos ) => { };
		OnRollingDelegate = () => { };
	}
	//プレイヤーの武器によって通常攻撃のキャンセル時間と特殊攻撃の回数を設定.
	protected override void OnEnable()
	{
		base.OnEnable();
		specialAttackIndex = 0;	//攻撃回数リセット.
        
		// Weapon type 3 gives row index 2. Having no equipped weapon falls back to row 0.
		int weaponIndex = player.EquipWeapon != null ? (int)(player.EquipWeapon.type) - 1 : 0; //ユーザー武器取得

		//Powerの設定を取得
		//キャンセル時間をリストに入れる.
		attackCancelTimes.Clear();
		bool hasPowerSetting = false;
		// Player-info cancel times win only if an entry exists for this weapon and it holds at
		// least one time. Otherwise the default row is used.
		if(Singleton<GlobalDataManager>.I.m_Player.info.pmct.Count > weaponIndex){
			UserInfoModel.AttackCancelTimes atk = Singleton<GlobalDataManager>.I.m_Player.info.pmct[weaponIndex];
			if(0 < atk.ct.Count){
				foreach(float time in atk.ct){
					attackCancelTimes.Add(time);
				}
				hasPowerSetting = true;
			}
		}
		//Powerに設定が無かったら初期値を設定
		if(!hasPowerSetting && defaultCancelableTimes.Length > weaponIndex){
			foreach(float time in defaultCancelableTimes[weaponIndex]){
				attackCancelTimes.Add(time);
			}
		}
		attackCancelTimes.TrimExcess();

		//EXPowerの設定を取得
		//キャンセル時間をリストに入れる.
		exAttackCancelTimes.Clear();
		// Unlike the normal list, an existing entry counts as set even when its time list is
		// empty.
		hasPowerSetting = false;
		if(Singleton<GlobalDataManager>.I.m_Player.info.expmct.Count > weaponIndex){
			hasPowerSetting = true;
			UserInfoModel.AttackCancelTimes atk = Singleton<GlobalDataManager>.I.m_Player.info.expmct[weaponIndex];
			foreach(float time in atk.ct){
				exAttackCancelTimes.Add(time);
			}
		}
		// Powerに設定が無かったらデフォルトを設定
		if(!hasPowerSetting && 0 < attackCancelTimes.Count){
			exAttackCancelTimes.Add( attackCancelTimes[0] );
		}
		exAttackCancelTimes.TrimExcess();

		//チャージ攻撃時間の取得(チャージしきった状態でのみ、チャージ攻撃発動)
		chargeAttackIndex = -1;
		isChargeAttack = false;
		chargeAttackTimes.Clear();
		//チャージ攻撃時間をリストに入れる.
		if(Singleton<GlobalDataManager>.I.m_Player.info.chargeTime.Count > weaponIndex){
			UserInfoModel.ChargeTimes chargeAtk = Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[weaponIndex];
			foreach(float time in chargeAtk.ct){
				chargeAttackTimes.Add(time);
			}
		}
		chargeAttackTimes.TrimExcess();
		// With no best-charge data both times are 0, which turns off best-timing detection in
		// OnTouchChargeUpdate.
		if (Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > weaponIndex) {
			//ベストチャージ攻撃のタイミングの設定
			chargeBestAttackBestTime = Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[weaponIndex].ct;
			chargeBestAttackLimitTime = Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[weaponIndex].lt;
		} else {
			chargeBestAttackBestTime = 0f;
			chargeBestAttackLimitTime = 0f;
		}
		chargeBestAttackTime = 0f;
		isChargeBestAttackBestTiming = false;
	}

	#endregion

	//-------------------------------------------------------------
	// Thinking
	//-------------------------------------------------------------
	public override bool Thinking()
	{
        // Order per frame: targeting, target effect and camera come first, then the combo lockout
        // timer ticks.
        UpdateTarget();
        UpdateTargetEffect();
        UpdateCamera();
		UpdateComboStiffTime();

		return true;
	}
	//ターゲット更新.
	private void UpdateTarget()
	{
		// Stays null while thinking is disabled, which releases any current target below.
		StageObject target = null;
		if( !IsDisableThinking() )
		{
			//チャージ攻撃中の時
			if( isChargeDone && isChargeAttack )
			{
				//ロックオンの対象を探して、ターゲットを決定
				owner.LookupTarget();
			}
			//見ての通り内部的にSensorの更新をしている
			UpdateSensorInside();
			//ターゲットの対象を決定（モード毎）
			target = ChoiceTarget();
		}
		//ターゲットが変更した時
		if( null != target && target != owner.TargetObject )
		{
			// Restores the old target's shader before switching, so only the current target keeps
			// the highlight.
			if( null != owner.TargetObject )
			{
				owner.TargetObject.SetupDefaultShader();
			}
			owner.SetTargetObject( target );
		}
		//ターゲットが消えた時
		else if( null == target && null != owner.TargetObject)
		{
			owner.TargetObject.SetupDefaultShader();
			owner.LostTarget();
		}
	}
	//攻撃ボタン押しっぱなしによる次の攻撃への硬直更新.
	private void UpdateComboStiffTime()
	{
		// With ComboStiffTime 0.3 and steps of about 0.016 s, the lockout ends on the first frame
		// the total passes 0.3, around the 19th frame.
		if (isDuringComboStiffTime) {
			currentComboStiffTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if (currentComboStiffTimer > ComboStiffTime) {
				isDuringComboStiffTime = false;
				currentComboStiffTimer = 0f;
			}
		}
	}

	//-------------------------------------------------------------
	// Action
	//-------------------------------------------------------------
	public override void Death()
	{
		base.Death();
		// Drops the target and clears any charge, shield and stick state, so no charge survives
		// into revival.
		owner.LostTarget();
		if( null != owner.TargetObject ){
			owner.TargetObject.SetupDefaultShader();
		}
		ResetCharge();
	}

	//-------------------------------------------------------------
	// Touch Event
	//-------------------------------------------------------------
	protected override void OnTouch( Vector2 pos )
	{
		if( Singleton<InGameManager>.I.IsDuringPause ) {
			return;
		}
		// Multi-touch is ignored, so a second finger cannot drive movement or charging.
		if( Input.touchCount > 1 ) {
			return;
		}
		ControlOnTouch();
	}
	//----------------
	// OnTouchUp
	//----------------
	protected override void OnTouchUp( Vector2 pos )
	{
		if( Singleton<InGameManager>.I.IsDuringPause ) {
			return;
		}

		ControlOnTouchUp();
	}
	//----------------
	// OnTouchDown
	//----------------
	protected override void OnTouchDown( Vector2 pos )
	{
		if( Singleton<InGameManager>.I.IsDuringPause ) {
			return;
		}
		// 2本以上でのタッチのタッチダウン動作は処理しない
		if (Input.touchCount > 1) {
			return;
		}
		//UIが表示中は動かないように
		if (null != UICamera.lastHit.collider) {
			return;
		}

		ControlOnTouchDown( pos );
	}
	//----------------
	// OnShortTap
	//----------------
	protected override void OnShortTap( Vector2 pos )
	{
		if( CheckTapIgnore() || Input.touchCount > 1) {
			return;
		}
		OnShortTapDelegate( pos );
	}
	//----------------
	// OnDFShortTap
	//----------------
	protected override void OnDFShortTap( Vector2 pos )
	{
		//UIが表示中は動かないように
		if( CheckTapIgnore() || Input.touchCount == 2) {
			return;
		}
		OnDFShortTapDelegate( pos );
	}
	//----------------
	// タップ無視チェック
	//----------------
	private bool CheckTapIgnore()
	{
		if( Singleton<InGameManager>.I.IsDuringPause ) {
			return true;
		}

		//UIが表示中は動かないように
		if (null != UICamera.lastHit.collider) {
			return true;
		}
		return false;
	}
	//----------------
	// OnSwipe
	//----------------
	protected override void OnSwipe( SwipeInfo sw )
	{
		if( Singleton<InGameManager>.I.IsDuringPause ) {
			return;
		}

		//ローリング時のスティックベクトル
		stickDirectionOnSwiping = GetRollingDirection( sw.direction ).normalized;

		ControlOnSwipe();
	}

	//指定したスワイプベクトルでのローリング方向取得.
	private Vector3 GetRollingDirection(Vector3 swipeDirection){
		Vector3 rollingDirection;
		// Camera axes are flattened to the ground plane and normalized, so camera pitch does not
		// shrink or tilt the roll. For example, a swipe of (1, 0) gives the camera's flattened
		// right vector.
		Vector3 cameraForward = mainCamera.transform.TransformDirection( Vector3.forward );
		Vector3 cameraRight = mainCamera.transform.TransformDirection( Vector3.right );
		cameraForward = new Vector3( cameraForward.x, 0.0f, cameraForward.z );
		cameraRight = new Vector3( cameraRight.x, 0.0f, cameraRight.z );
		//ローリング時のスティックベクトル
		rollingDirection = swipeDirection.x * cameraRight.normalized + swipeDirection.y * cameraForward.normalized;
		return rollingDirection;
	}

	protected override void OnSwipeStart( SwipeInfo sw ) {}
	protected override void OnSwiping( SwipeInfo sw ) {}
	//プレハブのボタンでコントロールする場合
	public bool RequestControlOnTouchUp()
	{
		ControlOnTouchUp();
		return true;
	}
	private void ControlOnTouchUp(){
		if( owner.IsDead() ) {
			return;
		}

		//チャージした時にタッチが切れる
		if( isChargeDone )
		{
			ControlInvokeSkill();
		}
		else
		{
			//プニコン無効化
			InvalidatePunicon();
			//操作不可、またはUIを指している場合の通常攻撃処理は無視.
			if (!Singleton<StageManager>.I.IsUserControlable() || null != UICamera.lastHit.collider) {
				NormalAttackIndex = 0;
				bool isAction = true;
				isAction = isAction && !(owner.StateContext.CurrentState is CharacterStateAction);
				isAction = isAction && !(owner.StateContext.CurrentState is CharacterStateDamageBlast);
				isAction = isAction && !(owner.StateContext.CurrentState is CharacterStateDamageUpper);
				isAction = isAction && !(owner.StateContext.CurrentState is CharacterStatePredation);
				if (isAction)
				{
					player.MoveSpeed = 0;
					player.Idle( isChargeDone );
				}
				return;
			}
			PlayAction();
		}
	}
	public void InvalidatePunicon()
	{
		// Clears both charge timers and hides the skill display, so the next hold starts charging
		// from zero.
		chargeAttackTime = 0f;
		curretnChargeTime = 0f;
		virtualStick.OnTouchUpArrowAction();
		virtualStick.powerController.SetSkillVisible(false);
	}
	//スキルの発動が有るかチェック(ControlOnTouchUp内から呼ばれる)
	private void ControlInvokeSkill()
	{
		// Nothing happens in Normal acting mode, and isChargeDone stays set until the next touch
		// down.
		if( Character.ActingActionMode.Normal != player.ActingAction
		   && Singleton<StageManager>.I.IsUserControlable() )
		{
			if( null != UICamera.lastHit.collider)
			{
				// The release point picks a skill slot by collider name. For example, releasing
				// over "Skill3" selects slot 2.
				string nm = UICamera.lastHit.collider.name;
				int slotNo = -1;
				switch( nm )
				{
				case "Skill1":	slotNo = 0; break;
				case "Skill2":	slotNo = 1; break;
				case "Skill3":	slotNo = 2; break;
				case "Skill4":	slotNo = 3; break;
				}
				if( -1 != slotNo)
				{
					int actionSkillId = player.GetSlotActionSkillId( slotNo );
					// The slot must hold a skill, the player must not have the SkillBan status,
					// there must be enough SP, and the slot must not be banned.
					if(0 <= actionSkillId && null == owner.GetStatus( Refer.Status.SkillBan ) && player.HasSkillSp( actionSkillId ) && !player.IsBanSkillBySlotNo( slotNo ) )
					{
						CharacterStateAction.SKILL_TYPE skillType = player.GetSkillType(slotNo);
						DoActionSkill( actionSkillId, skillType );
						return;
					}
				}
			}
			//チャージ攻撃
			if(isChargeAttack){
				ChargeAttack();
				ResetCharge();
			}
			//”スキルゲージ無くて、オートでチャージが解除されたら”スキル発動しない
			else{
				ResetCharge();
				player.MoveSpeed = 0;
				player.Idle( isChargeDone );
			}
		}
	}
	/// <summary>
	/// Resets the charge after the skill call, even if InvokeSkill returned early.
	/// </summary>
	public void DoActionSkill( int actionSkillId, CharacterStateAction.SKILL_TYPE skillType )
	{
		InvokeSkill( actionSkillId, skillType );
		ResetCharge();
	}
	//------
	//ControlOnTouch
	//------
	private void ControlOnTouch()
	{
		if( !Singleton<StageManager>.I.IsUserControlable() )
		{
			player.MoveSpeed = 0;
			virtualStick.SetVirtualStickDisp( false );
			return;
		}
		if( IsInvalidOnTouch() )
		{
			virtualStick.SetVirtualStickDisp( false );
			return;
		}
		// Counts hold time toward the roll cutoff on every touch update, before any branch can
		// return.
		UpdateOnTouchTime();


		//チャージ中の通常処理
		if( isChargeDone )
		{
			OnTouchChargeUpdate();
		}
		//スティックの取得
		if(virtualStick.StickDirection.magnitude < 20f) {
			OnTouchMinRoundingOffMagnitude();
		}
		else {

			// Normal acting mode moves the character directly. Other modes go through Move, which
			// also resets the combo.
			bool isNormal = player.ActingAction == Character.ActingActionMode.Normal;
			if (isNormal && !CanControll) {
				return;
			}

			virtualStick.IsCharging = false;
			virtualStick.UpdatePowerStick();
			if (isNormal && CanControll) {
				owner.MoveSpeed = GetPlayerMoveSpeed();
				owner.MoveDirection = GetMoveVector().normalized;
				// スティックの向いている方向
				owner.TargetRotate = Util.LookRotation( owner.MoveDirection );
                if(FixedPosition){
                    owner.MoveSpeed = 0;
                }else{
				    owner.SetMoveUniformly(owner.MoveSpeed); // 意図した移動
                }
			}else {
				Move();
			}
			if( !virtualStick.IsDispVirtualStick )
			{
				virtualStick.SetVirtualStickDisp( true );
			}
		}
	}
	//チャージ更新
	private void OnTouchChargeUpdate()
	{
		// Levels advance one at a time. With times {0.5, 1.0}, level 0 is reached after more than
		// 0.5 s and level 1 after a further 1.0 s. After that the index runs past the list and the
		// charging effect stops.
		if(chargeAttackTimes.Count > chargeAttackIndex+1){
			if (0f < chargeAttackTimes[chargeAttackIndex+1]) {
				//エフェクトプレイ
				if( !player.IsPlayEffect( EffectManager.Effect.Charging ) ) {
					player.PlayEffect( EffectManager.Effect.Charging, player.name, Vector3.zero );
				}

				// The timer is reset when a level is gained, so each threshold is measured from
				// the previous level.
				if (chargeAttackTimes[chargeAttackIndex+1] < chargeAttackTime) {
					isChargeAttack = true;
					chargeAttackIndex++;
					chargeAttackTime = 0f;
					player.SetChargeAttackMode( true, chargeAttackIndex, true );
				}
				chargeAttackTime += Singleton<TimeManager>.I.DeltaTime3D;
			}
		} else {
			player.StopEffect( EffectManager.Effect.Charging );
		}

		//ベストタイミングの判定
		chargeBestAttackTime += Singleton<TimeManager>.I.DeltaTime3D;
		// The effect plays once on entering the window and stops on leaving it. A charge attack
		// released inside the window uses the best-charge special attack.
		if (0f < chargeBestAttackBestTime && 0f < chargeBestAttackLimitTime) {
			if (chargeBestAttackBestTime <= chargeBestAttackTime && chargeBestAttackLimitTime >= chargeBestAttackTime) {
				if (!isChargeBestAttackBestTiming) {
					isChargeBestAttackBestTiming = true;
					player.PlayEffect( EffectManager.Effect.ChargeBestTime, player.name, Vector3.zero );
				}
			} else {
				isChargeBestAttackBestTiming = false;
				player.StopEffect( EffectManager.Effect.ChargeBestTime );
			}
		}
	}
	//スティックの長さが小さい時にチャージをする
	private void OnTouchMinRoundingOffMagnitude()
	{
		// Movement stops whenever the stick is near its centre, even in cases where charging is
		// skipped.
		player.MoveSpeed = 0;

		bool isNormal = player.ActingAction == Character.ActingActionMode.Normal;
		if (isNormal && CanControll) {
			return;
		}

		// Charging needs an unfinished charge, an active touch, and a player who is neither
		// returning nor appearing.
		if( !isChargeDone && virtualStick.IsDuringTouch && !player.IsReturning && !player.IsAppearing )
		{
			float chargeTime = 0.0f;
			if(Singleton<GlobalDataManager>.I.m_Player.info.shortageSPisPuniconOpenLonger){
				if (player.CanUseSkill()) {		// スキルゲージがある.
					chargeTime = ChargeShortTime;
				} else {						// スキルゲージがない
					chargeTime = ChargeLongTime;
				}
			}else{
				chargeTime = ChargeShortTime;
			}
			//チャージ時間に達したらガードを有効にしてスキルのチャージ完了
			if( curretnChargeTime > chargeTime )
			{
				isChargeDone = true;
				// Finishing the charge raises the shield, idles the character, resets the combo
				// and hides the stick arrow and skill display.
				player.SetShielding( true, true );
				player.Idle( isChargeDone );
				NormalAttackIndex = 0;
				virtualStick.powerController.SetSkillVisible( false ); //オートでスキルが可視化された時のスキル消し
				virtualStick.OnTouchUpArrowAction();
				virtualStick.IsCharging = false;
			}
			else
			{
				virtualStick.IsCharging = true;
			}
			curretnChargeTime += Singleton<TimeManager>.I.DeltaTime3D;
		}
		if( virtualStick.powerController.IsSkillActive() ) {
			SetPuniconColor();
		}
	}

	//------
	//ControlOnTouchDown
	//------
	private void ControlOnTouchDown(Vector2 pos)
	{
		//タイムスコア表示中はプレイヤー操作無効
		if( !Singleton<StageManager>.I.IsUserControlable() )
		{
			player.MoveSpeed = 0;
			return;
		}
		// Every new press starts clean: charge levels, roll timer, charge flag and shield are all
		// reset.
		ResetChargeAttack();
		currentEnableRollingTime = 0f;
		isChargeDone = false;
		player.SetShielding( false, true );
	}
	//------
	//ControlOnSwipe
	//------
	private void ControlOnSwipe()
	{
		//操作不可の時は無効
		if( !Singleton<StageManager>.I.IsUserControlable() )
		{
			player.MoveSpeed = 0;
			virtualStick.SetVirtualStickDisp( false );
			return;
		}
		if( IsInvalidOnTouch() )
		{
			virtualStick.SetVirtualStickDisp( false );
			return;
		}
		if( owner.IsDead() ) {
			return;
		}
		//チャージ（ゲージ）完了している時は操作しないように
		if( isChargeDone ) {
			return;
		}
		if( currentEnableRollingTime > EnableRollingTime ) {
			return;
		}
        // ※ タッチ中はローリング出来ないようにしている
		if(!virtualStick.IsDuringTouch) TryToRolling();
	}
	//----------------
	// ローリング実行
	//----------------
	public void TryToRolling() {
		// Knockback and predation states ignore rolling. Other non-action states roll at once.
		Character.StateID stateID = (Character.StateID)owner.StateContext.CurrentState.GetID();
		switch( stateID ){
		case Character.StateID.DamageBlast:
		case Character.StateID.DamageUpper:
		case Character.StateID.Predation:
				//何もしない
			break;
			
		case Character.StateID.Action:
			CharacterStateAction actionState = owner.StateContext.CurrentState as CharacterStateAction;
			//すでにローリング中であるか、スキルを使用中の場合はローリングしない.
			if( actionState.SkillId != -1 && !actionState.IsRolling && !player.IsActionSkill( actionState.SkillId ) ) {
				if( IsCancelableActionStateToRolling() ) {	//即座にキャンセルできる場合
					Rolling();
				}else {
					//キャンセル可能になった時にローリングさせる
					IsInvokeNextRolling = true;
				}
			}
			break;
			
		default:
				Rolling();
			break;
		}
	}
	
	//----------------
	// ローリング
	//----------------
	public void Rolling()
	{
		IsInvokeNextRolling = false;
		NormalAttackIndex = 0;
		
		// ローリング番号
		int weaponIndex = (int)(player.EquipWeapon.type);
		// For example, weapon type 2 gives 20005. If that ID is missing from ActionSkillTable, the
		// action path "act_00020005" (padded to eight digits) is played instead.
		int skillId = weaponIndex * 10000 + 5;
		
		// ローリング方向に向く
		player.TargetRotate = Util.LookRotation( stickDirectionOnSwiping );
		// The rotation is applied right away, not left to turn gradually, so the roll starts in
		// the swipe direction.
		player.transform.rotation = player.TargetRotate;
		
		// ローリング発動
		CharacterStateAction action = null;
		if( ActionSkillTable.Datas.ContainsKey( skillId ) ) {
			action = player.Skill(skillId, CharacterStateAction.SKILL_TYPE.NONE, 0f, 0f, true);
		}else {
			int skillActionResourcePathID = skillId;
			action = player.PlayActionPath( "act_" + skillActionResourcePathID.ToString("00000000"), Character.ActingActionMode.Normal, true);
		}
		// Assumes both branches return an action. The flag marks the roll so later swipes and
		// UpdateTarget logic treat it as a roll.
		action.IsRolling = true;
		// ローリング中は思考を無効にする
		action.isThinkingValid = false;
		//ローリングを実行した時に呼ばれる.
		OnRollingDelegate();
	}
	//'実行中の動作が現在キャンセルＯＫ'な際にtrue　を返す。
	private bool IsCancelableActionStateToRolling()
	{
		// The current special attack uses exAttackCancelTimes, and normal hits use
		// attackCancelTimes. An index outside a list counts as not cancelable.
		CharacterStateAction sa = owner.StateContext.CurrentState as CharacterStateAction;
		//スキル使用中の場合はしない.
		if( owner.IsActionSkill( sa.SkillId ) ){
			return false;
		}
		//最後の攻撃はキャンセルタイミングが違うので、最後かどうかをチェックして、タイミングをチェックする.
		if( player.GetSpecialAttackSkillId(specialAttackIndex) == sa.SkillId ){
			if(specialAttackIndex >= exAttackCancelTimes.Count){
				return false;
			}
			// The action timer must be strictly greater than the cancel time. For example, with a
			// time of 0.30, a timer of 0.30 still refuses the roll.
			if (sa.Timer <= exAttackCancelTimes[specialAttackIndex]) {
				return false;
			}
			return true;
		}
		//キャンセル時間の設定が足りない場合の範囲外参照を防止.
		if(attackCancelTimes.Count <= rollingNormalAttackIndex){
			return false;
		}
		//キャンセル時間に達しているか
		if (sa.Timer <= attackCancelTimes[rollingNormalAttackIndex]) {
			return false;
		}
		return true;
	}
	//カテゴリ設定
	private void SetSkillCategoryIcon()
	{
		// Only slots holding a skill (ID 0 or higher) get a category icon.
		for(int i = 0 ; i < 4 ; i++){
			int skillId = player.GetSlotActionSkillId(i);
			if(0 <= skillId)
			{
				//カテゴリ設定
				virtualStick.powerController.SetSkillCategoryIcon( i, GetSlotActionSkillCategory( i ) );
			}
		}
	}
	//------
	// Move
	//------
	protected override void Move()
	{
		// Moving always drops the current combo.
		Move( isChargeDone );
		NormalAttackIndex = 0;
	}
	protected override float GetPlayerMoveSpeed()
	{
		return base.GetPlayerMoveSpeed();
	}
	//------
	// PlayAction
	//------
	private void PlayAction()
	{
		Character.StateID stateID = (Character.StateID)owner.StateContext.CurrentState.GetID();
		switch( stateID ){
		case Character.StateID.Move:
			player.Idle( isChargeDone );
			break;
		default: 
			// A touch released during the just-touch window turns into the timing special attack
			// instead of a normal combo hit. The window value is consumed here.
			if( owner.JustTouchAttackTime > 0 ) {
				owner.JustTouchAttackTime = 0;
				TimingAttack();
			}
			else {
				NormalAction();
			}
			break;
		}
	}
	private void NormalAction()
	{
		// Taps during the post-combo lockout are ignored entirely.
		if (isDuringComboStiffTime) {
			return;
		}
		virtualStick.powerController.EndController( true );
		CharacterStateAction ca = null;
		// At combo start, an attack plays only if no action is running. A running special attack
		// queues the first hit, and any other action ignores the tap.
		if( NormalAttackIndex == 0 ) {
			ca = owner.StateContext.CurrentState as CharacterStateAction;
			if( null != ca ) {
				if( player.GetSpecialAttackSkillId( specialAttackIndex ) == ca.SkillId ) {
					IsInvokeNextNormalAttack = true;
				}
			} else {
				InvokeNormalAttack();
			}
		}
		else {
			// Mid-combo, a tap after the action has already ended cancels the pending chain and
			// resets the combo. Otherwise the tap queues the next hit.
			if( IsInvokeNextNormalAttack && !( owner.StateContext.CurrentState is CharacterStateAction ) ) {
				NormalAttackIndex = 0;
				IsInvokeNextNormalAttack = false;
			}
			else {
				IsInvokeNextNormalAttack = true;
			}
		}
	}
	private void TimingAttack()
	{
		CharacterStateAction ca = owner.StateContext.CurrentState as CharacterStateAction;
		if( ca != null ) {
			if( player.IsActionSkill( ca.SkillId ) ) {
				return;
			}
		}
		
		virtualStick.powerController.EndController( true );
		
		// With 2 charge times and best timing enabled, charge levels use 0 and 1, the best charge
		// uses 2 and this attack uses 3. Without best timing it would use 2.
		specialAttackIndex = 0;
		if( 0 < chargeAttackTimes.Count ) {
			specialAttackIndex = chargeAttackTimes.Count;
			if (0f < chargeBestAttackBestTime) {
				specialAttackIndex++;
			}
		}
		
		InvokeSpecialAttack();
	}

	//チャージ攻撃
	void ChargeAttack()
	{
		if(0 > chargeAttackIndex){
			return;
		}

		//ロックオンの対象を探して、ターゲットを決定
		owner.FoceLookupTarget();

		virtualStick.powerController.EndController( true );
		// Inside the best window the best-charge special attack at index chargeAttackTimes.Count
		// is used. Otherwise the reached level is used.
		if (isChargeBestAttackBestTiming) {
			specialAttackIndex = chargeAttackTimes.Count;
		} else {
			specialAttackIndex = chargeAttackIndex;
		}
		
		InvokeSpecialAttack();

		// Clears the charge levels and effects right after firing, so a later release cannot
		// repeat the attack.
		ResetChargeAttack();
	}
	//通常攻撃が発動出来る状態か？
	private bool IsPossibleNormalAttack()
	{
		if( !Singleton<StageManager>.I.IsUserControlable() ) {
			return false;
		}
		if( owner.IsDead() ) {
			return false;
		}
		Character.StateID stateID = (Character.StateID)owner.StateContext.CurrentState.GetID();
		switch( stateID ){
		case Character.StateID.DamageBlast:
		case Character.StateID.DamageUpper:
			return false;
		}
		// Each of these statuses blocks both normal and special attacks.
		if( null != owner.GetStatus( Refer.Status.Sleep ) )
		{
			return false;
		}
		if( null != owner.GetStatus( Refer.Status.Stun ) )
		{
			return false;
		}
		if( null != owner.GetStatus( Refer.Status.Freeze ) )
		{
			return false;
		}
		if( null != owner.GetStatus( Refer.Status.Shock ) )
		{
			return false;
		}
		if( null != owner.GetStatus( Refer.Status.Stickiness ) )
		{
			return false;
		}
		return true;
	}

	//--------
	// InvokeNormalAttack
	//--------
	public void InvokeNormalAttack()
	{
		if( !IsPossibleNormalAttack() ) {
			return;
		}
		// With ComboNum 4, index 3 marks the last hit, and the index wraps to 0 after it is
		// played.
		if (0 < player.ComboNum) {
			isLastComboAttack = (NormalAttackIndex == player.ComboNum - 1)?true:false; //最後のコンボかどうか.
		}
		int skillId = player.GetNormalAttackSkillId( NormalAttackIndex );
		if( 0 != player.ComboNum ) {
			rollingNormalAttackIndex = NormalAttackIndex;
			// The index advances before the skill lookup fails or succeeds, so a missing skill ID
			// still moves the combo on.
			NormalAttackIndex = ( NormalAttackIndex + 1 ) % player.ComboNum;
		}
		else {
			NormalAttackIndex = 1;
			Debug.LogError( "player.ComboNum == 0" );
		}
		if( false == ActionSkillTable.Datas.ContainsKey( skillId ) ) {
			Debug.LogError( "Not Found! Skill ID : " + skillId );
			return;
		}
		IsInvokeNextNormalAttack = false;
		player.Skill(skillId);
	}
	//--------
	// InvokeSpecialAttack
	//--------
	public void InvokeSpecialAttack()
	{
		if( !IsPossibleNormalAttack() ) {
			return;
		}
		
		int skillId = player.GetSpecialAttackSkillId( specialAttackIndex );
		if( false == ActionSkillTable.Datas.ContainsKey( skillId ) ) {
			Debug.LogError( "Not Found! Skill ID : " + skillId );
			return;
		}
		NormalAttackIndex = 0;
		IsInvokeNextNormalAttack = false;
		player.Skill(skillId);
	}
	//------
	// InvokeSkill
	//------
	//スキル使用.
	public void InvokeSkill( int actionSkillId, CharacterStateAction.SKILL_TYPE skillType=CharacterStateAction.SKILL_TYPE.NONE )
	{
		// Checks run in this order: a skill already playing, SP, the skill's own play conditions,
		// then the ban status. Failing any check returns without touching the combo state.
		if( owner.IsSkillPlaying ) {
			return;
		}
		
		//SPが足りていない場合は発動前に中断
		if( !player.HasSkillSp( actionSkillId ) ) {
			return;
		}
		//設定的に発動出来ない条件が有ったので中断
		if( !player.PlaySkill( actionSkillId, skillType ) ) {
			return;
		}
		
		//スキル禁止状態なら中断
		if( null != owner.GetStatus( Refer.Status.SkillBan ) )
		{
			return;
		}
		
		// Counts every skill use for the results, and counts Heal category skills separately.
		Singleton<InGameManager>.I.result.TotalUseActionSkillNum++;	//スキル使用回数計測.
		if( ActionSkillTable.Datas.ContainsKey( actionSkillId ) )
		{
			if( ActionSkillTable.Datas[actionSkillId].category == Refer.ActionSkillCategory.Heal ) {
				Singleton<InGameManager>.I.result.TotalUseHealActionSkillNum++;
			}
		}
		NormalAttackIndex = 0;
		IsInvokeNextNormalAttack = false;
		if( Singleton<CoopManager>.I.IsCoop ) {
			return;
		}
		if( Singleton<InGameManager>.I.IsTimeAttack ){
			return;
		}
		if( !Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction ){
			return;
		}
	}
	
	//--------------
	//EndSkillCamera
	//--------------
	IEnumerator EndSkillCamera( int actionSkillId ) {
		// Delays the cut-in and camera restore by EnableRollingTime.
		yield return new WaitForSeconds( EnableRollingTime );

		if( false == Singleton<InGameManager>.I.InGameUI.IsHideWithoutMap )
		{
			Singleton<InGameManager>.I.InGameUI.RemoveForSkillCutIn();
			Singleton<InGameManager>.I.InGameUI.cutIn.Play( owner as Player,
			                                               ActionSkillTable.Datas[ actionSkillId ].skillName,
														   delegate () {
				Singleton<InGameManager>.I.InGameUI.AppearForSkillCutInEnd();
			} );
		}

		// Puts time scale back to normal and gives camera sliding and shake control back to the
		// field camera.
		Singleton<TimeManager>.I.SetTimeScale( 1f );
		var fc = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		fc.ReturnPolarFromForced (0f);
		fc.IsSlideValid = true;
		fc.isIgnoreShake = false;
	}

	//スロットのスキルカテゴリー参照
	private Refer.ActionSkillCategory GetSlotActionSkillCategory( int slotNo ) {
		int actionSkillId = player.GetSlotActionSkillId( slotNo );
		// Assumes the slot holds a valid skill ID present in the table.
		return ActionSkillTable.Datas[ actionSkillId ].category;
	}

	
	//------
	//ControlSkillCamera
	//------
	void ControlSkillCamera()
	{
		if( !Singleton<GlobalDataManager>.I.m_Config.cameraZoom ){
			return;
		}
		//カメラ固定ステージの時はズームしない.
		FieldCamera cmr = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		if( cmr.IsCameraFixStage() ){
			return;
		}
		// Saves the current distance, zooms in to the minimum over 0.5 s, and lets
		// ReturnSkillCamera restore it after 1 s.
		float backupDistance = cmr.endPolar.d;
		cmr.endPolar.d = cmr.minDistance;
		cmr.zoomLerpTime = 0.5f;
		cmr.isAutoZoomOutForTarget = false;
		StartCoroutine( ReturnSkillCamera( backupDistance ) );
	}
	//------
	//ReturnSkillCamera
	//------
	IEnumerator ReturnSkillCamera( float backupDistance ) {
		yield return new WaitForSeconds( 1f );

		FieldCamera cmr = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		// Puts back the default zoom speed, the saved distance and auto zoom-out.
		cmr.zoomLerpTime = FieldCamera.defaultZoomLerpTime;
		cmr.endPolar.d = backupDistance;
		cmr.isAutoZoomOutForTarget = true;
	}
	public override void OnActionEnd( ActionSkillTable.Data endskill ){
		// Only the last combo hit starts the lockout, so the next combo cannot begin until
		// ComboStiffTime has passed.
		if (isLastComboAttack) {
			currentComboStiffTimer = 0f;
			isDuringComboStiffTime = true;
		}
	}
	//プニコンのスプライトカラーをセット
	void SetPuniconColor(){
		// All four slots turn gray in Normal acting mode. Otherwise a slot is white only if it
		// holds a skill and there is enough SP to use it.
		if( Character.ActingActionMode.Normal == player.ActingAction ) {
			for( int i = 0 ; i < 4 ; i++ ) {
				virtualStick.SetPuniconSpriteColor( i, Color.gray );
			}
		} else {
			for( int i = 0 ; i < 4 ; i++ ) {
				int actionSkillId = player.GetSlotActionSkillId( i );
				if( 0 <= actionSkillId ){
					if( player.HasSkillSp( actionSkillId ) ) {
						virtualStick.SetPuniconSpriteColor( i, Color.white );
					}else {
						virtualStick.SetPuniconSpriteColor( i, Color.gray );
					}
				}else {
					virtualStick.SetPuniconSpriteColor( i, Color.gray );
				}
			}
		}
	}
	//プニコンを設定する
	void SetPunicon(){
		// Turns off every slot's punicon, sweep and active state in Normal acting mode.
		// UpdatePunicon calls this only while charged.
		if( Character.ActingActionMode.Normal == player.ActingAction ) {
			for (int i = 0; i < 4; i++) {
				virtualStick.SetPunicon( i, false );
				virtualStick.SetPuniconSweep( i, false );
				virtualStick.powerController.SetSkillActive( i, false );
			}
		}
	}

	//アクション終了時に次の通常攻撃へ繋ぐか待機に戻すかを分けている
	public override void OverStateActionArray( int skillId, float actionTimer )
	{
		// Rolls are finished by the base class. Other actions either chain the queued combo hit or
		// return to idle and drop the combo.
		if( player.IsRolling() ) {
			base.OverStateActionArray( skillId, actionTimer );
		}else {
			// 通常攻撃を続けて行うためのフラグ.
			if( IsInvokeNextNormalAttack ) {
				InvokeNormalAttack();
			}else {
				// 発動中に入力した通常攻撃パターンをキャンセルする.!
				NormalAttackIndex = 0;	
				player.IdleFromAction( skillId, actionTimer );
			}
		}
	}

	public override bool UpdateRolling() {
		// Runs the queued roll as soon as the current action passes its cancel time. Returning
		// true tells the caller a roll started.
		if( IsInvokeNextRolling ) {
			if( IsCancelableActionStateToRolling() ) {
				Rolling();
				return true;
			}
		}
		
		return false;
	}

	//Touchした時間の計算．Touchしたら押しっぱなし前提で、時間はtimerに加算される
	void UpdateOnTouchTime() {
		currentEnableRollingTime += Singleton<TimeManager>.I.DeltaTime3D;
	}
	//チャージ系全体リセット
	public void ResetCharge(){
		// Full reset: charge levels and effects, charge time, charge flag, shield, stick circle,
		// arrow and skill display.
		ResetChargeAttack();
		curretnChargeTime = 0f;
		isChargeDone = false;
		player.SetShielding( false, true );
		virtualStick.HideMoveCircleForced();
		virtualStick.OnTouchUpArrowAction(); 	//解除
		virtualStick.powerController.SetSkillVisible( false );
	}
	//チャージ攻撃リセット
	public void ResetChargeAttack(){
		isChargeAttack = false;
		chargeAttackTime = 0f;
		chargeAttackIndex = -1;
		chargeBestAttackTime = 0f;
		isChargeBestAttackBestTiming = false;
		
		// Turns off charge-attack mode and both charge effects, but keeps isChargeDone and the
		// shield.
		player.SetChargeAttackMode( false, 0, true );
		player.StopEffect( EffectManager.Effect.Charging );
		player.StopEffect( EffectManager.Effect.ChargeBestTime );
	}
	//プニコンのリセット
	public void UpdatePunicon() {
		if( isChargeDone ) {
			SetPunicon();
		}
	}

	protected override bool ShouldUpdateCamera()
	{
		// With no state context the camera is not updated. With a context but no current state it
		// is.
		if( null == player.StateContext ) {
			return false;
		}

		if( null == player.StateContext.CurrentState ) {
			return true;
		}

		Character.StateID stateID = (Character.StateID)owner.StateContext.CurrentState.GetID();
		switch( stateID ){
		// The camera is left alone while the player is waiting for or performing a cannon warp.
		case Character.StateID.StandbyCannonWarp:
		case Character.StateID.CannonWarp:
			return false;
		}
		return true;
	}
}
