using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// モンスターの基底クラス.
/// A stage enemy made from MonsterTable (CharacterManager.SetupMonster): motions named from its
/// model, speeds and skill slots from the table, catching players, mode changes, downs and warps.
/// Its AI (EnemyAIController) reads the situation and the parameters the monster classes set.
/// </summary>
public class Monster : Character
{
	/// <summary>Size class, the ten-millions digit of the monster id.</summary>
	public enum SizeType
	{
		Small = 0,
		Middle = 1,
		Large = 2,
	}

	/// <summary>Named slots of the skill list (GetEnemySkillId) that the bosses call by name.</summary>
	public enum SkillID
	{
		FOODCHAIN = 5,
		HEAVY_GRAVITY = 6,
		POWERDOWN = 7,
		LAST_PRESENT = 7,
	}

	public SizeType sizeType = SizeType.Small;

	public int MonsterId { get; set; }

	/// <summary>Type number (monster id / 10 % 1000); picks the Monster_#### class and the AI file.</summary>
	public int MonsterType { get; set; }

	/// <summary>AI number of the enemy data; 0 is the plain kind.</summary>
	public int MonsterAi { get; set; }

	/// <summary>Whether debuffs (attack/defence down) take hold.</summary>
	public virtual bool IsDebuffEnabled { get { return true; } }

	private int pendingModeId = -1;

	private Transform catchTransform;
	private List<Character> catchCharacters = new List<Character>();

	/// <summary>The joint caught characters are held at (SetCatchTransform).</summary>
	public Transform CatchTransform
	{
		get { return catchTransform; }
	}

	/// <summary>Model number the motion names are made from.</summary>
	protected int ModelId
	{
		get
		{
			if (monsterData != null && monsterData.modelId > 0) {
				return monsterData.modelId;
			}
			return 10000 + (int)sizeType * 1000 + MonsterType;
		}
	}

	/// <summary>
	/// Effects the monster classes of a quest play by themselves, so they are loaded with the
	/// quest's other effects.
	/// </summary>
	public static List<int> GetEffectIds(QuestGenerateModel.Param quest)
	{
		List<int> ids = new List<int>();
		if (quest == null || quest.stages == null) {
			return ids;
		}
		foreach (var stage in quest.stages) {
			if (stage == null || stage.enemyParams == null) continue;
			foreach (var param in stage.enemyParams) {
				int monsterId = (int)param.monsterId;
				int typeId = (monsterId / 10000000) * 1000 + monsterId / 10 % 1000;
				int[] effects;
				if (!classEffectIds.TryGetValue(typeId, out effects)) continue;
				foreach (int id in effects) {
					if (!ids.Contains(id)) ids.Add(id);
				}
			}
		}
		return ids;
	}

	/// <summary>
	/// 壊し部位: a breakable part of a bigger monster, spawned as an enemy of its own but with no
	/// model of its own. Its kind digit (the ten-millions place, after Small 0, Middle 1, Large 2
	/// and humanoid 3) is 4.
	/// </summary>
	public static bool IsBreakablePart(int monsterId)
	{
		return monsterId / 10000000 % 10 == 4;
	}

	/// <summary>Monster_#### type → effects its class plays itself.</summary>
	private static readonly Dictionary<int, int[]> classEffectIds = new Dictionary<int, int[]>
	{
		{ 14,	new int[] { (int)EffectManager.Effect.Barrier } },
		{ 15,	new int[] { (int)EffectManager.Effect.InvalidDamage } },
		{ 1022,	new int[] { (int)EffectManager.Effect.BulletDropPoint } },
	};

	protected override void Awake()
	{
		// Every monster model plays its motions through an Animation (a bare model is given one).
		if (null == animation) {
			gameObject.AddComponent<Animation>();
		}

		base.Awake();

		// A coop boss gets the synced context (CharacterManager) in place of this one.
		StateContext = new StateContext<Monster>();
		StateContext.SetState(new CharacterStateIdle(this));
	}

	protected override void Start()
	{
		base.Start();

		if (null == controller) {
			controller = GetComponent<ControllerBase>();
		}
		// The life gauge over the monster (shown for a while when it is hurt).
		SetupHpBar();
	}

	protected override void Update()
	{
		base.Update();

		UpdateCatchCharacters();
	}

	protected override string GetMotionName(int id)
	{
		return "anm_" + (ModelId * 1000 + id).ToString("00000000");
	}

	/// <summary>Cross-fades to a motion of this monster if it has the clip.</summary>
	protected void PlayMonsterMotion(int id, string suffix = "")
	{
		string name = GetMotionName(id) + suffix;
		if (animation == null || animation.GetClip(name) == null) {
			return;
		}
		currentAnimationName = name;
		Motion.CrossFade(animation, currentAnimationName);
	}

	public override void PlayMotionIdle()
	{
		PlayMonsterMotion(MonsterData.MotionType.Idle);
	}

	public override void PlayMotionIdleStun()
	{
		PlayMonsterMotion(MonsterData.MotionType.Stun);
	}

	public override void PlayMotionWalk()
	{
		PlayMonsterMotion(MonsterData.MotionType.Walk);
	}

	public override void PlayMotionRun()
	{
		// Monsters without a run clip run with their walk.
		if (animation != null && animation.GetClip(GetMotionName(MonsterData.MotionType.Run)) == null) {
			PlayMotionWalk();
			return;
		}
		PlayMonsterMotion(MonsterData.MotionType.Run);
	}

	public override void PlayMotionDamage()
	{
		PlayMonsterMotion(MonsterData.MotionType.Damage);
	}

	public override void PlayMotionDie()
	{
		PlayMonsterMotion(MonsterData.MotionType.Die);
	}

	public override void PlayMotionDieLoop()
	{
		PlayMonsterMotion(MonsterData.MotionType.DieLoop);
	}

	public override void PlayMotionGuard()
	{
		PlayMonsterMotion(MonsterData.MotionType.Guard);
	}

	public override void PlayMotionStepIn()
	{
		PlayMonsterMotion(MonsterData.MotionType.StepIn);
	}

	public override void PlayMotionStandUp()
	{
		PlayMonsterMotion(MonsterData.MotionType.StandUp);
	}

	public override void PlayMotionDownStart()
	{
		PlayMonsterMotion(MonsterData.MotionType.Down, "_s");
	}

	public override void PlayMotionDown()
	{
		PlayMonsterMotion(MonsterData.MotionType.Down, "_l");
	}

	public override void PlayMotionDownEnd()
	{
		PlayMonsterMotion(MonsterData.MotionType.Down, "_e");
	}

	/// <summary>怒り表現 (MonsterStateAngryExpression without an action)</summary>
	public virtual void PlayMotionAngry()
	{
		PlayMonsterMotion(MonsterData.MotionType.Angry);
	}

	/// <summary>歩行速度: the table speed (1 without one) times the coefficient.</summary>
	public override float GetWalkSpeed()
	{
		float sp = (monsterData != null) ? monsterData.speed : 1f;
		return sp * MoveSpeedCoefficient;
	}

	/// <summary>走行速度: twice the walk.</summary>
	public override float GetRunSpeed()
	{
		float sp = (monsterData != null) ? monsterData.speed : 1f;
		return sp * 2f * MoveSpeedCoefficient;
	}

	/// <summary>Sight: the enemy data's range when it has one.</summary>
	public override float GetSensorRadius()
	{
		if (stageEnemyData != null && stageEnemyData.param.range > 0f) {
			return stageEnemyData.param.range;
		}
		return base.GetSensorRadius();
	}

	/// <summary>Monsters notice opponents all around them within their sight.</summary>
	public override void SetupSensorArea()
	{
		SetupSensorArea(Color.yellow, 360f, GetSensorRadius());
	}

	/// <summary>
	/// Damage taken, raised by the attacking player's race killers (passive skills and the
	/// RaceKillerAdd buff, rates of GlobalDataManager.m_RaceKillerMaster) against this monster's races.
	/// </summary>
	protected override int CalculateDamage(DamageData damage)
	{
		int value = base.CalculateDamage(damage);

		Player player = damage.Attacker as Player;
		if (player == null) {
			return value;
		}
		List<int> races = new List<int> { Race, Race2, Race3 };
		float rate = player.GetRaceKillerRatePS(races) + player.GetRaceKillerRateAdd(races);
		if (rate > 0f) {
			value = Util.Ftoi(value * rate);
		}
		return value;
	}

	public override void Status(StatusData status)
	{
		if (!IsDebuffEnabled && IsDebuff(status)) {
			return;
		}
		base.Status(status);
	}

	public override void Death()
	{
		ReleaseAllCatchCharacter(false);
		base.Death();
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		OnActionEndRelease(skill);

		if (pendingModeId >= 0) {
			CompleteModeChange(pendingModeId);
		}
	}

	/// <summary>A finished action lets go of the characters it caught.</summary>
	protected virtual void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		ReleaseAllCatchCharacter(true);
	}

	/// <summary>Called as a mode change begins (MonsterStateModeChange).</summary>
	public virtual void OnPreModeChange(int id)
	{
	}

	/// <summary>Called when a mode change has finished (MonsterStateModeChange).</summary>
	public virtual void OnModeChange(int id)
	{
	}

	/// <summary>A mode change waits for its action to end.</summary>
	public void SetPendingModeChange(int id)
	{
		pendingModeId = id;
	}

	/// <summary>The mode change is done: tell the monster class.</summary>
	public void CompleteModeChange(int id)
	{
		pendingModeId = -1;
		OnModeChange(id);
	}

	/// <summary>ダウン: lies down for time seconds.</summary>
	public void Down(float time)
	{
		MonsterStateDown state = new MonsterStateDown(this, time);
		StateContext.SetState(state, true);
	}

	/// <summary>Skill id in slot index of the monster's skill list; -1 when there is none.</summary>
	public int GetEnemySkillId(int index)
	{
		if (monsterData == null || index < 0 || index >= monsterData.skills.Count) {
			return -1;
		}
		return monsterData.skills[index];
	}

	/// <summary>One of the monster's skills at random; -1 without any.</summary>
	public int GetRandomEnemySkillId()
	{
		if (monsterData == null || monsterData.skills.Count == 0) {
			return -1;
		}
		return monsterData.skills[Random.Range(0, monsterData.skills.Count)];
	}

	/// <summary>発射: a bullet of the current attack's hit hitId, from the body's centre straight ahead.</summary>
	public BulletController Shoot(int hitId, int type, float speed)
	{
		return Shoot(hitId, type, speed, 0f, string.Empty, Vector3.zero);
	}

	/// <summary>Whether obj stands behind this monster.</summary>
	public bool IsBack(StageObject obj)
	{
		if (obj == null) {
			return false;
		}
		Vector3 diff = obj.myTransform.position - myTransform.position;
		diff.y = 0f;
		return Vector3.Dot(myTransform.forward, diff) < 0f;
	}

	/// <summary>Shows or hides the body and its shadow.</summary>
	public void SetShowRender(bool isShow)
	{
		SetVisible(isShow);
		if (null != ShadowRoot) {
			ShadowRoot.SetActive(isShow);
		}
	}

	public void SetCatchTransform(Transform transform)
	{
		catchTransform = transform;
	}

	/// <summary>
	/// Catches chara: it is held at CatchTransform until released. False if it cannot be caught
	/// (dead, already caught or being held by another).
	/// </summary>
	public bool CatchCharacter(Character chara)
	{
		if (chara == null || chara.IsDead() || null == catchTransform) {
			return false;
		}
		if (catchCharacters.Contains(chara)) {
			return false;
		}
		if (chara.StateContext.CurrentState is CharacterStatePredation) {
			return false;
		}

		CharacterStatePredation state = new CharacterStatePredation(chara);
		chara.StateContext.SetState(state, true);
		catchCharacters.Add(chara);
		chara.myTransform.position = catchTransform.position;
		return true;
	}

	public Character[] GetCatchCharacters()
	{
		return catchCharacters.ToArray();
	}

	/// <summary>
	/// Lets go of every caught character; thrown ones are pushed away from the monster, the others
	/// are just set free.
	/// </summary>
	public void ReleaseAllCatchCharacter(bool isThrow)
	{
		foreach (Character chara in catchCharacters) {
			if (chara == null) continue;
			if (chara.StateContext.CurrentState is CharacterStatePredation && !chara.IsDead()) {
				chara.Idle();
			}
			if (isThrow) {
				Vector3 dir = chara.myTransform.position - myTransform.position;
				dir.y = 0f;
				if (dir.sqrMagnitude < 0.0001f) dir = myTransform.forward;
				chara.PushVelocity += dir.normalized * 5f;
			}
		}
		catchCharacters.Clear();
	}

	/// <summary>Holds the caught characters at the catch joint; drops those no longer held.</summary>
	private void UpdateCatchCharacters()
	{
		for (int i = catchCharacters.Count - 1; i >= 0; --i) {
			Character chara = catchCharacters[i];
			if (chara == null || !(chara.StateContext.CurrentState is CharacterStatePredation)) {
				catchCharacters.RemoveAt(i);
				continue;
			}
			if (null != catchTransform) {
				chara.myTransform.position = catchTransform.position;
			}
		}
	}
}
