/*
 * Runs the out-of-game screen flow. A small state machine started in Start runs Init, then
 * ServerSelect, then Exec; Exec creates the menu and the inn screen once and requests the default
 * scene. ChangeScene stores the target in m_NextScene and fades out. When the fade completes, the
 * ChangeScene_Impl coroutine closes the previous screen through m_CloseGroup, clears caches and
 * unloads character assets, refreshes asset bundle version data, loads effects and the inn
 * background where needed, and then builds and opens the new screen. The same manager also checks
 * startup download bundles against the cache and fetches helper info for the current area.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using App.Network;

public class OutGameManager : Singleton<OutGameManager>
{
	/// <summary>
	/// In the default branch of ChangeScene_Impl, a value's name becomes part of the prefab path,
	/// so renaming a value changes which prefab is loaded; Inn, Town and GoToInGame have their own
	/// branches.
	/// </summary>
	public enum Scene
	{
		None = 0,
		Dream,
		Intro,
		Title,
		World,
		Area,
		Inn,
		Portal,
		Gacha,
		Friend,
		GoToInGame,
		Town,
		CharaEvolu,
		Fatal,
		StartupDownload,
		Result,
	}

	/// <summary>
	/// State_Exec reads this when it requests the first scene, so it must be set before that state
	/// is entered.
	/// </summary>
	public static Scene m_DefaultScene = Scene.Title;
	private Scene m_CurrentScene;
	/// <summary>
	/// Set when the fade-out starts and reset to None once ChangeScene_Impl commits it; while it is
	/// not None, ChangeScene ignores new requests.
	/// </summary>
	private Scene m_NextScene;

	/// <summary>
	/// Invoked just before each newly built screen is opened; it is static, so it is shared across
	/// instances.
	/// </summary>
	public static System.Action m_OnNewSceneUIOpening = null;
	/// <summary>
	/// When set, ChangeScene passes it the real change action instead of running it, so the hook
	/// decides when or whether the change happens. The action clears this field, so a hook applies
	/// to one change only.
	/// </summary>
	public System.Action<System.Action> m_OnChangeScene;
	/// <summary>
	/// The inn screen is built once and then only toggled active, while m_CurrentGroup holds
	/// whichever screen is open now.
	/// </summary>
	private UIController m_GroupInn;
	private UIController m_CurrentGroup;

	[SerializeField]
	private float m_FadeTimeSec;

	/// <summary>
	/// Created on the first Town visit and kept afterwards; later visits resume it instead of
	/// creating it again.
	/// </summary>
	TownManager m_TownManager;

	//! メニュー
	public UI_Menu Menu { get; private set; }
	//! 酒場
	public UI_Inn Inn { get { return m_GroupInn as UI_Inn; } }

	private UIStateContext<State_Base> m_StateContext = new UIStateContext<State_Base>();

	public System.Action<List<HelperInfo>> OnHelperInfoUpdated;

	/// <summary>
	/// Set by ChangeScene_Impl when a screen is shown and run at the start of the next change to
	/// tear that screen down. m_isCloseWait is raised only by the town close action, and the
	/// coroutine polls it every frame until the asynchronous suspend clears it.
	/// </summary>
	System.Action m_CloseGroup;
	bool m_isCloseWait = false;

	public float FadeTimeSec { get { return m_FadeTimeSec; } }

	#region Mono methods
	protected override void Awake()
	{
		base.Awake();

		// The fade only runs when a TransitionManager already exists.
		if (Singleton<TransitionManager>.IsValid())
		{
			Singleton<TransitionManager>.I.FadeOut(0, 0);
		}
		//背景クリアフラグカメラのアタッチがあった場合を考慮してこんな感じで
		camera.backgroundColor = Color.black;
	}

	void Start()
	{
		// Update ticks the state context every frame, so state changes after this one happen
		// inside Update.
		m_StateContext.SetState(new State_Init(this));
	}

	void Update()
	{
		m_StateContext.Update();
	}
	#endregion

	#region Functions
	public Scene GetCurrentScene()
	{
		return m_CurrentScene;
	}

	public void RefreshInnWeaponUI()
	{
		if (m_GroupInn == null)
		{
			return;
		}
		(m_GroupInn as UI_Inn).InitWeaponUI();
	}

	/// <summary>
	/// With forceChange true, which is the default, requesting the current scene reloads it.
	/// ChangeScene(Scene.Inn, false) while already on Inn returns without doing anything. The line
	/// dialog is hidden even when the request is rejected.
	/// </summary>
	public void ChangeScene(Scene scene, bool forceChange = true)
	{
		Singleton<UIManager>.I.CommonUI.SetActiveLineDialog(false);

		if (m_NextScene != Scene.None)
		{
			return;
		}

		if (!forceChange && m_CurrentScene == scene)
		{
			return;
		}

		// プロセス切り替わってたら高度な戦闘終わってる
		if (Singleton<GlobalDataManager>.IsValid())
		{
			Singleton<GlobalDataManager>.I.isCrusade = false;
		}

		System.Action changeSceneFunc = () =>
		{
			//チュートリアルの途中で来てしまった時の処理
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsInGameFirstQuestTutorial())
			{
				// During the first in-game quest tutorial, a request for Area is redirected to
				// Intro before it is stored.
				if (scene == Scene.Area)
				{
					//冒険へ遷移に変更 1
					scene = Scene.Intro;
				}
			}

			m_OnChangeScene = null;
			m_NextScene = scene;
			TransitionManager.TransitionInfo transitionInfo = new TransitionManager.TransitionInfo();
			transitionInfo.time = m_FadeTimeSec;
			transitionInfo.isShowHint = true;
			// シーン未指定かつアプリ起動直後はヒント出さない
			if (m_NextScene == Scene.None && SceneManager.OldScene == SceneManager.Scene.None)
			{
				transitionInfo.isShowHint = false;
			}
			// サガる直前もヒント出さない
			if (m_NextScene == Scene.GoToInGame)
			{
				transitionInfo.isShowHint = false;
			}
			// Runs after the fade-out: it drops the frontal collider, closes any open menus and
			// only then starts the heavy change work.
			transitionInfo.onComplete = () =>
			{
				//アウトゲームの場合は、入力が有効かどうか再考が必要
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

				if (Menu != null)
				{
					Menu.CloseAll();
				}
				StartCoroutine(ChangeScene_Impl());
			};
			Singleton<TransitionManager>.I.ColorOut(transitionInfo);
		};

		if (m_OnChangeScene != null)
		{
			m_OnChangeScene(changeSceneFunc);
		}
		else
		{
			changeSceneFunc();
		}
	}

	/// <summary>
	/// The steps run in a fixed order: close the old screen, commit the scene, release resources,
	/// refresh version data, load what the new scene needs, build it, then fade in.
	/// </summary>
	IEnumerator ChangeScene_Impl()
	{
		// For Town this waits frame by frame until the suspend callback clears m_isCloseWait;
		// other close actions finish at once.
		if (m_CloseGroup != null)
		{
			m_CloseGroup();

			while (m_isCloseWait == true)
			{
				yield return new WaitForEndOfFrame();
			}
			m_CloseGroup = null;
			m_isCloseWait = false;
		}

		Debug.Log("[OutGame] switch scene: " + m_CurrentScene + " -> " + m_NextScene);
		// From here on ChangeScene accepts new requests, even though the rest of this coroutine is
		// still running.
		m_CurrentScene = m_NextScene;
		m_NextScene = Scene.None;
		Singleton<EffectManager>.I.ClearEffectCache();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// While a tutorial is active the side menus are closed; otherwise they are activated
		// again.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
		{
			Menu.CloseItemMenu();
			Menu.CloseGuildMenu();
			Menu.ClosePresentMenu();
			Menu.CloseMenu();
			Menu.CloseAchievementMenu();
			Menu.CloseChat();
		}
		else
		{
			//今のシーンに合わせてそれぞれの制御をしようメニュー
			Menu.ActiveGuildMenu();
			Menu.ActivePresentMenu();
			Menu.ActiveMenu();
			Menu.ActiveAchievementMenu();
			Menu.ActiveChat();
		}

		// 主人公アセットのアンロード
		if (Singleton<CharacterManager>.IsValid())
		{
			DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck;
			if (deck != null)
			{
				UnitModel.Param leader = deck.HandLeaderUnit;
				List<string> leaderAssetPaths = new List<string>();
				if (leader.Card != null)
				{
					leaderAssetPaths.Add(leader.Card.GetImagePath(CardModel.Param.ImageKind.Icon));
					leaderAssetPaths.Add(leader.Card.GetImagePath(CardModel.Param.ImageKind.Bust));
					leaderAssetPaths.Add(leader.Card.GetImagePath(CardModel.Param.ImageKind.Full));
					leaderAssetPaths.Add(leader.Card.GetImagePath(CardModel.Param.ImageKind.Evol));
					leaderAssetPaths.Add(leader.Card.GetIconMaskPath());
					leaderAssetPaths.Add(leader.Card.GetModelPath(CardModel.Param.JobStyleScene.Area));
					leaderAssetPaths.AddRange(SoundManager.GetAssetVoicePaths(leader.Card.cId));
				}

				Dictionary<string, ResourceManager.ResourceInfo> infos = Singleton<ResourceManager>.I.GetResourceInfos(Singleton<CharacterManager>.I);
				List<string> paths = infos.Keys.ToList().FindAll(i => !leaderAssetPaths.Contains(i));
				Singleton<ResourceManager>.I.Unload(paths, Singleton<CharacterManager>.I);
			}
		}

		//サウンドの設定が終わった段階でサウンドキャッシュをクリアする。
		Singleton<SoundManager>.I.ClearAudioCache();
		Singleton<EffectManager>.I.ClearEffectCache();

		//最後にエフェクトと汎用アセットをクリンナップする。
		Singleton<ResourceManager>.I.CheckRemoveAllAsset(false);

		//前のシーンに使っていた範囲エフェクトは不要
		Singleton<EffectManager>.I.CleanUpQuestEffects();

		Util.UnloadAtlasMaterial("Inn Atlas");

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Util.GCCollect();

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// Title, Fatal and GoToInGame skip the refresh. For other scenes, a failed version request
		// just skips the language and version updates, and the scene change continues.
		switch (m_CurrentScene)
		{
			case Scene.GoToInGame:
			case Scene.Fatal:
			case Scene.Title:
				break;
			default:
				bool isSuccess = false;
				bool isExec = true;
				Singleton<NetworkManager>.I.Request<AssetBundleVersionModel>(AssetBundleVersionModel.URL, (ret) =>
				{
					isSuccess = (ret.Error == App.Network.Error.None);
					isExec = false;
				});

				while (isExec)
				{
					yield return new WaitForEndOfFrame();
				}

				if (isSuccess)
				{
					isExec = true;
					// The language list update and the bundle version update are nested so that
					// they run one after the other, and isExec is cleared only after both finish.
					Singleton<GlobalDataManager>.I.UpdateAssetLanguageListRequest(() =>
					{
						Singleton<GlobalDataManager>.I.UpdateAssetBundleVersionRequest(() =>
						{
							isExec = false;
						});
					});
					while (isExec)
					{
						yield return new WaitForEndOfFrame();
					}
				}

				break;
		}

		switch (m_CurrentScene)
		{
			case Scene.Dream:
			case Scene.Intro:
			case Scene.Area:
			case Scene.Inn:
			case Scene.Town:
				// Field-type scenes wait here until effects report ready, starting the load only
				// if it has not already started.
				if (Singleton<EffectManager>.I.IsReady == false)
				{
					Singleton<EffectManager>.I.LoadRequest();
				}
				while (Singleton<EffectManager>.I.IsReady == false)
				{
					yield return new WaitForEndOfFrame();
				}
				break;
			default:
				break;
		}

		switch (m_CurrentScene)
		{
			case Scene.GoToInGame:
			case Scene.Fatal:
			case Scene.StartupDownload:
			case Scene.Dream:
			case Scene.Intro:
			case Scene.Title:
				break;
			default:
				// The inn background is loaded for every scene not listed above, not just Inn, so
				// it is ready when the inn is shown.
				if (m_GroupInn != null)
				{
					yield return StartCoroutine((m_GroupInn as UI_Inn).LoadAsyncBG());
				}
				break;
		}

		switch (m_CurrentScene)
		{
			case Scene.Inn:
				// The inn is reused, so its close action only closes and deactivates it, leaving
				// it in place for the next visit.
				m_GroupInn.gameObject.SetActive(true);
				m_CurrentGroup = m_GroupInn;
				m_CloseGroup = () =>
				{
					m_CurrentGroup.Close();
					m_CurrentGroup.gameObject.SetActive(false);
					m_CurrentGroup = null;
				};
				break;
			case Scene.GoToInGame:
				{
					// Control passes to the in-game scene; no close action is set and the fade-in
					// below is not reached.
					SceneManager.ChangeScene(SceneManager.Scene.InGame);
					yield break;
				}
			case Scene.Town:
				{
					if (m_TownManager == null)
					{
						GameObject townManagerObject = Instantiate(Resources.Load("Town/TownManager")) as GameObject;
						m_TownManager = townManagerObject.GetComponent<TownManager>();
						m_TownManager.transform.parent = transform;
					}
					else
					{
						// Resume is only called on a manager that an earlier close action
						// suspended.
						m_TownManager.Resume();
					}
					m_CloseGroup = () =>
					{
						m_isCloseWait = true;
						// Suspend's return value replaces the stored TownManager.
						m_TownManager = m_TownManager.Suspend(() =>
						{
							m_isCloseWait = false;
							Singleton<UIManager>.I.RestoreButtonsEnable();
						});
					};
					// Town skips the screen-open and fade-in step below.
					yield break;
				}
			default:
				{
					// Loads a prefab named after the scene, for example Scene.Gacha loads
					// "UI/Prefabs/UI_Gacha". Its close action destroys the instance.
					GameObject ui = Instantiate(Resources.Load("UI/Prefabs/UI_" + m_CurrentScene.ToString())) as GameObject;
					m_CurrentGroup = ui.GetComponent<UIController>();
					m_CurrentGroup.transform.parent = Singleton<UIManager>.I.UIParent.transform;
					m_CurrentGroup.transform.localScale = Vector3.one;
					m_CloseGroup = () =>
					{
						m_CurrentGroup.Close();
						Destroy(m_CurrentGroup.gameObject);
						m_CurrentGroup = null;
					};
				}
				break;
		}

		if (m_CurrentGroup != null)
		{
			if (m_OnNewSceneUIOpening != null)
			{
				m_OnNewSceneUIOpening();
			}
			// A successful open fades the screen in; a failed open requests the Fatal scene.
			m_CurrentGroup.Open((ret) => {
				if (ret == true)
				{
					
					TransitionManager.TransitionInfo transitionInfo = new TransitionManager.TransitionInfo();
					transitionInfo.time = m_FadeTimeSec;
					Singleton<TransitionManager>.I.ColorIn(transitionInfo);

				}
				else
				{
					ChangeScene(Scene.Fatal);
				}
			});
		}
	}

	//! ヘルパー情報更新依頼
	public void RequestUpdateHelperInfos(System.Action<App.Network.Error> onComplete)
	{
		// Starts a coroutine and returns at once; the result arrives through onComplete.
		StartCoroutine(RequestUpdateHelperInfosImpl(onComplete));
	}
	private IEnumerator RequestUpdateHelperInfosImpl(System.Action<App.Network.Error> onComplete)
	{
		int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;

		QuestListSendParam sendParam = new QuestListSendParam();
		sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
		sendParam.aid = areaId;
		bool isHard = false;
		// Hard mode is requested only when the area is cleared and the last chosen difficulty was
		// hard, so an uncleared area always sends hard = 0.
		if (Singleton<GlobalDataManager>.I.m_CurrentArea.AreaStatus == AreaModel.Param.Status.Cleared && Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard)
		{
			isHard = true;
		}
		sendParam.hard = (!isHard) ? 0 : 1;

		QuestListModel ret = null;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<QuestListSendParam, QuestListModel>(QuestListModel.URL, sendParam, (r) =>
		{
			ret = r;
		}));

		App.Network.Error error = ret.Error;
		switch (error)
		{
			case App.Network.Error.None:
				// Listeners hear only successful results, while onComplete receives the error code
				// in every case.
				if (OnHelperInfoUpdated != null)
				{
					OnHelperInfoUpdated(ret.result.friends);
				}
				break;
			default:
				break;
		}

		onComplete(ret.Error);
	}

	/// <summary>
	/// Any error shows a Yes/No dialog. Yes retries through a recursive call, with no limit on
	/// attempts, and No reports false.
	/// </summary>
	private void RequestAssetBundleVersionList(System.Action<bool> onComplete)
	{
		Singleton<NetworkManager>.I.Request<AssetBundleVersionModel>(AssetBundleVersionModel.URL, (ret) =>
		{
			App.Network.Error error = ret.Error;
			switch (error)
			{
				case App.Network.Error.None:
					onComplete(true);
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (result) =>
					{
						if (result == Dialog.Result.Yes)
						{
							RequestAssetBundleVersionList(onComplete);
						}
						else
						{
							onComplete(false);
						}
					});
					break;
			}
		});
	}

	// 起動ダウンロードアセットのバージョンチェック
	public IEnumerator CheckVersionStartupDownloadBundles(Object owner, System.Action<bool> onComplete)
	{
		// The two flags turn callbacks into a frame-polled wait. A failed version list switches to
		// Fatal without calling onComplete.
		bool isSuccess = false;
		bool isExec = true;
		RequestAssetBundleVersionList((ret) =>
		{
			isSuccess = ret;
			isExec = false;
		});

		while (isExec)
		{
			yield return new WaitForEndOfFrame();
		}

		if (!isSuccess)
		{
			ChangeScene(Scene.Fatal);
			yield break;
		}

		isExec = true;
		Singleton<GlobalDataManager>.I.UpdateAssetLanguageListRequest(() =>
		{
			Singleton<GlobalDataManager>.I.UpdateAssetBundleVersionRequest(() =>
			{
				isExec = false;
			});
		});
		while (isExec)
		{
			yield return new WaitForEndOfFrame();
		}

		string listPath = AssetModel.List.BulkDownload.GetStartupAssetPath();
		// The bundle list itself is checked first: if it is not cached, the version-up dialog is
		// shown and false is reported before anything is loaded.
		if (IsChangeVersionAssetBundle(listPath))
		{
			ShowAssetBundleVersionUpDialog();
			onComplete(false);
			yield break;
		}

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(listPath, owner, (asset) =>
		{
			if (asset.Error != Error.None)
			{
				ChangeScene(Scene.Fatal);
				return;
			}

			List<string> bundlePaths = new List<string>();
			// The list holds one bundle path per line and empty lines are skipped. A single
			// uncached bundle is enough to show the dialog and report false; otherwise the result
			// is true.
			string[] assetListDatas = (asset.asset as TextAsset).text.Split(new char[] { '\n' });
			foreach (string data in assetListDatas)
			{
				if (string.IsNullOrEmpty(data))
				{
					continue;
				}
				string path = data;
				bundlePaths.Add(path);
			}

			if (bundlePaths.Count > 0)
			{
				foreach (string path in bundlePaths)
				{
					if (IsChangeVersionAssetBundle(path))
					{
						ShowAssetBundleVersionUpDialog();
						onComplete(false);
						return;
					}
				}
			}
			onComplete(true);

		}, true));
	}

	private void ShowAssetBundleVersionUpDialog()
	{
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		common.OpenDialog(Dialog.Type.Confirm, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DETECTION_STARTUPDOWNLOADDATA_VERSIONUP), (r) =>
		{
			// Every dialog result leads to the startup download scene.
			Singleton<OutGameManager>.I.ChangeScene(Scene.StartupDownload);
		}, false); // 時間停止モード時にダイアログ表示で巻き戻しが発生するので、UI表示は時間停止しない
	}

	private bool IsChangeVersionAssetBundle(string path)
	{
		string requestUrl = NetworkManager.GetRequestURL(path, false);
		int assetVersion = NetworkManager.GetAssetVersion(path);
		// With asset bundles disabled this is always false; otherwise it is true when this URL and
		// version pair is not in the cache.
		return NetworkManager.UseAssetBundle && !NetworkManager.IsVersionCached(requestUrl, assetVersion);
	}
	#endregion

	#region Classes
	/// <summary>
	/// 起動時の状態
	/// </summary>
	public abstract class State_Base : StateBase<OutGameManager>
	{
		/// <summary>
		/// Every out-game state gets the manager as its owner, so states can reach its private
		/// fields.
		/// </summary>
		public State_Base(OutGameManager owner)
			: base(owner)
		{ }
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public class State_Init : State_Base
	{
		public State_Init(OutGameManager owner)
			: base(owner)
		{ }

		/// <summary>
		/// Update below moves to ServerSelect on the first tick after this setup.
		/// </summary>
		public override void OnEnter(IState prevState)
		{
			// 起動時に、広告からのダウンロードならAppBrowserに流す
			Native.CheckReferrerSendToAppBrowser();

			// 画面操作を受け付ける
			Singleton<UIManager>.I.CommonUI.OpenTouchEffect();

			//誰かのヘルパーをしているかもしれないので
			Singleton<NetworkManager>.I.LeaveSession();

			//霧止めとく
			RenderSettings.fog = false;
			Singleton<UIManager>.I.CommonUI.SetNextNoImageHint();
			Singleton<UIManager>.I.CommonUI.Hint = true;
		}

		public override IState Update()
		{
			return new State_ServerSelect(owner);
		}
	}
	/// <summary>
	/// サーバー選択
	/// </summary>
	public class State_ServerSelect : State_Base
	{
		public State_ServerSelect(OutGameManager owner)
			: base(owner)
		{ }

		public override void OnEnter(IState prevState)
		{
			// Switches to State_Exec from inside OnEnter, so this state never gets an Update tick.
			owner.m_StateContext.SetState(new State_Exec(owner));
		}
	}
	/// <summary>
	/// 実行中
	/// </summary>
	public class State_Exec : State_Base
	{
		public State_Exec(OutGameManager owner)
			: base(owner)
		{ }

		public override void OnEnter(IState prevState)
		{
			// 画面遷移途中で初期化処理が行われるので
			Singleton<ResourceManager>.I.LoadAsyncRequest(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, 10100000), owner, (AssetModel a) => { }, true);

			// The null checks stop the menu and inn from being created twice if this state is
			// entered again.
			if (owner.Menu == null)
			{
				GameObject HUDMenu = Instantiate(Resources.Load("UI/Prefabs/UI_Menu")) as GameObject;
				HUDMenu.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
				HUDMenu.transform.localScale = Vector3.one;
				owner.Menu = HUDMenu.GetComponent<UI_Menu>();
			}

			if (owner.m_GroupInn == null)
			{
				GameObject inn = Instantiate(Resources.Load("UI/Prefabs/UI_Inn")) as GameObject;
				inn.transform.parent = Singleton<UIManager>.I.UIParent.transform;
				inn.transform.localScale = Vector3.one;
				owner.m_GroupInn = inn.GetComponent<UIController>();
				// The inn starts inactive; ChangeScene_Impl activates it only for the Inn scene.
				owner.m_GroupInn.gameObject.SetActive(false);
			}

			owner.ChangeScene(m_DefaultScene);
		}
	}
	#endregion
}
