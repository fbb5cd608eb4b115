using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// インゲーム (クエスト) の管理.
/// Builds the quest's stages from the generated quest (GlobalDataManager.m_CurrentGeneratedQuest),
/// puts the party on the field (the leader under the user's control, the others in reserve for a
/// character change, the helper beside them), holds the quest's result counts and the time attack,
/// crusade and rule state, and runs the party regen heals. The stage flow itself is StageManager's.
/// </summary>
public class InGameManager : Singleton<InGameManager>
{
	/// <summary>ロゴの種類</summary>
	public enum LogoType
	{
		Victory,			//!< ボス撃破
		MissionComplete,	//!< クエストクリア
	}

	/// <summary>パーティの並び (players の番号)</summary>
	public enum PartyMemberType
	{
		Leader = 0,			//!< リーダー
	}

	/// <summary>
	/// インゲームの保存データ (GlobalDataManager.inGame)
	/// </summary>
	[Serializable]
	public class SaveData
	{
	}

	/// <summary>
	/// ステージ上の物のデータの基底 (StageObject.baseData)
	/// </summary>
	public class Data
	{
		public StageObject.QuestData questData = new StageObject.QuestData();
	}

	/// <summary>
	/// ステージの敵
	/// </summary>
	public class Enemy : Data
	{
		/// <summary>出現の種類 (data.appear)</summary>
		public enum AppearType
		{
			DEFINITE = 1,			//!< 条件を満たすと確定で出る (増援)
		}

		/// <summary>出現のしかた (data.appear)</summary>
		public enum Appear
		{
			SELF = 0,				//!< 最初から居る
			PUPPET = 6,				//!< ぬいぐるみ
			MONITORING_CAMERA = 7,	//!< 監視カメラに見つかると出る
			ENEMY_TUBE = 8,			//!< 敵の土管から出る
		}

		public QuestGenerateModel.Stage.EnemyParam param;	//!< パラメータ
		public QuestGenerateModel.Stage.Enemy data;			//!< 配置
		public int instanceId;			//!< 作っておいたオブジェクト (CharacterManager)
		public bool isItemDroped;		//!< アイテムを落としたか
		public bool isOnceDead;			//!< 一度倒されたか
		public float deadTime;			//!< 倒された時の playingTimer

		public Enemy(QuestGenerateModel.Stage.EnemyParam param, QuestGenerateModel.Stage.Enemy data)
		{
			this.param = param;
			this.data = data;
			questData.hp = param.hp;
			questData.maxHp = param.hp;
			questData.teamID = 1;
		}
	}

	/// <summary>
	/// ステージの配置物
	/// </summary>
	public class PlacementObject : Data
	{
		public StageData.PlacementObject mapData;						//!< マップ上の配置
		public QuestGenerateModel.Stage.PlacementObject generateData;	//!< クエストのパラメータ (無い物もある)
		public bool isBreakTarget;			//!< 壊すとクリアになる物か
		public bool isDefenceTarget;		//!< 守る物か
	}

	/// <summary>動かせる箱</summary>
	public class MoveObjectData : PlacementObject
	{
		public bool isMove;					//!< 一度動いたか
		public Vector3 currentPosition;		//!< 今の位置
	}

	/// <summary>回復カプセル</summary>
	public class RecoverCapsuleData : PlacementObject
	{
		public int stateId;
	}

	/// <summary>記号スイッチ</summary>
	public class PuzzleSwitch : PlacementObject
	{
		public PuzzleSwitchBase.SymbolType symbolType;
	}

	/// <summary>監視カメラ</summary>
	public class MonitoringCameraObjectData : PlacementObject
	{
		public int stateId;
	}

	/// <summary>流砂</summary>
	public class QuickSandData : PlacementObject
	{
		public int stateId;
	}

	/// <summary>
	/// クエストの1ステージ
	/// </summary>
	public class Stage
	{
		public QuestGenerateModel.Stage data;		//!< クエストのステージ
		public StageData map;						//!< マップ
		public List<Enemy> enemies = new List<Enemy>();
		public List<PlacementObject> placementObjects = new List<PlacementObject>();
	}

	/// <summary>
	/// クエストの結果の集計
	/// </summary>
	public class Result
	{
		public int PlayingTime;					//!< プレイ時間 (ミリ秒)
		public List<int> destroyEnemyIds = new List<int>();	//!< 倒した敵 (Stage.Enemy.id)
		public int TotalDamageNum;				//!< 与えたダメージの回数
		public int TotalDamageAmount;			//!< 与えたダメージの合計
		public int TotalDamageNumFromPlacementObject;	//!< 配置物から受けたダメージの回数
		public int TotalDeadNum;				//!< 倒れた回数
		public int TotalHelperDeadNum;			//!< 助っ人が倒れた回数
		public int TotalBadStatusNum;			//!< 状態異常になった回数
		public int TotalUseActionSkillNum;		//!< スキルを使った回数
		public int TotalUseHealActionSkillNum;	//!< 回復スキルを使った回数
	}

	/// <summary>
	/// キャラクター交代の指定
	/// </summary>
	public class AppearPlayerInfo
	{
		public float noDamageTimer;				//!< 登場後の無敵時間
	}

	/// <summary>
	/// リーダースキル (リーダーと助っ人のリーダースキル) の効果.
	/// A skill counts for a member when it targets all members or the member's weapon type; the
	/// tribe rates count only for members of a listed tribe.
	/// </summary>
	public class LeaderSkills
	{
		private List<LeaderSkill> skills = new List<LeaderSkill>();

		public void Add(LeaderSkill skill)
		{
			if (skill != null)
			{
				skills.Add(skill);
			}
		}

		private bool IsTarget(LeaderSkill skill, Refer.WeaponType weaponType)
		{
			return skill.TargetType == Refer.LeaderSkillTargetType.AllMember || (int)skill.TargetType == (int)weaponType;
		}

		private static bool HasTribe(List<int> skillTribes, List<int> tribeTypes)
		{
			if (tribeTypes == null)
			{
				return false;
			}
			foreach (int tribe in tribeTypes)
			{
				if (skillTribes.Contains(tribe))
				{
					return true;
				}
			}
			return false;
		}

		private float Sum(Refer.WeaponType weaponType, Func<LeaderSkill, float> rate)
		{
			float total = 0.0f;
			foreach (LeaderSkill skill in skills)
			{
				if (IsTarget(skill, weaponType))
				{
					total += rate(skill);
				}
			}
			return total;
		}

		private float Sum(Refer.WeaponType weaponType, List<int> tribeTypes, Func<LeaderSkill, float> rate, Func<LeaderSkill, float> tribeRate, Func<LeaderSkill, List<int>> tribes)
		{
			float total = Sum(weaponType, rate);
			foreach (LeaderSkill skill in skills)
			{
				if (HasTribe(tribes(skill), tribeTypes))
				{
					total += tribeRate(skill);
				}
			}
			return total;
		}

		private int SumElement(Refer.WeaponType weaponType, int element, Func<LeaderSkill, int> value)
		{
			int total = 0;
			foreach (LeaderSkill skill in skills)
			{
				if (IsTarget(skill, weaponType) && ((int)skill.ElementType == element || skill.ElementType == Refer.ElementType.All))
				{
					total += value(skill);
				}
			}
			return total;
		}

		public float GetHpUpRate(Refer.WeaponType w, List<int> tribes) { return Sum(w, tribes, s => s.HpUpRate, s => s.HpUpTribeRate, s => s.HpUpTribeTypes); }
		public float GetSpUpRate(Refer.WeaponType w, List<int> tribes) { return Sum(w, tribes, s => s.SpUpRate, s => s.SpUpTribeRate, s => s.SpUpTribeTypes); }
		public float GetDamageUpRate(Refer.WeaponType w, List<int> tribes) { return Sum(w, tribes, s => s.DamageUpRate, s => s.DamageUpTribeRate, s => s.DamageUpTribeTypes); }
		public float GetDamageTakenDownRate(Refer.WeaponType w, List<int> tribes) { return Sum(w, tribes, s => s.DamageTakenDownRate, s => s.DamageTakenDownTribeRate, s => s.DamageTakenDownTribeTypes); }
		public float GetHitUpRate(Refer.WeaponType w, List<int> tribes) { return Sum(w, tribes, s => s.HitUpRate, s => s.HitUpTribeRate, s => s.HitUpTribeTypes); }
		public float GetHealUpRate(Refer.WeaponType w, List<int> tribes) { return Sum(w, tribes, s => s.HealUpRate, s => s.HealUpTribeRate, s => s.HealUpTribeTypes); }
		public float GetSpRate(Refer.WeaponType w, List<int> tribes) { return Sum(w, tribes, s => s.SpRate, s => s.SpTribeRate, s => s.SpTribeTypes); }
		public float GetSpeedUpRate(Refer.WeaponType w, List<int> tribes) { return Sum(w, tribes, s => s.SpeedUpRate, s => s.SpeedUpTribeRate, s => s.SpeedUpTribeTypes); }
		public float GetAgiUpRate(Refer.WeaponType w) { return Sum(w, s => s.AgiUpRate); }
		public float GetSpHealUpRate(Refer.WeaponType w) { return Sum(w, s => s.SpHealUpRate); }
		public float GetAttackSpeedUpRate(Refer.WeaponType w) { return Sum(w, s => s.AttackSpeedUpRate); }

		/// <summary>属性攻撃の上昇率 (リーダースキルの値は%)</summary>
		public float GetElementUpRate(Refer.WeaponType w, int element, List<int> tribes)
		{
			int total = SumElement(w, element, s => s.ElementUpRate);
			foreach (LeaderSkill skill in skills)
			{
				if (HasTribe(skill.ElementUpTribeTypes, tribes))
				{
					total += skill.ElementUpTribeRate;
				}
			}
			return total * 0.01f;
		}
		public int GetElementUpFixed(Refer.WeaponType w, int element) { return SumElement(w, element, s => s.ElementUpFixed); }
		public float GetElementNormalUpRate(Refer.WeaponType w, int element) { return SumElement(w, element, s => s.ElementNormalUpRate) * 0.01f; }
		public int GetElementNormalUpFixed(Refer.WeaponType w, int element) { return SumElement(w, element, s => s.ElementNormalUpFixed); }
		public float GetElementActionSkillUpRate(Refer.WeaponType w, int element) { return SumElement(w, element, s => s.ElementActionSkillUpRate) * 0.01f; }
		public int GetElementActionSkillUpFixed(Refer.WeaponType w, int element) { return SumElement(w, element, s => s.ElementActionSkillUpFixed); }

		/// <summary>建物効果アップ率 (全員共通)</summary>
		public float BuildingEffectUpRate
		{
			get
			{
				float total = 0.0f;
				foreach (LeaderSkill skill in skills)
				{
					total += skill.BuildingEffectUpRate;
				}
				return total;
			}
		}
	}

	/// <summary>
	/// パーティ全体のリジェネ (回復) の予定
	/// </summary>
	private class PartyRegen
	{
		public HealData heal;
		public SpHealData spHeal;
		public float time;			//!< 残り時間
		public float interval;		//!< 回復の間隔
		public float timer;			//!< 前回の回復からの時間
	}

	private const int UserTeam = 0;							//!< プレイヤー側のチーム
	private const int PlayerSlotNum = 8;					//!< players の数 (協力プレイの相方の分も含む)
	private const float ChainTime = 3.0f;					//!< この時間ヒットしないとコンボが切れる

	public UI_InGame InGameUI;								//!< インゲームのHUD
	public VirtualStick virtualStick;						//!< 移動用スティック
	public GameObject objectRoot;							//!< 弾やドロップの親
	public Player[] players = new Player[PlayerSlotNum];	//!< プレイヤー (PlayerSlotNo の順)
	public List<Player> partyMembers = new List<Player>();	//!< 自分のパーティ
	public List<Player> buddyMembers = new List<Player>();	//!< 相方のパーティ (協力プレイ2人)
	public Dictionary<int, Stage> stages = new Dictionary<int, Stage>();	//!< ステージ (stageId で引く)
	public int currentStageId;								//!< 今のステージ
	public Result result = new Result();
	public QuestGenerateModel.Param generate;				//!< 生成されたクエスト
	public float playingTimer;								//!< プレイ時間 (秒)

	public LeaderSkills InGameLeaderSkill { get; private set; }

	public int CurrentCharacterSlotNo { get; set; }			//!< 操作しているプレイヤー
	public Player LastPlayingPlayer { get; set; }			//!< 最後に操作していたプレイヤー (全滅時)
	public bool IsDuringPause { get; set; }
	public bool IsAutoMode { get; private set; }

	public float TimeAttackRestTime { get; set; }			//!< タイムアタックの残り時間
	public float RuleRestTime { get; set; }					//!< 封印の残り時間
	public bool IsHaveRuleLimit { get; set; }				//!< 封印に時間制限があるか
	public int CrusadePoint { get; set; }					//!< 討伐戦のポイント
	public int ChainCount { get; private set; }				//!< 連続ヒット数

	private List<PartyRegen> partyRegens = new List<PartyRegen>();
	private GameObject logo;
	private float chainTimer;
	private bool isMissionFinished;

	public int UserTeamId
	{
		get { return UserTeam; }
	}

	public static int GetUserTeamId()
	{
		return UserTeam;
	}

	/// <summary>討伐戦か</summary>
	public bool IsCrusade
	{
		get { return Singleton<GlobalDataManager>.I.isCrusade; }
	}

	/// <summary>タイムアタックか</summary>
	public bool IsTimeAttack
	{
		get { return generate != null && generate.timeAttackTime > 0.0f; }
	}

	/// <summary>シナリオ (チュートリアル) のクエストか: no deaths, no retire.</summary>
	public bool IsScenario
	{
		get { return Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial(); }
	}

	/// <summary>倒れた仲間を復活 (コンティニュー) できるか</summary>
	public bool IsEnableContinue
	{
		get { return !IsScenario && generate != null && generate.continueCostList != null && generate.continueCostList.one > 0; }
	}

	/// <summary>オートモードを使えるか</summary>
	public bool IsEnableAutoMode
	{
		get { return false; }
	}

	/// <summary>操作を受け付けるか (キャラクター交代など)</summary>
	public bool IsValidOperation
	{
		get
		{
			if (isMissionFinished || IsDuringPause)
			{
				return false;
			}
			return Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.IsUserControlable();
		}
	}

	#region Unity
	protected override void Awake()
	{
		base.Awake();
		InGameLeaderSkill = new LeaderSkills();
		objectRoot = new GameObject("ObjectRoot");
		objectRoot.transform.parent = transform;
	}

	private IEnumerator Start()
	{
		generate = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest;
		TimeAttackRestTime = IsTimeAttack ? generate.timeAttackTime : 0.0f;
		SetupLeaderSkills();
		if (Singleton<GlobalDataManager>.I.placementObjectDatas == null)
		{
			yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadPlacementObjectData(null));
		}
		if (Singleton<GlobalDataManager>.I.projectileWeapons.Count == 0)
		{
			yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadProjectileWeaponData(null));
		}
		SetupStages();

		Singleton<CharacterManager>.I.Init();
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadAsyncHandUnitsForInGame());
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadAsyncFriendUnit());

		SetupUI();
		SetupPlayers();
		InGameUI.SetupPlayerInfos();
		AttachPlayerInfos();
		InGameUI.SetupQuestInfos();

		if (!Singleton<StageManager>.IsValid())
		{
			gameObject.AddComponent<StageManager>();
		}
		int firstStageId = (generate != null && generate.stages.Count > 0) ? generate.stages[0].stageId : 0;
		Singleton<StageManager>.I.StartQuest(firstStageId);
	}

	private void Update()
	{
		UpdateMiniMap();
		if (!Singleton<StageManager>.IsValid() || !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			return;
		}
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		playingTimer += deltaTime;
		UpdateTimeAttack(deltaTime);
		UpdateRuleTime(deltaTime);
		UpdatePartyRegens(deltaTime);
		UpdateReserveStatuses();
		UpdateChain(deltaTime);
	}
	#endregion

	#region Setup
	/// <summary>リーダーと助っ人のリーダースキル</summary>
	private void SetupLeaderSkills()
	{
		DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck;
		if (deck != null && deck.HandLeaderUnit != null)
		{
			InGameLeaderSkill.Add(CreateLeaderSkill(deck.HandLeaderUnit.Card));
		}
		UnitModel.Param helper = Singleton<GlobalDataManager>.I.m_Helper;
		if (helper != null)
		{
			InGameLeaderSkill.Add(CreateLeaderSkill(helper.Card));
		}
	}

	private static LeaderSkill CreateLeaderSkill(CardModel.Param card)
	{
		if (card == null || card.lsId < 0)
		{
			return null;
		}
		return new LeaderSkill(card.lsId, card.lsName, card.lsDesc, card.lsNum1, card.lsNum2, card.lsNum3, card.lsNum4);
	}

	/// <summary>
	/// 生成されたクエストからステージを作る. The enemies get their parameters by smonId and the
	/// placement objects the data class their script needs.
	/// </summary>
	private void SetupStages()
	{
		stages.Clear();
		if (generate == null)
		{
			return;
		}
		foreach (QuestGenerateModel.Stage stageData in generate.stages)
		{
			Stage stage = new Stage();
			stage.data = stageData;
			stage.map = StageData.Load(stageData.stageId);
			foreach (QuestGenerateModel.Stage.Enemy enemyData in stageData.enemies)
			{
				QuestGenerateModel.Stage.EnemyParam param = stageData.enemyParams.Find(p => (int)p.smonId == enemyData.smonId);
				if (param == null)
				{
					Debug.LogError("EnemyParam not found! smonId: " + enemyData.smonId);
					continue;
				}
				stage.enemies.Add(new Enemy(param, enemyData));
			}
			if (stage.map != null)
			{
				foreach (StageData.PlacementObject mapData in stage.map.placementObjects)
				{
					QuestGenerateModel.Stage.PlacementObject generateData = null;
					if (stageData.placementObjects != null)
					{
						generateData = stageData.placementObjects.Find(p => p.id == mapData.id);
					}
					stage.placementObjects.Add(CreatePlacementObjectData(mapData, generateData));
				}
			}
			stages[stageData.stageId] = stage;
		}
	}

	/// <summary>
	/// 配置物のデータ. The class follows the object's script (GlobalDataManager placement data).
	/// </summary>
	private static PlacementObject CreatePlacementObjectData(StageData.PlacementObject mapData, QuestGenerateModel.Stage.PlacementObject generateData)
	{
		PlacementObject data = new PlacementObject();
		GlobalDataManager.PlacementObjectData master = (Singleton<GlobalDataManager>.I.placementObjectDatas != null) ? Singleton<GlobalDataManager>.I.GetPlacementObjectData(mapData.id) : null;
		Type script = (master != null && !string.IsNullOrEmpty(master.script)) ? Type.GetType(master.script) : null;
		if (script != null)
		{
			if (typeof(MoveObject).IsAssignableFrom(script))
			{
				data = new MoveObjectData();
			}
			else if (typeof(RecoverCapsule).IsAssignableFrom(script))
			{
				data = new RecoverCapsuleData();
			}
			else if (typeof(PuzzleSwitchBase).IsAssignableFrom(script))
			{
				data = new PuzzleSwitch();
			}
			else if (typeof(MonitoringCameraObjectBase).IsAssignableFrom(script))
			{
				data = new MonitoringCameraObjectData();
			}
			else if (typeof(QuickSand).IsAssignableFrom(script))
			{
				data = new QuickSandData();
			}
		}
		data.mapData = mapData;
		data.generateData = generateData;
		data.isBreakTarget = mapData.isBreakTarget;
		data.isDefenceTarget = mapData.isDefenceTarget;
		if (generateData != null && generateData.hp > 0)
		{
			data.questData.hp = generateData.hp;
			data.questData.maxHp = generateData.hp;
		}
		return data;
	}

	/// <summary>
	/// HUD のキャラクター表示にプレイヤーを付ける (UI slot of each player; the helper's portrait
	/// shows the helper), then lays the portraits out again now that they have their players.
	/// </summary>
	private void AttachPlayerInfos()
	{
		foreach (Player player in players)
		{
			int uiSlotNo = (player != null) ? InGameUI.GetUISlotNo(player.PlayerSlotNo) : -1;
			if (uiSlotNo >= 0 && uiSlotNo < InGameUI.playerInfos.Length)
			{
				InGameUI.playerInfos[uiSlotNo].AttachPlayer(player);
			}
		}
		if (Singleton<CharacterManager>.I.helper != null)
		{
			InGameUI.uiInGameHelper.AttachPlayer((Player)Singleton<CharacterManager>.I.helper);
		}
		InGameUI.SetupTransforms(InGameUI.GetUISlotNo(CurrentCharacterSlotNo));
	}

	/// <summary>HUD を作る</summary>
	private void SetupUI()
	{
		GameObject ui = Instantiate(Resources.Load("UI/Prefabs/UI_InGame")) as GameObject;
		ui.transform.parent = Singleton<UIManager>.I.UIParent.transform;
		ui.transform.localScale = Vector3.one;
		InGameUI = ui.GetComponent<UI_InGame>();
		virtualStick = InGameUI.VirtualStick;
	}

	/// <summary>
	/// The HUD and its stick are under the Common scene's UI, which stays: they leave with this scene,
	/// before they update again without it.
	/// </summary>
	protected override void OnDestroy()
	{
		if (InGameUI != null)
		{
			DestroyImmediate(InGameUI.gameObject);
			DestroyImmediate(virtualStick.gameObject);
		}
		base.OnDestroy();
	}

	/// <summary>
	/// パーティを出す. The leader is controlled by the user; the other members wait in reserve
	/// (hidden) for a character change; the helper follows the leader by AI.
	/// </summary>
	/// <summary>
	/// プレイヤーを作る. Single play: the deck's party (the leader is controlled, the rest wait
	/// off the field) and the helper. Coop of 4: one character per applied member in slot order,
	/// the local member's controlled. Coop of 2: the local party at players[0..3] (partyMembers)
	/// and the partner's at players[4..7] (buddyMembers), the partner's buddyPlayerSlotNo on the
	/// field first. The others' characters are puppets driven by their packets.
	/// </summary>
	private void SetupPlayers()
	{
		partyMembers.Clear();
		buddyMembers.Clear();
		System.Array.Clear(players, 0, players.Length);
		CoopManager coop = Singleton<CoopManager>.IsValid() ? Singleton<CoopManager>.I : null;
		if (coop != null && coop.IsCoop4)
		{
			SetupCoop4Players(coop);
			return;
		}

		DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck;
		List<UnitModel.Param> units = (deck != null) ? deck.HandUnits : new List<UnitModel.Param>();
		CharacterManager characterManager = Singleton<CharacterManager>.I;
		for (int slot = 0; slot < units.Count && slot < UI_InGame.maxPlayerNum; slot++)
		{
			Player player = PopPartyPlayer(units[slot], slot == (int)PartyMemberType.Leader, false);
			if (player == null)
			{
				continue;
			}
			if (slot == (int)PartyMemberType.Leader)
			{
				characterManager.myChara = player;
			}
			player.PlayerSlotNo = slot;
			players[slot] = player;
			partyMembers.Add(player);
		}
		CurrentCharacterSlotNo = (int)PartyMemberType.Leader;

		if (coop != null && coop.IsCoop2p)
		{
			SetupBuddyPlayers(coop);
			return;
		}

		UnitModel.Param helper = Singleton<GlobalDataManager>.I.m_Helper;
		if (helper != null)
		{
			Player helperPlayer = (Player)characterManager.PopAIPlayer(helper, Vector3.zero, Quaternion.identity);
			if (helperPlayer != null)
			{
				helperPlayer.IsHelper = true;
				helperPlayer.PlayerSlotNo = -1;
				AttachFriendAI(helperPlayer);
				characterManager.helper = helperPlayer;
			}
		}
	}

	/// <summary>The friend AI that follows the leader (the helper's, and a waiting member's until it comes in).</summary>
	private void AttachFriendAI(Player player)
	{
		FriendAIController ai = player.gameObject.AddComponent<FriendAIController>();
		ai.AttachOwner();
		ai.SetLeaderCharacter(Singleton<CharacterManager>.I.myChara);
		ai.SetupAIController(player.EquipWeapon.type);
		player.controller = ai;
	}

	/// <summary>
	/// 1体を作る: controlled (the user's controller, the original of the packets), a waiting
	/// party member (off the field), or another member's (a puppet).
	/// </summary>
	private Player PopPartyPlayer(UnitModel.Param unit, bool isControlled, bool isPuppet)
	{
		if (unit == null || unit.Card == null)
		{
			return null;
		}
		CharacterManager characterManager = Singleton<CharacterManager>.I;
		Player player;
		if (isControlled)
		{
			player = (Player)characterManager.PopUserPlayer<UserController>(unit, Vector3.zero, Quaternion.identity);
		}
		else
		{
			player = (Player)characterManager.PopAIPlayer(unit, Vector3.zero, Quaternion.identity);
		}
		if (player == null)
		{
			return null;
		}
		player.CoopMode = isPuppet ? StageObject.CoopModeType.PUPPET : StageObject.CoopModeType.ORIGINAL;
		if (!isControlled && !isPuppet)
		{
			AttachFriendAI(player);
			player.gameObject.SetActive(false);
		}
		return player;
	}

	/// <summary>4人協力: slot i of the room is players[i]</summary>
	private void SetupCoop4Players(CoopManager coop)
	{
		CoopManager.ClientInfo local = coop.GetLocalClientInfo();
		int localSlot = (local != null) ? local.slotIndex : -1;
		CoopManager.SlotInfo[] slots = coop.SlotList;
		for (int i = 0; slots != null && i < slots.Length && i < UI_InGame.maxPlayerNum; i++)
		{
			CoopManager.SlotInfo slot = slots[i];
			if (slot == null || slot.status != RoomModel.SlotInfo.Status.APPLIED || slot.clientInfo == null)
			{
				continue;
			}
			bool isLocal = (i == localSlot);
			Player player = PopPartyPlayer(slot.clientInfo.UnitParam, isLocal, !isLocal);
			if (player == null)
			{
				continue;
			}
			player.PlayerSlotNo = i;
			players[i] = player;
			if (isLocal)
			{
				Singleton<CharacterManager>.I.myChara = player;
				CurrentCharacterSlotNo = i;
				partyMembers.Add(player);
			}
		}
	}

	/// <summary>2人協力: the partner's party at players[4..7]</summary>
	private void SetupBuddyPlayers(CoopManager coop)
	{
		if (coop.buddyInfo == null)
		{
			return;
		}
		UnitModel.Param[] units = coop.buddyInfo.UnitParams;
		for (int i = 0; i < units.Length && i < UI_InGame.maxPlayerNum; i++)
		{
			int slotNo = UI_InGame.maxPlayerNum + i;
			Player player = PopPartyPlayer(units[i], false, true);
			if (player == null)
			{
				continue;
			}
			player.PlayerSlotNo = slotNo;
			players[slotNo] = player;
			buddyMembers.Add(player);
			if (slotNo != coop.buddyPlayerSlotNo)
			{
				player.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// プレイヤーをIDの順に: every client numbers them alike (packets address them by their
	/// stage object id). Coop of 2 puts the room owner's party first, as each client has its own
	/// party at players[0..3].
	/// </summary>
	public List<Player> GetPlayersInIdOrder()
	{
		List<Player> list = new List<Player>();
		CoopManager coop = Singleton<CoopManager>.IsValid() ? Singleton<CoopManager>.I : null;
		if (coop != null && coop.IsCoop2p)
		{
			bool isOwner = coop.IsRoomOwner();
			list.AddRange(isOwner ? partyMembers : buddyMembers);
			list.AddRange(isOwner ? buddyMembers : partyMembers);
			return list;
		}
		foreach (Player player in players)
		{
			if (player != null)
			{
				list.Add(player);
			}
		}
		return list;
	}
	#endregion

	#region Update
	/// <summary>
	/// ミニマップは操作キャラクターを中心に、カメラの向きを上にして映す.
	/// </summary>
	private void UpdateMiniMap()
	{
		Character myChara = Singleton<CharacterManager>.IsValid() ? Singleton<CharacterManager>.I.myChara : null;
		if (InGameUI == null || InGameUI.MiniMap == null || myChara == null)
		{
			return;
		}
		InGameUI.MiniMap.targetPosition = myChara.myTransform.position;
		if (Singleton<CameraManager>.IsValid() && Singleton<CameraManager>.I.root3D != null)
		{
			InGameUI.MiniMap.samplingRotation = Singleton<CameraManager>.I.root3D.transform.eulerAngles.y;
		}
	}

	/// <summary>
	/// タイムアタックの時間. When it runs out the stage is failed.
	/// </summary>
	private void UpdateTimeAttack(float deltaTime)
	{
		if (!IsTimeAttack)
		{
			return;
		}
		TimeAttackRestTime = Mathf.Max(0.0f, TimeAttackRestTime - deltaTime);
		InGameUI.DrawRemainingTime_TimeAttack(TimeAttackRestTime);
		if (TimeAttackRestTime <= 0.0f)
		{
			Singleton<StageManager>.I.FailStage();
		}
	}

	/// <summary>
	/// 封印の時間. When it runs out the seals on the user's character end.
	/// </summary>
	private void UpdateRuleTime(float deltaTime)
	{
		if (!IsHaveRuleLimit)
		{
			return;
		}
		RuleRestTime -= deltaTime;
		if (RuleRestTime <= 0.0f)
		{
			RuleRestTime = 0.0f;
			IsHaveRuleLimit = false;
			Character myChara = Singleton<CharacterManager>.I.myChara;
			if (myChara != null)
			{
				myChara.RemoveRuleStatus();
			}
		}
	}

	/// <summary>
	/// パーティ全体のリジェネ: at each interval the user's character heals the party members that
	/// have the regen status.
	/// </summary>
	private void UpdatePartyRegens(float deltaTime)
	{
		Character myChara = Singleton<CharacterManager>.I.myChara;
		for (int i = partyRegens.Count - 1; i >= 0; i--)
		{
			PartyRegen regen = partyRegens[i];
			regen.time -= deltaTime;
			regen.timer += deltaTime;
			if (regen.timer >= regen.interval && myChara != null && !myChara.IsDead())
			{
				regen.timer = 0.0f;
				if (regen.heal != null)
				{
					myChara.RegenHeal(regen.heal);
				}
				if (regen.spHeal != null)
				{
					myChara.SpRegenHeal(regen.spHeal);
				}
			}
			if (regen.time <= 0.0f)
			{
				partyRegens.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// 控えも含めたパーティの状態のうち、自分で更新しないもの (パーティリジェネ、軍団音楽).
	/// </summary>
	private void UpdateReserveStatuses()
	{
		foreach (Player player in players)
		{
			if (player == null)
			{
				continue;
			}
			CharacterStatusPartyRegen regen = player.GetStatus(Refer.Status.PartyRegen) as CharacterStatusPartyRegen;
			if (regen != null)
			{
				regen.UpdatePartyRegen();
			}
			CharacterStatusSpPartyRegen spRegen = player.GetStatus(Refer.Status.PartySPRegen) as CharacterStatusSpPartyRegen;
			if (spRegen != null)
			{
				spRegen.UpdatePartyRegen();
			}
			CharacterStatusOrchestraBuff orchestra = player.GetStatus(Refer.Status.OrchestraBuff) as CharacterStatusOrchestraBuff;
			if (orchestra != null)
			{
				orchestra.UpdateAlways();
			}
		}
	}

	public void SetupPartyRegenHeal(HealData heal, float time, float interval)
	{
		PartyRegen regen = new PartyRegen();
		regen.heal = heal;
		regen.time = time;
		regen.interval = interval;
		partyRegens.Add(regen);
	}

	public void SetupPartySpRegenHeal(SpHealData spHeal, float time, float interval)
	{
		PartyRegen regen = new PartyRegen();
		regen.spHeal = spHeal;
		regen.time = time;
		regen.interval = interval;
		partyRegens.Add(regen);
	}
	#endregion

	#region Quest
	/// <summary>ハードモードか</summary>
	public bool IsHardMode()
	{
		return Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard;
	}

	/// <summary>クエストが終わった (クリアか失敗) か</summary>
	public bool IsMissionFinished()
	{
		return isMissionFinished;
	}

	/// <summary>
	/// クエストが終わった. Called by the stage clear and fail states.
	/// </summary>
	public void SetMissionFinished()
	{
		isMissionFinished = true;
	}

	/// <summary>ステージの敵か</summary>
	public bool IsEnemy(StageObject obj)
	{
		return obj != null && obj.TeamID != UserTeamId && obj.TeamID >= 0;
	}

	/// <summary>
	/// タイムアタックの残り時間を確定する (クリア時). The time left is kept in the result.
	/// </summary>
	public void DecisionTimeAttackRestTime()
	{
		if (IsTimeAttack)
		{
			InGameUI.DrawRemainingTime_TimeAttack(TimeAttackRestTime);
		}
	}

	/// <summary>クリア後の残り時間の表示</summary>
	public void DrawRemainingTime(float timer, float length)
	{
		InGameUI.DrawRemainingTime(Mathf.Max(0.0f, length - timer), true);
	}

	/// <summary>
	/// 討伐戦の成績を保存する (クエスト終了時)
	/// </summary>
	public void saveCrusadeStats()
	{
		CrusadeStatusModel status = Singleton<GlobalDataManager>.I.m_CrusadeStatus;
		if (status != null && status.userStatus != null)
		{
			status.userStatus.point += CrusadePoint;
			status.userStatus.totalPoint += CrusadePoint;
			status.userStatus.maxPoint = Mathf.Max(status.userStatus.maxPoint, status.userStatus.point);
		}
	}

	/// <summary>
	/// クエスト失敗 (リタイア) の後. The out-game opens on the area.
	/// </summary>
	public void FailedQuest(bool isFailed)
	{
		isMissionFinished = true;
		Singleton<CharacterManager>.I.CleanupAllCharacter();
		SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
	}

	/// <summary>掛け合いのメッセージを閉じる</summary>
	public void ClearMessageDialog()
	{
		if (Singleton<UIManager>.IsValid())
		{
			Singleton<UIManager>.I.CommonUI.SetActiveLineDialog(false);
		}
	}

	/// <summary>
	/// コンボ (連続ヒット) を数える. The chain logo shows while hits follow within ChainTime.
	/// </summary>
	public void CountUpChain()
	{
		ChainCount++;
		chainTimer = 0.0f;
		if (InGameUI != null && InGameUI.chainLogo != null)
		{
			InGameUI.chainLogo.gameObject.SetActive(true);
		}
	}

	private void UpdateChain(float deltaTime)
	{
		if (ChainCount <= 0)
		{
			return;
		}
		chainTimer += deltaTime;
		if (chainTimer >= ChainTime)
		{
			ChainCount = 0;
			if (InGameUI != null && InGameUI.chainLogo != null)
			{
				InGameUI.chainLogo.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 感情表現をイベントログに出す: the EMOTION_LOG_ text of the emotion (by EmotionType, as
	/// UI_EmotionButton names them) with the player's name.
	/// </summary>
	public void AddEmotionLog(string name, Refer.EmotionType emotionType)
	{
		Message.Common_msg[] logs = {
			Message.Common_msg.EMOTION_LOG_HANDWAVE,
			Message.Common_msg.EMOTION_LOG_BOWING,
			Message.Common_msg.EMOTION_LOG_BANZAI,
			Message.Common_msg.EMOTION_LOG_HIGHFIVE,
			Message.Common_msg.EMOTION_LOG_DOGEZA,
			Message.Common_msg.EMOTION_LOG_DISTRESS,
		};
		if (InGameUI == null || emotionType < 0 || (int)emotionType >= logs.Length)
		{
			return;
		}
		InGameUI.AddEventLog(string.Format(Singleton<MessageManager>.I.GetMessage(logs[(int)emotionType]), name));
	}
	#endregion

	#region Logo
	/// <summary>ロゴを出す</summary>
	public void SetupLogo(LogoType type)
	{
		CleanupLogo();
		UnityEngine.Object prefab = Resources.Load("UI/Prefabs/Logo" + type.ToString());
		if (prefab == null)
		{
			return;
		}
		logo = Instantiate(prefab) as GameObject;
		logo.transform.parent = InGameUI.transform;
		logo.transform.localScale = Vector3.one;
		logo.transform.localPosition = Vector3.zero;
	}

	/// <summary>ロゴの演出中か</summary>
	public bool IsPlayingLogo()
	{
		if (logo == null)
		{
			return false;
		}
		Animation anim = logo.GetComponentInChildren<Animation>();
		return anim != null && anim.isPlaying;
	}

	public void CleanupLogo()
	{
		if (logo != null)
		{
			Destroy(logo);
			logo = null;
		}
	}
	#endregion

	#region Player
	/// <summary>
	/// スキルボタン: the user's character uses the skill of the slot.
	/// </summary>
	public void RequestSkill(int slotNo)
	{
		Player player = Singleton<CharacterManager>.I.myChara as Player;
		if (player == null || !IsValidOperation)
		{
			return;
		}
		UserController controller = player.controller as UserController;
		int skillId = player.GetSlotActionSkillId(slotNo);
		if (controller == null || skillId < 0 || !player.HasSkillSp(skillId) || player.IsSkillBanned() || player.IsBanSkillBySlotNo(slotNo))
		{
			return;
		}
		controller.DoActionSkill(skillId, player.GetSkillType(slotNo));
	}

	private const float CharaChangeTime = 0.5f;			//!< 交代の演出の長さ (HUD のアイコンの移動と同じ)

	/// <summary>
	/// 操作キャラクターを下げる (交代の前). It leaves the field when the change has played out.
	/// </summary>
	public void ReturnPlayer(Player player)
	{
		if (player == null)
		{
			return;
		}
		player.IsReturning = true;
		iTween.ValueTo(InGameUI.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", CharaChangeTime, "onupdate", "OnUpdateCharaChange", "oncomplete", (Action)player.OnCompleteCharaChangeReturn));
	}

	/// <summary>
	/// 指定のプレイヤーに操作を交代する. The new one appears where the old one was and takes the
	/// control when the change has played out.
	/// </summary>
	public void AppearPlayer(int slotNo, AppearPlayerInfo info)
	{
		if (slotNo < 0 || slotNo >= players.Length || players[slotNo] == null)
		{
			return;
		}
		Player next = players[slotNo];
		Character old = Singleton<CharacterManager>.I.myChara;
		if (old != null && old != next)
		{
			next.myTransform.position = old.myTransform.position;
			next.myTransform.rotation = old.myTransform.rotation;
		}
		else if (LastPlayingPlayer != null)
		{
			next.myTransform.position = LastPlayingPlayer.myTransform.position;
		}
		CurrentCharacterSlotNo = slotNo;
		Singleton<CharacterManager>.I.myChara = next;
		next.IsAppearing = true;
		InGameUI.PlayAppearMyChara(next);
		PlayAppearAnimation(next);
		iTween.ValueTo(InGameUI.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", CharaChangeTime, "onupdate", "OnUpdateCharaChange", "oncomplete", (Action)(() => next.OnCompleteCharaChangeApper(old))));
		if (info != null)
		{
			next.SetNoDamage(info.noDamageTimer);
		}
		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.mainCamera != null)
		{
			Singleton<StageManager>.I.mainCamera.TargetCharacter = next;
		}
	}

	/// <summary>
	/// 登場の演出: the player is shown, idles and plays the step-in motion.
	/// </summary>
	public void PlayAppearAnimation(Player player)
	{
		player.gameObject.SetActive(true);
		player.Idle();
		player.PlayMotionStepIn();
	}

	/// <summary>
	/// 復活の確認ダイアログ. onSelect gets true when the player chose to continue and paid its cost
	/// (continueCostList.one crystals); short of crystals nobody is revived.
	/// </summary>
	public void ShowRevivePlayerDialog(int id, string message, Action<bool> onSelect)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (Dialog.Result r) =>
		{
			UserStatusModel.Param status = Singleton<GlobalDataManager>.I.m_Player.status;
			int cost = (generate != null && generate.continueCostList != null) ? generate.continueCostList.one : 0;
			bool isContinue = r == Dialog.Result.Yes && status.crystal >= cost;
			if (isContinue)
			{
				status.crystal -= cost;
				RevivePlayer(id);
			}
			onSelect(isContinue);
		});
	}

	/// <summary>
	/// 倒れたプレイヤーを復活させる: full HP, alive, idle.
	/// </summary>
	private void RevivePlayer(int id)
	{
		if (id < 0 || id >= players.Length || players[id] == null)
		{
			return;
		}
		Player player = players[id];
		player.Hp = player.MaxHp;
		player.StateContext.SetState(new CharacterStateIdle(player));
	}

	/// <summary>オートモードの切り替え</summary>
	public void SetupAutoModeSpeed()
	{
		IsAutoMode = !IsAutoMode;
	}

	/// <summary>HUD の配置を設定に合わせ直す</summary>
	public void ResetInGameUI()
	{
		if (InGameUI != null)
		{
			InGameUI.ResetPosition();
		}
	}

	/// <summary>HUD の配置を変えてよいか (プレイ中のみ)</summary>
	public bool IsValidLayoutChange()
	{
		return !isMissionFinished && Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying;
	}
	#endregion
}
