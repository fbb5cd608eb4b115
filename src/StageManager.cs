/*
 * Runs the in-game stage. A StageStateContext holds the current stage state, and Update advances
 * it every frame. StartQuest enters the Setting state, which calls BuildStage and then
 * PlacePlayers. Later states call ChangeStage, FailStage, AppearGoals and IsAllEnemyDefeated, and
 * Cleanup tears the stage down. Stage objects are numbered by GetStageObjectId from one shared
 * counter and looked up both ways through two dictionaries. ChangeStage stores the start index
 * that the next build's GetStartTransform reads, and PlacePlayers resets it afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ステージの管理.
/// Runs the stage flow (Setting → StageIn → Playing → ChangeStage / StageClear / StageFail /
/// Continue → Result) and holds what is on the current stage: the field, the placement objects,
/// the enemies and the drops. Every stage object gets an id, the same on every coop client.
/// </summary>
public class StageManager : Singleton<StageManager>
{
	/// <summary>状態のID</summary>
	public enum State
	{
		Setting = 0,		//!< ステージを作る
		StageIn,			//!< 登場
		TalkWaiting,		//!< 掛け合い待ち
		Playing,			//!< プレイ中
		ChangeStage,		//!< 次のステージへ
		StageClear,			//!< クリア
		StageFail,			//!< 失敗
		Continue,			//!< コンティニュー
		Result,				//!< 結果
	}

	/// <summary>状態のID (配置物から見た名前)</summary>
	public enum StateID
	{
		Start = State.Playing,	//!< プレイ中
	}

	/// <summary>
	/// 状態管理. A change asked to be synced is sent to the other coop players by the host.
	/// </summary>
	private class StageStateContext : StateContext<StageManager>
	{
		/// <summary>
		/// The base switch runs first, so the local state changes whether or not a packet goes out.
		/// The packet is sent only when sync is true, the state is not null, coop is valid and on,
		/// and this player is the host; on a guest the change stays local.
		/// </summary>
		public override void SetState(IState state, bool sync = false)
		{
			base.SetState(state, sync);
			if (sync && state != null && Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && Singleton<CoopManager>.I.IsHostPlayer())
			{
				Singleton<CoopManager>.I.SendStatePacket(state);
			}
		}
	}

	/// <summary>
	/// Ids start at 1, so -1 from GetStageObjectId never collides with a real id.
	/// </summary>
	private const int FirstStageObjectId = 1;
	private static readonly int[] ReservedStageObjectIds = new int[] { 1000, 1001 };	// StageManager の通信が使う

	public IStateContext StateContext { get; private set; }

	public FieldCamera mainCamera;							//!< フィールドのカメラ
	public Vector2 baseObliqueness = Vector2.zero;			//!< カメラの歪みの基準
	public float HpBarScale = 1.0f;							//!< 敵のHPバーの大きさ

	public List<StageObject> stageObjects = new List<StageObject>();	//!< ステージの配置物
	public List<SwitchBase> switchs = new List<SwitchBase>();
	public List<MoveObject> moveObjects = new List<MoveObject>();
	public List<DropItem> dropItems = new List<DropItem>();

	public int StartEventId { get; set; }					//!< ステージ開始時のイベント
	public bool IsWhileStageChange { get; set; }			//!< ステージ切り替え中か
	public bool IsFirstStage { get; set; }					//!< クエスト最初のステージか
	public bool IsDuringWarp { get; set; }					//!< ワープ中か
	public bool IsFailed { get; set; }						//!< 失敗したか

	public InGameManager.Stage CurrentStage { get; private set; }
	public FieldModel FieldModel { get; private set; }
	public GlobalDataManager.StageEnvironment Environment { get; private set; }

	private Dictionary<int, StageObject> stageObjectsById = new Dictionary<int, StageObject>();
	private Dictionary<StageObject, int> stageObjectIds = new Dictionary<StageObject, int>();
	/// <summary>
	/// The next id to hand out. It only grows during a stage; Cleanup does not reset it.
	/// </summary>
	private int nextStageObjectId = FirstStageObjectId;
	private List<EnemySpawnPoint> spawnPoints = new List<EnemySpawnPoint>();
	private List<Transform> startTransforms = new List<Transform>();
	private List<TouchWarpBox> goals = new List<TouchWarpBox>();
	private GameObject stageRoot;
	/// <summary>
	/// Index into startTransforms for the next placement; -1 or any out-of-range value means the
	/// first start point.
	/// </summary>
	private int startIndex;

	/// <summary>今のステージのマップ</summary>
	public StageData Map
	{
		get { return (CurrentStage != null) ? CurrentStage.map : null; }
	}

	protected override void Awake()
	{
		base.Awake();
		StateContext = new StageStateContext();
		IsFirstStage = true;
	}

	/// <summary>
	/// A state's Start runs on the first frame after SetState, not inside SetState itself.
	/// </summary>
	private void Update()
	{
		StateContext.Update();
	}

	protected override void OnDestroy()
	{
		StateContext.OnDestroy();
		base.OnDestroy();
	}

	#region Flow
	/// <summary>
	/// クエスト開始: the first stage is built and the stage flow begins.
	/// </summary>
	public void StartQuest(int stageId)
	{
		IsFirstStage = true;
		IsFailed = false;
		// The camera is looked up only when none was assigned, so a camera set in the inspector is
		// kept.
		if (mainCamera == null && Singleton<CameraManager>.IsValid() && Singleton<CameraManager>.I.root3D != null)
		{
			mainCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		}
		StageManagerStateSetting setting = new StageManagerStateSetting(this);
		setting.StageId = stageId;
		StateContext.SetState(setting);
	}

	/// <summary>
	/// 次のステージへ (ワープやリセット). startIndex -1 is the stage's first start point.
	/// </summary>
	public void ChangeStage(int stageId, int startIndex, Vector3 direction)
	{
		// A call made while a change is already under way is dropped.
		if (IsWhileStageChange)
		{
			return;
		}
		StageManagerStateStageChange change = new StageManagerStateStageChange(this);
		change.StageId = stageId;
		change.EventId = 0;
		change.Direction = direction;
		// The current id counter is stored in the state, which is sent to other players when this
		// player is the host.
		change.MaxStageObjectsId = nextStageObjectId;
		change.TimeAttackRestTime = Singleton<InGameManager>.I.TimeAttackRestTime;
		// Kept on the manager because the new stage's build reads it through GetStartTransform;
		// PlacePlayers sets it back to -1.
		this.startIndex = startIndex;
		StateContext.SetState(change, true);
	}

	/// <summary>失敗 (全滅や時間切れ)</summary>
	public void FailStage()
	{
		// The guard makes a second failure, such as one reported on a later frame, do nothing.
		if (IsFailed)
		{
			return;
		}
		IsFailed = true;
		StateContext.SetState(new StageManagerStateStageFail(this), true);
	}

	/// <summary>リタイア (ポーズメニュー)</summary>
	public void RetireMission()
	{
		// A retire clears IsFailed and sets the fail state without the guard, so it works even
		// after a failure, and IsFailed tells the two apart.
		IsFailed = false;
		StateContext.SetState(new StageManagerStateStageFail(this), true);
	}

	/// <summary>
	/// ユーザーが操作できるか: only in states that take input (playing).
	/// </summary>
	public bool IsUserControlable()
	{
		// The cast yields null for any state not derived from StageManagerStateBase, and input is
		// then off.
		StageManagerStateBase state = StateContext.CurrentState as StageManagerStateBase;
		return state != null && state.IsInputEnable();
	}
	#endregion

	#region Stage objects
	/// <summary>
	/// ステージ上の物のID. An object seen for the first time gets the next id.
	/// </summary>
	public int GetStageObjectId(StageObject obj)
	{
		// Null gets -1 and is never stored.
		if (obj == null)
		{
			return -1;
		}
		int id;
		if (stageObjectIds.TryGetValue(obj, out id))
		{
			return id;
		}
		// Reserved values are stepped over. For example, with the counter at 1000 the loop moves
		// it to 1002; the object gets 1002 and the counter becomes 1003.
		while (System.Array.IndexOf(ReservedStageObjectIds, nextStageObjectId) >= 0)
		{
			nextStageObjectId++;
		}
		id = nextStageObjectId++;
		stageObjectIds[obj] = id;
		stageObjectsById[id] = obj;
		return id;
	}

	/// <summary>IDの物 (無い時は null)</summary>
	public StageObject GetStageObject(int id)
	{
		StageObject obj;
		// An entry can point to a Unity object that was destroyed without DestroyObject; Unity's
		// null comparison makes that case return null as well.
		if (stageObjectsById.TryGetValue(id, out obj) && obj != null)
		{
			return obj;
		}
		return null;
	}

	/// <summary>
	/// 協力プレイのゲスト: ids go on from the owner's highest one, so both sides number alike.
	/// </summary>
	public void ForceFixStageObjectIds(int maxStageObjectsId)
	{
		// The counter is only raised, never lowered. With a local counter of 5, a value of 12
		// makes the next id 12, while a value of 3 leaves it at 5.
		if (maxStageObjectsId > nextStageObjectId)
		{
			nextStageObjectId = maxStageObjectsId;
		}
	}

	/// <summary>
	/// 配置物を消す: it leaves the lists and is destroyed.
	/// </summary>
	public void DestroyObject(StageObject obj)
	{
		if (obj == null)
		{
			return;
		}
		// The object leaves every list and both id maps before Destroy, which Unity defers, so
		// code running later in the frame no longer finds it.
		stageObjects.Remove(obj);
		SwitchBase sw = obj as SwitchBase;
		if (sw != null)
		{
			switchs.Remove(sw);
		}
		MoveObject mo = obj as MoveObject;
		if (mo != null)
		{
			moveObjects.Remove(mo);
		}
		int id;
		if (stageObjectIds.TryGetValue(obj, out id))
		{
			stageObjectIds.Remove(obj);
			stageObjectsById.Remove(id);
		}
		Destroy(obj.gameObject);
	}

	/// <summary>まだ壊れていない、壊すとクリアになる物</summary>
	public IEnumerable<StageObject> GetAliveBreakTargetObject()
	{
		// ToList copies the matches, so later changes to stageObjects do not alter the returned
		// sequence.
		return stageObjects.Where(o => o != null && !o.IsDead() && o is PlacementObject && ((PlacementObject)o).IsBreakTarget).ToList();
	}

	/// <summary>まだ壊れていない、守る物</summary>
	public IEnumerable<StageObject> GetAliveDefenceTargetObject()
	{
		return stageObjects.Where(o => o != null && !o.IsDead() && o is PlacementObject && ((PlacementObject)o).IsDefenceTarget).ToList();
	}

	public EnemySpawnPoint GetEnemySpawnPoint(int spawnId)
	{
		// Find returns the first point with the id, or null when there is none.
		return spawnPoints.Find(p => p != null && p.spawnId == spawnId);
	}

	/// <summary>
	/// 開始位置 (落下時の戻り先). is3d tells that it is a point of a 3D field.
	/// </summary>
	public Transform GetStartTransform(out bool is3d)
	{
		// is3d is set to true on every path.
		is3d = true;
		if (startTransforms.Count == 0)
		{
			return null;
		}
		// For example, with three start points, a startIndex of -1 or 5 both give point 0.
		int index = (startIndex >= 0 && startIndex < startTransforms.Count) ? startIndex : 0;
		return startTransforms[index];
	}

	/// <summary>
	/// 敵を出す. The enemies of the spawn id appear around its spawn point; the ids of the new
	/// characters are returned (null without such a point).
	/// </summary>
	public List<int> SpawnEnemies(KeyValuePair<int, List<InGameManager.Enemy>> spawn, bool isSync)
	{
		EnemySpawnPoint point = GetEnemySpawnPoint(spawn.Key);
		// Without a point, every enemy of the group appears at the origin with no rotation.
		Vector3 center = (point != null) ? point.transform.position : Vector3.zero;
		Quaternion rotation = (point != null) ? point.transform.rotation : Quaternion.identity;
		List<int> ids = new List<int>();
		int count = spawn.Value.Count;
		for (int i = 0; i < count; i++)
		{
			// Passing the index and the group size lets the point spread the group over its
			// radius.
			Vector3 position = (point != null) ? point.GetSpawnPosition(i, count) : center;
			Character chara = SpawnEnemy(spawn.Value[i], position, rotation);
			if (chara != null)
			{
				// Only characters that were actually created get an id, so the list can be shorter
				// than the group.
				ids.Add(GetStageObjectId(chara));
			}
		}
		return ids;
	}

	/// <summary>敵1体を出す (人型の敵はプレイヤーのモデル)</summary>
	private Character SpawnEnemy(InGameManager.Enemy enemy, Vector3 position, Quaternion rotation)
	{
		CharacterManager characterManager = Singleton<CharacterManager>.I;
		Character chara;
		// A positive weapon id marks a human-type enemy.
		if ((int)enemy.param.weaponId > 0)
		{
			chara = characterManager.PopEnemyHumanCharacter(enemy, position, rotation);
		}
		else
		{
			chara = characterManager.PopEnemyMonsterCharacter(enemy, position, rotation);
		}
		if (chara == null)
		{
			return null;
		}
		chara.stageEnemyData = enemy;
		chara.GroupID = enemy.data.group;
		if (Singleton<InGameManager>.I.InGameUI != null && Singleton<InGameManager>.I.InGameUI.MiniMap != null)
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.AddChara(chara, MiniMap.CursorType.Enemy);
		}
		return chara;
	}
	#endregion

	#region Build
	/// <summary>
	/// ステージを作る: field, start points, spawn points, placement objects, and the enemies that
	/// are there from the start (appear SELF) that are not yet beaten.
	/// </summary>
	public void BuildStage(int stageId)
	{
		InGameManager igm = Singleton<InGameManager>.I;
		igm.currentStageId = stageId;
		InGameManager.Stage stage;
		// An unknown stage id leaves CurrentStage null, so Map is null and IsAllEnemyDefeated
		// returns false.
		igm.stages.TryGetValue(stageId, out stage);
		CurrentStage = stage;
		Singleton<CharacterManager>.I.Init();

		// The root is made before the null check, so Cleanup has a root to destroy even when the
		// stage has no map.
		stageRoot = new GameObject("Stage" + stageId);
		stageRoot.transform.parent = transform;
		if (stage == null || stage.map == null)
		{
			return;
		}
		StageData map = stage.map;
		FieldModel = FieldModel.Create(map, stageRoot.transform);
		ApplyEnvironment(map);
		if (FieldModel != null)
		{
			FieldModel.ApplyMaterial();
		}
		MiniMap miniMap = (igm.InGameUI != null) ? igm.InGameUI.MiniMap : null;
		// The mini map textures are loaded only when the map names a model.
		if (miniMap != null && !string.IsNullOrEmpty(map.mapModelName))
		{
			miniMap.fieldSize = map.fieldSize;
			miniMap.SetTexture(Singleton<ResourceManager>.I.Load(AssetModel.MapModel.GetMiniMapTextureAssetPath(map.mapModelName)) as Texture2D, Singleton<ResourceManager>.I.Load(AssetModel.MapModel.GetMiniMapLineTextureAssetPath(map.mapModelName)) as Texture2D);
		}

		// Start points are kept in the map's list order, which is the order startIndex counts in.
		foreach (StageData.StartPoint start in map.startPoints)
		{
			GameObject obj = new GameObject("StartPoint");
			obj.transform.parent = stageRoot.transform;
			obj.transform.position = start.position;
			obj.transform.rotation = Quaternion.Euler(start.rotation);
			startTransforms.Add(obj.transform);
		}
		foreach (StageData.SpawnPoint spawn in map.spawnPoints)
		{
			GameObject obj = new GameObject("SpawnPoint" + spawn.spawnId);
			obj.transform.parent = stageRoot.transform;
			obj.transform.position = spawn.position;
			obj.transform.rotation = Quaternion.Euler(spawn.rotation);
			EnemySpawnPoint point = obj.AddComponent<EnemySpawnPoint>();
			point.spawnId = spawn.spawnId;
			point.radius = spawn.radius;
			spawnPoints.Add(point);
		}
		foreach (InGameManager.PlacementObject data in stage.placementObjects)
		{
			PlacementObject po = PlacementObject.Create(data, stageRoot.transform);
			stageObjects.Add(po);
			// Ids are handed out in placement order as each object is created.
			GetStageObjectId(po);
			if (po is SwitchBase)
			{
				switchs.Add((SwitchBase)po);
			}
			if (po is MoveObject)
			{
				moveObjects.Add((MoveObject)po);
			}
			if (igm.InGameUI != null && igm.InGameUI.MiniMap != null)
			{
				igm.InGameUI.MiniMap.AddPlacementObject(po);
			}
		}

		// 最初から居る敵 (倒した敵は出ない)
		Dictionary<int, List<InGameManager.Enemy>> firstEnemies = new Dictionary<int, List<InGameManager.Enemy>>();
		foreach (InGameManager.Enemy enemy in stage.enemies)
		{
			// Only enemies that appear by themselves and have not been beaten yet are spawned at
			// build time.
			if (enemy.data.appear != (int)InGameManager.Enemy.Appear.SELF || enemy.isOnceDead)
			{
				continue;
			}
			if (!firstEnemies.ContainsKey(enemy.data.spawnId))
			{
				firstEnemies.Add(enemy.data.spawnId, new List<InGameManager.Enemy>());
			}
			firstEnemies[enemy.data.spawnId].Add(enemy);
		}
		// Each spawn id's enemies are spawned as one group, so their positions are spread together
		// around that point.
		foreach (KeyValuePair<int, List<InGameManager.Enemy>> spawn in firstEnemies)
		{
			// isSync is false for these initial enemies.
			SpawnEnemies(spawn, false);
		}
	}

	/// <summary>
	/// プレイヤー (控えも) を開始位置に置く
	/// </summary>
	public void PlacePlayers()
	{
		bool is3d;
		Transform start = GetStartTransform(out is3d);
		Vector3 position = (start != null) ? start.position : Vector3.zero;
		Quaternion rotation = (start != null) ? start.rotation : Quaternion.identity;
		MiniMap miniMap = (Singleton<InGameManager>.I.InGameUI != null) ? Singleton<InGameManager>.I.InGameUI.MiniMap : null;
		foreach (Player player in Singleton<InGameManager>.I.GetPlayersInIdOrder())
		{
			player.myTransform.position = position;
			player.myTransform.rotation = rotation;
			player.TargetRotate = rotation;
			// Ids are given in player id order.
			GetStageObjectId(player);
			if (miniMap != null)
			{
				miniMap.AddChara(player, player == Singleton<CharacterManager>.I.myChara ? MiniMap.CursorType.User : MiniMap.CursorType.Friend);
			}
		}
		Character helper = Singleton<CharacterManager>.I.helper;
		if (helper != null)
		{
			// The offset is turned by the start rotation. With no rotation, a start at (10,0,10)
			// puts the helper at (9,0,9), one unit left of and behind the players.
			helper.myTransform.position = position + rotation * new Vector3(-1.0f, 0.0f, -1.0f);
			helper.myTransform.rotation = rotation;
			helper.TargetRotate = rotation;
			GetStageObjectId(helper);
			if (miniMap != null)
			{
				miniMap.AddChara(helper, MiniMap.CursorType.Friend);
			}
		}
		// Reset here, so a later build without a ChangeStage uses the first start point.
		startIndex = -1;
	}

	/// <summary>
	/// ステージの敵を全て倒したか: every enemy that appears by itself has been beaten (break
	/// targets still standing break when the clear starts).
	/// </summary>
	public bool IsAllEnemyDefeated()
	{
		if (CurrentStage == null)
		{
			return false;
		}
		// Live enemy characters are checked first.
		foreach (Character enemy in Singleton<CharacterManager>.I.GetEnemies())
		{
			if (enemy != null && !enemy.IsDead())
			{
				return false;
			}
		}
		// Enemies that appear by themselves but were never beaten also count as not defeated;
		// enemies of other appear types count only while their characters are alive.
		foreach (InGameManager.Enemy enemy in CurrentStage.enemies)
		{
			if (enemy.data.appear == (int)InGameManager.Enemy.Appear.SELF && !enemy.isOnceDead)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// ゴール (次のステージへのワープ) を出す. False when the map has none.
	/// </summary>
	public bool AppearGoals()
	{
		if (Map == null || Map.goals.Count == 0)
		{
			return false;
		}
		// The goals are built only once per stage; later calls return true without building them
		// again.
		if (goals.Count > 0)
		{
			return true;
		}
		foreach (StageData.Goal goal in Map.goals)
		{
			GameObject obj = Instantiate(Resources.Load("Common/Prefabs/TouchWarpBox")) as GameObject;
			if (obj == null)
			{
				obj = new GameObject("TouchWarpBox");
				obj.AddComponent<BoxCollider>().isTrigger = true;
			}
			obj.transform.parent = stageRoot.transform;
			obj.transform.position = goal.position;
			obj.transform.rotation = Quaternion.Euler(goal.rotation);
			// A TouchWarpBox component is added when the instance lacks one.
			TouchWarpBox box = obj.GetComponent<TouchWarpBox>();
			if (box == null)
			{
				box = obj.AddComponent<TouchWarpBox>();
			}
			box.stageId = goal.stageId;
			box.startIndex = goal.startIndex;
			goals.Add(box);
			InGameManager igm = Singleton<InGameManager>.I;
			if (igm.InGameUI != null && igm.InGameUI.MiniMap != null)
			{
				igm.InGameUI.MiniMap.AddGoal(box);
			}
		}
		return true;
	}

	/// <summary>
	/// ステージの環境 (色、霧) を設定する
	/// </summary>
	public void ApplyEnvironment(StageData map)
	{
		if (map == null)
		{
			return;
		}
		// The environment is chosen by the map's category, time zone and weather.
		Environment = Singleton<GlobalDataManager>.I.GetStageEnvironment(map.category, map.timeZone, map.weather);
		if (Environment == null)
		{
			// When no environment matches, the fog and background colour from before stay as they
			// are.
			return;
		}
		RenderSettings.fog = Environment.isFog;
		if (Singleton<CameraManager>.IsValid() && Singleton<CameraManager>.I.root3D != null)
		{
			Singleton<CameraManager>.I.root3D.backgroundColor = Environment.backColor;
		}
	}

	/// <summary>
	/// ステージを片付ける: everything the stage built and the enemies are removed.
	/// </summary>
	public void Cleanup()
	{
		// Only the ids of objects still in stageObjects are removed. Ids given to players, the
		// helper or enemies stay in the maps, so those objects keep their numbers.
		foreach (StageObject obj in stageObjects)
		{
			if (obj != null)
			{
				int id;
				if (stageObjectIds.TryGetValue(obj, out id))
				{
					stageObjectIds.Remove(obj);
					stageObjectsById.Remove(id);
				}
			}
		}
		stageObjects.Clear();
		switchs.Clear();
		moveObjects.Clear();
		spawnPoints.Clear();
		startTransforms.Clear();
		goals.Clear();
		foreach (DropItem item in dropItems)
		{
			if (item != null)
			{
				Destroy(item.gameObject);
			}
		}
		dropItems.Clear();
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI != null && Singleton<InGameManager>.I.InGameUI.MiniMap != null)
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.Cleanup();
		}
		if (Singleton<CharacterManager>.IsValid())
		{
			Singleton<CharacterManager>.I.CleanupEnemy();
		}
		if (stageRoot != null)
		{
			// Start points, spawn points and goals are children of stageRoot, so destroying the
			// root removes them too.
			Destroy(stageRoot);
			stageRoot = null;
		}
		FieldModel = null;
	}
	#endregion
}
