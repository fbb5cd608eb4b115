/*
 * Builds the world map screen. Open chains four steps: fetch the world list, fetch that world's
 * areas, load the area and frame images, then lay out the map. Each request that fails asks the
 * player Yes/No; Yes retries the same step and No leaves for the fatal scene. SetupView places an
 * icon or a placeholder for each area, centres the view on the last visited area, and then either
 * bobs the ship or plays the spawn sequence. The spawn sequence runs OnAreaSpawnStart, then
 * OnEventNext once per new area, then OnAreaSpawnEnd, which records each new area as spawned in
 * save data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using App.Network;

public class UI_World : UIController
{
	[SerializeField]
	private UIPanel m_WorldAreaList;
	[SerializeField]
	private UIButton m_ButtonBack;
	[SerializeField]
	private Collider m_FrontalCollider;
	[SerializeField]
	private UITexture m_TextureFrame;
	[SerializeField]
	private UITexture m_TextureBG;
	[SerializeField]
	private GameObject m_ObjectShip;
	[SerializeField]
	private UISprite m_SpriteShip;
	[SerializeField]
	private UI_WorldReward m_AreaReward;

	/// <summary>
	/// Area icons created by SetupView; they are destroyed and rebuilt on each SetupView and in
	/// CleanUpAssets.
	/// </summary>
	private List<UI_WorldArea> m_WorldAreas = new List<UI_WorldArea>();
	private List<UI_WorldAreaUnknown> m_WorldAreaUnknowns = new List<UI_WorldAreaUnknown>();
	/// <summary>
	/// Areas found by CheckAreaSpawn whose appearance animation is still to play; OnEventNext walks
	/// this list by index.
	/// </summary>
	private List<AreaModel.Param> m_SpawnAreas = new List<AreaModel.Param>();
	/// <summary>
	/// Loaded assets keyed by the same path strings RequestImages asked for, so SetupView can look
	/// textures up by those paths.
	/// </summary>
	private Dictionary<string, AssetModel> m_Assets = new Dictionary<string, AssetModel>();
	/// <summary>
	/// Set once the hard-mode talk has been shown, so that OnStartCamera leaves the bottom menu
	/// closed.
	/// </summary>
	private bool isOpenArea2;
	private UI_SimpleTalk m_SimpleTalk;

	public float m_TestCameraDelay = 0.5f;
	public float m_TestCameraTime = 1.5f;
	public float m_TestIconDelay = 1.5f;
	public float m_TestIconTime = 0.5f;
	public Vector3 m_TestOffset = Vector3.zero;

	private void OnDestroy()
	{
		CleanUpAssets();
		Util.GCCollect();
	}
	/// <summary>
	/// Textures are detached from the widgets before the assets are unloaded. The unload is skipped
	/// when the ResourceManager singleton is no longer valid, for example during teardown.
	/// </summary>
	private void CleanUpAssets()
	{
		m_TextureBG.mainTexture = null;
		m_TextureFrame.mainTexture = null;
		foreach (UI_WorldArea area in m_WorldAreas)
		{
			area.CleanUpAssets();
			GameObject.Destroy(area.gameObject);
		}
		m_WorldAreas.Clear();
		m_AreaReward.CleanUpAssets();
		foreach (UI_WorldAreaUnknown areaUnknown in m_WorldAreaUnknowns)
		{
			GameObject.Destroy(areaUnknown.gameObject);
		}
		m_WorldAreaUnknowns.Clear();
		if (Singleton<ResourceManager>.IsValid())
		{
			foreach (var asset in m_Assets.Select((v, i) => new { v, i }))
			{
				// Each key is released with this screen as the owner it was loaded for in
				// RequestImages.
				Singleton<ResourceManager>.I.Unload(asset.v.Key, this);
			}
			m_Assets.Clear();
		}
	}

	public override void Open(Action<bool> onComplete)
	{
		Util.GCCollect();

		// The order matters: RequestWorldList sets m_CurrentWorld, whose worldId RequestAreaList
		// sends, and SetupView reads the areas that RequestAreaList stores there.
		RequestWorldList
		(
			(w) => RequestAreaList
			(
				(a) => RequestImages
				(
					a.result.areas, 
					() => 
					{
						SetupView();
						if (onComplete != null)
						{
							onComplete(true);
						}
					}
				)
			)
		);
	}

	private void RequestWorldList(Action<WorldListModel> onComplete)
	{
		Singleton<NetworkManager>.I.Request<WorldListModel>(
			WorldListModel.URL,
			(ret) => 
			{
				if (ret.Error != App.Network.Error.OK)
				{
					// A Yes answer re-enters this method with the same callback, so the chain
					// carries on after a successful retry.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => 
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestWorldList(onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
				else
				{
					// The first world in the response becomes the current world.
					Singleton<GlobalDataManager>.I.m_CurrentWorld = ret.result.worlds[0];
					onComplete(ret);
				}
			}
		);
	}

	private void RequestAreaList(Action<WorldModel> onComplete)
	{
		var sendData = new AreaListSendParam();
		sendData.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;

		Singleton<NetworkManager>.I.Request<AreaListSendParam, WorldModel>(
			WorldModel.URL, 
			sendData, 
			(ret) => 
			{
				if (ret.Error != App.Network.Error.OK)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => 
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestAreaList(onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
				else
				{
					// The fetched areas are stored on the current world, which is where SetupView
					// and CheckAreaSpawn read them.
					Singleton<GlobalDataManager>.I.m_CurrentWorld.areas = ret.result.areas;
					onComplete(ret);
				}
			}
		);
	}

	private void RequestImages(List<AreaModel.Param> areas, Action onComplete)
	{
		List<string> file_names = new List<string>();
		foreach (AreaModel.Param area in areas)
		{
			// Locked and Closed areas show no artwork, so none is loaded for them. UpdateRequired
			// areas still have their images requested.
			if (area.AreaStatus == AreaModel.Param.Status.Lock || area.AreaStatus == AreaModel.Param.Status.Closed)
			{
				continue;
			}
			
			string pathArea = WorldModel.GetImageAreaPath(area.areaId);
			string pathAreaName = WorldModel.GetImageAreaNamePath(area.areaId);
			file_names.Add(pathArea);
			file_names.Add(pathAreaName);
		}
		// The background and frame are loaded in the same request as the area images, so a single
		// callback covers every texture.
		file_names.Add(@"World/bg_world.png");
		file_names.Add(@"World/frame_world.png");
		
		Singleton<ResourceManager>.I.LoadAsyncRequest(file_names, 
		this,
		(assets) => 
		{
			if (assets.Error != App.Network.Error.OK)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) => {
					if (sel == Dialog.Result.Yes)
					{
						RequestImages(areas, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				// The result dictionary replaces m_Assets as a whole.
				m_Assets = assets.results;
				onComplete();
			}
			
		}, 
		true, 
		false, 
		true);
	}

	private void SetupView()
	{
		m_TextureBG.mainTexture = m_Assets["World/bg_world.png"].asset as Texture;
		m_TextureFrame.mainTexture = m_Assets["World/frame_world.png"].asset as Texture;

		// Icons from any earlier build are removed first, so a repeated SetupView does not stack
		// duplicate icons.
		foreach (UI_WorldArea area in m_WorldAreas)
		{
			area.CleanUpAssets();
			GameObject.Destroy(area.gameObject);
		}
		m_WorldAreas.Clear();

		foreach (AreaModel.Param area in Singleton<GlobalDataManager>.I.m_CurrentWorld.areas)
		{
			if (area.AreaStatus == AreaModel.Param.Status.Lock)
			{
				continue;
			}

			if (area.AreaStatus == AreaModel.Param.Status.Closed || area.AreaStatus == AreaModel.Param.Status.UpdateRequired)
			{
				// A Closed or an UpdateRequired area gets a placeholder instead of an icon. Its
				// click handler differs: Closed shows a notice, and UpdateRequired offers to open
				// the store.
				GameObject item = Instantiate(Resources.Load(@"UI/Prefabs/UI_WorldAreaUnknown")) as GameObject;
				item.transform.parent = m_WorldAreaList.transform;
				item.transform.localScale = Vector3.one;
				// Map coordinates are scaled by 3 into panel space; for example, Pos (100, 50)
				// becomes (300, 150).
				item.transform.localPosition = area.Pos * 3f;
				UI_WorldAreaUnknown unknown = item.GetComponent<UI_WorldAreaUnknown>();
				Action<UI_WorldAreaUnknown> onClick = null;
				if (area.AreaStatus == AreaModel.Param.Status.Closed)
				{
					onClick = OnClickAreaUnknown;
				}
				if (area.AreaStatus == AreaModel.Param.Status.UpdateRequired)
				{
					onClick = OnClickAreaUpdateRequired;
				}
				unknown.OpenImmediate(onClick);
				m_WorldAreaUnknowns.Add(unknown);
				continue;
			}
			
			string pathArea = WorldModel.GetImageAreaPath(area.areaId);
			string pathAreaName = WorldModel.GetImageAreaNamePath(area.areaId);
			Texture imageArea = m_Assets[pathArea].asset as Texture;
			Texture imageAreaName = m_Assets[pathAreaName].asset as Texture;

			GameObject itemArea = Instantiate(Resources.Load(@"UI/Prefabs/UI_WorldArea")) as GameObject;
			itemArea.transform.parent = m_WorldAreaList.transform;
			itemArea.transform.localScale = Vector3.one;
			itemArea.transform.localPosition = area.Pos * 3f;
			UI_WorldArea uiAreaItem = itemArea.GetComponent<UI_WorldArea>();
			uiAreaItem.OpenImmediate(area, imageArea, imageAreaName, OnClickArea, OnClickReward);
			m_WorldAreas.Add(uiAreaItem);
		}
		
		Vector3 position = Vector3.zero;
		Vector3 shipPosition = Vector3.zero;
		// The view is centred on the area the player last visited. If that area has no icon,
		// position stays at zero.
		UI_WorldArea lastArea = m_WorldAreas.Where(a => a.m_Area.areaId == Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId).FirstOrDefault();
		if (lastArea != null)
		{
			shipPosition = position = lastArea.transform.localPosition;
			// Only the view is clamped so that it stays inside the map; the ship keeps the
			// unclamped spot. Example: an area at (800, -600) gives a view at (674, -504), while
			// the ship sits at (800, -600).
			position.x = Mathf.Clamp(position.x, -674f, 674f);
			position.y = Mathf.Clamp(position.y, -504f, 484f);
		}
		
		// The panel moves opposite to the clip offset, which keeps the chosen point at the centre
		// of the visible region.
		m_WorldAreaList.transform.localPosition = -position;
		m_WorldAreaList.clipOffset = position;

		// With only one area, the ship keeps its prefab position.
		if (1 < Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Count)
		{
			m_ObjectShip.transform.localPosition = shipPosition;
		}

		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Area);

		if (CheckAreaSpawn())
		{
			OnAreaSpawnStart();
		}
		else
		{
			// With no areas to spawn, the ship sprite bobs up 10 units and back in a loop lasting
			// 2 seconds.
			Vector3[] roadRun = {new Vector3(0f, 10f), Vector3.zero};
			iTween.MoveTo(m_SpriteShip.gameObject, iTween.Hash("path", roadRun, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		}
	}

	private void OnClickArea(UI_WorldArea item)
	{
		Singleton<GlobalDataManager>.I.m_CurrentArea = item.m_Area;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
	}

	private void OnClickAreaUnknown(UI_WorldAreaUnknown item)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, 
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_UNKNOWN_AREA), (sel) => { });
	}
	
	private void OnClickAreaUpdateRequired(UI_WorldAreaUnknown item)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, 
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_UPDATE_REQUIRED_AREA), (sel) => 
			{
				if (sel == Dialog.Result.Yes)
				{
					Native.launchMyselfMarket();
				}
			});
	}

	private void OnClickReward(UI_WorldArea item)
	{
		m_AreaReward.Open(item.m_Area);
	}
	
	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button (btn_back)":
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, 
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_CONFIRM_BACK_TO_TITLE), (sel) => 
				{
					if (sel == Dialog.Result.Yes)
					{
						// Clearing this value before going back to the title keeps the title
						// screen from being skipped on the next pass.
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;
						Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Title);
					}
				});
			break;
		}
	}

	/// <summary>
	/// Returns true only if there are New areas that save data has not yet marked as spawned; it
	/// stores those areas in m_SpawnAreas for the sequence.
	/// </summary>
	private bool CheckAreaSpawn()
	{
		var spawnAreas = Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Where(a => a.AreaStatus == AreaModel.Param.Status.New);
		if (spawnAreas.Count() <= 0)
		{
			return false;
		}

		List<AreaModel.Param> newAreas = spawnAreas.ToList();
		var spawn = newAreas.Where(a => !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsAreaSpawn(a.areaId));
		if (spawn.Count() <= 0)
		{
			return false;
		}
		
		m_SpawnAreas = spawn.ToList();
		return true;
	}

	private void OnAreaSpawnStart()
	{
		if (m_SpawnAreas.Count <= 0)
		{
			return;
		}

		// While the sequence runs, the bottom menu is closed, the frontal collider is turned on
		// and the back button is hidden. OnStartCamera in OnAreaSpawnEnd turns the collider off
		// and shows the button again.
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_FrontalCollider.gameObject.SetActive(true);
		m_ButtonBack.gameObject.SetActive(false);

		foreach (AreaModel.Param item in m_SpawnAreas)
		{
			foreach (UI_WorldArea area in m_WorldAreas)
			{
				if (area.m_Area.areaId == item.areaId)
				{
					// New area icons start hidden so that OnEventNext can reveal them one at a
					// time.
					area.gameObject.SetActive(false);
				}
			}
		}

		OnEventNext(0);
	}

	/// <summary>
	/// Reveals spawn area number no, and the icon's scale tween calls this method again with no + 1
	/// when it completes, so areas appear one after another. Reaching the end of the list, or
	/// finding no icon for an area, finishes the sequence.
	/// </summary>
	private void OnEventNext(int no)
	{
		if (no < m_SpawnAreas.Count)
		{
			AreaModel.Param spawn = m_SpawnAreas[no];
			var area = m_WorldAreas.Where(a => a.m_Area.areaId == spawn.areaId);
			UI_WorldArea item = area.FirstOrDefault();
			if (item == null)
			{
				OnAreaSpawnEnd();
				return;
			}

			Action onUpdateCamera = () => {
				// The panel is moved by its transform, so the clip offset is kept equal to the
				// negated position, matching how SetupView places the view.
				m_WorldAreaList.clipOffset = -m_WorldAreaList.transform.localPosition;
			};

			// カメラ移動
			Vector3 cameraPosition = (item.transform.localPosition - m_TestOffset) * -1f;
			iTween.MoveTo(m_WorldAreaList.gameObject, iTween.Hash("position", cameraPosition, "islocal", true, "time", m_TestCameraTime, "delay", m_TestCameraDelay, "onupdate", onUpdateCamera, "oncomplete", onUpdateCamera));
			iTween.MoveTo(m_ObjectShip.gameObject, iTween.Hash("position", item.transform.localPosition, "islocal", true, "time", m_TestCameraTime, "delay", m_TestCameraDelay, "onupdate", onUpdateCamera, "oncomplete", onUpdateCamera));

			// ステージ出現
			Action onStart = () => {
				Singleton<SoundManager>.I.Play(SoundManager.SE.result_star);
			};
			Action onComplete = () => {
				OnEventNext(no + 1);
			};
			item.gameObject.SetActive(true);
			item.transform.localScale = Vector3.zero;
			// With the default timings, the camera move runs from 0.5 s to 2.0 s and the icon
			// grows from 1.5 s to 2.0 s, so both end together before the next area starts.
			iTween.ScaleTo(item.gameObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", m_TestIconTime, "delay", m_TestIconDelay, "easetype", iTween.EaseType.easeOutBack, "onstart", onStart, "oncomplete", onComplete));

			// The most recently revealed area becomes the current area.
			Singleton<GlobalDataManager>.I.m_CurrentArea = item.m_Area;
		}
		else
		{
			OnAreaSpawnEnd();
		}
	}

	private void OnAreaSpawnEnd()
	{
		// Each area is marked as spawned here, so CheckAreaSpawn skips it on later visits.
		foreach (AreaModel.Param item in m_SpawnAreas)
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetAreaSpawn(item.areaId);
		}

		Action OnStartCamera = () => 
		{
			if (!isOpenArea2)
			{
				Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			}
			m_FrontalCollider.gameObject.SetActive(false);
			m_ButtonBack.gameObject.SetActive(true);
		};
		if (m_SpawnAreas.Find(a => a.areaId == 2) != null) // 2はハードモードの開始地点
		{
			// When area 2 appears, a two-page talk plays, a finger points at the ship, and area
			// 1's button is disabled. The screen is released only after the talk closes.
			m_SimpleTalk = CreateSimpleTalk(this.gameObject);
			var openInfo = new UI_SimpleTalk.OpenInfo();
			var pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_HARDMODE1);
			pageInfo.SetCharacter(20600000);
			openInfo.m_PageInfos.Add(pageInfo);
			pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_HARDMODE2);
			pageInfo.SetCharacter(20600000);
			openInfo.m_PageInfos.Add(pageInfo);

			CreateFinger(m_ObjectShip, false, true, false, 0.0f, 0.0f, string.Empty);
			
			isOpenArea2 = true;
			foreach(UI_WorldArea obj in m_WorldAreas)
			{
				if (obj.m_Area.areaId == 1)
				{
					obj.ChangeButtonState(false);
				}
			}

			m_SimpleTalk.Open(openInfo,() =>
			{
				Singleton<UIManager>.I.RestoreButtonsEnable();
				DestroySimpleTalk();
				OnStartCamera();
			});
		}
		else
		{
			OnStartCamera();
		}
	}

	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		// Any existing talk is destroyed first, so m_SimpleTalk holds at most one instance.
		DestroySimpleTalk();

		GameObject obj = Instantiate(Resources.Load(@"UI/Prefabs/UI_SimpleTalk")) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;

		return obj.GetComponent<UI_SimpleTalk>();
	}

	private void DestroySimpleTalk()
	{
		if (m_SimpleTalk != null)
		{
			GameObject.Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}
}
