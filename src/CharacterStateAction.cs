/*
 * Plays a character's skill or directed action as a state. The Setup methods build a list of
 * attacks, each with a step player over its ActionObjectTable, and Start plays the first step of
 * the first attack that has one. Each Update advances the step timer, fires hit boxes and owner
 * events whose times have come, and at a step's end loops it or moves to the next step, the next
 * attack, or the finish. Move and rotate requests set fields that UpdateRotate and UpdateMove turn
 * into the owner's direction and speed every frame. Tap actions borrow the current attack's player
 * and resume a cached step afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクション (スキル、通常攻撃、演出) 状態.
/// A skill is a list of attacks (ActionSkillTable.Data.attackIds); each attack plays the steps of
/// its action (ActionObjectTable) in order. A step plays its animation, makes its attack boxes at
/// their start times and calls its events on the owner (as SendMessage does). When the last step of
/// the last attack ends, the controller is told (OverStateActionArray), which usually idles.
/// </summary>
public class CharacterStateAction : CharacterState
{
	/// <summary>スキルの種類</summary>
	public enum SKILL_TYPE
	{
		NONE,					//!< スキルでない (通常攻撃など)
		CHARA_ACTION_SKIL,		//!< キャラクターのアクションスキル
		WEAPON_ACTION_SKILL,	//!< 武器のアクションスキル
	}

	/// <summary>今のステップを飛ばす条件 (Player.SkipCurrentActionObject)</summary>
	public enum SKIP_ACTION_OBJECT_CONDITION
	{
		TARGET_DISTANCE,		//!< ターゲットに近づいた
	}

	/// <summary>
	/// アクションのステップを順に再生する
	/// </summary>
	public class ActionObjectTablePlayer
	{
		public ActionObjectTable table;
		/// <summary>
		/// Starts at -1, before any step; SetStep stores the index even when it is out of range.
		/// </summary>
		public int index = -1;					//!< 再生中のステップ
		public ActionObject currentActionObj;	//!< 再生中のステップ
		public float timer;						//!< ステップの経過時間
		/// <summary>
		/// nextHit and nextEvent only grow within a step, so each hit and event fires at most once
		/// until SetStep resets them.
		/// </summary>
		public int nextHit;						//!< 次に出す攻撃判定
		public int nextEvent;					//!< 次に呼ぶイベント

		public ActionObjectTablePlayer(ActionObjectTable table)
		{
			this.table = table;
		}

		/// <summary>
		/// 指定のステップへ. False when there is none.
		/// </summary>
		public bool SetStep(int step)
		{
			// The counters are reset before the range check, so a failed call still leaves timer
			// and counters at zero and currentActionObj null.
			index = step;
			timer = 0.0f;
			nextHit = 0;
			nextEvent = 0;
			if (table == null || step < 0 || step >= table.actionObjects.Count)
			{
				currentActionObj = null;
				return false;
			}
			currentActionObj = table.actionObjects[step];
			return true;
		}
	}

	/// <summary>
	/// 攻撃1つ分
	/// </summary>
	public class ActionInfo
	{
		public AttackTable.Data attack;			//!< 攻撃データ (演出のみなら null)
		public ActionObjectTablePlayer aot;		//!< アクション
	}

	/// <summary>
	/// Attacks in play order; PlayAction and NextStep walk it through nowPlayingActionId.
	/// </summary>
	public List<ActionInfo> actions = new List<ActionInfo>();
	public int nowPlayingActionId;			//!< 再生中の攻撃 (actions の番号)

	public int SkillId { get; private set; }
	public SKILL_TYPE SkillType { get; set; }
	public bool IsNoDamage { get; set; }	//!< アクション中ダメージを受けない
	public bool IsRolling { get; set; }		//!< 回避アクションか
	public bool isThinkingValid = true;		//!< アクション中も思考するか
	public bool isLookTarget = true;		//!< ターゲットの方を向くか
	public float Timer { get; private set; }	//!< アクションの経過時間
	public Action onCompleteAction;			//!< 全て終わった時

	// 移動 (アクション中に動かす)
	public Vector3 moveDirection = Vector3.zero;	//!< ローカルの移動方向 (ゼロは正面)
	public float moveSpeed;
	public float moveTime;					//!< 0 以下は時間制限なし
	public Quaternion moveRotation = Quaternion.identity;

	/// <summary>
	/// Written to owner.ActingAction on enter and set back to None on exit; only SetupSkillPath
	/// changes it.
	/// </summary>
	private Character.ActingActionMode actingMode = Character.ActingActionMode.None;
	/// <summary>
	/// Set by Start; OnExit sends the action end callbacks only when it is true.
	/// </summary>
	private bool isStarted;
	/// <summary>
	/// Once true, Update does nothing, and ForcePlayNextAction and SkipCurrentActionObject ignore
	/// calls.
	/// </summary>
	private bool isFinished;
	private float moveTimer;

	// 減速・イージング
	private float decelerateSpeed;
	private float decelerateTime;
	private float easeFrom;
	private float easeTo;
	private float easeTime;
	private float easeTimer;
	private iTween.EaseType easeType;
	private bool isEasing;

	// 回転
	private float rotateAngle;
	private float rotateTime;
	private float rotateTimer;
	private bool isRotateEasing;
	private bool isMoveRotate;
	private Quaternion rotateStart;

	// ターゲットへの移動
	private float moveToTargetTime;
	private float moveToRollTime;

	// タップ
	private int cachedStep = -1;
	private bool isPlayingTap;

	public CharacterStateAction(Character owner) : base(owner)
	{
		SkillId = -1;
	}

	public override int GetID()
	{
		return (int)Character.StateID.Action;
	}

	#region Setup
	public void Setup(int skillId)
	{
		Setup(skillId, -1);
	}

	/// <summary>
	/// スキル指定. With attackId of zero or more only that attack of the skill is played.
	/// </summary>
	public void Setup(int skillId, int attackId)
	{
		SkillId = skillId;
		ActionSkillTable.Data skill;
		// SkillId is kept even when the table has no such skill; the list then stays empty and
		// Start finishes at once.
		if (!ActionSkillTable.Datas.TryGetValue(skillId, out skill))
		{
			return;
		}
		// An action set up before (SetupActionObjectTable) is kept.
		if (actions.Count > 0)
		{
			return;
		}
		foreach (int id in skill.attackIds)
		{
			// Example: attackIds 10, 11, 12 with attackId 11 adds only attack 11; ids missing from
			// AttackTable are skipped.
			if (attackId >= 0 && id != attackId)
			{
				continue;
			}
			AttackTable.Data attack;
			if (!AttackTable.Datas.TryGetValue(id, out attack))
			{
				continue;
			}
			ActionObjectTable table = Singleton<CharacterManager>.I.LoadAction(attack.actionId) as ActionObjectTable;
			AddAction(attack, table);
		}
	}

	/// <summary>アクションを直接指定</summary>
	public void SetupActionObjectTable(ActionObjectTable aot)
	{
		// Any earlier skill attacks are dropped, and this table plays with no attack data, so its
		// hits make no boxes.
		actions.Clear();
		AddAction(null, aot);
	}

	/// <summary>
	/// パス指定の演出アクション (Action/&lt;skillPath&gt;.asset). The owner acts in actingMode while it
	/// plays.
	/// </summary>
	public void SetupSkillPath(string skillPath, Character.ActingActionMode actingActiong)
	{
		actingMode = actingActiong;
		actions.Clear();
		ActionObjectTable table = Singleton<CharacterManager>.I.LoadAction(skillPath) as ActionObjectTable;
		AddAction(null, table);
	}

	private void AddAction(AttackTable.Data attack, ActionObjectTable table)
	{
		ActionInfo info = new ActionInfo();
		info.attack = attack;
		info.aot = new ActionObjectTablePlayer(table);
		actions.Add(info);
	}

	/// <summary>
	/// 最初のモーションを今すぐ再生する (状態に入る前)
	/// </summary>
	public void ApplyFirstMotion()
	{
		if (actions.Count == 0)
		{
			return;
		}
		ActionObjectTablePlayer aot = actions[0].aot;
		// Start later calls PlayAction(0), which sets step 0 again and plays its motion again.
		if (aot.SetStep(0))
		{
			PlayStepMotion(aot.currentActionObj);
		}
	}
	#endregion

	#region State
	public override void OnEnter(IState prevState)
	{
		base.OnEnter(prevState);
		owner.ActingAction = actingMode;
	}

	public override void Start()
	{
		base.Start();
		Timer = 0.0f;
		isStarted = true;
		// Movement stops at the start; UpdateMove sets direction and speed again from the first
		// frame if a move was requested.
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0.0f;
		if (isLookTarget)
		{
			owner.FoceLookupTarget();
		}
		ActionSkillTable.Data skill = GetSkillData();
		if (skill != null && skill.IsActionSkill())
		{
			owner.SetupAttackFlash(skill.category);
		}
		// With no attack that has a playable step, such as an unknown skill, the action finishes
		// within Start.
		if (!PlayAction(0))
		{
			Finish();
		}
	}

	public override IState Update()
	{
		if (isFinished)
		{
			return this;
		}
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		Timer += deltaTime;

		// The roll check comes first so that a roll taking over skips look, move and step work
		// this frame.
		if (owner.controller != null && owner.controller.UpdateRolling())
		{
			// A roll replaced this action.
			return this;
		}

		// IsManualDirection, and StartRotate clearing isLookTarget, keep target tracking from
		// overriding a set heading.
		if (isLookTarget && owner.TargetObject != null && !owner.IsManualDirection)
		{
			owner.LookupTarget();
		}
		UpdateRotate(deltaTime);
		UpdateMove(deltaTime);

		ActionInfo info = actions[nowPlayingActionId];
		ActionObjectTablePlayer aot = info.aot;
		// The step timer runs on the 3D delta time, so hits, events and timed step ends follow the
		// 3D time scale.
		aot.timer += deltaTime;
		ActionObject step = aot.currentActionObj;
		// During a tap animation the hits and events of the cached step are held back.
		if (step != null && !isPlayingTap)
		{
			FireHits(info, step, aot);
			FireEvents(step, aot);
		}
		if (owner.StateContext.CurrentState != this)
		{
			// An event changed the state.
			return this;
		}
		// A tap ends back into its cached step, a loop step restarts itself with fresh counters,
		// and any other step advances.
		if (IsStepEnd(step, aot))
		{
			if (isPlayingTap)
			{
				EndTapActionObject();
			}
			else if (step != null && step.isLoop)
			{
				aot.SetStep(aot.index);
				PlayStepMotion(aot.currentActionObj);
			}
			else
			{
				NextStep();
			}
		}
		return this;
	}

	public override void OnExit(IState nextState)
	{
		base.OnExit(nextState);
		owner.ActingAction = Character.ActingActionMode.None;
		owner.MoveSpeed = 0.0f;
		if (isStarted)
		{
			// Both end callbacks run only after Start, so a state left before starting sends none.
			owner.OnActionEnd(GetSkillData());
			owner.OnActionEndAfter(this);
		}
	}
	#endregion

	#region Play
	private ActionSkillTable.Data GetSkillData()
	{
		ActionSkillTable.Data skill;
		if (SkillId >= 0 && ActionSkillTable.Datas.TryGetValue(SkillId, out skill))
		{
			return skill;
		}
		return null;
	}

	/// <summary>
	/// 指定の攻撃を最初のステップから再生する. False when there is no such attack.
	/// </summary>
	private bool PlayAction(int actionId)
	{
		// Attacks whose table is null or empty are skipped, though owner.currentAttack is still
		// set to each one tried.
		while (actionId < actions.Count)
		{
			nowPlayingActionId = actionId;
			ActionInfo info = actions[actionId];
			owner.currentAttack = info.attack;
			if (info.aot.SetStep(0))
			{
				PlayStepMotion(info.aot.currentActionObj);
				return true;
			}
			actionId++;
		}
		return false;
	}

	/// <summary>
	/// 次のステップへ. After the last step the next attack plays; after the last attack the action
	/// is over.
	/// </summary>
	private void NextStep()
	{
		ActionObjectTablePlayer aot = actions[nowPlayingActionId].aot;
		// Example: two attacks of three steps each; after step 2 of attack 0, SetStep(3) fails and
		// PlayAction(1) starts attack 1 at step 0; after its last step Finish runs.
		if (aot.SetStep(aot.index + 1))
		{
			PlayStepMotion(aot.currentActionObj);
			return;
		}
		if (PlayAction(nowPlayingActionId + 1))
		{
			return;
		}
		Finish();
	}

	/// <summary>
	/// 全て終わった. The controller decides what follows (usually idle).
	/// </summary>
	private void Finish()
	{
		// Set first so that Update and the public step methods do nothing from here on.
		isFinished = true;
		if (onCompleteAction != null)
		{
			onCompleteAction();
		}
		// The callback may switch state; the controller and the idle fallback are only used while
		// this state is still current.
		if (owner.StateContext.CurrentState != this)
		{
			return;
		}
		if (owner.controller != null && owner.controller.enabled)
		{
			owner.controller.OverStateActionArray(SkillId, Timer);
		}
		// Idle is the fallback when the controller is missing or disabled, or left this state in
		// place.
		if (owner.StateContext.CurrentState == this)
		{
			owner.IdleFromAction(SkillId, Timer);
		}
	}

	private void PlayStepMotion(ActionObject step)
	{
		// A step without an animation keeps the previous animation and name, and IsStepEnd then
		// judges the step by its length or that animation.
		if (step == null || string.IsNullOrEmpty(step.animeName))
		{
			return;
		}
		owner.currentAnimationName = step.animeName;
		owner.PlayAnime(step.animeName);
	}

	/// <summary>
	/// ステップの終わり: its length when set, otherwise the end of its motion.
	/// </summary>
	private bool IsStepEnd(ActionObject step, ActionObjectTablePlayer aot)
	{
		if (step == null)
		{
			return true;
		}
		// Example: a length of 0.8 ends the step after 0.8 s whatever the motion does; a length of
		// 0 waits for the motion to stop.
		if (step.length > 0.0f)
		{
			return aot.timer >= step.length;
		}
		if (string.IsNullOrEmpty(owner.currentAnimationName))
		{
			return true;
		}
		return !owner.IsPlaying();
	}

	/// <summary>時間が来た攻撃判定を出す</summary>
	private void FireHits(ActionInfo info, ActionObject step, ActionObjectTablePlayer aot)
	{
		// Every hit whose start time has passed fires in the same frame, so a long frame can fire
		// several; without attack data the index still advances but no box is made.
		while (aot.nextHit < step.hits.Count && step.hits[aot.nextHit].start <= aot.timer)
		{
			ActionObject.Hit hit = step.hits[aot.nextHit];
			aot.nextHit++;
			if (info.attack == null)
			{
				continue;
			}
			AttackCollision ac = AttackCollision.CreateAttackBoxCollision(owner, info.attack, hit);
			if (ac != null)
			{
				ac.skillId = SkillId;
			}
		}
	}

	/// <summary>時間が来たイベントを呼ぶ (owner の関数を、引数1つはそのまま、複数は object[] で)</summary>
	private void FireEvents(ActionObject step, ActionObjectTablePlayer aot)
	{
		while (aot.nextEvent < step.events.Count && step.events[aot.nextEvent].time <= aot.timer)
		{
			ActionObject.Event ev = step.events[aot.nextEvent];
			aot.nextEvent++;
			// Zero arguments send an empty object[], one sends the value itself, and more send the
			// array.
			object[] args = new object[ev.args.Count];
			for (int i = 0; i < args.Length; i++)
			{
				args[i] = ev.args[i].Value;
			}
			owner.gameObject.SendMessage(ev.function, (args.Length == 1) ? args[0] : args, SendMessageOptions.DontRequireReceiver);
			// An event that changed the state stops the loop, and the step's later events are not
			// called.
			if (owner.StateContext.CurrentState != this)
			{
				return;
			}
		}
	}

	/// <summary>今のステップを終えて次へ (ループしているステップも抜ける)</summary>
	public void ForcePlayNextAction()
	{
		if (isFinished)
		{
			return;
		}
		// NextStep ignores isLoop, which is how a looping step is left.
		NextStep();
	}

	/// <summary>
	/// 指定の攻撃が再生中なら、今のステップを飛ばす
	/// </summary>
	public void SkipCurrentActionObject(int targetActionId)
	{
		// The id check drops skips meant for an attack that is no longer playing.
		if (isFinished || nowPlayingActionId != targetActionId)
		{
			return;
		}
		NextStep();
	}
	#endregion

	#region Tap
	/// <summary>タップアクションの前に今のステップを覚える</summary>
	public void CacheCurrentActionObject()
	{
		// Call this before PlayTapActionObject to return to this step; otherwise the tap uses the
		// current step and EndTapActionObject replays nothing.
		cachedStep = actions[nowPlayingActionId].aot.index;
	}

	/// <summary>
	/// タップアクションを再生: the cached step's animation with "_tap_" and index added.
	/// </summary>
	public void PlayTapActionObject(int index)
	{
		ActionObjectTablePlayer aot = actions[nowPlayingActionId].aot;
		int step = (cachedStep >= 0) ? cachedStep : aot.index;
		if (aot.table == null || step < 0 || step >= aot.table.actionObjects.Count)
		{
			return;
		}
		// Example: a step animation atk01 and index 2 give atk01_tap_2.
		string animeName = aot.table.actionObjects[step].animeName + "_tap_" + index;
		isPlayingTap = true;
		// The timer restarts, so a step with a length times the tap against that length; otherwise
		// the tap ends with its motion.
		aot.timer = 0.0f;
		owner.currentAnimationName = animeName;
		owner.PlayAnime(animeName);
	}

	public bool IsPlayingTapActionObject()
	{
		return isPlayingTap;
	}

	/// <summary>タップアクションを終えて覚えたステップに戻る</summary>
	public void EndTapActionObject()
	{
		if (!isPlayingTap)
		{
			return;
		}
		isPlayingTap = false;
		ActionObjectTablePlayer aot = actions[nowPlayingActionId].aot;
		// SetStep restarts the cached step from its beginning, so its hits and events fire again.
		if (cachedStep >= 0 && aot.SetStep(cachedStep))
		{
			PlayStepMotion(aot.currentActionObj);
		}
		cachedStep = -1;
	}
	#endregion

	#region Move
	/// <summary>speed から time 秒で止まるまで減速して前進</summary>
	public void StartMoveDecelerate(float speed, float time)
	{
		// Example: speed 6 over 0.5 s gives 3 at 0.25 s and stops at 0.5 s, when moveTime runs
		// out.
		isEasing = false;
		decelerateSpeed = speed;
		decelerateTime = time;
		moveSpeed = speed;
		moveTime = time;
		moveTimer = 0.0f;
	}

	/// <summary>速さを from から to へ time 秒でイージング</summary>
	public void StartMoveEase(float from, float to, float time, iTween.EaseType ease)
	{
		isEasing = true;
		easeFrom = from;
		easeTo = to;
		easeTime = time;
		easeTimer = 0.0f;
		easeType = ease;
		// Clearing decelerateTime keeps a leftover deceleration from taking over when easeTime is
		// zero.
		decelerateTime = 0.0f;
		moveSpeed = from;
		moveTime = time;
		moveTimer = 0.0f;
	}

	/// <summary>向きを angle 度、time 秒で一定の速さで回す</summary>
	public void StartDirectionRotate(float angle, float time)
	{
		StartRotate(angle, time, false, false);
	}

	/// <summary>向きを angle 度、time 秒で滑らかに回す</summary>
	public void StartDirectionRotateEasing(float angle, float time)
	{
		StartRotate(angle, time, true, false);
	}

	/// <summary>移動方向を angle 度、time 秒で滑らかに回す</summary>
	public void StartMoveRotateEasing(float angle, float time)
	{
		StartRotate(angle, time, true, true);
	}

	private void StartRotate(float angle, float time, bool isEasing, bool isMove)
	{
		rotateAngle = angle;
		rotateTime = time;
		rotateTimer = 0.0f;
		isRotateEasing = isEasing;
		isMoveRotate = isMove;
		// A move rotation turns moveRotation, which steers UpdateMove, while the body keeps its
		// heading; isLookTarget is cleared so target tracking does not undo a body turn.
		rotateStart = isMove ? moveRotation : owner.myTransform.rotation;
		isLookTarget = false;
	}

	/// <summary>time 秒かけてターゲットの手前まで進む</summary>
	public void StartMoveToTargetTime(float time)
	{
		// Target and roll moves clear each other and share moveTimer with the speed moves.
		moveToTargetTime = time;
		moveToRollTime = 0.0f;
		moveTimer = 0.0f;
	}

	/// <summary>time 秒の間、回避の速さ (走る速さの2倍) で進む</summary>
	public void StartMoveToRollTime(float time)
	{
		moveToRollTime = time;
		moveToTargetTime = 0.0f;
		moveTimer = 0.0f;
	}

	private void UpdateRotate(float deltaTime)
	{
		// A rotateTime of zero or less means no rotation is in progress; it is cleared when one
		// completes.
		if (rotateTime <= 0.0f)
		{
			return;
		}
		rotateTimer += deltaTime;
		float t = Mathf.Clamp01(rotateTimer / rotateTime);
		if (isRotateEasing)
		{
			// Smoothstep: for 90 degrees over 1 s, at 0.25 s t becomes 0.15625, about 14 degrees
			// instead of 22.5.
			t = t * t * (3.0f - 2.0f * t);
		}
		// The angle is applied to the start rotation rather than added per frame, so the final
		// heading is exact once t reaches 1.
		Quaternion rotation = rotateStart * Quaternion.Euler(0.0f, rotateAngle * t, 0.0f);
		if (isMoveRotate)
		{
			moveRotation = rotation;
		}
		else
		{
			owner.TargetRotate = owner.myTransform.rotation = rotation;
		}
		if (t >= 1.0f)
		{
			rotateTime = 0.0f;
		}
	}

	private void UpdateMove(float deltaTime)
	{
		float speed = 0.0f;
		Vector3 direction = Vector3.zero;
		// Target and roll moves take priority over the speed moves set by StartMoveDecelerate and
		// StartMoveEase.
		if (moveToTargetTime > 0.0f || moveToRollTime > 0.0f)
		{
			float time = (moveToTargetTime > 0.0f) ? moveToTargetTime : moveToRollTime;
			moveTimer += deltaTime;
			if (moveTimer < time)
			{
				// A roll moves at twice the run speed; a move to the target covers the gap to its edge.
				speed = owner.GetRunSpeed() * 2.0f;
				if (moveToTargetTime > 0.0f)
				{
					float distance = 0.0f;
					if (owner.TargetObject != null)
					{
						Vector3 diff = owner.GetTargetPosition() - owner.myTransform.position;
						diff.y = 0.0f;
						distance = Mathf.Max(0.0f, diff.magnitude - owner.GetRadius() - owner.TargetObject.GetRadius());
					}
					// Speed is the gap left this frame over the whole time: a 5 unit gap with
					// radii 0.5 and 1 over 0.5 s gives 3.5 / 0.5 = 7, then less as the gap closes.
					speed = distance / time;
				}
				direction = owner.myTransform.forward;
			}
			else
			{
				moveToTargetTime = 0.0f;
				moveToRollTime = 0.0f;
			}
		}
		else if (moveSpeed != 0.0f)
		{
			moveTimer += deltaTime;
			if (moveTime > 0.0f && moveTimer >= moveTime)
			{
				moveSpeed = 0.0f;
			}
			else
			{
				if (isEasing && easeTime > 0.0f)
				{
					float t = Mathf.Clamp01(moveTimer / easeTime);
					moveSpeed = Mathf.Lerp(easeFrom, easeTo, Ease(t));
				}
				else if (decelerateTime > 0.0f)
				{
					moveSpeed = decelerateSpeed * (1.0f - Mathf.Clamp01(moveTimer / decelerateTime));
				}
				speed = moveSpeed;
				// A zero moveDirection means straight ahead; the direction is turned by
				// moveRotation, then by the owner's rotation.
				Vector3 local = (moveDirection.sqrMagnitude > 0.0f) ? moveDirection.normalized : Vector3.forward;
				direction = owner.myTransform.rotation * (moveRotation * local);
			}
		}
		// Height is dropped and both values are written every frame, so a frame with no request
		// leaves the owner stopped.
		direction.y = 0.0f;
		owner.MoveDirection = direction;
		owner.MoveSpeed = speed;
	}

	private float Ease(float t)
	{
		switch (easeType)
		{
		case iTween.EaseType.easeInQuad:	return t * t;
		case iTween.EaseType.easeOutQuad:	return -t * (t - 2.0f);
		// Example: easeOutQuad at 0.5 gives 0.75, easeInOutQuad at 0.75 gives 0.875, and other
		// types are linear.
		case iTween.EaseType.easeInOutQuad:	return (t < 0.5f) ? 2.0f * t * t : -1.0f + (4.0f - 2.0f * t) * t;
		default:							return t;
		}
	}
	#endregion
}
