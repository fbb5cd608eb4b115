/*
 * Shows one town at a time, either the player's own or a friend's, and lets the player work on
 * their own. SetupTown loads the master, fetches the town, preloads every model and then creates
 * the field, buildings, carpenters, citizens and menus; CleanupTown undoes all of it and leaves
 * town null until the next SetupTown ends. The building menu buttons reach the OnClick handlers,
 * and each one sends a request through RequestTown. Its reply handler then updates the shared
 * records in Player.town and the building's Info, moves carpenters with AssignCarpenter or
 * ReleaseCarpenter, and refreshes the carpenter menu and the construction notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App.Network;

/// 街の管理
/// The town (ルヴィオラ本国): loads the town master and the player's town, or a friend's town on a
/// visit (odekake), and builds its field, buildings, carpenters and citizens on the town grid. It
/// runs the building work: placing a building from the shop or the storage, the building menu
/// (level up, move, rotate, store, cancel, finish with crystals; its buttons send their messages
/// here), construction by the carpenters and its completion (logo, region upgrade), picking gold
/// and aether, adding carpenters and walking mode. Requests go through NetworkManager.
public class TownManager : Singleton<TownManager>
{
	/// <summary>
	/// ChangeScene dispatches on this. Odekake needs OdekakeFriendInfo set beforehand, because
	/// SetupTown reads the friend's id from it. ResetSaveData also brings a visit back to the own
	/// town, since ChangeTown(false) clears IsFriendTown.
	/// </summary>
	public enum NextScene
	{
		OutGame,		//!< 街を出る
		Odekake,		//!< フレンドの街へ (OdekakeFriendInfo)
		ResetSaveData,	//!< 自分の街を読み直す (保存していない回転は捨てる)
	}

	/// <summary>
	/// Cell (x, z) sits at world (x*2, 0, z*2); for example, cell (3, -1) is at (6, 0, -2).
	/// GetGridIndex rounds a world position back to the nearest cell.
	/// </summary>
	public const float kGridSize = 2.0f;	//!< 街の升目の大きさ
	/// <summary>
	/// Filled with a name from GetFieldModelNames. SetupTown preloads with this string and
	/// CreateField loads with it, so the two must build the same path.
	/// </summary>
	const string FieldModelPath = "Town/Field/Prefabs/{0}.prefab";

	[SerializeField] private TownMainMenu townMainMenu;
	[SerializeField] private CarpenterMenu carpenterMenu;
	[SerializeField] private OdekakeMenu odekakeMenu;
	[SerializeField] private GameObject townPanel;				//!< 街のUIの親
	[SerializeField] private GameObject buildingMenu;			//!< 選んだ建物のメニュー
	[SerializeField] private GameObject buildingMoveMenu;		//!< 移動中のメニュー (決定・取消・回転)
	[SerializeField] private UI_BuildingConfirm buildingConfirmMenu;
	[SerializeField] private CompleteLogo completeLogo;
	[SerializeField] private TownMissionBalloon missionBalloon;
	[SerializeField] private UI_RegionUpgrade regionUpgrade;
	[SerializeField] private UI_TownAddValue addValue;
	[SerializeField] private GameObject productionValueIconPrefab;
	[SerializeField] private GameObject citizenIconPrefab;
	[SerializeField] private Vector3 charactorScale = Vector3.one;	//!< 街のキャラクターの大きさ
	[SerializeField] private int townMissionBuildingId;				//!< 街ミッションの吹き出しを出す建物

	/// <summary>
	/// Every building object of the shown town, including one just bought and not yet placed.
	/// Stored buildings have no object and are not in this list.
	/// </summary>
	private List<Building> buildings = new List<Building>();
	/// <summary>
	/// One controller per carpenter that was actually popped, in pop order.
	/// </summary>
	private List<TownCarpenterController> carpenters = new List<TownCarpenterController>();
	private List<TownCharacter> citizens = new List<TownCharacter>();
	/// <summary>
	/// The field models and the Ground collider, all destroyed together in CleanupTown.
	/// </summary>
	private List<GameObject> fieldObjects = new List<GameObject>();
	/// <summary>
	/// Road cells of the opened regions, set by CreateField. While it is empty, citizens walk to
	/// the camera's look point instead.
	/// </summary>
	private List<TownMasterModel.RegionPos> roadPositions = new List<TownMasterModel.RegionPos>();
	/// <summary>
	/// Null from CleanupTown until SetupTown has a reply; OnShortTap and
	/// RegisterTownLocalNotification check it to do nothing in between.
	/// </summary>
	private TownModel.Param town;				//!< 表示中の街
	/// <summary>
	/// Also holds the building being moved: OnStartMoving sets it and EndMoveMenu clears it.
	/// </summary>
	private Building targetBuilding;			//!< 選んでいる建物
	/// <summary>
	/// A building created by Build that the server does not know yet. OnClickMoveDecide clears it
	/// once the build succeeds.
	/// </summary>
	private Building constructBuilding;			//!< 建てようとしている建物

	public List<Building> Buildings { get { return buildings; } }
	public GameObject BuildingMenu { get { return buildingMenu; } }
	public UI_BuildingConfirm BuildingConfirmMenu { get { return buildingConfirmMenu; } }
	public GameObject TownPanel { get { return townPanel; } }
	/// <summary>
	/// A component on the shared 3D camera. Awake adds it when it is missing, so later code can use
	/// it without a null check.
	/// </summary>
	public TownCamera MainCamera { get; private set; }
	public FriendInfo OdekakeFriendInfo { get; set; }		//!< 訪ねるフレンド
	public Vector3 CharactorScale { get { return charactorScale; } }
	/// <summary>
	/// Written only by ChangeTown. It chooses which town is requested, skips the carpenters, picks
	/// the menu, blocks building selection and notifications, and makes Suspend destroy the
	/// manager.
	/// </summary>
	public bool IsFriendTown { get; private set; }			//!< フレンドの街を見ている

	/// <summary>
	/// Shared and loaded once by LoadTownMasterImpl; every grid, building and region lookup below
	/// needs it to be loaded first.
	/// </summary>
	private TownMasterModel.Param Master { get { return Singleton<GlobalDataManager>.I.townMaster; } }
	private PlayerModel.Param Player { get { return Singleton<GlobalDataManager>.I.m_Player; } }

	#region Mono methods
	protected override void Awake()
	{
		base.Awake();
		// The 3D root camera is reused; only the TownCamera behaviour is added to it, and
		// OnDestroy removes that behaviour again.
		Camera camera3D = Singleton<CameraManager>.I.root3D;
		MainCamera = camera3D.GetComponent<TownCamera>();
		if (MainCamera == null)
		{
			MainCamera = camera3D.gameObject.AddComponent<TownCamera>();
		}
	}

	void Start()
	{
		// The first visit builds the town here; later visits go through Resume.
		StartCoroutine(OpenTown());
	}

	void OnEnable()
	{
		// While the manager is inactive, for example when Suspend hides it, taps and drags no
		// longer reach it.
		Gesture.onShortTapE += OnShortTap;
		Gesture.onDraggingE += OnDragging;
	}

	void OnDisable()
	{
		Gesture.onShortTapE -= OnShortTap;
		Gesture.onDraggingE -= OnDragging;
	}

	protected override void OnDestroy()
	{
		if (MainCamera != null)
		{
			// Destroys only the TownCamera component; the camera object itself stays.
			Destroy(MainCamera);
		}
		base.OnDestroy();
	}
	#endregion

	#region Scene
	/// <summary>
	/// 街マスタの読み込み (once; the master stays in GlobalDataManager). A failure goes to the
	/// Fatal scene. The owner is the caller, as for the other masters.
	/// </summary>
	public static IEnumerator LoadTownMasterImpl(UnityEngine.Object owner)
	{
		// A master that is already valid is kept, so a rebuild after a region upgrade does not
		// request it again.
		if (Singleton<GlobalDataManager>.I.townMaster.IsValid())
		{
			yield break;
		}
		TownMasterModel ret = null;
		// The callback stores the reply, which is read once the coroutine has finished.
		yield return Singleton<NetworkManager>.I.RequestCoroutine<TownMasterModel>(TownMasterModel.Param.path, (r) => { ret = r; });
		if (ret.Error != Error.None || !ret.result.IsValid())
		{
			Debug.LogError("LoadTownMasterImpl: town master not loaded (" + owner + ").");
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			yield break;
		}
		Singleton<GlobalDataManager>.I.townMaster = ret.result;
	}

	/// <summary>
	/// OutGameManager が街を出る時に呼ぶ. The player's town stays (hidden) for the next visit; a
	/// friend's town is thrown away (returns null).
	/// </summary>
	public TownManager Suspend(Action onComplete)
	{
		// Registered before CleanupTown, because CleanupTown sets town to null and registration
		// then returns early.
		RegisterTownLocalNotification();
		CleanupTown();
		if (onComplete != null)
		{
			onComplete();
		}
		if (IsFriendTown)
		{
			// A friend's town is not kept. The caller gets null and must drop its reference.
			Destroy(gameObject);
			return null;
		}
		// The own town stays in memory but inactive. Resume activates it and builds it again.
		gameObject.SetActive(false);
		return this;
	}

	/// <summary>
	/// 再び街に来た: the town is loaded again (it may have changed meanwhile).
	/// </summary>
	public void Resume()
	{
		gameObject.SetActive(true);
		StartCoroutine(OpenTown());
	}

	public void ChangeScene(NextScene next)
	{
		switch (next)
		{
		case NextScene.OutGame:
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
			break;
		case NextScene.Odekake:
			StartCoroutine(ChangeTown(true));
			break;
		case NextScene.ResetSaveData:
			StartCoroutine(ChangeTown(false));
			break;
		}
	}

	IEnumerator OpenTown()
	{
		yield return StartCoroutine(SetupTown());
		// The fade-in also runs when SetupTown stopped at an error dialog.
		Singleton<TransitionManager>.I.ColorIn(NewTransitionInfo(null));
	}

	IEnumerator ChangeTown(bool isFriend)
	{
		// Waits until the screen is fully covered, so the teardown and rebuild are not seen.
		bool isCovered = false;
		Singleton<TransitionManager>.I.ColorOut(NewTransitionInfo(() => { isCovered = true; }));
		while (!isCovered)
		{
			yield return null;
		}
		// Cleanup runs before IsFriendTown changes, so CleanupWalkingMode resets the walk button
		// on the menu of the town being left.
		CleanupTown();
		IsFriendTown = isFriend;
		yield return StartCoroutine(SetupTown());
		Singleton<TransitionManager>.I.ColorIn(NewTransitionInfo(null));
	}

	TransitionManager.TransitionInfo NewTransitionInfo(Action onComplete)
	{
		TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
		info.time = Singleton<OutGameManager>.I.FadeTimeSec;
		info.onComplete = onComplete;
		return info;
	}

	/// <summary>
	/// Loads the town shown (own or friend's) and builds it: field, buildings, carpenters (own town
	/// only), citizens and menus.
	/// </summary>
	IEnumerator SetupTown()
	{
		// Level info, building params and region cells all come from the master.
		yield return StartCoroutine(LoadTownMasterImpl(this));

		TownModel ret = null;
		if (IsFriendTown)
		{
			TownModel.RequestFriendTownInfo send = new TownModel.RequestFriendTownInfo();
			send.friendUserId = OdekakeFriendInfo.userInfo.id;
			yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<TownModel.RequestFriendTownInfo, TownModel>(TownModel.RequestFriendTownInfo.path, send, (r) => { ret = r; }));
		}
		else
		{
			yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<TownModel>(TownModel.path, (r) => { ret = r; }));
		}
		// On an error, town stays null and nothing is built; after the dialog the player goes back
		// to the area scene.
		if (ret.Error != Error.None)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (r) => { SceneManager.ChangeOutGame(OutGameManager.Scene.Area); });
			yield break;
		}
		town = ret.result;
		if (IsFriendTown)
		{
			// A friend's town does not replace Player.town, so GetBuildingCount and
			// GetWorkCarpenters go on reading the own town.
			Singleton<GlobalDataManager>.I.m_FriendCity = town;
		}
		else
		{
			Player.town = town;
			Player.badgeStatus = town.badgeStatus;
			Player.status.hasTownMission = town.hasTownMission;
			Player.status.hasTownMissionNew = town.hasTownMissionNew;
			Player.status.hasTownMissionClear = town.hasTownMissionClear;
		}

		// 地形と建物の模型
		List<string> paths = new List<string>();
		// All field and building model paths are collected for one async load. CreateField and
		// CreateBuilding then load them synchronously from what is already in memory.
		foreach (string name in GetFieldModelNames())
		{
			paths.Add(string.Format(FieldModelPath, name));
		}
		foreach (TownModel.BuiltBuildingInfo info in town.userCityBuildingArr)
		{
			BuildingModel.BuildingInfo levelInfo = GetLevelInfo(info.bId, info.bLevel);
			// Stored buildings are not shown, so their models are not loaded; an entry with no
			// level info is skipped as well.
			if (levelInfo != null && info.status != (int)BuildingModel.Status.Storage)
			{
				paths.Add(BuildingModel.BuildingInfo.GetModelPath(levelInfo.modelId));
			}
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));

		// CleanupTown disabled the camera; it comes back only once the models are loaded.
		MainCamera.enabled = true;
		Singleton<CharacterManager>.I.Init();
		CreateField();
		foreach (TownModel.BuiltBuildingInfo info in town.userCityBuildingArr)
		{
			// Entries whose bId is missing from the master are skipped rather than failing.
			BuildingModel.Param param = Master.cityBuildingMasterArr.Find(o => o.bId == info.bId);
			if (param != null && info.status != (int)BuildingModel.Status.Storage)
			{
				CreateBuilding(param, info);
			}
		}

		// A friend's town gets no carpenters, so its constructions are shown without anyone
		// working on them.
		if (!IsFriendTown)
		{
			// 大工 (monster 80) のモーション一覧が LoadCarpenter の前に要る
			yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadMonsterMotions(new List<int>() { 80 }, null, false, this));
			yield return StartCoroutine(Singleton<CharacterManager>.I.LoadCarpenter());
			// The index i picks each carpenter's home cell in PopCarpenter.
			for (int i = 0; i < town.carpenterNum; i++)
			{
				PopCarpenter(i);
			}
			// Each building under construction takes the first free carpenter. When there are more
			// constructions than popped carpenters, the rest stay without one.
			foreach (Building building in buildings.FindAll(b => b.IsConstructing))
			{
				AssignCarpenter(building);
			}
		}

		// 住人
		List<CardModel.Param> cards = town.walkCardArr.ConvertAll(w => w.card);
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadTownCardModels(cards, null));
		foreach (TownModel.WalkCardInfo walkCard in town.walkCardArr)
		{
			PopCitizen(walkCard);
		}

		// The town always opens with no building selected and no move in progress.
		buildingMenu.SetActive(false);
		buildingMoveMenu.SetActive(false);
		if (IsFriendTown)
		{
			odekakeMenu.Open(OdekakeFriendInfo);
		}
		else
		{
			townMainMenu.Open();
			townMainMenu.ScreenIn(1.0f);
			carpenterMenu.Open();
			carpenterMenu.Refresh();
			carpenterMenu.ScreenIn(1.0f);
		}
		// Depends on buildings and IsFriendTown, so it runs only after both are set.
		UpdateMissionBalloon();
		RegisterTownLocalNotification();

		if (!string.IsNullOrEmpty(town.bgmName))
		{
			Singleton<SoundManager>.I.Play(town.bgmName);
		}
	}

	/// <summary>
	/// Everything of the shown town goes (the master and loaded assets stay).
	/// </summary>
	void CleanupTown()
	{
		// Walking mode ends first, so the leader is removed and the camera is back in Normal mode
		// before anything else goes.
		CleanupWalkingMode();
		// A building in the middle of a move is put back with EndMoving(false) before the move
		// menu closes.
		if (targetBuilding != null && targetBuilding.MoveStateMode == Building.MOVE_STATE.MOVING)
		{
			targetBuilding.EndMoving(false);
		}
		EndMoveMenu();
		SelectBuilding(null);
		foreach (Building building in buildings)
		{
			Destroy(building.gameObject);
		}
		buildings.Clear();
		// This building was already destroyed with the list above; only the reference is dropped
		// here.
		constructBuilding = null;
		foreach (TownCarpenterController carpenter in carpenters)
		{
			Singleton<CharacterManager>.I.DePopCharacter(carpenter.owner);
		}
		carpenters.Clear();
		foreach (TownCharacter citizen in citizens)
		{
			if (citizen.CitizenIcon != null)
			{
				// The icons hang under townPanel, not under the characters, so they are destroyed
				// one by one.
				Destroy(citizen.CitizenIcon.gameObject);
			}
			Singleton<CharacterManager>.I.DePopCharacter(citizen);
		}
		citizens.Clear();
		foreach (GameObject obj in fieldObjects)
		{
			Destroy(obj);
		}
		fieldObjects.Clear();
		townMainMenu.Close();
		carpenterMenu.Close();
		odekakeMenu.Close();
		missionBalloon.Show(false);
		// The camera stays off until SetupTown has loaded the models.
		MainCamera.enabled = false;
		town = null;
	}

	List<string> GetFieldModelNames()
	{
		List<string> names = new List<string>();
		names.Add(town.skyModel);
		names.Add(town.shipModel);
		names.AddRange(town.regionModels);
		// Blank names are dropped; for example, a town with no ship model yields only its sky and
		// region models.
		return names.FindAll(n => !string.IsNullOrEmpty(n));
	}

	/// <summary>
	/// 空・船・エリアの模型と、レイを当てる地面 (the cells of the town's regions, layer Stage).
	/// The camera may look over the same area.
	/// </summary>
	void CreateField()
	{
		foreach (string name in GetFieldModelNames())
		{
			// Loaded synchronously from assets that SetupTown preloaded; a result that is not a
			// GameObject is skipped.
			GameObject obj = Instantiate(Singleton<ResourceManager>.I.Load(string.Format(FieldModelPath, name))) as GameObject;
			if (obj != null)
			{
				obj.transform.parent = transform;
				fieldObjects.Add(obj);
			}
		}

		// Every cell whose region id is not above the town's region is open, so regions open in
		// the order of their ids.
		List<TownMasterModel.RegionPos> positions = Master.cityPosMasterArr.FindAll(p => p.regionId <= town.regionId);
		roadPositions = positions.FindAll(p => p.status == (int)TownMasterModel.RegionPos.Status.Road);
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		// Bounds of the cell centres, seeded by the first cell. For example, cells from (0,0) to
		// (4,2) give min (0,0,0) and max (8,0,4). With no cells, both stay at zero.
		for (int i = 0; i < positions.Count; i++)
		{
			Vector3 pos = GetGridPosition(positions[i].posX, positions[i].posZ);
			min = (i == 0) ? pos : new Vector3(Mathf.Min(min.x, pos.x), 0.0f, Mathf.Min(min.z, pos.z));
			max = (i == 0) ? pos : new Vector3(Mathf.Max(max.x, pos.x), 0.0f, Mathf.Max(max.z, pos.z));
		}
		GameObject ground = new GameObject("Ground");
		ground.transform.parent = transform;
		ground.layer = LayerMask.NameToLayer("Stage");
		BoxCollider box = ground.AddComponent<BoxCollider>();
		// The box is 1 high with its centre at -0.5, so its top lies at y 0, where the characters
		// walk. One cell is added to each side, so edge cells are fully covered: centres 0..8 give
		// x from -1 to 9.
		box.center = new Vector3((min.x + max.x) * 0.5f, -0.5f, (min.z + max.z) * 0.5f);
		box.size = new Vector3(max.x - min.x + kGridSize, 1.0f, max.z - min.z + kGridSize);
		fieldObjects.Add(ground);

		// The camera's look point is kept inside the same span of cell centres.
		MainCamera.areaMin = min;
		MainCamera.areaMax = max;
		// With a null target the mode is set without moving; the next line then centres the view
		// at once.
		MainCamera.SetMode(TownCamera.Mode.Normal, null);
		MainCamera.SetLookPoint((min + max) * 0.5f, true);
	}
	#endregion

	#region Grid
	public Vector3 GetGridPosition(int x, int z)
	{
		return new Vector3(x * kGridSize, 0.0f, z * kGridSize);
	}

	public void GetGridIndex(Vector3 position, out int x, out int z)
	{
		// Rounds to the nearest cell; for example, (5.2, 0, -3.1) divides to (2.6, -1.55) and
		// gives cell (3, -2).
		x = Mathf.RoundToInt(position.x / kGridSize);
		z = Mathf.RoundToInt(position.z / kGridSize);
	}

	/// <summary>
	/// A building stands on a valid cell of an opened region that no other building takes.
	/// </summary>
	public bool IsPlaceable(int x, int z, Building building)
	{
		// The cell must appear in the master within the opened regions and have Valid status, so
		// road cells and unknown cells refuse buildings.
		TownMasterModel.RegionPos pos = Master.cityPosMasterArr.Find(p => p.posX == x && p.posZ == z && p.regionId <= town.regionId);
		if (pos == null || pos.status != (int)TownMasterModel.RegionPos.Status.Valid)
		{
			return false;
		}
		// The building asked about is excluded, so putting it back on its own cell is allowed.
		return null == buildings.Find(b => b != building && b.GridX == x && b.GridZ == z);
	}

	//!< 住人の歩く先 (a street cell)
	public Vector3 GetRandomWalkPosition()
	{
		if (roadPositions.Count == 0)
		{
			return MainCamera.LookPoint;
		}
		// The int overload excludes the upper bound, so every road cell is equally likely.
		TownMasterModel.RegionPos pos = roadPositions[UnityEngine.Random.Range(0, roadPositions.Count)];
		return GetGridPosition(pos.posX, pos.posZ);
	}
	#endregion

	#region Buildings
	BuildingModel.BuildingInfo GetLevelInfo(int bId, int bLevel)
	{
		BuildingModel.Param param = Master.cityBuildingMasterArr.Find(o => o.bId == bId);
		// Null when the bId or the level is unknown; OnClickLevelUp reads null at level+1 as the
		// maximum level.
		return (param != null) ? param.cityBuildlingLevelMasterArr.Find(o => o.bLevel == bLevel) : null;
	}

	/// <summary>
	/// 建物を作る (not yet known to the server: the caller places it and decides the move). The
	/// model is loaded first.
	/// </summary>
	public IEnumerator Build(int level, BuildingModel.Param param, int posX, int posZ, int rotation, Action<Building> onComplete)
	{
		// With no level info, no model is loaded but the building is still created.
		BuildingModel.BuildingInfo levelInfo = param.cityBuildlingLevelMasterArr.Find(o => o.bLevel == level);
		if (levelInfo != null)
		{
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(BuildingModel.BuildingInfo.GetModelPath(levelInfo.modelId), this));
		}
		TownModel.BuiltBuildingInfo info = new TownModel.BuiltBuildingInfo();
		info.bId = param.bId;
		info.bLevel = level;
		info.posX = posX;
		info.posZ = posZ;
		info.rotation = rotation;
		// The record has no server id yet; OnClickMoveDecide fills it from the build reply.
		info.status = (int)BuildingModel.Status.Normal;
		Building building = CreateBuilding(param, info);
		if (onComplete != null)
		{
			onComplete(building);
		}
	}

	Building CreateBuilding(BuildingModel.Param param, TownModel.BuiltBuildingInfo info)
	{
		GameObject obj = new GameObject("Building_" + param.bId);
		obj.transform.parent = transform;
		Building building = obj.AddComponent<Building>();
		building.Setup(param, info);
		// Added at once, so IsPlaceable already treats it as taking its cell.
		buildings.Add(building);
		return building;
	}

	void RemoveBuilding(Building building)
	{
		// The carpenter goes home first; then neither selection field is left pointing at a
		// destroyed object.
		ReleaseCarpenter(building);
		if (targetBuilding == building)
		{
			SelectBuilding(null);
		}
		if (constructBuilding == building)
		{
			constructBuilding = null;
		}
		buildings.Remove(building);
		Destroy(building.gameObject);
	}

	//!< その建物を建てている数 (placed, under construction or stored)
	public int GetBuildingCount(int bId)
	{
		// Reads Player.town, so during a friend's visit it still counts the own town.
		return Player.town.userCityBuildingArr.FindAll(o => o.bId == bId).Count;
	}

	/// <summary>
	/// 今のレベルで効いている建設上限: the buildable entry of the highest level the player has
	/// reached, or the lowest one when none is reached yet.
	/// </summary>
	public TownMasterModel.Buildable GetActiveBuildableInfo(int bId)
	{
		// For example, with entries at levels 1, 10 and 20 and a player at level 15, the level 10
		// entry wins. A player below level 1 reaches none and gets the level 1 entry from
		// GetLowerBuildableInfo.
		TownMasterModel.Buildable active = null;
		foreach (TownMasterModel.Buildable buildable in Master.cityBuildableMasterArr.FindAll(o => o.bId == bId))
		{
			if (buildable.level <= Player.status.level && (active == null || active.level < buildable.level))
			{
				active = buildable;
			}
		}
		return (active != null) ? active : GetLowerBuildableInfo(bId);
	}

	//!< 建てられるようになる一番低いレベルの建設上限
	public TownMasterModel.Buildable GetLowerBuildableInfo(int bId)
	{
		TownMasterModel.Buildable lower = null;
		foreach (TownMasterModel.Buildable buildable in Master.cityBuildableMasterArr.FindAll(o => o.bId == bId))
		{
			if (lower == null || buildable.level < lower.level)
			{
				lower = buildable;
			}
		}
		return lower;
	}

	/// <summary>
	/// 建物を選ぶ (null: none); the building menu shows for it.
	/// </summary>
	public void SelectBuilding(Building building)
	{
		// Selecting also shows or hides the building menu, and the camera pans to the building
		// instead of jumping there.
		targetBuilding = building;
		buildingMenu.SetActive(building != null);
		if (building != null)
		{
			MainCamera.SetLookPoint(building.transform.position, false);
		}
	}

	public Building GetTargetBuilding()
	{
		return targetBuilding;
	}

	/// <summary>
	/// 建てようとしている建物. An earlier one that was never placed goes.
	/// </summary>
	public void SetConstructBuilding(Building building)
	{
		// Only an earlier, different building that was never placed is removed; passing the same
		// building twice does nothing.
		if (constructBuilding != null && constructBuilding != building && constructBuilding.isStartup)
		{
			RemoveBuilding(constructBuilding);
		}
		constructBuilding = building;
	}

	/// <summary>
	/// Building.OnMoving: the move menu shows and drags move the building instead of the camera.
	/// </summary>
	public void OnStartMoving(Building building)
	{
		// The move menu replaces the building menu. Turning camera control off makes TownCamera
		// ignore drags, which then only move the building here.
		targetBuilding = building;
		buildingMenu.SetActive(false);
		buildingMoveMenu.SetActive(true);
		MainCamera.isControlValid = false;
		MainCamera.SetLookPoint(building.transform.position, false);
	}

	void EndMoveMenu()
	{
		buildingMoveMenu.SetActive(false);
		MainCamera.isControlValid = true;
		// Clearing the target keeps the building menu from reopening on it.
		targetBuilding = null;
	}

	/// <summary>
	/// 移動の決定: a new building is built (TownBuildModel), a placed or stored one moved
	/// (TownMoveModel).
	/// </summary>
	void OnClickMoveDecide()
	{
		Building building = targetBuilding;
		// Only a building that is currently moving can be decided.
		if (building == null || building.MoveStateMode != Building.MOVE_STATE.MOVING)
		{
			return;
		}
		if (!building.IsPlaceable())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_CITY_OBSTACLE), null);
			return;
		}
		// isStartup marks a building the server has never seen; for such a building, OnMoveDecided
		// and OnClickMoveCancel bring the main menu back.
		bool isFromShop = building.isStartup;
		switch (building.MovingMode)
		{
		case Building.MoveMode.ConstructMove:
		case Building.MoveMode.ConstructCrystalMove:
			// A new building needs a free carpenter before anything is sent.
			if (!CheckCarpentersFree())
			{
				return;
			}
			TownBuildModel.RequestBuild build = new TownBuildModel.RequestBuild();
			build.bId = building.Info.bId;
			build.posX = building.GridX;
			build.posZ = building.GridZ;
			build.rotation = building.Info.rotation;
			RequestTown<TownBuildModel.RequestBuild, TownBuildModel>(TownBuildModel.RequestBuild.path, build, (ret) =>
			{
				ApplyUserStatus(ret.result.userStatus, null, null);
				// The server's record, with its id, status and times, is taken into Info before
				// Info joins Player.town, so later requests can name the building by ubId.
				building.Info.Copy(ret.result.building);
				building.EndMoving(true);
				building.ResetTimes();
				Player.town.userCityBuildingArr.Add(building.Info);
				// Cleared so that SetConstructBuilding no longer sees this building as unplaced.
				constructBuilding = null;
				AssignCarpenter(building);
				OnMoveDecided(building, isFromShop);
			});
			break;
		default:
			// Only the cell is sent; a changed rotation is sent later by Save.
			TownMoveModel.RequestMoveBuilding move = new TownMoveModel.RequestMoveBuilding();
			move.ubId = building.Info.ubId;
			move.posX = building.GridX;
			move.posZ = building.GridZ;
			RequestTown<TownMoveModel.RequestMoveBuilding, TownMoveModel>(TownMoveModel.RequestMoveBuilding.path, move, (ret) =>
			{
				ApplyUserStatus(ret.result.userStatus, ret.result.addParameter, ret.result.cards);
				// A building taken out of storage restarts its production time locally, matching
				// the move.
				if (building.MovingMode == Building.MoveMode.StorageMove)
				{
					// 倉庫から出した: production starts again
					building.Info.status = (int)BuildingModel.Status.Normal;
					building.Info.spendTime = "0";
					building.ResetTimes();
				}
				building.EndMoving(true);
				OnMoveDecided(building, isFromShop);
			});
			break;
		}
	}

	void OnMoveDecided(Building building, bool isFromShop)
	{
		EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.SetBuilding, building.transform.position, Quaternion.identity);
		if (effect != null)
		{
			effect.PlayDefault();
		}
		Singleton<SoundManager>.I.Play(SoundManager.SE.build, false);
		EndMoveMenu();
		carpenterMenu.Refresh();
		RegisterTownLocalNotification();
		if (isFromShop)
		{
			townMainMenu.ScreenIn(1.0f);
		}
	}

	//!< 移動の取り消し: a building not placed yet goes away again
	void OnClickMoveCancel()
	{
		Building building = targetBuilding;
		if (building == null || building.MoveStateMode != Building.MOVE_STATE.MOVING)
		{
			return;
		}
		bool isFromShop = building.isStartup;
		// EndMoving(false) returns a placed building to where it was. A building that was never
		// placed is then removed entirely.
		building.EndMoving(false);
		EndMoveMenu();
		if (isFromShop)
		{
			RemoveBuilding(building);
			townMainMenu.ScreenIn(1.0f);
		}
	}

	void OnClickRotate()
	{
		if (targetBuilding != null)
		{
			targetBuilding.Rotate();
		}
	}

	void OnClickMove()
	{
		// A building under construction cannot be moved.
		if (targetBuilding != null && !targetBuilding.IsConstructing)
		{
			targetBuilding.OnMoving(Building.MoveMode.Move);
		}
	}

	void OnClickClose()
	{
		SelectBuilding(null);
	}

	/// <summary>
	/// レベルアップ: confirmed in the building confirm view, then worked on like a construction.
	/// </summary>
	void OnClickLevelUp()
	{
		Building building = targetBuilding;
		if (building == null || building.IsConstructing)
		{
			return;
		}
		// If no level info exists for the next level, the building is already at its maximum.
		if (GetLevelInfo(building.Info.bId, building.Info.bLevel + 1) == null)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MAXLEVEL_MSG), null);
			return;
		}
		if (!CheckCarpentersFree())
		{
			return;
		}
		// The building is captured here, so the reply still updates it even if the selection
		// changes while the confirm view is open.
		buildingConfirmMenu.Open(building.Info.bId, building.Info.bLevel + 1, true, (bool result) =>
		{
			if (!result)
			{
				return;
			}
			TownBuildModel.RequestLevelUp send = new TownBuildModel.RequestLevelUp();
			send.ubId = building.Info.ubId;
			RequestTown<TownBuildModel.RequestLevelUp, TownBuildModel>(TownBuildModel.RequestLevelUp.path, send, (ret) =>
			{
				ApplyUserStatus(ret.result.userStatus, null, null);
				building.Info.Copy(ret.result.building);
				building.ResetTimes();
				AssignCarpenter(building);
				SelectBuilding(null);
				carpenterMenu.Refresh();
				RegisterTownLocalNotification();
			});
		});
	}

	//!< 倉庫にしまう
	void OnClickStorage()
	{
		Building building = targetBuilding;
		if (building == null || building.IsConstructing)
		{
			return;
		}
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_STORAGE_CONFIRM), (Dialog.Result result) =>
		{
			if (result != Dialog.Result.Yes)
			{
				return;
			}
			TownStorageModel.RequestStorageBuilding send = new TownStorageModel.RequestStorageBuilding();
			send.ubId = building.Info.ubId;
			RequestTown<TownStorageModel.RequestStorageBuilding, TownStorageModel>(TownStorageModel.RequestStorageBuilding.path, send, (ret) =>
			{
				ApplyUserStatus(ret.result.userStatus, ret.result.addParameter, ret.result.cards);
				// Only the object is removed. The record, now marked Storage, stays in
				// Player.town, so GetBuildingCount still counts it.
				building.Info.status = (int)BuildingModel.Status.Storage;
				RemoveBuilding(building);
				townMainMenu.UpdateDisplay();
			});
		});
	}

	/// <summary>
	/// 建設の取り消し: the gold comes back; a new building goes, an upgrade keeps the old level.
	/// </summary>
	void OnClickCancel()
	{
		Building building = targetBuilding;
		if (building == null || !building.IsConstructing)
		{
			return;
		}
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CANCEL_MSG), (Dialog.Result result) =>
		{
			if (result != Dialog.Result.Yes)
			{
				return;
			}
			TownCancelModel.RequestCancel send = new TownCancelModel.RequestCancel();
			send.ubId = building.Info.ubId;
			RequestTown<TownCancelModel.RequestCancel, TownCancelModel>(TownCancelModel.RequestCancel.path, send, (ret) =>
			{
				ApplyUserStatus(ret.result.userStatus, null, null);
				ShowAddValue(building.ModelObject, ret.result.addMoney, Color.yellow);
				// A construction at level 1 was a new building, so its record and object both go.
				// An upgrade drops back by one level and keeps standing.
				if (building.Info.bLevel <= 1)
				{
					Player.town.userCityBuildingArr.Remove(building.Info);
					RemoveBuilding(building);
				}
				else
				{
					ReleaseCarpenter(building);
					building.Info.bLevel--;
					building.Info.status = (int)BuildingModel.Status.Normal;
					building.Info.buildRestTime = "0";
					building.ResetTimes();
					SelectBuilding(null);
				}
				carpenterMenu.Refresh();
				RegisterTownLocalNotification();
			});
		});
	}

	/// <summary>
	/// クリスタルで建設を終える: one crystal for every skipCrystalPerSecond seconds left.
	/// </summary>
	void OnClickSkip()
	{
		Building building = targetBuilding;
		if (building == null || !building.IsConstructing)
		{
			return;
		}
		// For example, 125 seconds left at 60 per crystal gives 125/60 = 2.08, rounded up to 3
		// crystals. Max(1, ...) keeps a zero master value from dividing by zero.
		int crystal = Mathf.CeilToInt((float)building.RestConstructSeconds / Mathf.Max(1, Master.skipCrystalPerSecond));
		if (crystal > Player.status.crystal)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CRYSTAL_SHORTAGE), null);
			return;
		}
		string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CONSTRUCT_CRYSTAL_SKIP), crystal);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (Dialog.Result result) =>
		{
			// Checked again, because the construction may have finished while the dialog was open.
			if (result == Dialog.Result.Yes && building.IsConstructing)
			{
				SelectBuilding(null);
				RequestComplete(building, crystal);
			}
		});
	}

	/// <summary>
	/// 建設完了 (the time ran out, or crystals paid for the rest): the new level stands, the
	/// carpenter goes home and the logo plays over it; a reply with a new region opens it.
	/// </summary>
	public void RequestComplete(Building building, int useCrystal)
	{
		BuildingCompleteModel.RequestCompleteBuilding send = new BuildingCompleteModel.RequestCompleteBuilding();
		send.ubId = building.Info.ubId;
		send.bUseCrystal = useCrystal;
		send.nowCrystal = Player.status.crystal;
		Singleton<NetworkManager>.I.Request<BuildingCompleteModel.RequestCompleteBuilding, BuildingCompleteModel>(BuildingCompleteModel.RequestCompleteBuilding.path, send, (ret) =>
		{
			if (ret.Error != Error.None)
			{
				// After the error dialog closes, the building is told that its complete request
				// failed.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (r) => { building.CancelCompleteRequest(); });
				return;
			}
			ApplyUserStatus(ret.result.userStatus, ret.result.addParameter, ret.result.cards);
			Player.badgeStatus = ret.result.badgeStatus;
			// The local record is reset to match the finished construction, so no second request
			// is sent for it.
			building.Info.status = (int)BuildingModel.Status.Normal;
			building.Info.buildRestTime = "0";
			building.Info.spendTime = "0";
			building.ResetTimes();
			building.RefreshModel();
			// The carpenter is released only after the record says Normal; the carpenter then
			// comes down and walks home.
			ReleaseCarpenter(building);
			carpenterMenu.Refresh();
			RegisterTownLocalNotification();

			EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.CompleteBuilding, building.transform.position, Quaternion.identity);
			if (effect != null)
			{
				effect.PlayDefault();
			}
			MainCamera.SetLookPoint(building.transform.position, false);
			StartCoroutine(PlayComplete(building, ret.result.regionId));
		});
	}

	IEnumerator PlayComplete(Building building, int regionId)
	{
		yield return StartCoroutine(completeLogo.PlayLogo(building));
		// A reply region not above the town's region means no new region opened. Otherwise the
		// town is torn down and built again, and SetupTown fetches the new region.
		if (regionId <= Player.town.regionId)
		{
			yield break;
		}
		// エリア拡張: the town is built again with the new region
		bool isOpened = false;
		// The region view must be open before the rebuild starts, so the rebuild happens behind
		// it; the view closes once the rebuild is done.
		regionUpgrade.Open(() => { isOpened = true; });
		while (!isOpened)
		{
			yield return null;
		}
		CleanupTown();
		yield return StartCoroutine(SetupTown());
		regionUpgrade.Close(null);
	}
	#endregion

	#region Production
	public ProductionValueIcon CreateProductionValueIcon()
	{
		GameObject obj = Instantiate(productionValueIconPrefab) as GameObject;
		// Parenting keeps the world scale, so the local scale is reset to one under the UI panel.
		obj.transform.parent = townPanel.transform;
		obj.transform.localScale = Vector3.one;
		return obj.GetComponent<ProductionValueIcon>();
	}

	//!< 増えた値を持ち主の上に出す
	public void ShowAddValue(GameObject owner, int value, Color color)
	{
		addValue.Show(owner, value, color);
	}

	/// <summary>
	/// 通信結果の反映 (each part only when sent): user status, the town's boosts, the changed cards.
	/// </summary>
	public void ApplyUserStatus(UserStatusModel.Param status, UserStatusModel.AddParameter addParameter, List<CardModel.Param> cards)
	{
		// Each part is applied only when it was sent, so a reply can carry any subset of the
		// three.
		if (status != null)
		{
			Player.status = status;
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
		}
		if (addParameter != null)
		{
			Player.addParameter = addParameter;
		}
		if (cards != null && 0 < cards.Count)
		{
			foreach (CardModel.Param card in cards)
			{
				// Cards are replaced by ucId; a card the player does not hold is ignored. Decks
				// are refreshed once, after all cards.
				int index = Player.stockCards.FindIndex(c => c.ucId == card.ucId);
				if (0 <= index)
				{
					Player.stockCards[index] = card;
				}
			}
			Player.RefreshDecks();
		}
	}

	/// <summary>
	/// Sends a town request; an error reply is shown in a dialog, a good one goes to onSuccess.
	/// </summary>
	void RequestTown<TParam, T>(string path, TParam send, Action<T> onSuccess) where T : BaseModel, new()
	{
		// On an error, onSuccess never runs, so no local state changes.
		Singleton<NetworkManager>.I.Request<TParam, T>(path, send, (ret) =>
		{
			if (ret.Error != Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			onSuccess(ret);
		});
	}

	void UpdateMissionBalloon()
	{
		// A friend's town never shows the balloon. The own town shows it only when it has a
		// building with the configured id and the mission flag is set.
		Building building = IsFriendTown ? null : buildings.Find(b => b.Info.bId == townMissionBuildingId);
		missionBalloon.Show(building != null && 0 != Player.status.hasTownMission, building);
	}
	#endregion

	#region Carpenter
	/// <summary>
	/// 大工を一人出す at its place of the region (carpenter1Pos.. of the region master).
	/// </summary>
	void PopCarpenter(int index)
	{
		int x, z;
		// If the region is not found, x = -1 takes the fallback below, as does any negative cell
		// the region reports.
		TownMasterModel.RegionInfo region = Master.cityRegionMasterArr.Find(r => r.id == town.regionId);
		if (region != null)
		{
			region.GetCarpenterPos(index, out x, out z);
		}
		else
		{
			x = z = -1;
		}
		// Fallback home at cell (index, 0); for example, index 2 is at (4, 0, 0).
		Vector3 home = (0 <= x) ? GetGridPosition(x, z) : GetGridPosition(index, 0);
		Character chara = Singleton<CharacterManager>.I.PopTownCarpenter(home, Quaternion.identity);
		if (chara == null)
		{
			// A carpenter that failed to pop is not added, so the list can hold fewer entries than
			// carpenterNum.
			return;
		}
		// 街の地面は平ら (y 0): the carpenter lands by itself after its jump
		chara.IsGravity = false;
		TownCarpenterController carpenter = chara.gameObject.AddComponent<TownCarpenterController>();
		carpenter.AttachOwner();
		carpenter.homePosition = home;
		chara.controller = carpenter;
		carpenters.Add(carpenter);
	}

	void AssignCarpenter(Building building)
	{
		// The first free carpenter in pop order is taken; if none is free, the building stays
		// without one.
		TownCarpenterController carpenter = carpenters.Find(c => c.IsFree);
		if (carpenter != null)
		{
			carpenter.SetTarget(building);
		}
	}

	void ReleaseCarpenter(Building building)
	{
		TownCarpenterController carpenter = carpenters.Find(c => c.targetHouse == building);
		if (carpenter != null)
		{
			carpenter.Release();
		}
	}

	//!< 働いている大工の数 (constructions going on)
	public int GetWorkCarpenters()
	{
		// Counts the construction records in Player.town, not the busy controllers. For example,
		// with 2 records under construction and carpenterNum 2, CheckCarpentersFree refuses.
		return Player.town.userCityBuildingArr.FindAll(o => o.status == (int)BuildingModel.Status.Construct).Count;
	}

	/// <summary>
	/// 手の空いている大工がいるか; when none, the player is told so.
	/// </summary>
	public bool CheckCarpentersFree()
	{
		if (GetWorkCarpenters() < Player.town.carpenterNum)
		{
			return true;
		}
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CARPENTER_SHORTAGE), null);
		return false;
	}

	/// <summary>
	/// 大工を増やす (crystals); onComplete runs when the request is over, whatever its result.
	/// </summary>
	public void RequestAddCarpenter(Action onComplete)
	{
		TownCarpenterModel.RequestAddCarpenter send = new TownCarpenterModel.RequestAddCarpenter();
		send.nowCarpenterNum = Player.town.carpenterNum;
		send.nowCrystal = Player.status.crystal;
		Singleton<NetworkManager>.I.Request<TownCarpenterModel.RequestAddCarpenter, TownCarpenterModel>(TownCarpenterModel.RequestAddCarpenter.path, send, (ret) =>
		{
			if (ret.Error != Error.None)
			{
				// After an error, onComplete still runs, once the dialog closes.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (r) => { onComplete(); });
				return;
			}
			// The old count is kept so that only the new carpenters are popped; going from 2 to 3
			// pops index 2.
			int carpenterNum = Player.town.carpenterNum;
			Player.town.carpenterNum = ret.result.carpenterNum;
			Player.town.crystalForCarpenter = ret.result.crystalForCarpenter;
			Player.status.crystal = ret.result.crystal;
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
			for (int i = carpenterNum; i < Player.town.carpenterNum; i++)
			{
				PopCarpenter(i);
			}
			carpenterMenu.Refresh();
			onComplete();
		});
	}
	#endregion

	#region Citizen
	/// <summary>
	/// 住人を一人出す on a street, with its face icon.
	/// </summary>
	void PopCitizen(TownModel.WalkCardInfo walkCard)
	{
		UnitModel.Param unit = new UnitModel.Param();
		unit.Card = walkCard.card;
		unit.Weapon = null;		// カードの武器種の既定の武器
		// Each citizen starts on a random road cell, facing a random direction.
		TownCharacter chara = Singleton<CharacterManager>.I.PopTownCharacter(unit, GetRandomWalkPosition(), Quaternion.Euler(0.0f, UnityEngine.Random.Range(0.0f, 360.0f), 0.0f));
		if (chara == null)
		{
			return;
		}
		chara.myTransform.localScale = charactorScale;
		// Gravity is off because the town ground is flat at y 0, like for the carpenters.
		chara.IsGravity = false;
		chara.WalkCard = walkCard;
		GameObject iconObject = Instantiate(citizenIconPrefab) as GameObject;
		iconObject.transform.parent = townPanel.transform;
		iconObject.transform.localScale = Vector3.one;
		chara.CitizenIcon = iconObject.GetComponent<UI_CitizenIcon>();
		chara.CitizenIcon.Setup(chara, walkCard.card);
		citizens.Add(chara);
	}
	#endregion

	#region Walking
	/// <summary>
	/// 街歩き: the leader walks where the player taps, followed by the camera.
	/// </summary>
	public void SetupWalkingMode()
	{
		UnitModel.Param leader = Player.CurrentDeck.HandLeaderUnit;
		// The leader appears where the camera is looking.
		TownCharacter chara = Singleton<CharacterManager>.I.PopTownCharacter(leader, MainCamera.LookPoint, Quaternion.identity);
		if (chara == null)
		{
			return;
		}
		chara.myTransform.localScale = charactorScale;
		chara.IsGravity = false;
		// Once myChara is set, OnShortTap moves the leader instead of selecting buildings.
		Singleton<CharacterManager>.I.myChara = chara;
		SelectBuilding(null);
		MainCamera.SetMode(TownCamera.Mode.Walking, chara.transform);
		ShowWalkButton(false);
	}

	public void CleanupWalkingMode()
	{
		// Returns quietly when no leader is walking, so CleanupTown can always call it.
		Character chara = Singleton<CharacterManager>.I.myChara;
		if (chara == null)
		{
			return;
		}
		// Cleared before the leader is removed, so taps no longer try to move it.
		Singleton<CharacterManager>.I.myChara = null;
		Singleton<CharacterManager>.I.DePopCharacter(chara);
		MainCamera.SetMode(TownCamera.Mode.Normal, null);
		ShowWalkButton(true);
	}

	void ShowWalkButton(bool isWalk)
	{
		if (IsFriendTown)
		{
			odekakeMenu.ShowWalkButton(true, isWalk);
		}
		else
		{
			townMainMenu.ShowWalkButton(true, isWalk);
		}
	}
	#endregion

	#region Input
	/// <summary>
	/// タップ: in walking mode the leader walks there; otherwise a building of the own town is
	/// selected (or none, tapping the ground).
	/// </summary>
	void OnShortTap(Vector2 screenPosition)
	{
		// Taps are ignored during a rebuild, while town is null.
		if (town == null)
		{
			return;
		}
		Character myChara = Singleton<CharacterManager>.I.myChara;
		if (myChara != null)
		{
			Vector3 position;
			// The Stage layer holds the Ground box made by CreateField, so only taps on the town
			// area move the leader.
			if (Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(screenPosition, out position, 1 << LayerMask.NameToLayer("Stage")))
			{
				myChara.MovePos(position, false, false);
			}
			return;
		}
		// In a friend's town, or while a building is moving, taps do not change the selection; a
		// move ends only through the move menu.
		if (IsFriendTown || (targetBuilding != null && targetBuilding.MoveStateMode == Building.MOVE_STATE.MOVING))
		{
			return;
		}
		Building building = null;
		RaycastHit hit;
		Ray ray = Singleton<CameraManager>.I.root3D.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0.0f));
		// GetComponentInParent finds the building from any collider of its model. A miss leaves
		// null, which closes the menu.
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("StageObject")))
		{
			building = hit.collider.GetComponentInParent<Building>();
		}
		SelectBuilding(building);
	}

	//!< 移動中の建物は指に付いて動く
	void OnDragging(DragInfo info)
	{
		if (targetBuilding == null || targetBuilding.MoveStateMode != Building.MOVE_STATE.MOVING)
		{
			return;
		}
		Vector3 position;
		if (Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(info.pos, out position, 1 << LayerMask.NameToLayer("Stage")))
		{
			targetBuilding.SetPosition(position, false);
		}
	}
	#endregion

	#region Save
	/// <summary>
	/// 街の保存: the rotations changed since the town was loaded go to the server.
	/// </summary>
	public void Save()
	{
		// Only placed buildings that are standing still are saved; a building never placed sends
		// its rotation with the build request.
		List<Building> changed = buildings.FindAll(b => b.IsRotationChanged && b.MoveStateMode == Building.MOVE_STATE.STANDBY && !b.isStartup);
		if (changed.Count == 0)
		{
			return;
		}
		TownRotateModel.Request send = new TownRotateModel.Request();
		foreach (Building building in changed)
		{
			send.ubId.Add(building.Info.ubId);
			send.rotation.Add(building.Info.rotation);
		}
		RequestTown<TownRotateModel.Request, TownRotateModel>(TownRotateModel.Request.path, send, (ret) =>
		{
			// Marked only on success, so a failed save keeps the changes for the next Save.
			changed.ForEach(b => b.MarkRotationSaved());
		});
	}

	/// <summary>
	/// 全ての建設が終わる時刻を通知に登録 (GlobalDataManager registers it on suspend). Only the
	/// player's own town while it is shown.
	/// </summary>
	public void RegisterTownLocalNotification()
	{
		if (IsFriendTown || town == null)
		{
			return;
		}
		// Stays at DateTime.MinValue when nothing is under construction, and that value is passed
		// on as is.
		DateTime last = new DateTime();
		foreach (Building building in buildings)
		{
			if (building.IsConstructing && last < building.ConstructEndLocalTime)
			{
				last = building.ConstructEndLocalTime;
			}
		}
		Singleton<GlobalDataManager>.I.SetTownConstructLocalNotification(last);
	}
	#endregion
}
