/*
 * Runs the area screen. Open saves data, sets light and outline, then starts a coroutine that
 * fetches the world, area, quest list and crusade data in a fixed callback chain. Each link reads
 * the world or area picked by the one before. The coroutine then waits for the daily bonus and
 * elite rewards, loads the map's assets and the leader, builds the locations and picks the first
 * place to show. The world, area, quest and event list requests share one failure path: a Yes/No
 * dialog that either retries the same request or leaves for the fatal scene. RequestQuestGenerate
 * hands off to the in-game scene, and OnDestroy tears down what the screen created or subscribed
 * to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Area : UIController
{
    private const int roomDigitNum = 5;

    private const int m_ChapterTitleAreaMin = 2;

    /// <summary>
    /// Index into m_AreaLocations of the location the leader stands at. Open_Impl clamps it to at
    /// least 0 when the saved location is not found.
    /// </summary>
    private int m_CurrentLocationNo;

    private string m_CurrentQuestCode;

    /// <summary>
    /// Map icons in creation order. When the area is an event area, Open_Impl appends the event
    /// icon last with a null m_Location, so lookups by location id must skip null entries, as the
    /// FindIndex in Open_Impl does.
    /// </summary>
    private List<UI_AreaLocation> m_AreaLocations = new List<UI_AreaLocation>();

    private List<UI_AreaGachaLocation> m_GachaLocations = new List<UI_AreaGachaLocation>();

    /// <summary>
    /// Replaced by the LoadAsync callback in Open_Impl. Its results are indexed by the same path
    /// strings that were requested, so a path must be built the same way to be found.
    /// </summary>
    private AssetsModel m_Resources = new AssetsModel();

    private List<string> m_AreaTalkEvents = new List<string>();

    private UI_SimpleTalk m_SimpleTalk;

    private UI_Finger m_FingerObjMap;

    private UI_Finger m_FingerObjLocation;

    private UI_Finger m_FingerObjFriend;

    private UI_Finger m_FingerObjDeck;

    private GameObject m_Sunlight;

    private UI_UnitEditList m_UnitEditList;

    private GameObject m_AreaBGCamera;

    /// <summary>
    /// Null means "not yet received". Open_Impl clears it and polls until the RequestDailyBonus
    /// callback sets it.
    /// </summary>
    private DailyBonusModel.Param m_DailyBonus;

    private EliteRankingRewardModel.Param m_EliteRankingRewards;

    private UI_DailyBonus m_DailyBonusUI;

    private UI_InputUserName m_InputUserName;

    private UI_LoginStamp m_LoginStampUI;

    private UI_DropWeapon m_DropWeapon;

    [SerializeField]
    private UI_AreaDifficultButton difficultButton;

    /// <summary>
    /// Panels redrawn by ForceRefresh. OnDestroy only clears this list and does not destroy the
    /// panels.
    /// </summary>
    [SerializeField]
    private List<UIPanel> m_UIPanels;

    private bool m_isClearActing;

    private bool m_isOpenMapCoop;

    private int m_NewsId;

    private UI_AdvancedRecommend m_AdcancedRecommend;

    private string m_RecommendUpdateVersionName = string.Empty;

    private GameObject m_ResultObject;

    private DateTime m_LastRequestedAt;

    private float m_ElapsedTimeFromPreviousRequest;

    private bool m_isBackToMapFromCoopRoom;

    private bool isOpenCrusade;

    private bool isOpenCrusadeParty;

    private GameObject m_CrusadeReward;

    private GameObject backgourndPrefab;

    private UI_UnitCrusadeList m_EditCrusadeUnit;

    private GameObject weaponEditObject;

    private UI_WeaponEditList m_CrusadeWeaponEditList;

    /// <summary>
    /// Read by OnDestroy, which closes the coop view only when the screen is left while in
    /// Place.Coop.
    /// </summary>
    private Place m_CurrentPlace;

    private string m_LocationPrefabPath;

    public float m_CameraDelay = 0.5f;

    public float m_CameraTime = 1.5f;

    public float m_IconDelay = 1.5f;

    public float m_IconTime = 0.5f;

    public Vector3 m_Ofs = Vector3.down * 30f;

    private bool m_doesNeedMapInAnimation = true;

    private bool m_hasCompletedZoom = true;

    public float m_TestCharaWalkSpeed = 225f;

    public ChapterTitleInfo m_ChapterTitleInfo = new ChapterTitleInfo();

    [SerializeField]
    private GameObject m_OverAll;

    [SerializeField]
    private GameObject m_PlaceMap;

    [SerializeField]
    private GameObject m_PlaceEventSelect;

    [SerializeField]
    private GameObject m_PlaceLocation;

    [SerializeField]
    private GameObject m_PlaceFriend;

    [SerializeField]
    private GameObject m_PlaceDeck;

    [SerializeField]
    private GameObject m_PlaceCoop;

    [SerializeField]
    private GameObject m_PlaceSearchNum;

    [SerializeField]
    private GameObject m_PlaceCrusade;

    [SerializeField]
    private GameObject m_CommonBG;

    public MapInfo m_MapInfo = new MapInfo();

    public EventSelectInfo m_EventSelectInfo = new EventSelectInfo();

    public LocationInfo m_LocationInfo = new LocationInfo();

    public DetailInfo m_DetailInfo = new DetailInfo();

    public HelperViewInfo m_FriendInfo = new HelperViewInfo();

    public DeckInfo m_DeckInfo = new DeckInfo();

    public CoopInfo m_CoopInfo = new CoopInfo();

    public SearchNumInfo m_SearchNumInfo = new SearchNumInfo();

    public CrusadeInfo m_CrusadeInfo = new CrusadeInfo();

    /// <summary>
    /// Sets each view's default position and chains the location info to the helper info and the
    /// helper info to the deck info. It does this before Open runs, so the views are in place
    /// before any data arrives.
    /// </summary>
    private void Awake()
    {
        m_EventSelectInfo.SetupDefaultPos();
        m_LocationInfo.SetupDefaultPos();
        m_LocationInfo.nextHelperViewInfo = m_FriendInfo;
        m_FriendInfo.SetupDefaultPos();
        m_FriendInfo.nextDeckInfo = m_DeckInfo;
        // Subscribed here and removed in OnDestroy. The pair must stay matched, or the deck's
        // centering control keeps a delegate into a destroyed screen.
        m_DeckInfo.m_UICenterOfChild.onStart += OnCenterOfChild;
        m_DeckInfo.SetupDefaultPos();
        m_CoopInfo.SetupDefaultPos();
        iTween.ClearInvalidTweeens();
        Util.GCCollect();
        // The coop party label and the coop and crusade map buttons start hidden, whatever the
        // prefab's saved state. The global crusade flag starts false on every entry to the screen.
        m_CoopInfo.partyNumberLabel.parent.gameObject.SetActive(false);
        m_MapInfo.m_ButtonCoop.gameObject.SetActive(false);
        m_MapInfo.m_ButtonCrusade.gameObject.SetActive(false);
        Singleton<GlobalDataManager>.I.isCrusade = false;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Undoes what Awake and Open_Impl set up: stops tweens and coroutines, destroys spawned
    /// objects, drops event subscriptions, releases this screen's assets and unloads the area
    /// atlas.
    /// </summary>
    private void OnDestroy()
    {
        m_MapInfo.ResetTexture();
        iTween.Stop();
        // Each singleton is checked with IsValid before use, because this can run while the
        // managers themselves are being torn down.
        if (Singleton<UIManager>.IsValid() && Singleton<UIManager>.I != null)
        {
            Singleton<UIManager>.I.CommonUI.downloadingInfoStopFlagSetTrue();
        }
        if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.Menu.AreaTalkReadReward != null)
        {
            Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.ResetDelegateFunc();
            Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.Close(false);
        }
        // Coroutines are stopped before the quest list items and other objects below are
        // destroyed.
        StopAllCoroutines();
        foreach (UI_QuestListItem mQuestListItem in m_LocationInfo.m_QuestListItems)
        {
            Destroy(mQuestListItem.gameObject);
        }
        m_LocationInfo.m_QuestListItems.Clear();
        if (difficultButton != null)
        {
            difficultButton.CleanUp();
        }
        if (m_UIPanels != null)
        {
            m_UIPanels.Clear();
        }
        if (m_Sunlight != null)
        {
            UnityEngine.Object.Destroy(m_Sunlight);
            m_Sunlight = null;
        }
        if (Singleton<CameraManager>.IsValid())
        {
            Singleton<CameraManager>.I.root3D = null;
        }
        // Gesture.onPinchE is static, so without this removal it would keep calling OnPinch on
        // this destroyed screen.
        Gesture.onPinchE -= OnPinch;
        m_DeckInfo.m_UICenterOfChild.onStart -= OnCenterOfChild;
        CleanUpLocationPrefab();
        DestroySimpleTalk();
        if (m_FingerObjMap != null)
        {
            UnityEngine.Object.Destroy(m_FingerObjMap.gameObject);
            m_FingerObjMap = null;
        }
        if (m_FingerObjLocation != null)
        {
            UnityEngine.Object.Destroy(m_FingerObjLocation.gameObject);
            m_FingerObjLocation = null;
        }
        if (m_FingerObjFriend != null)
        {
            UnityEngine.Object.Destroy(m_FingerObjFriend.gameObject);
            m_FingerObjFriend = null;
        }
        if (m_FingerObjDeck != null)
        {
            UnityEngine.Object.Destroy(m_FingerObjDeck.gameObject);
            m_FingerObjDeck = null;
        }
        if (null != m_DailyBonusUI)
        {
            UnityEngine.Object.Destroy(m_DailyBonusUI.gameObject);
            m_DailyBonusUI = null;
        }
        if (null != m_LoginStampUI)
        {
            UnityEngine.Object.Destroy(m_LoginStampUI.gameObject);
            m_LoginStampUI = null;
        }
        // Releases the assets loaded with this screen as owner in Open_Impl's LoadAsync call, then
        // calls CheckRemoveAllAsset.
        if (Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.Unload(this);
            Singleton<ResourceManager>.I.CheckRemoveAllAsset(false);
        }
        if (m_AdcancedRecommend != null)
        {
            UnityEngine.Object.Destroy(m_AdcancedRecommend.gameObject);
            m_AdcancedRecommend = null;
        }
        if (m_UnitEditList != null)
        {
            UnityEngine.Object.Destroy(m_UnitEditList.gameObject);
        }
        if (m_AreaBGCamera != null)
        {
            UnityEngine.Object.Destroy(m_AreaBGCamera);
        }
        if (m_CurrentPlace == Place.Coop)
        {
            m_CoopInfo.Close();
        }
        Util.UnloadAtlasMaterial("Area Atlas");
        Util.GCCollect();
        // These static delegates are cleared so they no longer point into this screen after it is
        // gone.
        UI_GuildSkillTree.OnGuildSkillTreeShowing = null;
        UI_GuildSkillTree.OnGuildSkillTreeClosing = null;
    }

    /// <summary>
    /// Redraws every panel that is active in the hierarchy right away by calling Update, SetDirty
    /// and Refresh in that order. Inactive panels are skipped, and a null list does nothing.
    /// </summary>
    public void ForceRefresh()
    {
        if (m_UIPanels == null)
        {
            return;
        }
        m_UIPanels.ForEach(delegate (UIPanel p)
        {
            if (p.gameObject.activeInHierarchy)
            {
                p.Update();
                p.SetDirty();
                p.Refresh();
            }
        });
    }

    /// <summary>
    /// Returns at once. The loading runs in Open_Impl, and the caller learns it has finished only
    /// through onComplete.
    /// </summary>
    public override void Open(Action<bool> onComplete)
    {
        Singleton<GlobalDataManager>.I.SaveApplicationData();
        // The vector (-0.15, -1, -0.25) points mostly downward with a slight slant. Its w of 0
        // marks a direction rather than a position.
        Singleton<GraphicsManager>.I.lightDirection = new Vector4(-0.15f, -1f, -0.25f, 0f);
        Singleton<CameraManager>.I.outlineMinDistanceSize = 0.003f;
        StartCoroutine(Open_Impl(onComplete));
    }

    /// <summary>
    /// The world, the area and its quest list, the crusade event, the daily bonus and the elite
    /// rewards are fetched; then the map's assets, the locations and the leader standing at the last
    /// location. Back from a quest the screen returns where the quest was chosen: the crusade, the
    /// event list, or the location unless a map talk is pending (DoesNeedBackToMap); otherwise the
    /// map opens. onComplete gets true once the first place is set.
    /// </summary>
    private IEnumerator Open_Impl(Action<bool> onComplete)
    {
        // The world and area chosen on the world map (or played last) are the ones picked again
        // from the fresh lists.
        GlobalDataManager data = Singleton<GlobalDataManager>.I;
        if (data.m_CurrentWorld != null && data.m_CurrentArea != null)
        {
            data.m_CommonSaveData.lastWorldId = data.m_CurrentWorld.worldId;
            data.m_CommonSaveData.lastAreaId = data.m_CurrentArea.areaId;
        }
        bool isDone = false;
        // The nesting fixes the order. RequestAreaList reads m_CurrentWorld set by
        // RequestWorldList, and RequestQuestList reads m_CurrentArea set by RequestAreaList.
        RequestWorldList(() => RequestAreaList(() => RequestQuestList(() => RequestCrusade(() => isDone = true))));
        // The coroutine stays in this loop for as long as a request keeps failing and the player
        // keeps choosing Yes to retry.
        while (!isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        // A failed request retries through its dialog and sets the bonus later.
        m_DailyBonus = null;
        StartCoroutine(RequestDailyBonus(bonus => m_DailyBonus = bonus));
        while (m_DailyBonus == null)
        {
            yield return new WaitForEndOfFrame();
        }
        isDone = false;
        // The coroutine waits for the elite rewards the same way before any of the screen is
        // built.
        GetEliteRewards(() => isDone = true);
        while (!isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        // The bonus screens wait hidden until the map chain shows them.
        if (m_DailyBonus.loginBonus != null)
        {
            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_DailyBonus")) as GameObject;
            obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.SetActive(false);
            m_DailyBonusUI = obj.GetComponent<UI_DailyBonus>();
        }
        if (m_DailyBonus.loginStamp != null)
        {
            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_LoginStamp")) as GameObject;
            obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.SetActive(false);
            m_LoginStampUI = obj.GetComponent<UI_LoginStamp>();
        }

        // Read after the chain, so these are the quests and helpers of the area chosen by
        // RequestAreaList.
        AreaModel.Param area = Singleton<GlobalDataManager>.I.m_CurrentArea;
        m_LocationInfo.m_Quests = area.questList.quests;
        m_FriendInfo.m_HelperInfos = area.questList.friends;

        // The map pictures, the location icons, the epic monsters with their weapons and the map
        // gachas, kept in m_Resources for the screen's life.
        List<string> paths = new List<string>();
        paths.Add(AreaModel.GetImageBGPath(area.areaId));
        paths.Add(AreaModel.GetImageMapPath(area.areaId));
        paths.Add(AreaModel.GetImageHolizonPath(area.areaId));
        foreach (LocationModel.Param location in area.questList.locations)
        {
            if (!string.IsNullOrEmpty(location.iconName))
            {
                paths.Add(AreaModel.GetImageIconPath(area.areaId, location.iconName));
            }
            if (location.IsEpic())
            {
                paths.Add(AssetModel.Monster.GetAssetPath(location.epic.monsterId));
                paths.Add(AssetModel.Monster.GetMotionAssetPath(location.epic.monsterId, location.epic.motionName));
                paths.Add(AssetModel.EpicMonster.GetMapEffectAssetPath(location.epic.epicId));
                paths.Add(AssetModel.EpicMonster.GetWeaponAssetPath(location.epic.weapon.weaponId));
            }
        }
        foreach (LocationGachaModel.Param gacha in area.questList.mapGachas)
        {
            paths.Add(gacha.getPrefabString());
            paths.Add(gacha.getEffectPrefabString());
        }
        // Waits until every path in the list has loaded. The texture lookups below index results
        // by the same path strings.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, assets => m_Resources = assets));
        m_MapInfo.m_BG.mainTexture = m_Resources.results[AreaModel.GetImageBGPath(area.areaId)].asset as Texture;
        m_MapInfo.m_Map.mainTexture = m_Resources.results[AreaModel.GetImageMapPath(area.areaId)].asset as Texture;
        m_MapInfo.m_Holizon.mainTexture = m_Resources.results[AreaModel.GetImageHolizonPath(area.areaId)].asset as Texture;

        // The drop-weapon view is created once, under the location view's locator, and kept hidden
        // until it is needed.
        GameObject dropWeapon = Instantiate(Resources.Load("UI/Prefabs/UI_DropWeapon")) as GameObject;
        dropWeapon.transform.parent = m_LocationInfo.m_DropWeaponLocator;
        dropWeapon.transform.localScale = Vector3.one;
        dropWeapon.transform.localPosition = Vector3.zero;
        dropWeapon.SetActive(false);
        m_DropWeapon = dropWeapon.GetComponent<UI_DropWeapon>();

        // The leader walks the map's paths (WalkCharacter).
        yield return StartCoroutine(Singleton<CharacterManager>.I.LoadLeaderUnitArea());
        UnitModel.Param leader = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit;
        // The leader takes the layer of m_CharacterAdjust and is then parented to it at the local
        // origin.
        m_MapInfo.m_Character = Singleton<CharacterManager>.I.PopAreaCharacter(leader, Vector3.zero, Quaternion.identity, m_MapInfo.m_CharacterAdjust.layer);
        m_MapInfo.m_Character.transform.parent = m_MapInfo.m_CharacterAdjust.transform;
        m_MapInfo.m_Character.transform.localPosition = Vector3.zero;
        // Quaternion products apply right to left: first a 180 degree turn about the vertical
        // axis, then a tilt of m_CharaSlant degrees about the x axis.
        m_MapInfo.m_Character.TargetRotate = Quaternion.AngleAxis(m_MapInfo.m_CharaSlant, Vector3.right) * Quaternion.AngleAxis(180f, Vector3.down);

        AreaLocationEventUpdate();
        // The event icon's index is m_AreaLocations.Count taken before the Add, so it matches its
        // own position at the end of the list.
        if (area.IsEvent)
        {
            // The event icon has no location; a tap opens the event list.
            m_AreaLocations.Add(CreateAreaLocation(area.eventIconPos, m_AreaLocations.Count, null, QuestModel.Param.Status.Undisplayed, false, false, null, true));
        }
        // Example: a saved id found at index 3 gives lastLocationNo 3. An id that no location has
        // gives -1; that becomes 0 for the walk and camera, but still rules out the return to
        // Place.Location below.
        int lastLocationId = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId;
        int lastLocationNo = m_AreaLocations.FindIndex(l => l.m_Location != null && l.m_Location.locationId == lastLocationId);
        m_CurrentLocationNo = Mathf.Max(0, lastLocationNo);
        // Skipped when the list is empty, because index 0 would not exist.
        if (m_AreaLocations.Count > 0)
        {
            m_AreaLocations[m_CurrentLocationNo].PlayAnimation();
            WalkCharacter(-1, m_CurrentLocationNo);
            MoveCameraToCurrentLocation(null);
        }
        SetupMapInAnimationFirst();

        // True when the scene before this one was the in-game scene, meaning the player is coming
        // back from a quest.
        bool isBackFromQuest = Singleton<SceneManager>.I.IsTargetOldScene(SceneManager.Scene.InGame);
        GlobalDataManager.CommonSaveData save = Singleton<GlobalDataManager>.I.m_CommonSaveData;
        // The branches are checked in order, so crusade mode with a valid event id wins over the
        // event list, which in turn wins over the location.
        if (save.isCrusadeMode && Singleton<GlobalDataManager>.I.crusadeEventId > 0)
        {
            isOpenCrusade = true;
            RequestCrusadeEvent(() => ChangePlace(Place.Crusade));
        }
        else if (save.isLastQuestEvent)
        {
            // Read once: the event list opens after an event quest (or from a news link).
            save.isLastQuestEvent = false;
            RequestEventQuestList();
        }
        else if (isBackFromQuest && lastLocationNo >= 0 && !DoesNeedBackToMap())
        {
            // Restores the location the quest was chosen from and clears event mode, since this
            // branch shows a normal location.
            Singleton<GlobalDataManager>.I.m_CurrentLocation = m_AreaLocations[lastLocationNo].m_Location;
            save.isEventMode = false;
            ChangePlace(Place.Location);
        }
        else
        {
            // Reached on a fresh entry, when the saved location is missing, or when
            // DoesNeedBackToMap asks for the map.
            ChangePlace(Place.Map);
        }
        // This call does not wait for the event-list or crusade requests started above. Those
        // change the place from their own callbacks, which may run later.
        if (onComplete != null)
        {
            onComplete(true);
        }
    }

    /// <summary>
    /// Gathers the quests in m_LocationInfo.m_Quests whose locationId matches and returns true only
    /// if every one IsComplete. A location with no quests in the list counts as completed, since
    /// nothing clears the flag.
    /// </summary>
    private bool IsLocationCompleted(int locationId)
    {
        IEnumerable<QuestModel.Param> source = from q in m_LocationInfo.m_Quests
            where q.locationId == locationId
            select q;
        List<QuestModel.Param> list = source.ToList();
        bool allCleared = true;
        list.ForEach(delegate (QuestModel.Param q)
        {
            if (!q.IsComplete)
            {
                allCleared = false;
            }
        });
        return allCleared;
    }

    /// <summary>
    /// Picks the world whose id equals the saved lastWorldId. onComplete runs only on success,
    /// either directly or after a retry chosen in the dialog.
    /// </summary>
    private void RequestWorldList(Action onComplete)
    {
        Singleton<NetworkManager>.I.Request<WorldListModel>(WorldListModel.URL, delegate (WorldListModel ret)
        {
            App.Network.Error error = ret.Error;
            if (error == App.Network.Error.None)
            {
                List<WorldModel.Param> worlds = ret.result.worlds;
                IEnumerable<WorldModel.Param> source = worlds.Where((WorldModel.Param w) => w.id == Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId);
                // Example: a saved id of 7 with worlds 3 and 7 selects world 7. A saved id that no
                // world has falls back to the first world in the list.
                WorldModel.Param param = ((source.Count() <= 0) ? worlds[0] : source.FirstOrDefault());
                Singleton<GlobalDataManager>.I.m_CurrentWorld = param;
                // Written back so the next open starts from the world actually chosen.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId = param.id;
                onComplete();
            }
            else
            {
                // Yes retries with the same onComplete, so the waiting chain resumes where it
                // stopped. No leaves for the fatal scene, and onComplete is then never called.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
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
        }, string.Empty);
    }

    /// <summary>
    /// Sends m_CurrentWorld.worldId, so RequestWorldList must have succeeded first. Like the world
    /// list, it falls back to the first area when the saved area id is not in the list.
    /// </summary>
    private void RequestAreaList(Action onComplete)
    {
        AreaListSendParam areaListSendParam = new AreaListSendParam();
        areaListSendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
        Singleton<NetworkManager>.I.Request<AreaListSendParam, WorldModel>(WorldModel.URL, areaListSendParam, delegate (WorldModel ret)
        {
            App.Network.Error error = ret.Error;
            if (error == App.Network.Error.None)
            {
                List<AreaModel.Param> areas = ret.result.areas;
                // The fetched areas replace the current world's area list before one of them is
                // chosen as m_CurrentArea.
                Singleton<GlobalDataManager>.I.m_CurrentWorld.areas = areas;
                IEnumerable<AreaModel.Param> source = areas.Where((AreaModel.Param a) => a.areaId == Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId);
                AreaModel.Param param = ((source.Count() <= 0) ? areas[0] : source.FirstOrDefault());
                Singleton<GlobalDataManager>.I.m_CurrentArea = param;
                Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = param.areaId;
                onComplete();
            }
            else
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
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
        }, string.Empty);
    }

    /// <summary>
    /// The current area's quests, locations, map gachas and helpers (hard ones when the area is
    /// cleared and hard was played last) go into m_CurrentArea.questList.
    /// </summary>
    private void RequestQuestList(Action onComplete)
    {
        QuestListSendParam sendParam = new QuestListSendParam();
        sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
        sendParam.aid = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
        // Example: a cleared area with hard played last sends 1. An area that is not cleared sends
        // 0 even if hard was played last.
        sendParam.hard = (Singleton<GlobalDataManager>.I.m_CurrentArea.AreaStatus == AreaModel.Param.Status.Cleared && Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard) ? 1 : 0;
        Singleton<NetworkManager>.I.Request<QuestListSendParam, QuestListModel>(QuestListModel.URL, sendParam, delegate (QuestListModel ret)
        {
            if (ret.Error == App.Network.Error.None)
            {
                Singleton<GlobalDataManager>.I.m_CurrentArea.questList = ret.result;
                onComplete();
            }
            else
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        RequestQuestList(onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
        }, string.Empty);
    }

    /// <summary>
    /// FrontalCollider is set for the whole request. It is cleared on success or when the player
    /// gives up; a retry leaves it set for the next attempt.
    /// </summary>
    private void RequestEventQuestList()
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<QuestEventListModel>(QuestEventListModel.URL, delegate (QuestEventListModel ret)
        {
            App.Network.Error error = ret.Error;
            if (error == App.Network.Error.None)
            {
                Singleton<GlobalDataManager>.I.m_CurrentEvent = ret.result;
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                // Event mode is switched on here. RequestQuestGenerate copies it into
                // isLastQuestEvent, which is what makes Open_Impl reopen the event list after the
                // quest.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode = true;
                ChangePlace(Place.EventSelect);
            }
            else
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        RequestEventQuestList();
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
        }, string.Empty);
    }

    /// <summary>
    /// Runs the startup bundle check as a coroutine on this screen and passes its result to
    /// onComplete unchanged.
    /// </summary>
    private void RequestCheckStartupData(Action<bool> onComplete)
    {
        StartCoroutine(Singleton<OutGameManager>.I.CheckVersionStartupDownloadBundles(this, delegate (bool r)
        {
            onComplete(r);
        }));
    }

    /// <summary>
    /// Checks the startup bundles first, then asks the server to generate the quest. On success it
    /// stores the result and switches to the in-game scene. FrontalCollider is set at the start and
    /// cleared on success or on the paths that stay on this screen.
    /// </summary>
    private void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        RequestCheckStartupData(delegate (bool isValid)
        {
            if (isValid)
            {
                string msg = string.Empty;
                Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres, sendParam, delegate (QuestGenerateModel ret)
                {
                    App.Network.Error error = ret.Error;
                    // Each of the four listed errors shows its own dialog and returns from the
                    // callback, so the generic retry below never runs for them.
                    switch (error)
                    {
                        case App.Network.Error.ERR_QUEST_NOT_OPEN:
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate (Dialog.Result sel)
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                            });
                            return;
                        // Cost and weapon overruns both end in the Inn scene after an OK dialog,
                        // with no way to stay on this screen.
                        case App.Network.Error.ERR_QUEST_COST_OVER:
                            msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, delegate (Dialog.Result sel)
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
                            }, false);
                            return;
                        case App.Network.Error.ERR_QUEST_WEAPON_OVER:
                            msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_WEAPON_OVER);
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, delegate (Dialog.Result sel)
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
                            }, false);
                            return;
                        case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
                            msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE);
                            // This is the only error where the player can stay: Yes goes to the
                            // Inn, No clears FrontalCollider and leaves the screen as it was.
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, delegate (Dialog.Result sel)
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                }
                            }, false);
                            return;
                    }
                    if (error == App.Network.Error.None)
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        SetOverAll(on: true);
                        // The deck number, the generated quest and the event flag are saved before
                        // the scene change, so the in-game scene and the next Open_Impl can read
                        // them.
                        Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo = m_DeckInfo.m_CurrentDeckNo;
                        Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
                        Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode;
                        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionstart, false);
                        Singleton<SoundManager>.I.StopBGM(0f);
                        // CoopManager is cleared before going in-game.
                        Singleton<CoopManager>.I.Clear();
                        Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                RequestQuestGenerate(sendParam);
                            }
                            else
                            {
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                }, string.Empty);
            }
        });
    }

    /// <summary>
    /// Switches the info type shown by every helper list item. It does nothing when the helper info
    /// or its item list is null.
    /// </summary>
    private void ChangeHelperInfo()
    {
        if (m_FriendInfo == null)
        {
            return;
        }
        List<UI_FriendListItem> mFriendListItems = m_FriendInfo.m_FriendListItems;
        if (mFriendListItems == null)
        {
            return;
        }
        foreach (UI_FriendListItem item in mFriendListItems)
        {
            item.ChangeInfoType();
        }
    }
}
