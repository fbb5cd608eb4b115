using System;
using UnityEngine;
using App.Network;

/// 街の建物
/// One building on the town grid: its server data (Info), its master data, its model, the
/// construction timer and the production (gold of a house, aether of a resource building) that
/// piles up until the player picks it. Made by TownManager.Build.
public class Building : MonoBehaviour
{
	/// <summary>
	/// 移動の種類 (what deciding the move sends).
	/// </summary>
	public enum MoveMode
	{
		Move,					//!< 置いてある建物の移動
		StorageMove,			//!< 倉庫から出して置く
		ConstructMove,			//!< 新しく建てる (ゴールド)
		ConstructCrystalMove,	//!< 新しく建てる (クリスタル)
	}

	public enum MOVE_STATE
	{
		STANDBY,	//!< 置いてある
		MOVING,		//!< 移動中 (位置を決めている)
	}

	const float ModelHeight = 3.0f;		//!< 当たりの無い模型に付ける箱の高さ

	public bool isStartup;				//!< 置いたばかりで位置がまだ決まっていない (取り消すと消える)

	private TownModel.BuiltBuildingInfo builtBuildingInfo;
	//!< サーバーの建物情報 (a stored building's info is set over a new one; its rotation shows)
	public TownModel.BuiltBuildingInfo Info
	{
		get { return builtBuildingInfo; }
		set
		{
			builtBuildingInfo = value;
			savedRotation = value.rotation;
			transform.rotation = Quaternion.Euler(0.0f, value.rotation * 90.0f, 0.0f);
		}
	}
	public BuildingModel.Param Param { get; private set; }
	public GameObject ModelObject { get; private set; }
	public MOVE_STATE MoveStateMode { get; private set; }
	public MoveMode MovingMode { get; private set; }
	public int GridX { get; private set; }		//!< 今の位置 (移動中は決定前の位置)
	public int GridZ { get; private set; }

	private DateTime constructEndTime;		//!< 建設が終わる時刻 (UTC)
	private DateTime productionStartTime;	//!< 生産を始めた時刻 (UTC)
	private bool isRequesting;
	private bool isCompleteRequested;
	private int savedRotation;
	private ProductionValueIcon productionIcon;

	//!< 今のレベルのマスタ
	public BuildingModel.BuildingInfo LevelInfo
	{
		get { return Param.cityBuildlingLevelMasterArr.Find(o => o.bLevel == Info.bLevel); }
	}

	public bool IsConstructing
	{
		get { return Info.status == (int)BuildingModel.Status.Construct; }
	}

	//!< 建設完了までの秒数
	public int RestConstructSeconds
	{
		get { return Mathf.Max(0, Mathf.CeilToInt((float)(constructEndTime - DateTime.UtcNow).TotalSeconds)); }
	}

	//!< 建設が終わる時刻 (端末の時刻)
	public DateTime ConstructEndLocalTime
	{
		get { return DateTime.Now.AddSeconds(RestConstructSeconds); }
	}

	/// <summary>
	/// 溜まった生産量: productionValue for every productionTime seconds since the last pick, up to
	/// productionMax. Nothing is made while the building is not standing normally.
	/// </summary>
	public int ProductionValue
	{
		get
		{
			BuildingModel.BuildingInfo info = LevelInfo;
			if (info == null || info.productionTime <= 0 || Info.status != (int)BuildingModel.Status.Normal)
			{
				return 0;
			}
			int value = (int)((DateTime.UtcNow - productionStartTime).TotalSeconds / info.productionTime) * info.productionValue;
			return (0 < info.productionMax) ? Mathf.Min(value, info.productionMax) : value;
		}
	}

	public bool IsRotationChanged
	{
		get { return savedRotation != Info.rotation; }
	}

	public void Setup(BuildingModel.Param param, TownModel.BuiltBuildingInfo builtInfo)
	{
		Param = param;
		Info = builtInfo;
		ResetTimes();
		RefreshModel();
		SetPosition(builtInfo.posX, builtInfo.posZ, false);
	}

	/// <summary>
	/// Restarts the timers from Info: buildRestTime is the seconds left to build, spendTime the
	/// seconds produced since the last pick, both as of now.
	/// </summary>
	public void ResetTimes()
	{
		int seconds;
		int.TryParse(Info.buildRestTime, out seconds);
		constructEndTime = DateTime.UtcNow.AddSeconds(seconds);
		int.TryParse(Info.spendTime, out seconds);
		productionStartTime = DateTime.UtcNow.AddSeconds(-seconds);
		isCompleteRequested = false;
	}

	/// <summary>
	/// 今のレベルの模型を作り直す. A model without a box collider gets one (the logo and the
	/// carpenter stand on its top).
	/// </summary>
	public void RefreshModel()
	{
		if (ModelObject != null)
		{
			Destroy(ModelObject);
		}
		BuildingModel.BuildingInfo info = LevelInfo;
		UnityEngine.Object prefab = (info != null) ? Singleton<ResourceManager>.I.Load(BuildingModel.BuildingInfo.GetModelPath(info.modelId)) : null;
		ModelObject = (prefab != null) ? (GameObject)Instantiate(prefab) : new GameObject("Model");
		ModelObject.transform.parent = transform;
		ModelObject.transform.localPosition = Vector3.zero;
		ModelObject.transform.localRotation = Quaternion.identity;
		ModelObject.transform.localScale = Vector3.one;
		ModelObject.layer = LayerMask.NameToLayer("StageObject");
		if (ModelObject.GetComponent<BoxCollider>() == null)
		{
			BoxCollider box = ModelObject.AddComponent<BoxCollider>();
			box.size = new Vector3(TownManager.kGridSize, ModelHeight, TownManager.kGridSize);
			box.center = Vector3.up * (ModelHeight * 0.5f);
		}
	}

	/// <summary>
	/// 地面の位置に置く (the nearest grid cell).
	/// </summary>
	public void SetPosition(Vector3 position, bool isFix)
	{
		int x, z;
		Singleton<TownManager>.I.GetGridIndex(position, out x, out z);
		SetPosition(x, z, isFix);
	}

	/// <summary>
	/// isFix writes the cell into Info (the decided position); otherwise only the model moves.
	/// </summary>
	public void SetPosition(int x, int z, bool isFix)
	{
		GridX = x;
		GridZ = z;
		transform.position = Singleton<TownManager>.I.GetGridPosition(x, z);
		if (isFix)
		{
			Info.posX = x;
			Info.posZ = z;
		}
	}

	//!< 90度回す (saved by TownManager.Save)
	public void Rotate()
	{
		Info.rotation = (Info.rotation + 1) % 4;
		transform.rotation = Quaternion.Euler(0.0f, Info.rotation * 90.0f, 0.0f);
	}

	public void MarkRotationSaved()
	{
		savedRotation = Info.rotation;
	}

	//!< 置ける位置か
	public bool IsPlaceable()
	{
		return Singleton<TownManager>.I.IsPlaceable(GridX, GridZ, this);
	}

	/// <summary>
	/// 移動を始める: the town shows the move menu and drags move this building.
	/// </summary>
	public void OnMoving(MoveMode mode)
	{
		MoveStateMode = MOVE_STATE.MOVING;
		MovingMode = mode;
		Singleton<TownManager>.I.OnStartMoving(this);
	}

	/// <summary>
	/// 移動を終える: a decided move keeps the position, otherwise the building goes back to Info's.
	/// </summary>
	public void EndMoving(bool isDecided)
	{
		MoveStateMode = MOVE_STATE.STANDBY;
		isStartup = false;
		if (isDecided)
		{
			SetPosition(GridX, GridZ, true);
		}
		else
		{
			SetPosition(Info.posX, Info.posZ, false);
		}
	}

	/// <summary>
	/// 溜まった生産物を受け取る (the production icon's button): gold of a house, aether of a
	/// resource building, shown rising over the model.
	/// </summary>
	public void PickingProductionValue()
	{
		if (isRequesting || 0 >= ProductionValue)
		{
			return;
		}
		isRequesting = true;
		if (Param.category == (int)Refer.BuildingCategory.Resource)
		{
			TownGetAetherModel.RequestGetGold send = new TownGetAetherModel.RequestGetGold();
			send.id = Info.ubId;
			Singleton<NetworkManager>.I.Request<TownGetAetherModel.RequestGetGold, TownGetAetherModel>(TownGetAetherModel.RequestGetGold.path, send, (ret) =>
			{
				isRequesting = false;
				if (ret.Error != Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
					return;
				}
				OnPicked(ret.result.addAether, Color.cyan);
			});
		}
		else
		{
			TownGetGoldModel.RequestGetGold send = new TownGetGoldModel.RequestGetGold();
			send.ubId = Info.ubId;
			Singleton<NetworkManager>.I.Request<TownGetGoldModel.RequestGetGold, TownGetGoldModel>(TownGetGoldModel.RequestGetGold.path, send, (ret) =>
			{
				isRequesting = false;
				if (ret.Error != Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
					return;
				}
				Singleton<TownManager>.I.ApplyUserStatus(ret.result.userStatus, null, null);
				OnPicked(ret.result.addMoney, Color.yellow);
			});
		}
	}

	void OnPicked(int value, Color color)
	{
		productionStartTime = DateTime.UtcNow;
		Info.spendTime = "0";
		if (productionIcon != null)
		{
			productionIcon.Show(false);
		}
		Singleton<SoundManager>.I.Play(SoundManager.SE.gold, false);
		Singleton<TownManager>.I.ShowAddValue(ModelObject, value, color);
	}

	/// <summary>
	/// In the player's own town a construction that has run out is reported complete, and the
	/// production icon shows while something is piled up.
	/// </summary>
	void Update()
	{
		if (Info == null || Singleton<TownManager>.I.IsFriendTown || MoveStateMode == MOVE_STATE.MOVING)
		{
			return;
		}
		if (IsConstructing)
		{
			if (!isCompleteRequested && 0 >= RestConstructSeconds)
			{
				isCompleteRequested = true;
				Singleton<TownManager>.I.RequestComplete(this, 0);
			}
			return;
		}
		bool isShow = 0 < ProductionValue;
		if (isShow && productionIcon == null)
		{
			productionIcon = Singleton<TownManager>.I.CreateProductionValueIcon();
		}
		if (productionIcon != null && isShow != productionIcon.IsShow())
		{
			productionIcon.Show(isShow, this);
		}
	}

	//!< 建設完了の通信に失敗した時、もう一度送れるように
	public void CancelCompleteRequest()
	{
		isCompleteRequested = false;
	}

	void OnDestroy()
	{
		if (productionIcon != null)
		{
			Destroy(productionIcon.gameObject);
		}
	}
}
