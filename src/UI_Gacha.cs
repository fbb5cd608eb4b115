/*
 * Runs the summon screen for characters and weapons: it loads two background prefabs, asks the
 * server for the current gacha lists, builds a scroll list of banners and crystal buttons,
 * executes pulls, plays the cut-scene coroutines and then opens a result window. Open leads to
 * LoadResources, which either starts a map auto-pull or fetches a list and opens its page. A pull
 * runs RequestCharaGacha or RequestWeaponGacha, then a RequestExe helper, an effect coroutine and
 * a result coroutine whose callback loops back to another pull or to the list. Shared state
 * includes m_state, the last server results, spawned effect objects with the asset paths to
 * unload, and skip flags that OnButton sets and the coroutines poll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using App;
using App.Network;


/// <summary>
/// Screen controller derived from UIController. Open is its entry point and OnDestroy its teardown;
/// every page, request and coroutine below is a member of this one component and shares the fields
/// declared next.
/// </summary>
public class UI_Gacha : UIController
{
    /// <summary>
    /// Inspector-serializable bundle of a root object and one label per stat (hp, sp, atk, def,
    /// hit, agi, cost); the Serializable attribute lets Unity show and save its fields when a
    /// component declares a field of this type.
    /// </summary>
    [Serializable]
    public class CharacterInfo
    {
        public GameObject obj;
        public UILabel name;
        public UILabel hp;
        public UILabel sp;
        public UILabel atk;
        public UILabel def;
        public UILabel hit;
        public UILabel agi;
        public UILabel cost;
    }

    /// <summary>
    /// Which effect flow last started. None means the list page is showing, and only then do the
    /// character effect coroutines play the background "zoom" before fading. OnButton reads it to
    /// route taps on the acting page and the result Back button, where None matches no case and
    /// does nothing.
    /// </summary>
    public enum State
    {
        None = 0,
        CharacterGacha,
        WeaponGacha,
    }

    /// <summary>
    /// Character gacha chosen by the last RequestCharaGacha call. It is set before the server
    /// request so the effect choice (num 1 or 11) and the result window's pull-again both read it.
    /// Map auto-pulls never set it.
    /// </summary>
    public GachaMaster CurrentGachaMaster { private set; get; }
    /// <summary>
    /// Background prefab paths, loaded together in Open and also used as keys into the load result
    /// when the backgrounds are instantiated.
    /// </summary>
    const string m_pathGachaBG = "OutGame/CharacterGacha/Prefabs/CharaGacha_BG.prefab";
    const string m_pathGachaWeaponBG = "OutGame/WeaponGacha/Prefabs/bukigachaBG.prefab";

    /// <summary>
    /// Scene references: m_PageTop holds the gacha list, m_PageActing is shown while an effect
    /// plays, m_PanelGacha is the scroll panel that parents every list row, and m_LabelNotFound
    /// appears when the list ends up empty.
    /// </summary>
    [SerializeField] private GameObject m_PageTop;
    [SerializeField] private GameObject m_PageActing;
    [SerializeField] private UIPanel m_PanelGacha;
    [SerializeField] private UILabel m_LabelNotFound;
    /// <summary>
    /// Each list page hides the switch button for its own kind and shows the one for the other
    /// kind, so one switch button is visible at a time; tutorial fingers point at these buttons.
    /// </summary>
    [SerializeField] private UIButton m_ButtonGachaChara;
    [SerializeField] private UISprite m_SpriteGachaChara;
    [SerializeField] private UIButton m_ButtonGachaWeapon;
    [SerializeField] private UISprite m_SpriteGachaWeapon;
    [SerializeField] private UIButton m_ButtonCrystal;
    public UITexture eventBanner;
    State m_state = State.None;
    /// <summary>
    /// Position in the weapon result list used by UpdateRarity; reset to 0 before each multi effect
    /// so the n-th rarity callback reads the n-th weapon.
    /// </summary>
    int m_IndexRarityList = 0;

    /// <summary>
    /// Rarity logo instance for the running character effect. The single weapon effect reuses this
    /// field, and every result page destroys whatever it holds.
    /// </summary>
    GameObject m_ObjGachaEffectRarity;
    /// <summary>
    /// Silver and gold court textures loaded with each character effect; rune bodies get gold for
    /// rarity 3 or more and silver below.
    /// </summary>
    UnityEngine.Texture m_TextureGachaRaritySilver;
    UnityEngine.Texture m_TextureGachaRarityGold;
    /// <summary>
    /// Set by a tap on the acting page and polled by the character effect loops to cut a stage
    /// short; the multi effect clears it after each stage so one tap skips only one stage.
    /// </summary>
    bool m_bSkipChara;
    /// <summary>
    /// Set when a single effect's last cut shows a non-new result, so a tap during that cut opens
    /// the result page instead of only setting the skip flag.
    /// </summary>
    bool m_bSkipCharaLast;
    /// <summary>
    /// Set when the single character effect has played to its end. The single effect never opens
    /// its result by itself, so the next tap on the acting page does it.
    /// </summary>
    bool m_bEndCharaGachaEffect;
    bool m_bNewChara;


    /// <summary>
    /// Character background instance and its Animation, which plays "loop" while the list is shown
    /// and "zoom" when a pull starts from the list.
    /// </summary>
    GameObject m_ObjGachaBG;
    Animation m_AnimGachaBG;
    BlurEffect m_BlurGacha;
    #region GACHA
    /// <summary>
    /// Every row currently parented to the scroll panel, banners and terms rows included, in
    /// creation order. Each list page destroys and clears them before rebuilding, and the tutorials
    /// look at index 0 for the first crystal.
    /// </summary>
    List<GameObject> m_ObjectListItems = new List<GameObject>();
    /// <summary>
    /// Last character gacha list from the server, used to build the list page and to choose which
    /// characters and images to preload.
    /// </summary>
    GachaInfoModel.Param m_GachaInfo;

    /// <summary>
    /// Last character pull result, written by RequestExeGacha, RequestTutorialRepullExeGacha and
    /// RequestMapExe and read by the effects and result windows. The single effect treats a
    /// non-empty units list as a new character and otherwise shows the first present item.
    /// </summary>
    GachaExeModel.Param m_GachaResult;
    /// <summary>
    /// Instances of the three character cut prefabs and the rainbow rune model; each effect
    /// destroys earlier ones before spawning, and the result pages and OnDestroy destroy what is
    /// left.
    /// </summary>
    GameObject m_ObjGachaEffectCut01;
    GameObject m_ObjGachaEffectCut02;
    GameObject m_ObjGachaEffectCut03;
    GameObject m_ObjRainbowRune;
    /// <summary>
    /// Loaded banner and button images for each list, keyed by asset path. Rows check ContainsKey
    /// before using an entry, so a missing image leaves that row without a texture.
    /// </summary>
    AssetsModel m_AssetsGachaCharaImg;
    AssetsModel m_AssetsGachaWeaponImg;
    #endregion // GACHA


    #region GACHA_WEAPON
    /// <summary>
    /// Weapon background instance, toggled opposite to the character background by the list pages.
    /// </summary>
    GameObject m_ObjGachaWeaponBG;
    /// <summary>
    /// Last weapon gacha list and last weapon pull result. The result's weapons list drives every
    /// weapon effect, and the last presentCnt entries of it are not added to the stock weapons.
    /// </summary>
    GachaWeaponInfoModel.Param m_GachaWeaponInfo;
    GachaWeaponExeModel.Param m_GachaWeaponResult;
    /// <summary>
    /// Spawned weapon effect prefab. The single effect points m_ObjGachaWeaponEffectRarity at one
    /// of its rarity children, while the multi effect keeps one rarity logo per weapon in
    /// m_ObjGachaWeaponEffectRarities.
    /// </summary>
    GameObject m_ObjGachaWeaponEffect;
    GameObject m_ObjGachaWeaponEffectRarity;
    List<GameObject> m_ObjGachaWeaponEffectRarities;
    /// <summary>
    /// At most one tutorial talk window is tracked at a time; CreateSimpleTalk destroys any
    /// previous one first.
    /// </summary>
    UI_SimpleTalk m_SimpleTalk;
    GameObject m_Finger;
    #endregion // GACHA_WEAPON

    /// <summary>
    /// Crystal row last tapped on the character list; OnDestroy closes and destroys it.
    /// </summary>
    public UI_GachaCharaCrystal uiCharaGacha;
    public GameObject topButtonRoot;

    /// <summary>
    /// Characters popped for the current character effect; released through
    /// CharacterManager.DePopCharacter before a new effect and in the character result pages.
    /// </summary>
    private List<Player> m_Players = new List<Player>();
    /// <summary>
    /// Weapon models spawned by the weapon effects, in the same order as the result's weapons list
    /// so UpdateWeaponModel can index both with one counter.
    /// </summary>
    private List<GameObject> m_Weapons = new List<GameObject>();

    /// <summary>
    /// Asset paths loaded for the current character effect, remembered so the next effect or the
    /// result page can unload exactly those paths.
    /// </summary>
    private List<string> m_PathCharaEffect;
    /// <summary>
    /// Assets of the multi character effect, kept in a field because
    /// OpenGachaMultiEffectPage_CutScene_Desent instantiates a fresh cut03 and rarity logo from it
    /// for every result.
    /// </summary>
    private AssetsModel m_assets;

    /// <summary>
    /// Weapon gacha last chosen through RequestWeaponGacha, set before the request even if the
    /// player then declines. Pull-again uses it, and the tap handler uses its num to tell single
    /// from multi. Map auto-pulls never set it.
    /// </summary>
    private GachaWeaponInfoModel.Param.Info lastWeaponGachaInfo;

    /// <summary>
    /// Asset paths loaded for the current weapon effect; unloaded and cleared when the next weapon
    /// effect starts.
    /// </summary>
    private List<string> m_PathEffect;
    /// <summary>
    /// True while a multi weapon effect may still open its result. OpenGachaWeaponResultMultiPage
    /// clears it, so whichever of the fade-out event, the end of the animation or a tap comes first
    /// opens the result, and only once.
    /// </summary>
    private bool m_bInPlayGachaWeaponMultiEffect;
    /// <summary>
    /// Positions in the logo and weapon model lists for UpdateRarityLogo and UpdateWeaponModel,
    /// reset to 0 before each multi weapon effect.
    /// </summary>
    private int m_IndexLogoList;
    private int m_IndexWeaponModel;

    /// <summary>
    /// Tears down everything the screen spawned or loaded: effect instances, per-weapon logos,
    /// tutorial talk and finger, the tapped crystal, list images, and then every asset loaded under
    /// this component and under CharacterManager, followed by a garbage collection.
    /// </summary>
    void OnDestroy()
    {
        if (m_ObjGachaBG != null)
        {
            Destroy(m_ObjGachaBG);
            m_ObjGachaBG = null;
        }
        if (m_ObjGachaWeaponBG != null)
        {
            Destroy(m_ObjGachaWeaponBG);
            m_ObjGachaWeaponBG = null;
        }
        if (m_ObjGachaEffectCut01 != null)
        {
            Destroy(m_ObjGachaEffectCut01);
            m_ObjGachaEffectCut01 = null;
        }
        if (m_ObjGachaEffectCut02 != null)
        {
            Destroy(m_ObjGachaEffectCut02);
            m_ObjGachaEffectCut02 = null;
        }
        if (m_ObjGachaEffectCut03 != null)
        {
            Destroy(m_ObjGachaEffectCut03);
            m_ObjGachaEffectCut03 = null;
        }
        if (m_ObjGachaEffectRarity != null)
        {
            Destroy(m_ObjGachaEffectRarity);
            m_ObjGachaEffectRarity = null;
        }
        if (m_ObjGachaWeaponEffect != null)
        {
            Destroy(m_ObjGachaWeaponEffect);
            m_ObjGachaWeaponEffect = null;
        }
        // Logo entries may already have been destroyed, so each is checked before Destroy, and the
        // list is cleared and dropped afterwards.
        if (m_ObjGachaWeaponEffectRarities != null)
        {
            foreach (var effect in m_ObjGachaWeaponEffectRarities)
            {
                if (effect != null)
                {
                    Destroy(effect);
                }
            }
            m_ObjGachaWeaponEffectRarities.Clear();
            m_ObjGachaWeaponEffectRarities = null;

        }
        if (m_ObjGachaWeaponEffectRarities != null)
        {
            foreach (var effect in m_ObjGachaWeaponEffectRarities)
            {
                if (effect != null)
                {
                    Destroy(effect);
                }
            }
            m_ObjGachaWeaponEffectRarities.Clear();
            m_ObjGachaWeaponEffectRarities = null;
        }
        if (m_ObjRainbowRune != null)
        {
            Destroy(m_ObjRainbowRune);
            m_ObjRainbowRune = null;
        }

        DestroySimpleTalk();
        DestroyFinger(true);

        if (uiCharaGacha != null)
        {
            uiCharaGacha.Close();
            Destroy(uiCharaGacha.gameObject);
            uiCharaGacha = null;
        }

        // Image models are unloaded path by path first; the two owner-wide Unload calls then
        // release what is still registered to this component and to CharacterManager.
        UnloadAssetsGachaWeaponImg();
        UnloadAssetsGachaCharaImg();
        Singleton<ResourceManager>.I.Unload(this);
        Singleton<ResourceManager>.I.Unload(Singleton<CharacterManager>.I);
        Util.GCCollect();
    }

    /// <summary>
    /// Entry point called by the UI system. It forces the global background tint to white and sets
    /// the light direction for the 3D cuts, then loads both background prefabs; onComplete(true) is
    /// reported once a list page or an effect has been started.
    /// </summary>
    public override void Open(Action<bool> onComplete)
    {
        Shader.SetGlobalColor("_BackGroundMulColor", Color.white);

        List<string> paths = new List<string>();
        paths.Add(m_pathGachaBG);
        paths.Add(m_pathGachaWeaponBG);

        Singleton<GraphicsManager>.I.lightDirection = new Vector4(-0.5f, -0.1f, -1f, 0f);
        LoadResources(paths, onComplete);
    }

    /// <summary>
    /// Loads the given prefabs under this owner, then picks the first page. On a load error a
    /// Yes/No dialog retries the same paths with the same callback, while No moves to the Fatal
    /// scene; onComplete is not called in that branch.
    /// </summary>
    private void LoadResources(List<string> paths, Action<bool> onComplete = null)
    {
        Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (assets) =>
            {
                if (assets.Error != Error.None)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        assets.Error,
                        (Dialog.Result sel) =>
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                LoadResources(paths, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    return;
                }

                // Both backgrounds are instantiated once here and afterwards only toggled by the
                // pages; m_AnimGachaBG is found among the character background's children.
                m_ObjGachaBG = GameObject.Instantiate(assets.results[m_pathGachaBG].asset) as GameObject;
                m_AnimGachaBG = m_ObjGachaBG.GetComponentInChildren<Animation>();
                m_ObjGachaWeaponBG = GameObject.Instantiate(assets.results[m_pathGachaWeaponBG].asset) as GameObject;
                m_BlurGacha = m_ObjGachaBG.GetComponentInChildren<BlurEffect>();

                // Checked in priority order: map weapon auto-pull, map character auto-pull,
                // auto-open weapon list, then the default character list. The two auto-pull flags
                // stay set here and are cleared only when the player leaves the single result
                // page, which then returns to the Area scene.
                if (Singleton<GlobalDataManager>.I.m_Environment.autoPullMapWeaponGacha == true)
                {

                    // A map auto-pull skips the list entirely: the request carries the map gacha
                    // id, the last difficulty flag and the current crystal count, and success goes
                    // straight to the single effect.
                    GachaMapWeaponExeSendParam sendParam = new GachaMapWeaponExeSendParam();
                    sendParam.locationGachaId = Singleton<GlobalDataManager>.I.m_Environment.autoPullMapGachaNum;
                    sendParam.isHard = Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard;
                    sendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

                    RequestMapWeaponExe(sendParam,
                        (bool ret) =>
                        {
                            if (ret)
                            {
                                //武器ガチャ演出再生
                                OpenGachaWeaponEffectPage();
                                if (onComplete != null)
                                {
                                    onComplete(true);
                                }
                            }
                            else
                            {
                                if (onComplete != null)
                                {
                                    onComplete(false);
                                }
                            }
                        });
                }
                else if (Singleton<GlobalDataManager>.I.m_Environment.autoPullMapGacha == true)
                {

                    GachaMapExeSendParam sendParam = new GachaMapExeSendParam();
                    sendParam.locationGachaId = Singleton<GlobalDataManager>.I.m_Environment.autoPullMapGachaNum;
                    sendParam.isHard = Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard;
                    sendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

                    RequestMapExe(sendParam,
                        (bool ret) =>
                        {
                            if (ret)
                            {
                                OpenGachaEffectPage();
                                if (onComplete != null)
                                {
                                    onComplete(true);
                                }
                            }
                            else
                            {
                                if (onComplete != null)
                                {
                                    onComplete(false);
                                }
                            }
                        });
                }
                else if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponGacha == true)
                {
                    // Cleared before the request so the next Open shows the character list again.
                    // This branch and the default one call onComplete without a null check, so
                    // Open must be given a callback.
                    Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponGacha = false;
                    RequestGachaWeaponInfo(() =>
                    {
                        OpenGachaWeaponTopPage();
                        onComplete(true);
                    });
                }
                else
                {
                    RequestGachaInfo(() =>
                    {
                        OpenCharaGachaPage();
                        // The shop and purchase auto-open flags are one-shot: each is cleared
                        // before its window opens, and when both are set only the item shop opens.
                        if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenPurchaseItem == true)
                        {
                            Singleton<GlobalDataManager>.I.m_Environment.autoOpenPurchaseItem = false;
                            OpenItemShop();
                        }
                        else if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenPurchaseCrystal == true)
                        {
                            Singleton<GlobalDataManager>.I.m_Environment.autoOpenPurchaseCrystal = false;
                            OpenPurchaseUI();
                        }
                        onComplete(true);
                    });
                }
            });
    }

    /// <summary>
    /// ガチャ画面のスクロールビューをクリア
    /// </summary>
    void ResetScrollView()
    {
        // Clears the list panel's scroll offset to zero, keeps the content inside its bounds and
        // resets the scroll position so a rebuilt character list starts at its top.
        Util.ClearPanelScroll(m_PanelGacha, Vector3.zero);
        UIScrollView panelScroll = m_PanelGacha.GetComponent<UIScrollView>();
        panelScroll.RestrictWithinBounds(true);
        panelScroll.ResetPosition();
    }

    void ResetScrollViewWeapon()
    {
        // Weapon variant: clears to a fixed (0, 390, 0) offset instead of zero and does not call
        // ResetPosition afterwards.
        Util.ClearPanelScroll(m_PanelGacha, new Vector3(0, 390, 0));
        UIScrollView panelScroll = m_PanelGacha.GetComponent<UIScrollView>();
        panelScroll.RestrictWithinBounds(true);
    }


    /// <summary>
    /// Empty body; both list pages call it right after resetting the scroll view, so anything added
    /// here runs on every list rebuild.
    /// </summary>
    void SetupEventBanner()
    {
    }

    #region Request 

    /// <summary>
    /// Executes a character pull and merges the server result into the global player.
    /// FrontalCollider stays up on success and the effect coroutine that runs next lowers it;
    /// onComplete(true) follows a merge, onComplete(false) follows a crystal shortage.
    /// </summary>
    private void RequestExeGacha(GachaExeSendParam sendParam, Action<bool> onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        Singleton<NetworkManager>.I.Request<GachaExeSendParam, GachaExeModel>(GachaExeModel.URL,
            sendParam,
            (ret) =>
            {
                switch (ret.Error)
                {
                    // ERR_CRYSTAL_USED_ERR is handled exactly like success: the returned result is
                    // applied and onComplete(true) runs.
                    case Error.None:
                    case Error.ERR_CRYSTAL_USED_ERR:
                        m_GachaResult = ret.result;
                        // Crystal and present counts take the server's values rather than being
                        // adjusted locally, so the client always mirrors the server after a pull.
                        Singleton<GlobalDataManager>.I.m_Player.status.crystal = m_GachaResult.crystal;
                        Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_GachaResult.presentNum;
                        // Obtained cards and weapons are appended to the stock lists as they
                        // arrive; nothing here removes duplicates.
                        Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange(m_GachaResult.userCards);
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(m_GachaResult.userWeapons);
                        // Decks are replaced only when the server sent some; with an empty list
                        // the current decks stay, and either way they receive the new units in the
                        // loop below.
                        if (ret.result.decks.Count > 0) {
                            Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                        }
                        // Every deck, not only the active one, gets the newly obtained units
                        // appended.
                        foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks)
                        {
                            deck.units.AddRange(m_GachaResult.units);
                        }
                        // RefreshDecks and RefreshTopMenu run after all merges so the top menu
                        // shows the new crystal count.
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                        onComplete(true);
                        break;
                    // Crystal shortage offers the purchase window. Whether or not anything was
                    // bought, closing it destroys the window, lowers the collider and reports
                    // false, so the caller never starts an effect from this path; No does the same
                    // without the window.
                    case Error.ERR_CRYSTAL_NOT_ENOUGH:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
                            (Dialog.Result s) =>
                            {
                                if (s == Dialog.Result.Yes) {
                                    // The purchase window is parented to the system GUI camera at
                                    // the origin with unit scale, above the gacha screen.
                                    GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                                    obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                                    obj.transform.localScale = Vector3.one;
                                    obj.transform.localPosition = Vector3.zero;
                                    UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
                                    purchase.m_OnClose = (bool bPurchased) => {
                                        Destroy(purchase.gameObject);
                                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                        onComplete(false);
                                    };
                                } else {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    onComplete(false);
                                } 
                            }, false);
                        break;
                    // Any other error offers a retry with the same parameters and callback; No
                    // lowers the collider and moves to the Fatal scene without calling onComplete.
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            ret.Error,
                            (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestExeGacha(sendParam, onComplete);
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                        break;
                }
            });
    }

    /// <summary>
    /// Tutorial re-pull: the same merge as RequestExeGacha, but against TUTORIAL_REPULL_URL with no
    /// send parameters and no crystal-shortage case, so every error goes to the retry dialog.
    /// </summary>
    private void RequestTutorialRepullExeGacha(Action<bool> onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        Singleton<NetworkManager>.I.Request<GachaExeModel>(GachaExeModel.TUTORIAL_REPULL_URL,
            (ret) =>
            {
                switch (ret.Error)
                {
                    case Error.None:
                    case Error.ERR_CRYSTAL_USED_ERR:
                        m_GachaResult = ret.result;
                        Singleton<GlobalDataManager>.I.m_Player.status.crystal = m_GachaResult.crystal;
                        Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_GachaResult.presentNum;
                        Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange(m_GachaResult.userCards);
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(m_GachaResult.userWeapons);
                        if (ret.result.decks.Count > 0) {
                            Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                        }
                        foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks)
                        {
                            deck.units.AddRange(m_GachaResult.units);
                        }
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                        onComplete(true);
                        break;
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            ret.Error,
                            (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestTutorialRepullExeGacha(onComplete);
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                        break;
                }
            });
    }

    /// <summary>
    /// Fetches the weapon gacha list, then preloads the model of every advertised weapon and the
    /// banner and button images, calling onComplete only after both loads. The collider is lowered
    /// as soon as the list arrives, before the loads start.
    /// </summary>
    private void RequestGachaWeaponInfo(Action onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        Singleton<NetworkManager>.I.Request<GachaWeaponInfoModel>(GachaWeaponInfoModel.URL,
            (ret) =>
            {
                switch (ret.Error)
                {
                    case Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        m_GachaWeaponInfo = ret.result;

                        List<string> loadweaponPaths = new List<string>();

                        // Model paths are de-duplicated with Contains, so a weapon advertised by
                        // several gachas is requested once; e.g. two gachas both advertising the
                        // same wId yield a single path.
                        foreach (var info in m_GachaWeaponInfo.gachaMasterList)
                        {
                            foreach (var w in info.weaponAds)
                            {
                                string path = WeaponModel.GetModelPath(w.wId);
                                if (loadweaponPaths.Contains(path))
                                {
                                    continue;
                                }
                                loadweaponPaths.Add(path);
                            }
                        }

                        // LoadWeapons retries on its own errors, so LoadAllGachaWeaponImg and
                        // onComplete run only after a load without error.
                        LoadWeapons(loadweaponPaths, () =>
                        {
                            LoadAllGachaWeaponImg(m_GachaWeaponInfo, onComplete);
                        });
                        break;

                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            ret.Error,
                            (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestGachaWeaponInfo(onComplete);
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                        break;
                }
            });
    }

    /// <summary>
    /// Loads weapon model prefabs under this owner; on error it shows the same Yes/No
    /// retry-or-Fatal dialog as LoadResources, and onComplete is optional.
    /// </summary>
    private void LoadWeapons(List<string> loadweaponPaths, Action onComplete = null)
    {
        Singleton<ResourceManager>.I.LoadAsyncRequest(loadweaponPaths, this, (assets) =>
            {
                if (assets.Error != Error.None)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        assets.Error,
                        (Dialog.Result sel) =>
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                LoadWeapons(loadweaponPaths, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    return;
                }
                if (onComplete != null)
                {
                    onComplete();
                }
            });
    }

    /// <summary>
    /// Executes a weapon pull and merges the result. Unlike the character merge, weapons are added
    /// one by one to stock and deck units are not touched.
    /// </summary>
    private void RequestExeGachaWeapon(GachaWeaponExeSendParam sendParam, Action<bool> onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<GachaWeaponExeSendParam, GachaWeaponExeModel>(GachaWeaponExeModel.URL,
            sendParam,
            (ret) =>
            {
                switch (ret.Error)
                {
                    case Error.None:
                    case Error.ERR_CRYSTAL_USED_ERR:
                        m_GachaWeaponResult = ret.result;

                        Singleton<GlobalDataManager>.I.m_Player.status.crystal = m_GachaWeaponResult.crystal;
                        Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_GachaWeaponResult.presentNum;
                        // Only the first weapons.Count - presentCnt entries go to stockWeapons;
                        // e.g. 11 weapons with presentCnt 2 add indices 0 to 8 and leave out the
                        // last two, and a presentCnt of 0 adds them all.
                        int loopcnt = m_GachaWeaponResult.weapons.Count() - m_GachaWeaponResult.presentCnt;
                        foreach (var item in
                            m_GachaWeaponResult.weapons.Select(
                                (v, i) => new
                                {
                                    v = v,
                                    i = i
                                })
                            )
                        {
                            if (item.i < loopcnt)
                            {
                                Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(item.v);
                            }
                        }

                        // Decks are replaced only when the server sent some; RefreshDecks and the
                        // top menu refresh run either way.
                        if (m_GachaWeaponResult.decks.Count > 0) {
                            Singleton<GlobalDataManager>.I.m_Player.decks = m_GachaWeaponResult.decks;
                        }

                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                        onComplete(true);
                        break;
                    // Same shortage handling as the character pull: the purchase window or a No
                    // answer both end with onComplete(false).
                    case Error.ERR_CRYSTAL_NOT_ENOUGH:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
                            (Dialog.Result s) =>
                            {
                                if (s == Dialog.Result.Yes) {
                                    GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                                    obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                                    obj.transform.localScale = Vector3.one;
                                    obj.transform.localPosition = Vector3.zero;
                                    UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
                                    purchase.m_OnClose = (bool bPurchased) => {
                                        Destroy(purchase.gameObject);
                                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                        onComplete(false);
                                    };
                                } else {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    onComplete(false);
                                } 
                            }, false);
                        break;
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            ret.Error,
                            (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestExeGachaWeapon(sendParam, onComplete);
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                        break;
                }
            });
    }

    /// <summary>
    /// Map auto-pull for characters: posts to GachaExeModel.MAP_URL and applies the result exactly
    /// as RequestExeGacha does. There is no shortage case; any error goes to the retry dialog.
    /// </summary>
    void RequestMapExe(GachaMapExeSendParam sendParam, Action<bool> onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        Singleton<NetworkManager>.I.Request<GachaMapExeSendParam, GachaExeModel>(GachaExeModel.MAP_URL,
            sendParam,
            (ret) =>
            {
                switch (ret.Error)
                {
                    case Error.None:
                    case Error.ERR_CRYSTAL_USED_ERR:
                        m_GachaResult = ret.result;
                        Singleton<GlobalDataManager>.I.m_Player.status.crystal = m_GachaResult.crystal;
                        Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_GachaResult.presentNum;
                        Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange(m_GachaResult.userCards);
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(m_GachaResult.userWeapons);
                        if (ret.result.decks.Count > 0) {
                            Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                        }
                        foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks)
                        {
                            deck.units.AddRange(m_GachaResult.units);
                        }

                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                        onComplete(true);
                        break;
                    default:

                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            ret.Error,
                            (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestMapExe(sendParam, onComplete);
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                        break;
                }
            });
    }

    /// <summary>
    /// Map auto-pull for weapons: posts to GachaWeaponExeModel.MAP_URL and applies the result as
    /// RequestExeGachaWeapon does, with only the retry dialog for errors. It leaves
    /// lastWeaponGachaInfo untouched.
    /// </summary>
    void RequestMapWeaponExe(GachaMapWeaponExeSendParam sendParam, Action<bool> onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<GachaMapWeaponExeSendParam, GachaWeaponExeModel>(GachaWeaponExeModel.MAP_URL,
            sendParam,
            (ret) =>
            {
                switch (ret.Error)
                {
                    case Error.None:
                    case Error.ERR_CRYSTAL_USED_ERR:
                        m_GachaWeaponResult = ret.result;

                        Singleton<GlobalDataManager>.I.m_Player.status.crystal = m_GachaWeaponResult.crystal;
                        Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_GachaWeaponResult.presentNum;
                        int loopcnt = m_GachaWeaponResult.weapons.Count() - m_GachaWeaponResult.presentCnt;
                        foreach (var item in
                            m_GachaWeaponResult.weapons.Select(
                                (v, i) => new
                                {
                                    v = v,
                                    i = i
                                })
                            )
                        {
                            if (item.i < loopcnt)
                            {
                                Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(item.v);
                            }
                        }

                        if (m_GachaWeaponResult.decks.Count > 0) {
                            Singleton<GlobalDataManager>.I.m_Player.decks = m_GachaWeaponResult.decks;
                        }
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                        onComplete(true);
                        break;
                    default:

                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            ret.Error,
                            (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestMapWeaponExe(sendParam, onComplete);
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                        break;
                }
            });
    }
    #endregion


    /// <summary>
    /// Creates the tutorial talk window under parent with unit scale, replacing any existing one so
    /// only the newest is tracked in m_SimpleTalk.
    /// </summary>
    UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        DestroySimpleTalk();
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        obj.transform.parent = parent.transform;
        obj.transform.localScale = Vector3.one;
        m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
        return m_SimpleTalk;
    }
    /// <summary>
    /// Destroys the tracked talk window, if any, and forgets it, so calling it twice is fine.
    /// </summary>
    void DestroySimpleTalk()
    {
        if (m_SimpleTalk != null)
        {
            Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    /// <summary>
    /// Applies tutorial guidance to the character list after it is built. The weapon-button finger
    /// is created or removed first, then either a one-time talk is shown or, in any other tutorial
    /// step, every crystal button is disabled.
    /// </summary>
    void TutorialGachaCharaTop()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial())
        {
            // 武器ガチャのボタンを指差し
            CreateFinger(
                m_ButtonGachaWeapon.gameObject,
                true,
                true,
                true);
        }
        else
        {
            DestroyFinger(true);
        }
        // The talk is shown only if the save data has not yet recorded "gacha_chara_top"; the key
        // is written when the talk closes, so it appears at most once per save.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial())
        {
            // キャラガチャチュートリアル中
            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_chara_top") == false)
            {
                UI_SimpleTalk talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
                UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_CHARA_GACHA_EXEC);
                pageInfo.SetCharacter(10400010);
                openInfo.m_PageInfos.Add(pageInfo);
                talk.Open(
                    openInfo,
                    () =>
                    {
                        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_chara_top");
                        DestroySimpleTalk();
                        // 引いてください!!を指差し
                        if (m_ObjectListItems.Count > 0)
                        {
                            // Only index 0 is checked: when an event banner is the first row,
                            // GetComponent returns null there and no finger is created.
                            UI_GachaCharaCrystal cGachaCrystal = m_ObjectListItems[0].GetComponent<UI_GachaCharaCrystal>();
                            if (cGachaCrystal != null)
                            {
                                cGachaCrystal.CreateFinger();
                            }
                        }
                    });
            }
        }
        else if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
        {
            // キャラガチャチュートリアル中
            for (int i = 0; i < m_ObjectListItems.Count; i++)
            {
                // In other tutorial steps every crystal button is switched off, leaving only the
                // guided actions available.
                UI_GachaCharaCrystal cGachaCrystal = m_ObjectListItems[i].GetComponent<UI_GachaCharaCrystal>();
                if (cGachaCrystal != null)
                {
                    cGachaCrystal.SetButton(false);
                }
            }
        }
    }

    /// <summary>
    /// Weapon list counterpart: during the weapon tutorial it shows the one-time "gacha_weapon_top"
    /// talk, then moves the finger from the switch button to the first weapon crystal; in other
    /// tutorial steps all weapon crystal buttons are disabled.
    /// </summary>
    void TutorialGachaWeaponTop()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial())
        {
            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_weapon_top") == false)
            {
                UI_SimpleTalk talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
                UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_WEAPON_GACHA_EXEC);
                pageInfo.SetCharacter(10400010);
                openInfo.m_PageInfos.Add(pageInfo);
                talk.Open(
                    openInfo,
                    () =>
                    {
                        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_weapon_top");
                        DestroySimpleTalk();
                        // 引いてください!!を指差し
                        if (m_ObjectListItems.Count > 0)
                        {
                            DestroyFinger(true);
                            UI_GachaWeaponCrystal cGachaCrystal = m_ObjectListItems[0].GetComponent<UI_GachaWeaponCrystal>();
                            if (cGachaCrystal != null)
                            {
                                cGachaCrystal.CreateFinger();
                            }
                        }
                    });
            }
        }
        else if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
        {
            for (int i = 0; i < m_ObjectListItems.Count; i++)
            {
                UI_GachaWeaponCrystal cGachaCrystal = m_ObjectListItems[i].GetComponent<UI_GachaWeaponCrystal>();
                if (cGachaCrystal != null)
                {
                    cGachaCrystal.SetButton(false);
                }
            }
        }
    }

    #region Button Actions
    
    /// <summary>
    /// Opens the item shop under the system GUI camera; this screen keeps no reference to it.
    /// </summary>
    void OpenItemShop() {
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_ItemShop")) as GameObject;
        obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Opens the purchase window and destroys it when it closes, whatever bPurchased says.
    /// </summary>
    void OpenPurchaseUI() {
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
        obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        obj.GetComponent<UI_Purchase>().m_OnClose = (bool bPurchased) => Destroy(obj);
    }

    /// <summary>
    /// Routes taps by the tapped GameObject's name, so these strings must match the object names in
    /// the prefabs exactly; unknown names fall to default and are ignored.
    /// </summary>
    public void OnButton(GameObject buttonObj)
    {
        string name = buttonObj.name;

        switch (name)
        {
            case "Button Top Back":
                SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                break;
            // Result Back returns to the list of the kind last played; with m_state None nothing
            // happens.
            case "Button Chara Result Back":
                switch (m_state)
                {
                    case State.CharacterGacha:
                        RequestGachaInfo(() =>
                        {
                            OpenCharaGachaPage();
                        });
                        break;
                    case State.WeaponGacha:
                        RequestGachaWeaponInfo(() =>
                        {
                            OpenGachaWeaponTopPage();
                        });
                        break;
                }
                break;
            case "Button Items":
                OpenItemShop();
                break;
            case "Button Purchase":
                OpenPurchaseUI();
                break;
            case "Button Switch Chara Gacha":
                RequestGachaInfo(() =>
                {
                    OpenCharaGachaPage();
                });
                break;
            case "Button Switch Weapon Gacha":
                RequestGachaWeaponInfo(() =>
                {
                    OpenGachaWeaponTopPage();
                });
                break;
            // 演出中画面タップ
            case "Page Acting":
                
                { //マルチガチャで実行中のSEを止める
                    Singleton<SoundManager>.I.StopSELoop();
                    // Character taps: a map auto-pull opens the result at once; with num above 1
                    // the tap only sets the skip flag for the current multi stage; for a single
                    // pull the result opens once the effect has ended or its last cut shows a
                    // rune, and otherwise the tap skips ahead. The map check comes first because
                    // map pulls do not set CurrentGachaMaster.
                    switch (m_state)
                    {
                        case State.CharacterGacha:
                            if (Singleton<GlobalDataManager>.I.m_Environment.autoPullMapGacha == true)
                            {
                                OpenGachaResultPage();
                            }
                            else if (1 < CurrentGachaMaster.num)
                            {
                                m_bSkipChara = true;
                            }
                            else
                            {
                                if (m_bEndCharaGachaEffect || m_bSkipCharaLast)
                                {
                                    OpenGachaResultPage();
                                }
                                else
                                {
                                    m_bSkipChara = true;
                                }
                            }
                            break;
                        case State.WeaponGacha:
                            // Weapon taps open a result page right away: map pulls use the single
                            // page, otherwise lastWeaponGachaInfo.num above 1 chooses the multi
                            // page, whose guard flag makes a second open return early. The map
                            // check comes first because map pulls do not set lastWeaponGachaInfo.
                            if (Singleton<GlobalDataManager>.I.m_Environment.autoPullMapWeaponGacha == true)
                            {
                                OpenGachaWeaponResultPage();
                            }
                            else if (lastWeaponGachaInfo.num > 1)
                            {
                                OpenGachaWeaponResultMultiPage();
                            }
                            else
                            {
                                OpenGachaWeaponResultPage();
                            }
                            break;
                    }
                }
                break;

            default:
                break;
        }
    }
    #endregion // Button Actions

    #region GACHA
    /// <summary>
    /// ガチャ情報をリクエスト
    /// </summary>
    private void RequestGachaInfo(Action onComplete)
    {
        // Fetches the character gacha list, stores it and the badge status, then loads every gacha
        // character and the list images before calling onComplete; errors get the retry-or-Fatal
        // dialog. The collider drops as soon as the list arrives.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        Singleton<NetworkManager>.I.Request<GachaInfoModel>(GachaInfoModel.URL,
            (ret) =>
            {
                switch (ret.Error)
                {
                    case Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        m_GachaInfo = ret.result;
                        Singleton<GlobalDataManager>.I.m_Player.badgeStatus = ret.result.badgeStatus;

                        // The assets passed to this callback are not used; the character loads
                        // only need to finish before the images are requested.
                        Singleton<CharacterManager>.I.RequestLoadGachaAllChara(m_GachaInfo, (assets) =>
                        {    
                            LoadAllGachaCharaImg(m_GachaInfo, onComplete);
                        });
                        break;

                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            ret.Error,
                            (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestGachaInfo(onComplete);
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                        break;
                }
            });
    }

    /// <summary>
    /// Returns early when the ResourceManager singleton is no longer valid, which matters because
    /// OnDestroy calls it; otherwise unloads each loaded image path under this owner and drops the
    /// model.
    /// </summary>
    void UnloadAssetsGachaCharaImg()
    {
        if (!Singleton<ResourceManager>.IsValid())
        {
            return;
        }
        if (m_AssetsGachaCharaImg != null)
        {
            foreach (var path in m_AssetsGachaCharaImg.results.Keys)
            {
                Singleton<ResourceManager>.I.Unload(path, this);
            }
            m_AssetsGachaCharaImg.results.Clear();
            m_AssetsGachaCharaImg = null;
        }
    }

    /// <summary>
    /// Replaces the character list images: earlier ones are unloaded first, then only banner and
    /// button names that are set are requested. The returned model is stored as is, and list rows
    /// test ContainsKey before using an image.
    /// </summary>
    void LoadAllGachaCharaImg(GachaInfoModel.Param gachaInfo, Action onComplete)
    {
        //一旦アンロードする
        UnloadAssetsGachaCharaImg();

        List<string> paths = new List<string>();
        foreach (GachaMaster gm in gachaInfo.gachaMasterList)
        {
            if (!String.IsNullOrEmpty(gm.bannerImg))
            {
                paths.Add(gm.PathBannerImg);
            }
            if (!String.IsNullOrEmpty(gm.buttonImg))
            {
                paths.Add(gm.PathButtonImg);
            }
        }

        Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (assetsModel) =>
            {
                m_AssetsGachaCharaImg = assetsModel;
                onComplete();
            });
    }

    /// <summary>
    /// ガチャ一覧画面開く
    /// </summary>
    private void OpenCharaGachaPage()
    {
        // Rebuilds the character list page. Rows stack downward from y 0: each is placed at the
        // current posUi, which then drops by the row height, plus a 10 unit gap for crystal and
        // terms rows. m_state returns to None so the next pull from here plays the background
        // zoom.
        m_state = State.None;

        // メニュー開く
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

        // 音楽鳴らす
        Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha, true);

        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        // The character background plays its loop and the weapon background is hidden; only the
        // weapon switch button is shown.
        m_PageTop.SetActive(true);
        m_PageActing.SetActive(false);
        m_ObjGachaBG.SetActive(true);
        m_AnimGachaBG.Play("loop");
        m_ObjGachaWeaponBG.SetActive(false);
        m_ButtonGachaChara.gameObject.SetActive(false);
        m_ButtonGachaWeapon.gameObject.SetActive(true);
        // メニューリストアイテムを破棄
        foreach(GameObject obj in m_ObjectListItems)
        {
            Destroy(obj);
        }
        m_ObjectListItems.Clear();

        // ガチャリストのUI追加
        float posUi = 0;

        // Creates one event banner row at the current posUi and returns how far the next row must
        // move down: the banner's Height when its image is loaded, otherwise 0, so a banner
        // without an image takes no space. Rows are created inactive and shown together later.
        Func<GachaMaster, float> createGachaEventBanner = (gachaMaster) =>
        {
            float addPosUi = 0.0f;
            GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaEventBanner")) as GameObject;
            m_ObjectListItems.Add(obj);
            obj.transform.parent = m_PanelGacha.transform;
            obj.transform.localPosition = new Vector3(0, posUi, 0);
            // 拡大するのをなめらかに
            obj.transform.localScale = Vector3.one;
            // スクリプト取得
            UI_GachaEventBanner cGachaEventBanner = obj.GetComponent<UI_GachaEventBanner>();
            cGachaEventBanner.charaBannerInfo.LinkType = gachaMaster.LinkType;
            cGachaEventBanner.charaBannerInfo.LinkUrl = gachaMaster.linkUrl;
            cGachaEventBanner.charaBannerInfo.master = gachaMaster;
            if (m_AssetsGachaCharaImg != null && m_AssetsGachaCharaImg.results.ContainsKey(gachaMaster.PathBannerImg))
            {
                AssetModel assetModel = m_AssetsGachaCharaImg.results[gachaMaster.PathBannerImg];
                cGachaEventBanner.Setup(assetModel);
                addPosUi = cGachaEventBanner.Height;
            }

            // The link type decides what a tap does: NEWS replaces LinkUrl with NewsLinkUrl and
            // opens it in the notification view, EXE_GACHA pulls the banner's gacha, STORY hides
            // the list and plays a talk that rebuilds this page when it ends, and NONE or any
            // unknown type disables the hit area.
            switch (cGachaEventBanner.charaBannerInfo.LinkType)
            {
                case GachaMaster.LINK_TYPE.NEWS:
                    cGachaEventBanner.charaBannerInfo.LinkUrl = gachaMaster.NewsLinkUrl;

                    cGachaEventBanner.m_OnButton = (UI_GachaEventBanner b) =>
                    {
                        Singleton<NotificationManager>.I.Open(b.charaBannerInfo.LinkUrl);
                    };
                    break;
                case GachaMaster.LINK_TYPE.EXE_GACHA:
                    cGachaEventBanner.m_OnButton = (UI_GachaEventBanner b) =>
                    {
                        if (b != null && b.charaBannerInfo != null && b.charaBannerInfo.master != null)
                        {
                           RequestCharaGacha(b.charaBannerInfo.master);
                        }
                    };
                    break;
                case GachaMaster.LINK_TYPE.STORY:
                    cGachaEventBanner.m_OnButton = (UI_GachaEventBanner b) =>
                    {
                        if (b.charaBannerInfo != null)
                        {
                            string path = b.charaBannerInfo.LinkUrl;
                            m_PageTop.SetActive(false);
                            m_ObjGachaBG.SetActive(false);

                            Singleton<UIManager>.I.CommonUI.OpenTalk(
                                path,
                                    gameObject,
                                    () =>
                                    {
                                        OpenCharaGachaPage();
                                    });
                        }
                    };
                    break;
                default:
                case GachaMaster.LINK_TYPE.NONE:
                    cGachaEventBanner.SetEnableHit(false);
                    break;
            }

            obj.SetActive(false);
            return addPosUi;
        };

        // First pass: every gacha with cards whose banner is set to ImmediatelyBelow is placed at
        // the very top, before any crystal row.
        foreach (GachaMaster gm in m_GachaInfo.gachaMasterList)
        {
            if (gm.cardAds.Count <= 0)
            {
                continue;
            }
            if (String.IsNullOrEmpty(gm.bannerImg) || gm.AdPlacementType != GachaMaster.AD_PLACEMENT_TYPE.ImmediatelyBelow)
            {
                continue;
            }

            posUi -= createGachaEventBanner(gm);
        }

        // Only the first crystal row created gets IsPlayVoice true; the flag turns false after the
        // first gacha that has cards.
        bool isSoundPlayed = true;

        int maxGachaCount = m_GachaInfo.gachaMasterList.Count;
        // Second pass builds one crystal row per gacha with cards, preceded by its own banner when
        // that banner is ImmediatelyAbove. Example: banner Height 200 and crystal Height 150 put
        // the banner at 0, the crystal at -200 and the next row at -360.
        foreach (GachaMaster gachaMaster in m_GachaInfo.gachaMasterList)
        {
            // カードが無いガチャは飛ばす
            if (gachaMaster.cardAds.Count <= 0)
            {
                continue;
            }

            if (!String.IsNullOrEmpty(gachaMaster.bannerImg) && gachaMaster.AdPlacementType == GachaMaster.AD_PLACEMENT_TYPE.ImmediatelyAbove)
            {
                posUi -= createGachaEventBanner(gachaMaster);
            }

            int idx = m_GachaInfo.gachaMasterList.IndexOf(gachaMaster);
            // isLast comes from the position in the full server list, which also counts gachas
            // skipped for having no cards.
            bool isLast = (maxGachaCount - 1) == idx;

            switch (gachaMaster.Id)
            {
                // The tutorial gacha assigns its master directly and marks the row as a free pull
                // instead of calling Setup.
                case GachaMaster.GACHA_INDEX.TUTORIAL:
                    {
                        // プレハブインスタンス生成
                        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaCharaCrystal")) as GameObject;
                        // スクリプト取得
                        UI_GachaCharaCrystal cGachaCrystal = obj.GetComponent<UI_GachaCharaCrystal>();
                        m_ObjectListItems.Add(obj);
                        obj.transform.parent = m_PanelGacha.transform;
                        // 拡大するのをなめらかに
                        obj.transform.localScale = Vector3.one;
                        obj.transform.localPosition = new Vector3(0, posUi, 0);
                        cGachaCrystal.m_GachaMaster = gachaMaster;
                        if (!String.IsNullOrEmpty(gachaMaster.buttonImg))
                        {
                            string path = gachaMaster.PathButtonImg;
                            if (m_AssetsGachaCharaImg != null && m_AssetsGachaCharaImg.results.ContainsKey(path))
                            {
                                AssetModel assetModel = m_AssetsGachaCharaImg.results[path];
                                cGachaCrystal.SetupButtonTexture(assetModel);
                            }
                        }
                        // Tapping a crystal remembers it in uiCharaGacha and pulls with the master
                        // stored on that row.
                        cGachaCrystal.m_OnButton = (UI_GachaCharaCrystal item) =>
                        {
                            uiCharaGacha = item;
                            RequestCharaGacha(item.m_GachaMaster);
                        };

                        cGachaCrystal.SetFreeGacha(true);
                        cGachaCrystal.SetupSpriteBottom(isLast);
                        cGachaCrystal.IsPlayVoice = isSoundPlayed;

                        // Row spacing is the crystal's own Height plus a 10 unit gap; e.g. a
                        // crystal of Height 150 placed at -200 moves posUi to -360.
                        posUi -= cGachaCrystal.Height;
                        posUi -= 10;
                        obj.SetActive(false);
                    }
                    break;
                default:

                    // プレハブインスタンス生成
                    GameObject crystalObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaCharaCrystal")) as GameObject;
                    // スクリプト取得
                    UI_GachaCharaCrystal cGachaCrystal2 = crystalObj.GetComponent<UI_GachaCharaCrystal>();

                    m_ObjectListItems.Add(crystalObj);
                    crystalObj.transform.parent = m_PanelGacha.transform;
                    // 拡大するのをなめらかに
                    crystalObj.transform.localScale = Vector3.one;
                    crystalObj.transform.localPosition = new Vector3(0, posUi, 0);
                    cGachaCrystal2.Setup(gachaMaster);
                    if (!String.IsNullOrEmpty(gachaMaster.buttonImg))
                    {
                        string path = gachaMaster.PathButtonImg;
                        if (m_AssetsGachaCharaImg != null && m_AssetsGachaCharaImg.results.ContainsKey(path))
                        {
                            AssetModel assetModel = m_AssetsGachaCharaImg.results[path];
                            cGachaCrystal2.SetupButtonTexture(assetModel);
                        }
                    }
                    cGachaCrystal2.m_OnButton = (UI_GachaCharaCrystal item) =>
                    {
                        uiCharaGacha = item;
                        RequestCharaGacha(item.m_GachaMaster);
                    };

                    cGachaCrystal2.SetupSpriteBottom(isLast);
                    cGachaCrystal2.IsPlayVoice = isSoundPlayed;
                    posUi -= cGachaCrystal2.Height;
                    posUi -= 10;
                    crystalObj.SetActive(false);
                    break;
            }
            isSoundPlayed = false;
        }

        // Rows are activated together only after every position is set. The terms rune and link
        // rows are then appended below; when the list is empty none of them are added and the
        // not-found label is shown instead.
        if (m_ObjectListItems.Count > 0)
        {
            // アイテムの表示を一括で変更
            m_ObjectListItems.ForEach((x) => x.SetActive(true));

            GameObject termsRune = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsRune")) as GameObject;
            m_ObjectListItems.Add(termsRune);
            termsRune.transform.parent = m_PanelGacha.transform;
            termsRune.transform.localScale = Vector3.one;
            termsRune.transform.localPosition = new Vector3(0, posUi, 0);
            posUi -= termsRune.GetComponent<UI_GachaTermsRune>().Height;
            posUi -= 10;

            GameObject termsLink = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsLink")) as GameObject;
            m_ObjectListItems.Add(termsLink);
            termsLink.transform.parent = m_PanelGacha.transform;
            termsLink.transform.localScale = Vector3.one;
            termsLink.transform.localPosition = new Vector3(0, posUi, 0);

            m_LabelNotFound.gameObject.SetActive(false);
        }
        else
        {
            // ガチャに対応したキャラがいなかった
            m_LabelNotFound.gameObject.SetActive(true);
        }

        // スクロールビューのリセット
        ResetScrollView();
        // イベントバナーを設定
        SetupEventBanner();

        // Tutorial handling runs last because it inspects the rows just built.
        TutorialGachaCharaTop();
    }

    /// <summary>
    /// キャラ召喚を行う
    /// </summary>
    private void RequestCharaGacha(GachaMaster gachaMaster, Action<bool> onComplete = null)
    {
        // Starts a character pull. When the price exceeds the player's crystals the shortage
        // dialog opens without any request, and the optional onComplete receives false. Free
        // gachas (price 0 or less) skip confirmation; paid ones first show GACHA_CONFIRM_SUMMON.
        if (gachaMaster.crystalNum > Singleton<GlobalDataManager>.I.m_Player.status.crystal)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.YesNo,
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
                (Dialog.Result s) =>
                {
                    if (s == Dialog.Result.Yes) {
                        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                        obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                        obj.transform.localScale = Vector3.one;
                        obj.transform.localPosition = Vector3.zero;
                        UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
                        purchase.m_OnClose = (bool bPurchased) => {
                            Destroy(purchase.gameObject);
                            if (onComplete != null) {
                                onComplete(false);
                            }
                        };
                    } else if (onComplete != null) {
                        onComplete(false);
                    }
                }, false);
            return;
        }

        GachaExeSendParam sendParam = new GachaExeSendParam();
        sendParam.id = gachaMaster.id;
        sendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

        // Set before the request so the effect and the result window's pull-again see the gacha
        // being pulled, even if the request later fails or is declined.
        CurrentGachaMaster = gachaMaster;
        if (0 >= gachaMaster.crystalNum)
        {
            RequestExeGacha(sendParam,
                (bool ret) =>
                {
                    if (ret)
                    {
                        // num picks the effect: 1 plays the single cut-scene, 11 the multi one,
                        // and any other count logs an error and falls back to the multi effect.
                        switch (CurrentGachaMaster.num)
                        {
                            case 1:
                                OpenGachaEffectPage();
                                break;
                            case 11:
                                OpenGachaMultiEffectPage();
                                break;
                            default:
                                Debug.LogError("Error : UI_Gacha_Chara GachaMaster.num(" + CurrentGachaMaster.num.ToString() + ") is Not Supported. (CrystalNum=" + gachaMaster.crystalNum.ToString() + ").");
                                OpenGachaMultiEffectPage();
                                break;
                        }
                        if (onComplete != null)
                        {
                            onComplete(true);
                        }
                    }
                    else
                    {
                        if (onComplete != null)
                        {
                            onComplete(false);
                        }
                    }
                });
        }
        else
        {

            // Format arguments: {0} is the price and {1} the current crystal count; e.g. price 250
            // with 1000 held fills in 250 and 1000.
            string message =
                string.Format(
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_CONFIRM_SUMMON),
                    gachaMaster.crystalNum,
                    Singleton<GlobalDataManager>.I.m_Player.status.crystal);
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.YesNo,
                message,
                (Dialog.Result sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        RequestExeGacha(sendParam,
                        (bool ret) =>
                        {
                            if (ret)
                            {
                                switch (CurrentGachaMaster.num)
                                {
                                    case 1:
                                        OpenGachaEffectPage();
                                        break;
                                    case 11:
                                        OpenGachaMultiEffectPage();
                                        break;
                                    default:
                                        Debug.LogError("Error : UI_Gacha_Chara GachaMaster.num(" + CurrentGachaMaster.num.ToString() + ") is Not Supported. (CrystalNum=" + gachaMaster.crystalNum.ToString() + ").");
                                        OpenGachaMultiEffectPage();
                                        break;
                                }
                                if (onComplete != null)
                                {
                                    onComplete(true);
                                }
                            }
                            else
                            {
                                if (onComplete != null)
                                {
                                    onComplete(false);
                                }
                            }
                        });
                    }
                    else
                    {
                        if (onComplete != null)
                        {
                            onComplete(false);
                        }
                    }
                },
                false);
        }
    }

    /// <summary>
    /// Tutorial re-pull from the result window; on success it always plays the single effect, and
    /// it reports the outcome to the optional onComplete.
    /// </summary>
    void RequestTutorialGachaRepull(GachaMaster gachaMaster, Action<bool> onComplete = null)
    {
        RequestTutorialRepullExeGacha(
            (bool ret) =>
            {
                if (ret)
                {
                    OpenGachaEffectPage();
                    if (onComplete != null)
                    {
                        onComplete(true);
                    }
                }
                else
                {
                    if (onComplete != null)
                    {
                        onComplete(false);
                    }
                }
            });
    }

    // 結果
    void OpenGachaEffectPage()
    {
        // Started by name so OpenGachaResultPage can stop it with StopCoroutine of the same name;
        // Unity stops coroutines by name only when they were started by name.
        StartCoroutine("OpenGachaEffectPage_Impl");
    }
    /// <summary>
    /// Single character cut-scene: tears down the previous effect, optionally plays the curtain
    /// zoom, fades out, loads the cut prefabs, spawns the character twice (cut02 and cut03), sets
    /// the rarity logo, then plays cut01, cut02 and cut03 in order. It never opens the result; it
    /// only sets m_bEndCharaGachaEffect for the tap handler.
    /// </summary>
    IEnumerator OpenGachaEffectPage_Impl()
    {
        // メニュー閉じる
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        m_PageTop.SetActive(false);
        m_ObjGachaWeaponBG.SetActive(false);

        // The collider drops here, so taps on the acting page reach OnButton during the cut-scene.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        m_bSkipChara = false;
        m_bSkipCharaLast = false;
        m_bEndCharaGachaEffect = false;

        // Destroys each earlier instance when present; the fields are reassigned with new
        // instances further down.
        Action<GameObject> SafeDestroy = (obj) =>
            {
                if (obj != null)
                {
                    Destroy(obj);
                    obj = null;
                }
            };
        SafeDestroy(m_ObjGachaEffectCut01);
        SafeDestroy(m_ObjGachaEffectCut02);
        SafeDestroy(m_ObjGachaEffectCut03);
        SafeDestroy(m_ObjGachaEffectRarity);
        SafeDestroy(m_ObjRainbowRune);
        // Paths of the previous effect are unloaded and garbage collected before new ones load; on
        // the first run the list is created instead.
        if (m_PathCharaEffect != null)
        {
            if (m_PathCharaEffect.Count > 0)
            {
                Singleton<ResourceManager>.I.Unload(m_PathCharaEffect, this);
                Util.GCCollect();
            }
            m_PathCharaEffect.Clear();
        }
        else
        {
            m_PathCharaEffect = new List<string>();
        }
        
        // The curtain zoom plays only when coming from the list (m_state None); a pull-again from
        // the result window starts at the fade.
        switch (m_state)
        {
            case State.None:

                // 幕開閉エフェクト再生
                m_AnimGachaBG.Play("zoom");
                while (m_AnimGachaBG.isPlaying)
                {
                    yield return new WaitForFixedUpdate();
                }
                break;
        }
  
        {
            // 暗転
            float time = 0.3f;
            // The fade-out runs for 0.3 seconds and the coroutine waits the same time, so the swap
            // to the effect happens on a black screen.
            Singleton<TransitionManager>.I.FadeOut(0.0f, time);
            yield return new WaitForSeconds(time);


            // 状態更新
            m_state = State.CharacterGacha;
            // m_state becomes CharacterGacha only after the black fade, so taps now route to the
            // character branch of OnButton and a later pull-again skips the zoom.
            m_ObjGachaBG.SetActive(false);

            // Path読み込み
            string pathGachaEffectCut01 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut01.prefab";
            string pathGachaEffectCut02 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut02.prefab";
            string pathGachaEffectCut03 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut03.prefab";
            string pathGachaEffectRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity.prefab";
            string pathTextureGachaRaritySilver = "OutGame/CharacterGacha/Texture/courtcol_silver.png";
            string pathTextureGachaRarityGold = "OutGame/CharacterGacha/Texture/courtcol_gold.png";

            List<string> paths = new List<string>();
            paths.Add(pathGachaEffectCut01);
            paths.Add(pathGachaEffectCut02);
            paths.Add(pathGachaEffectCut03);
            paths.Add(pathGachaEffectRarity);
            paths.Add(pathTextureGachaRaritySilver);
            paths.Add(pathTextureGachaRarityGold);

            AssetsModel assets = null;
            // Loads and waits; the paths are recorded right after so they are unloaded before the
            // next effect or on the result page.
            yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (a) => assets = a));
            m_PathCharaEffect.AddRange(paths);
            // 準備
            m_TextureGachaRaritySilver = null;
            m_TextureGachaRarityGold = null;
            m_ObjGachaEffectCut01 = GameObject.Instantiate(assets.results[pathGachaEffectCut01].asset) as GameObject;
            // Child names such as ply_courtmodel, gacha_cut03_camera and the star_01 to star_05
            // logo parts must exist in the prefabs; a FindChild that returns null here throws on
            // .gameObject and ends the coroutine.
            GameObject objRuneCutSet01 = m_ObjGachaEffectCut01.transform.FindChild("ply_courtmodel").gameObject;
            m_ObjGachaEffectCut02 = GameObject.Instantiate(assets.results[pathGachaEffectCut02].asset) as GameObject;
            GameObject objRuneCutSet02 = m_ObjGachaEffectCut02.transform.FindChild("ply_courtmodel").gameObject;
            m_ObjGachaEffectCut03 = GameObject.Instantiate(assets.results[pathGachaEffectCut03].asset) as GameObject;
            Animation camAnimaiton03 = m_ObjGachaEffectCut03.transform.FindChild("gacha_cut03_camera").GetComponent<Animation>();
            m_ObjGachaEffectRarity = GameObject.Instantiate(assets.results[pathGachaEffectRarity].asset) as GameObject;
            GameObject objLightBack02Star2 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star02").gameObject;
            GameObject objLightBack03Star3 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star03").gameObject;
            GameObject objLightBack04Rainbow = m_ObjGachaEffectCut03.transform.FindChild("light_back_star04").gameObject;
            GameObject objRearityStar1 = m_ObjGachaEffectRarity.transform.FindChild("star_01").gameObject;
            GameObject objRearityStar2 = m_ObjGachaEffectRarity.transform.FindChild("star_02").gameObject;
            GameObject objRearityStar3 = m_ObjGachaEffectRarity.transform.FindChild("star_03").gameObject;
            GameObject objRearityStar4 = m_ObjGachaEffectRarity.transform.FindChild("star_04").gameObject;
            GameObject objRearityStar5 = m_ObjGachaEffectRarity.transform.FindChild("star_05").gameObject;
            GameObject objRearityRainbow1 = m_ObjGachaEffectRarity.transform.FindChild("rainbow_lune").gameObject;
            GameObject objRearityRainbow2 = m_ObjGachaEffectRarity.transform.FindChild("rainbow_highlune").gameObject;
            GameObject objRearityRainbow3 = m_ObjGachaEffectRarity.transform.FindChild("raobow_starlune").gameObject;
            GameObject objRearityNew = m_ObjGachaEffectRarity.transform.FindChild("new").gameObject;
            GameObject objRearityGet = m_ObjGachaEffectRarity.transform.FindChild("get").gameObject;
            // The rarity logo and all its children are moved to the WCAT_UI layer.
            GameObjectHelper.SetLayerRecursively(m_ObjGachaEffectRarity, LayerMask.NameToLayer("WCAT_UI"));
            m_TextureGachaRaritySilver = assets.results[pathTextureGachaRaritySilver].asset as Texture;
            m_TextureGachaRarityGold = assets.results[pathTextureGachaRarityGold].asset as Texture;

            // Everything starts hidden; the playback section below enables each cut in turn.
            objLightBack02Star2.gameObject.SetActive(false);
            objLightBack03Star3.gameObject.SetActive(false);
            objLightBack04Rainbow.gameObject.SetActive(false);
            m_ObjGachaEffectCut01.gameObject.SetActive(false);
            m_ObjGachaEffectCut02.gameObject.SetActive(false);
            m_ObjGachaEffectCut03.gameObject.SetActive(false);
            m_ObjGachaEffectRarity.gameObject.SetActive(false);

            // パス取得
            UnitModel.Param unit = null;
            // Chooses the unit to show: the first newly obtained unit when units is non-empty,
            // otherwise the deck unit matching the first order's cId; with neither, the coroutine
            // throws and stops.
            if (0 < m_GachaResult.units.Count)
            {
                unit = m_GachaResult.units[0];

            }
            else if (0 < m_GachaResult.order.Count)
            {
                foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks)
                {
                    unit = deck.units.Find(o => o.Card != null && o.Card.cId == m_GachaResult.order[0].cId);
                }
            }
            else
            {
                throw new System.Exception();
            }

            List<UnitModel.Param> list = new List<UnitModel.Param>();
            list.Add(unit);

            // Characters from any earlier effect are released before new ones are popped.
            m_Players.ForEach(x => Singleton<CharacterManager>.I.DePopCharacter(x, true));
            m_Players.Clear();

            int rarity = 0;
            string animation2Name = Motion.GetAnimationNameByType(6, 0, 0, CardModel.Param.JobStyleScene.Gacha);
            string animation3SName = String.Empty;
            string animation3LName = String.Empty;
            string animation3CName = String.Empty;
            // A non-empty units list is treated as a new character: its motion names come from the
            // card's motion type and weapon type with _s, _l and _cam suffixes, and rarity comes
            // from the card. Otherwise a fixed motion set and the first present item's rarity are
            // used, and that item's rune model is loaded.
            bool isNewChara = (0 < m_GachaResult.units.Count) ? true : false;
            if (isNewChara)
            {
                animation3SName = Motion.GetAnimationNameByType(3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_s";
                animation3LName = Motion.GetAnimationNameByType(3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_l";
                animation3CName = Motion.GetAnimationNameByType(3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_cam";
                rarity = unit.Card.rarity;
            }
            else
            {
                animation3SName = Motion.GetAnimationNameByType(7, 0, 0, CardModel.Param.JobStyleScene.Gacha) + "_s";
                animation3LName = Motion.GetAnimationNameByType(7, 0, 0, CardModel.Param.JobStyleScene.Gacha) + "_l";
                animation3CName = Motion.GetAnimationNameByType(7, 0, 0, CardModel.Param.JobStyleScene.Gacha) + "_cam";
                rarity = m_GachaResult.presentItems[0].rar;

                string runePath = ItemModel.GetModelPath(m_GachaResult.presentItems[0].iId);

                List<string> path = new List<string>();
                path.Add(runePath);
                yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, null));

                m_ObjRainbowRune = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(runePath)) as GameObject;
            }

            yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsCharaGacha(list, false));
            Singleton<CharacterManager>.I.Init();
            objRuneCutSet01.gameObject.AddComponent<GachaCharacterEvent>();

            // Cut02 gets its own popped copy on the cut02 layer, with its state cleared, parented
            // at the cut's origin and given the cut02 clip; the court model's GachaCharacterEvent
            // receives the rarity, the body material and both textures.
            Player playerCut02 = Singleton<CharacterManager>.I.PopGachaCharacter(unit, Vector3.zero, Quaternion.identity, m_ObjGachaEffectCut02.layer);
            playerCut02.StateContext.SetState(null, true);
            m_Players.Add(playerCut02);
            playerCut02.transform.parent = m_ObjGachaEffectCut02.transform;
            playerCut02.transform.localPosition = Vector3.zero;
            playerCut02.transform.localScale = Vector3.one;
            playerCut02.transform.localRotation = Quaternion.identity;
            // レアリティをセット
            GachaCharacterEvent event02 = objRuneCutSet02.gameObject.AddComponent<GachaCharacterEvent>();
            event02.Rarity = rarity;
            event02.RarityMaterial = objRuneCutSet02.transform.Find("body").GetComponent<SkinnedMeshRenderer>().material;
            event02.SilverTexture = m_TextureGachaRaritySilver;
            event02.GoldTexture = m_TextureGachaRarityGold;
            // モーションのセット
            playerCut02.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation2Name), animation2Name);
            playerCut02.gameObject.SetActive(false);

            // A second copy is popped for cut03; when a rune was loaded, this copy's weapon is
            // removed and the rune is attached to the right hand at local origin.
            Player playerCut03 = Singleton<CharacterManager>.I.PopGachaCharacter(unit, Vector3.zero, Quaternion.identity, m_ObjGachaEffectCut03.layer);
            playerCut03.StateContext.SetState(null, true);
            m_Players.Add(playerCut03);
            playerCut03.transform.parent = m_ObjGachaEffectCut03.transform;
            playerCut03.transform.localPosition = Vector3.zero;
            playerCut03.transform.localScale = Vector3.one;
            playerCut03.transform.localRotation = Quaternion.identity;

            if (null != m_ObjRainbowRune)
            {
                playerCut03.CleanupWeapon();
                
                m_ObjRainbowRune.transform.parent = playerCut03.AttachHandR;
                m_ObjRainbowRune.transform.localPosition = Vector3.zero;
                m_ObjRainbowRune.transform.localScale = Vector3.one;
                m_ObjRainbowRune.transform.localRotation = Quaternion.identity;
            }

            // レアリティ設定
            GachaCharacterEvent event03 = playerCut03.gameObject.AddComponent<GachaCharacterEvent>();
            // The cut03 event gets the rarity logo and card id, and both cut03 clips are added by
            // name so Play and CrossFadeQueued can find them.
            event03.ObjLogo = m_ObjGachaEffectRarity;
            event03.CId = unit.Card.cId;
            // モーションのセット
            playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3SName), animation3SName);
            playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3LName), animation3LName);
            playerCut03.gameObject.SetActive(false);

            // ガチャロゴ
            objRearityStar1.SetActive(false);
            objRearityStar2.SetActive(false);
            objRearityStar3.SetActive(false);
            objRearityStar4.SetActive(false);
            objRearityStar5.SetActive(false);
            objRearityRainbow1.SetActive(false);
            objRearityRainbow2.SetActive(false);
            objRearityRainbow3.SetActive(false);
            // Rarity picks the back light and logo: 1 and 2 use light_back_star02, 3 uses star03,
            // 4 or anything else star04. New characters show the matching star (star_05 for
            // default) with new and get; runes show rainbow_lune, rainbow_highlune or
            // raobow_starlune instead. Example: a new rarity 3 character shows star_03, new and
            // get over light_back_star03.
            switch (rarity)
            {
                case 1:
                    event03.ObjBackLight = objLightBack02Star2;
                    if (isNewChara)
                    {
                        objRearityStar1.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow1.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                    break;
                case 2:
                    event03.ObjBackLight = objLightBack02Star2;
                    if (isNewChara)
                    {
                        objRearityStar2.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow1.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                    break;
                case 3:
                    event03.ObjBackLight = objLightBack03Star3;
                    if (isNewChara)
                    {
                        objRearityStar3.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow2.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                    break;
                case 4:
                    event03.ObjBackLight = objLightBack04Rainbow;
                    if (isNewChara)
                    {
                        objRearityStar4.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow3.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                    break;
                default:
                    event03.ObjBackLight = objLightBack04Rainbow;
                    if (isNewChara)
                    {
                        objRearityStar5.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow3.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                    break;
            }

            m_PageActing.SetActive(true);
            // The three parts under "new" start at zero scale.
            objRearityNew.transform.FindChild("polySurface101").gameObject.transform.localScale = new Vector3(0, 0, 0);
            objRearityNew.transform.FindChild("polySurface102").gameObject.transform.localScale = new Vector3(0, 0, 0);
            objRearityNew.transform.FindChild("polySurface103").gameObject.transform.localScale = new Vector3(0, 0, 0);

            Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_C, false);

            // 画面を徐々に明るく
            Singleton<TransitionManager>.I.FadeIn(0.0f, time);
            // Cut01 starts after three quarters of the fade-in, 0.225 seconds with time 0.3.
            yield return new WaitForSeconds(time * 0.75f);

            // start
            m_ObjGachaEffectCut01.gameObject.SetActive(true);
            playerCut02.gameObject.SetActive(false);
            playerCut03.gameObject.SetActive(false);
            Animation anim01 = m_ObjGachaEffectCut01.GetComponentInChildren<Animation>();
            if (anim01 != null)
            {
                anim01.Play();
                
                // Each cut waits for its animation, checking on every fixed update; a tap that
                // sets m_bSkipChara ends the wait early.
                while (anim01.isPlaying && !m_bSkipChara)
                {
                    yield return new WaitForFixedUpdate();
                }
            }

            // cut02
            m_ObjGachaEffectCut01.gameObject.SetActive(false);
            m_ObjGachaEffectCut02.gameObject.SetActive(true);
            // Cut02 is not played at all when cut01 was skipped.
            if (m_bSkipChara != true)
            {
                playerCut02.gameObject.SetActive(true);
                playerCut02.animation.Stop();
                playerCut02.animation.Play(animation2Name);
                Animation anim02 = m_ObjGachaEffectCut02.GetComponentInChildren<Animation>();
                if (anim02 != null)
                {
                    anim02.Play();

                    while (anim02.isPlaying && m_bSkipChara != true)
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }

            }
            // After a skip the screen fades out and back in around the jump to cut03.
            if (m_bSkipChara == true)
            {
                // スキップ時には暗転する
                Singleton<TransitionManager>.I.FadeOut(0.0f, time);
                yield return new WaitForSeconds(time);
                Singleton<TransitionManager>.I.FadeIn(0.0f, time);
            }

            

            // cut03
            m_ObjGachaEffectCut01.gameObject.SetActive(false);
            m_ObjGachaEffectCut02.gameObject.SetActive(false);
            m_ObjGachaEffectCut03.gameObject.SetActive(true);
            playerCut02.gameObject.SetActive(false);
            playerCut03.gameObject.SetActive(true);
            playerCut03.animation.Stop();
            // The short clip plays first and the long one is queued to cross-fade after it.
            playerCut03.animation.Play(animation3SName);
            playerCut03.animation.CrossFadeQueued(animation3LName);
            // When the character starts, every material of the attached rune switches to the
            // rainbow rune shader.
            playerCut03.OnStart = () =>
            {
                if (null != m_ObjRainbowRune)
                {
                    foreach (var m in m_ObjRainbowRune.GetComponentsInChildren<MeshRenderer>())
                    {
                        foreach (var x in m.materials)
                        {
                            x.shader = Shader.Find("Custom/DropItems/RainbowRune");
                        }
                    }
                }
            };
            camAnimaiton03.Stop();
            camAnimaiton03.Play(animation3CName);
            Animation anim03 = m_ObjGachaEffectCut03.GetComponentInChildren<Animation>();
            if (anim03 != null)
            {
                anim03.Play();
                // For a rune result, a tap during cut03 opens the result page straight away.
                if (!isNewChara)
                {
                    m_bSkipCharaLast = true;
                }

                // Cut03 ignores m_bSkipChara and always plays to its end.
                while (anim03.isPlaying)
                {
                    yield return new WaitForFixedUpdate();
                }
            }

            // All three cut animations are stopped before the end flag is set.
            Action<GameObject> stopAnim = (go) =>
            {
                Animation anim = go.GetComponentInChildren<Animation>();
                if (anim != null)
                {
                    anim.Stop();
                }
            };
            stopAnim(m_ObjGachaEffectCut01);
            stopAnim(m_ObjGachaEffectCut02);
            stopAnim(m_ObjGachaEffectCut03);

        }

        // リザルト開始
        m_bEndCharaGachaEffect = true;
    }

    void OpenGachaResultPage()
    {
        // Started from an enumerator, not by name, so StopCoroutine calls that use a name do not
        // stop it.
        StartCoroutine(OpenGachaResultPage_Impl());
    }
    /// <summary>
    /// Clears the single character effect and shows the result window. The collider is raised at
    /// the start; the result callback acts only when the collider is down and raises it at once, so
    /// a second callback while a request is pending does nothing.
    /// </summary>
    IEnumerator OpenGachaResultPage_Impl()
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // 演出ページ非表示
        m_PageActing.SetActive(false);

        // 暗転
        float time = 0.3f;
        Singleton<TransitionManager>.I.FadeOut(0.0f, time);
        yield return new WaitForSeconds(time);

        // 演出専用エフェクトの破棄
        StopCoroutine("OpenGachaEffectPage_Impl");
        // The effect coroutine is stopped by name first so it cannot touch the objects destroyed
        // below.
        if (m_ObjGachaEffectCut01 != null)
        {
            Destroy(m_ObjGachaEffectCut01);
            m_ObjGachaEffectCut01 = null;
        }
        if (m_ObjGachaEffectCut02 != null)
        {
            Destroy(m_ObjGachaEffectCut02);
            m_ObjGachaEffectCut02 = null;
        }
        if (m_ObjGachaEffectCut03 != null)
        {
            Destroy(m_ObjGachaEffectCut03);
            m_ObjGachaEffectCut03 = null;
        }
        if (m_ObjGachaEffectRarity != null)
        {
            Destroy(m_ObjGachaEffectRarity);
            m_ObjGachaEffectRarity = null;
        }

        // Popped characters go back through DePopCharacter, weapon models are destroyed, and
        // effect paths are unloaded and cleared so the next effect starts with an empty list.
        m_Players.ForEach(x => Singleton<CharacterManager>.I.DePopCharacter(x, true));
        m_Players.Clear();
        foreach (var weapon in m_Weapons)
        {
            Destroy(weapon.gameObject);
        }
        m_Weapons.Clear();

        if (m_PathCharaEffect != null && m_PathCharaEffect.Count > 0)
        {
            Singleton<ResourceManager>.I.Unload(m_PathCharaEffect, this);
            m_PathCharaEffect.Clear();
        }

        Util.GCCollect();

        // 背景を元に戻す
        m_ObjGachaBG.SetActive(true);
        // メニュー閉じる
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        // プレハブインスタンス生成
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaCharaResult")) as GameObject;
        UI_GachaCharaResult shopResult = obj.GetComponent<UI_GachaCharaResult>();
        // The result window is parented to this screen with identity local transform and given
        // this screen as Owner.
        shopResult.Owner = this;
        shopResult.transform.parent = transform;
        shopResult.transform.localPosition = Vector3.zero;
        shopResult.transform.localScale = Vector3.one;
        shopResult.transform.localRotation = Quaternion.identity;
        // ダイアログ表示
        shopResult.Open(
            m_GachaResult,
            (ret) =>
            {
                if (Singleton<UIManager>.I.CommonUI.FrontalCollider == false)
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

                    // ret true means pull again: during the deck-select tutorial the tutorial
                    // re-pull runs, otherwise the same gacha is pulled. On success the window is
                    // destroyed as the new effect takes over; either way the collider drops and
                    // the crystal count on the window is refreshed.
                    if (ret)
                    {
                        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckSelectTutorial())
                        {
                            // チュートリアルとして引く
                            RequestTutorialGachaRepull(CurrentGachaMaster, (bool b) =>
                            {
                                if (b == false)
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                }
                                else
                                {
                                    Destroy(obj);
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                }
                                shopResult.RefreshCrystalNum();
                            });
                        }
                        else
                        {
                            RequestCharaGacha(CurrentGachaMaster, (bool b) =>
                            {
                                if (b == false)
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                }
                                else
                                {
                                    Destroy(obj);
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                }
                                shopResult.RefreshCrystalNum();
                            });
                        }
                    }
                    else
                    {
                        // ret false means leave: the list is fetched again, then a map auto-pull
                        // returns to the Area scene while a normal pull rebuilds the character
                        // list.
                        RequestGachaInfo(() =>
                        {
                            Destroy(obj);
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                            if (Singleton<GlobalDataManager>.I.m_Environment.autoPullMapGacha == true)
                            {
                                // Clearing autoPullMapGacha and resetting autoPullMapGachaNum to
                                // -1 ends the map pull, so the next Open shows the normal list.
                                Singleton<GlobalDataManager>.I.m_Environment.autoPullMapGacha = false;
                                Singleton<GlobalDataManager>.I.m_Environment.autoPullMapGachaNum = -1;
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                            }
                            else
                            {
                                OpenCharaGachaPage();
                            }
                        });
                    }
                }
            });
               

    }
    #endregion // GACHA_CHARA

    #region GACHA_CHARA_MULTI
    // 結果
    void OpenGachaMultiEffectPage()
    {
        // Started by name so OpenGachaResultMultiPage can stop it.
        StartCoroutine("OpenGachaMultiEffectPage_Impl");
    }
    /// <summary>
    /// Eleven-result character cut-scene: loads the eleven-cut prefabs, loads all pulled
    /// characters, colours the rune courts by rarity, plays cut01 and cut02 with per-stage
    /// skipping, then runs the per-character descent and opens the multi result itself.
    /// </summary>
    IEnumerator OpenGachaMultiEffectPage_Impl()
    {
        m_IndexRarityList = 0;
        // メニュー閉じる
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        m_PageTop.SetActive(false);
        m_ObjGachaWeaponBG.SetActive(false);

        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        m_bSkipChara = false;
        m_bSkipCharaLast = false;
        m_bEndCharaGachaEffect = false;

        Action<GameObject> SafeDestroy = (obj) =>
        {
            if (obj != null)
            {
                Destroy(obj);
                obj = null;
            }
        };
        SafeDestroy(m_ObjGachaEffectCut01);
        if (m_PathCharaEffect != null)
        {
            if (m_PathCharaEffect.Count > 0)
            {
                Singleton<ResourceManager>.I.Unload(m_PathCharaEffect, this);
                Util.GCCollect();
            }
            m_PathCharaEffect.Clear();
        }
        else
        {
            m_PathCharaEffect = new List<string>();
        }

        
        switch (m_state)
        {
            case State.None:

                // 幕開閉エフェクト再生
                m_AnimGachaBG.Play("zoom");
                while (m_AnimGachaBG.isPlaying)
                {
                    yield return new WaitForFixedUpdate();
                }
                break;
        }
        
        {
            // 暗転
            float time = 0.3f;
            Singleton<TransitionManager>.I.FadeOut(0.0f, time);
            yield return new WaitForSeconds(time);

            // The collider is raised while assets and characters load and dropped again once the
            // acting page is shown.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            yield return new WaitForSeconds(0.1f);

            // 状態更新
            m_state = State.CharacterGacha;
            // Same state switch as the single effect; from here taps are handled by the character
            // branch of OnButton.
            m_ObjGachaBG.SetActive(false);

            

            // Path読み込み
            string pathGachaEffectCut01 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut01.prefab";
            string pathGachaEffectCut02 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut02.prefab";
            string pathGachaEffectCut03 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut03.prefab";
            string pathGachaEffectRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity_fast.prefab";
            string pathTextureGachaRaritySilver = "OutGame/CharacterGacha/Texture/courtcol_silver.png";
            string pathTextureGachaRarityGold = "OutGame/CharacterGacha/Texture/courtcol_gold.png";

            // The eleven-cut prefabs and the fast logo replace the single-cut ones; the court
            // textures are the same files as in the single effect.
            List<string> paths = new List<string>();
            paths.Add(pathGachaEffectCut01);
            paths.Add(pathGachaEffectCut02);
            paths.Add(pathGachaEffectCut03);
            paths.Add(pathGachaEffectRarity);
            paths.Add(pathTextureGachaRaritySilver);
            paths.Add(pathTextureGachaRarityGold);

            // The result goes into m_assets so the descent coroutine can instantiate from it
            // later.
            m_assets = null;
            yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (a)=>m_assets=a));
            m_PathCharaEffect.AddRange(paths);
            yield return new WaitForSeconds(0.1f);

            // 準備
            m_TextureGachaRaritySilver = m_assets.results[pathTextureGachaRaritySilver].asset as Texture;
            m_TextureGachaRarityGold = m_assets.results[pathTextureGachaRarityGold].asset as Texture;
            m_ObjGachaEffectCut01 = GameObject.Instantiate(m_assets.results[pathGachaEffectCut01].asset) as GameObject;
            m_ObjGachaEffectCut01.gameObject.SetActive(false);
            m_ObjGachaEffectCut02 = GameObject.Instantiate(m_assets.results[pathGachaEffectCut02].asset) as GameObject;
            m_ObjGachaEffectCut02.gameObject.SetActive(false);

            List<UnitModel.Param> list = new List<UnitModel.Param>();

            m_Players.ForEach(x => Singleton<CharacterManager>.I.DePopCharacter(x, true));
            m_Players.Clear();

            // Builds the unit list in order: a present item with the order's iId marks a rune
            // result, for which a temporary unit with the order's card and that card's default
            // weapon is made; otherwise the unit is taken from the player's decks by cId.
            foreach (GachaExeModel.OrderItem order in m_GachaResult.order)
            {
                GachaExeModel.PresentItem item = null;
                item = m_GachaResult.presentItems.Find(o=>o.iId==order.iId);

                bool isNewChara = (null == item);
                UnitModel.Param unit = null;
                if(isNewChara)                     {
                    foreach(DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks){
                        unit = deck.units.Find(o=>o.Card != null && o.Card.cId ==order.cId );
                    }
                }
                else{
                    unit = new UnitModel.Param();
                    unit.Card = order.card;
                    unit.Weapon = WeaponModel.GetDefaultWeapon(unit.Card.WeaponType);
                }
                list.Add(unit);
            }
            yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsCharaGacha(list, true));
            Singleton<CharacterManager>.I.Init();
            
            yield return new WaitForSeconds(0.1f);
            
            Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha11_C, false);

            // アクティブ
            m_PageActing.SetActive(true);
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

            // 画面を徐々に明るく
            Singleton<TransitionManager>.I.FadeIn(0.0f, time);
            yield return new WaitForSeconds(time * 0.75f);

            
            m_ObjGachaEffectCut01.gameObject.SetActive(true);

            // Colours up to 11 court models in cut01, ply_courtmodel_1 onwards, one per order
            // entry, stopping early when fewer results exist; rarity 3 or higher gets the gold
            // texture and lower the silver one. Example: rarities 2 and 4 for the first two
            // results make court 1 silver and court 2 gold.
            for(int iIndex=0; iIndex<11; iIndex++){
                if ( m_GachaResult.order == null ){ break; }
                if ( m_GachaResult.order.Count <= iIndex )	{ break;	}
                
                // A missing court child is skipped and the next index is tried.
                Transform transformRune = m_ObjGachaEffectCut01.transform.FindChild("ply_courtmodel_"+(iIndex+1).ToString());
                if ( null != transformRune ){
                    GameObject objRune =transformRune.gameObject;
                    Material materialRune = objRune.transform.Find("body").GetComponent<SkinnedMeshRenderer>().material;
                    if ( null != materialRune ){
                        GachaExeModel.OrderItem order = m_GachaResult.order[iIndex];
                        GachaExeModel.PresentItem item = null;
                        item = m_GachaResult.presentItems.Find(o=>o.iId==order.iId);
                            
                        bool isNewChara = (null == item);
                        UnitModel.Param unit = null;
                        foreach(DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks){
                            unit = deck.units.Find(o=>o.Card != null && o.Card.cId ==order.cId );
                        }
                        {
                            int iRarity = unit.Card.rarity;
                            if ( 3 <= iRarity ){
                                materialRune.mainTexture = m_TextureGachaRarityGold;
                            }else{
                                materialRune.mainTexture = m_TextureGachaRaritySilver;
                            }
                        }
                            
                    }
                }
            }
            
            // The wait for cut01 follows its camera animation child.
            Animation camAnimaiton01 = m_ObjGachaEffectCut01.transform.FindChild("CharaGacha_10ren_cut1_cam").GetComponent<Animation>();
            if (camAnimaiton01 != null)
            {
                camAnimaiton01.Play();

                while (camAnimaiton01.isPlaying && !m_bSkipChara)
                {
                    yield return new WaitForFixedUpdate();
                }
            }

            // cut02
            if (m_bSkipChara == true)
            {
                // スキップ時には暗転する
                Singleton<TransitionManager>.I.FadeOut(0.0f, time);
                yield return new WaitForSeconds(time);
                Singleton<TransitionManager>.I.FadeIn(0.0f, time);
            }

            m_ObjGachaEffectCut01.gameObject.SetActive(false);
            SafeDestroy(m_ObjGachaEffectCut01);

            // The skip flag is cleared after each stage so one tap skips only the stage in
            // progress.
            m_bSkipChara = false;

            m_ObjGachaEffectCut02.gameObject.SetActive(true);
            // Same court colouring for cut02's models, resolving rune results through the present
            // items as in the unit list.
            for(int iIndex=0; iIndex<11; iIndex++){
                if ( m_GachaResult.order == null ){ break; }
                if ( m_GachaResult.order.Count <= iIndex )	{ break;	}
                
                Transform transformRune = m_ObjGachaEffectCut02.transform.FindChild("ply_courtmodel_"+(iIndex+1).ToString());
                if ( null != transformRune ){
                    GameObject objRune =transformRune.gameObject;
                    Material materialRune = objRune.transform.Find("body").GetComponent<SkinnedMeshRenderer>().material;
                    if ( null != materialRune ){
                        GachaExeModel.OrderItem order = m_GachaResult.order[iIndex];
                        GachaExeModel.PresentItem item = null;
                        item = m_GachaResult.presentItems.Find(o=>o.iId==order.iId);
                            
                        bool isNewChara = (null == item);
                        UnitModel.Param unit = null;
                        if(isNewChara){
                            foreach(DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks){
                                unit = deck.units.Find(o=>o.Card != null && o.Card.cId ==order.cId );
                            }
                        }
                        else{
                            unit = new UnitModel.Param();
                            unit.Card = order.card;
                            unit.Weapon = WeaponModel.GetDefaultWeapon(unit.Card.WeaponType);
                        }
                        
                        {
                            int iRarity = unit.Card.rarity;
                            if ( 3 <= iRarity ){
                                materialRune.mainTexture = m_TextureGachaRarityGold;
                            }else{
                                materialRune.mainTexture = m_TextureGachaRaritySilver;
                            }
                        }
                            
                    }
                }
            }
                
            Animation camAnimaiton02 = m_ObjGachaEffectCut02.transform.FindChild("CharaGacha_10ren_cut2_cam").GetComponent<Animation>();
            if (camAnimaiton02 != null)
            {
                camAnimaiton02.Play();
                while (camAnimaiton02.isPlaying && !m_bSkipChara)
                {
                    yield return new WaitForFixedUpdate();
                }
            }

            

            if (m_bSkipChara == true)
            {
                // スキップ時には暗転する
                Singleton<TransitionManager>.I.FadeOut(0.0f, time);
                yield return new WaitForSeconds(time);
                Singleton<TransitionManager>.I.FadeIn(0.0f, time);
            }
            
            {
                m_ObjGachaEffectCut02.gameObject.SetActive(false);
                SafeDestroy(m_ObjGachaEffectCut02);

                // Runs the per-character descent and waits for it; started by name so the result
                // page can stop it separately from this coroutine.
                yield return StartCoroutine("OpenGachaMultiEffectPage_CutScene_Desent");
            }
        }

            
        // リザルト開始
        m_bEndCharaGachaEffect = true;
        // The multi effect opens its own result page at the end, after stopping looping sound
        // effects.
        m_PageActing.SetActive(false);
        Singleton<SoundManager>.I.StopSELoop();
        OpenGachaResultMultiPage();
        yield break;
    }

    /// <summary>
    /// Shows each result of a multi pull in turn in a fresh cut03. For each order it destroys the
    /// previous cut03, logo and rune, instantiates new ones from m_assets, pops the character, sets
    /// the rarity logo and waits for the cut plus one second. A tap breaks out of the whole loop
    /// and skips the remaining results.
    /// </summary>
    IEnumerator OpenGachaMultiEffectPage_CutScene_Desent(){
        m_bSkipChara = false;

        string pathGachaEffectCut03 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut03.prefab";
        string pathGachaEffectRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity_fast.prefab";

        int elem_count = 0;

        foreach(GachaExeModel.OrderItem order in m_GachaResult.order)
        {
            elem_count++;
            GachaExeModel.PresentItem item = null;
            item = m_GachaResult.presentItems.Find(o=>o.iId==order.iId);
                
            bool isNewChara = (null == item);
            UnitModel.Param unit = null;
            if(isNewChara){
                foreach(DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks){
                    unit = deck.units.Find(o=>o.Card != null && o.Card.cId ==order.cId );
                }
            }
            else{
                unit = new UnitModel.Param();
                unit.Card = order.card;
                unit.Weapon = WeaponModel.GetDefaultWeapon(unit.Card.WeaponType);
            }
            
            int rarity = 0;
            string animation2Name = Motion.GetAnimationNameByType(6, 0, 0, CardModel.Param.JobStyleScene.Gacha);
            string animation3SName = String.Empty;
            string animation3LName = String.Empty;
            string animation3CName = String.Empty;

            // The character popped on the previous pass is a child of the old cut03 and is
            // destroyed with it; these characters are not added to m_Players.
            if ( m_ObjGachaEffectCut03!= null){
                Destroy(m_ObjGachaEffectCut03);
                m_ObjGachaEffectCut03 = null;
            }
            if ( m_ObjGachaEffectRarity!= null){
                Destroy(m_ObjGachaEffectRarity);
                m_ObjGachaEffectRarity = null;
            }

            if ( m_ObjRainbowRune!= null){
                Destroy(m_ObjRainbowRune);
                m_ObjRainbowRune = null;
            }
            
            // Fresh cut03 and logo instances come from the assets loaded by the multi effect, so
            // m_assets must still hold them when this coroutine runs.
            m_ObjGachaEffectCut03 = GameObject.Instantiate(m_assets.results[pathGachaEffectCut03].asset) as GameObject;
            m_ObjGachaEffectRarity = GameObject.Instantiate(m_assets.results[pathGachaEffectRarity].asset) as GameObject;
            
            Animation camAnimaiton03 = m_ObjGachaEffectCut03.transform.FindChild("gacha_cut03_camera").GetComponent<Animation>();
            Animation bgAnimaiton03 = m_ObjGachaEffectCut03.transform.FindChild("gacha_cut03_sakaba").GetComponent<Animation>();
            GameObject objLightBack03Star2 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star02").gameObject;
            GameObject objLightBack03Star3 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star03").gameObject;
            GameObject objLightBack03Star4 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star04").gameObject;
            GameObject objRearityStar1 = m_ObjGachaEffectRarity.transform.FindChild("star_01").gameObject;
            GameObject objRearityStar2 = m_ObjGachaEffectRarity.transform.FindChild("star_02").gameObject;
            GameObject objRearityStar3 = m_ObjGachaEffectRarity.transform.FindChild("star_03").gameObject;
            GameObject objRearityStar4 = m_ObjGachaEffectRarity.transform.FindChild("star_04").gameObject;
            GameObject objRearityStar5 = m_ObjGachaEffectRarity.transform.FindChild("star_05").gameObject;
            GameObject objRearityRainbow1 = m_ObjGachaEffectRarity.transform.FindChild("rainbow_lune").gameObject;
            GameObject objRearityRainbow2 = m_ObjGachaEffectRarity.transform.FindChild("rainbow_highlune").gameObject;
            GameObject objRearityRainbow3 = m_ObjGachaEffectRarity.transform.FindChild("raobow_starlune").gameObject;
            GameObject objRearityNew = m_ObjGachaEffectRarity.transform.FindChild("new").gameObject;
            GameObject objRearityGet = m_ObjGachaEffectRarity.transform.FindChild("get").gameObject;
            
            objLightBack03Star2.gameObject.SetActive(false);
            objLightBack03Star3.gameObject.SetActive(false);
            objLightBack03Star4.gameObject.SetActive(false);
            
            m_ObjGachaEffectCut03.gameObject.SetActive(false);
            m_ObjGachaEffectRarity.gameObject.SetActive(false);
            
            // New characters use their own motion names and card rarity; rune results use a fixed
            // motion set, the present item's rarity and a loaded rune model.
            if (isNewChara)
            {
                animation3SName = Motion.GetAnimationNameByType(3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_s";
                animation3LName = Motion.GetAnimationNameByType(3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_l";
                animation3CName = Motion.GetAnimationNameByType(3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_cam";
                rarity = unit.Card.rarity;
            }
            else
            {
                animation3SName = Motion.GetAnimationNameByType(12, 0, 0, CardModel.Param.JobStyleScene.Gacha) + "_s";
                animation3LName = Motion.GetAnimationNameByType(12, 0, 0, CardModel.Param.JobStyleScene.Gacha) + "_l";
                animation3CName = Motion.GetAnimationNameByType(12, 0, 0, CardModel.Param.JobStyleScene.Gacha) + "_cam";
                rarity = item.rar;
                
                string runePath = ItemModel.GetModelPath(order.iId);

                List<string> path = new List<string>();
                path.Add(runePath);
                yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, null));

                m_ObjRainbowRune = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(runePath)) as GameObject;
            }

            // Popped on the cut03 layer and parented at the cut's origin, like the single effect's
            // cut03 character.
            Player playerCut03 = Singleton<CharacterManager>.I.PopGachaCharacter(unit, Vector3.zero, Quaternion.identity, m_ObjGachaEffectCut03.layer);
            playerCut03.StateContext.SetState(null, true);
            playerCut03.transform.parent = m_ObjGachaEffectCut03.transform;
            playerCut03.transform.localPosition = Vector3.zero;
            playerCut03.transform.localScale = Vector3.one;
            playerCut03.transform.localRotation = Quaternion.identity;
            
            // The rune replaces the weapon in the right hand only for rune results.
            if (null != m_ObjRainbowRune && isNewChara == false)
            {
                playerCut03.CleanupWeapon();

                m_ObjRainbowRune.transform.parent = playerCut03.AttachHandR;
                m_ObjRainbowRune.transform.localPosition = Vector3.zero;
                m_ObjRainbowRune.transform.localScale = Vector3.one;
                m_ObjRainbowRune.transform.localRotation = Quaternion.identity;
            }

            // レアリティ設定
            GachaCharacterEvent event03 = playerCut03.gameObject.AddComponent<GachaCharacterEvent>();
            event03.ObjLogo = m_ObjGachaEffectRarity;
            event03.CId = unit.Card.cId;
            // モーションのセット
            playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3SName), animation3SName);
            playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3LName), animation3LName);
            playerCut03.gameObject.SetActive(false);

            // ガチャロゴ
            objRearityStar1.SetActive(false);
            objRearityStar2.SetActive(false);
            objRearityStar3.SetActive(false);
            objRearityStar4.SetActive(false);
            objRearityStar5.SetActive(false);
            objRearityRainbow1.SetActive(false);
            objRearityRainbow2.SetActive(false);
            objRearityRainbow3.SetActive(false);
            // Same rarity mapping as the single effect: 1 and 2 use light_back_star02, 3 uses
            // star03, anything else star04; new characters show the star with new and get, rune
            // results one of the rainbow logos.
            switch (rarity)
            {
                case 1:
                    event03.ObjBackLight = objLightBack03Star2;
                    if (isNewChara)
                    {
                        objRearityStar1.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow1.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                    break;
                case 2:
                    event03.ObjBackLight = objLightBack03Star2;
                    if (isNewChara)
                    {
                        objRearityStar2.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow1.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                    break;
                case 3:
                    event03.ObjBackLight = objLightBack03Star3;
                    if (isNewChara)
                    {
                        objRearityStar3.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow2.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                    break;
                case 4:
                    event03.ObjBackLight = objLightBack03Star4;
                    if (isNewChara)
                    {
                        objRearityStar4.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow3.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                    break;
                default:
                    event03.ObjBackLight = objLightBack03Star4;
                    if (isNewChara)
                    {
                        objRearityStar5.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow3.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                    break;
            }

            // cut03
            m_ObjGachaEffectCut03.gameObject.SetActive(true);
            playerCut03.gameObject.SetActive(true);
            playerCut03.animation.Stop();
            playerCut03.animation.Play(animation3SName);
            playerCut03.animation.CrossFadeQueued(animation3LName);
            playerCut03.OnStart = () =>
                {
                    if (null != m_ObjRainbowRune)
                    {
                        foreach (var m in m_ObjRainbowRune.GetComponentsInChildren<MeshRenderer>())
                        {
                            foreach (var x in m.materials)
                            {
                                x.shader = Shader.Find("Custom/DropItems/RainbowRune");
                            }
                        }
                    }
                };
            camAnimaiton03.Stop();
            camAnimaiton03.Play(animation3CName);
            Animation anim03 = m_ObjGachaEffectCut03.GetComponentInChildren<Animation>();
            if (anim03 != null)
            {
                anim03.Play();

                // Unlike the single cut03, this wait also ends on a tap.
                while (anim03.isPlaying && m_bSkipChara != true)
                {
                    yield return new WaitForFixedUpdate();
                }
            }
            // A tap breaks out of the loop, so the remaining results are not shown; otherwise a
            // one second pause follows each result. Example: 11 unskipped results take eleven cut
            // lengths plus eleven seconds, plus the final second below.
            if (m_bSkipChara == true)
            {
                // スキップする場合は break
                break;
            }
            else
            {
                yield return new WaitForSeconds(1.0f);
            }

            Action<GameObject> stopAnim = (go) =>
            {
                Animation anim = go.GetComponentInChildren<Animation>();
                if (anim != null)
                {
                    anim.Stop();
                }
            };
            stopAnim(m_ObjGachaEffectCut03);

        }

        // One more second after the last result unless the loop was left by a skip.
        if (m_bSkipChara != true)
        {
            yield return new WaitForSeconds(1.0f);
        }

    }


    void OpenGachaResultMultiPage()
    {
        // Started from an enumerator; clears the multi effect and opens the multi result window.
        StartCoroutine(OpenGachaResultMultiPage_Impl());
    }
    /// <summary>
    /// Same teardown as the single result page, but both multi coroutines are stopped by name first
    /// because the descent runs as its own coroutine.
    /// </summary>
    IEnumerator OpenGachaResultMultiPage_Impl()
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // 演出ページ非表示
        m_PageActing.SetActive(false);

        // 暗転
        float time = 0.3f;
        Singleton<TransitionManager>.I.FadeOut(0.0f, time);
        yield return new WaitForSeconds(time);

        // 演出専用エフェクトの破棄
        StopCoroutine("OpenGachaMultiEffectPage_Impl");
        StopCoroutine("OpenGachaMultiEffectPage_CutScene_Desent");
        
        
        if (m_ObjGachaEffectCut01 != null)
        {
            Destroy(m_ObjGachaEffectCut01);
            m_ObjGachaEffectCut01 = null;
        }
        if (m_ObjGachaEffectCut02 != null)
        {
            Destroy(m_ObjGachaEffectCut02);
            m_ObjGachaEffectCut02 = null;
        }
        if (m_ObjGachaEffectCut03 != null)
        {
            Destroy(m_ObjGachaEffectCut03);
            m_ObjGachaEffectCut03 = null;
        }
        if (m_ObjGachaEffectRarity != null)
        {
            Destroy(m_ObjGachaEffectRarity);
            m_ObjGachaEffectRarity = null;
        }

        m_Players.ForEach(x => Singleton<CharacterManager>.I.DePopCharacter(x, true));
        m_Players.Clear();
        foreach (var weapon in m_Weapons)
        {
            Destroy(weapon.gameObject);
        }
        m_Weapons.Clear();
        
        if (m_PathCharaEffect != null && m_PathCharaEffect.Count > 0)
        {
            Singleton<ResourceManager>.I.Unload(m_PathCharaEffect, this);
            m_PathCharaEffect.Clear();
        }

        Util.GCCollect();


        // 背景を元に戻す
        m_ObjGachaBG.SetActive(true);
        // メニュー閉じる
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        // Animation
        m_AnimGachaBG.Play("loop");
        // プレハブインスタンス生成
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaCharaResultMulti")) as GameObject;
        // Unlike the single result page, this one restarts the background loop animation before
        // the window opens.
        UI_GachaCharaResultMulti shopResultMulti = obj.GetComponent<UI_GachaCharaResultMulti>();
        shopResultMulti.Owner = this;
        shopResultMulti.transform.parent = transform;
        shopResultMulti.transform.localPosition = Vector3.zero;
        shopResultMulti.transform.localScale = Vector3.one;
        shopResultMulti.transform.localRotation = Quaternion.identity;
        // ダイアログ表示
        shopResultMulti.Open(
            m_GachaResult,
            (ret) =>
            {
                // Pull again repeats CurrentGachaMaster; leaving always rebuilds the character
                // list, with no map auto-pull check here.
                if (Singleton<UIManager>.I.CommonUI.FrontalCollider == false)
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

                    if (ret)
                    {
                        RequestCharaGacha(CurrentGachaMaster, (bool b) =>
                        {
                            if (b == false)
                            {
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            }
                            else
                            {
                                Destroy(obj);
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            }
                            shopResultMulti.RefreshCrystalNum();
                        });
                    }
                    else
                    {
                        RequestGachaInfo(() =>
                        {
                            Destroy(obj);
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            OpenCharaGachaPage();
                        });
                    }
                }
            });

        
    }
    #endregion // GACHA_CHARA_MULTI

    #region GACHA_WEAPON

    /// <summary>
    /// Id of the last weapon gacha chosen, or TUTORIAL before any has been chosen.
    /// </summary>
    public GachaWeaponInfoModel.Param.Info.GACHA_INDEX LastWeaponGachaId
    {
        get
        {
            if(lastWeaponGachaInfo == null)
            {
                return GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL;
            }
            return lastWeaponGachaInfo.Id;
        }
    }

    public GachaWeaponInfoModel.Param.Info LastWeaponGachaInfo
    {
        get { return lastWeaponGachaInfo; }
    }

    /// <summary>
    /// ガチャ一覧画面開く
    /// </summary>
    private void OpenGachaWeaponTopPage()
    {
        // Rebuilds the weapon list page with the same downward stacking as the character list, but
        // with the weapon background, a 12 unit gap, no skipping of gachas without cards, and a
        // crystal prefab chosen by IsEnableWeaponSkill.
        m_state = State.None;

        // メニュー開く
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

        // 音楽鳴らす
        Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha, true);

        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        m_PageTop.SetActive(true);
        m_PageActing.SetActive(false);
        m_ObjGachaBG.SetActive(false);
        m_ObjGachaWeaponBG.SetActive(true);
        m_ButtonGachaWeapon.gameObject.SetActive(false);
        m_ButtonGachaChara.gameObject.SetActive(true);

        // メニューリストアイテムを破棄
        foreach (GameObject obj in m_ObjectListItems)
        {
            Destroy(obj);
        }
        m_ObjectListItems.Clear();

        // ガチャリストのUI追加
        float posUi = 0;

        // Weapon banner factory: same placement and returned height as the character version. Its
        // STORY link also hides the weapon background, and its EXE_GACHA link opens the single
        // effect for num 1 and the multi effect for num above 1.
        Func<GachaWeaponInfoModel.Param.Info, float> createGachaEventBanner = (gacha) =>
        {
            float addPosUi = 0.0f;
            GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaEventBanner")) as GameObject;
            m_ObjectListItems.Add(obj);
            obj.transform.parent = m_PanelGacha.transform;
            obj.transform.localPosition = new Vector3(0, posUi, 0);
            // 拡大するのをなめらかに
            obj.transform.localScale = Vector3.one;
            // スクリプト取得
            UI_GachaEventBanner cGachaEventBanner = obj.GetComponent<UI_GachaEventBanner>();
            cGachaEventBanner.weaponBannerInfo.LinkType = gacha.LinkType;
            cGachaEventBanner.weaponBannerInfo.LinkUrl = gacha.linkUrl;
            cGachaEventBanner.weaponBannerInfo.master = gacha;
            if (m_AssetsGachaWeaponImg != null && m_AssetsGachaWeaponImg.results.ContainsKey(gacha.PathBannerImg))
            {
                AssetModel assetModel = m_AssetsGachaWeaponImg.results[gacha.PathBannerImg];
                cGachaEventBanner.Setup(assetModel);
                addPosUi = cGachaEventBanner.Height;
            }

            switch (cGachaEventBanner.weaponBannerInfo.LinkType)
            {
                case GachaWeaponInfoModel.Param.Info.LINK_TYPE.NEWS:
                    cGachaEventBanner.weaponBannerInfo.LinkUrl = gacha.NewsLinkUrl;

                    cGachaEventBanner.m_OnButton = (UI_GachaEventBanner b) =>
                    {
                        if (b.weaponBannerInfo != null)
                        {
                            Singleton<NotificationManager>.I.Open(b.weaponBannerInfo.LinkUrl);
                        }
                    };
                    break;
                case GachaWeaponInfoModel.Param.Info.LINK_TYPE.EXE_GACHA:
                    cGachaEventBanner.m_OnButton = (UI_GachaEventBanner b) =>
                    {
                        if (b.weaponBannerInfo != null && b.weaponBannerInfo.master != null)
                        {
                            RequestWeaponGacha(b.weaponBannerInfo.master,
                                (bool isSuccess) =>
                                {
                                    if (isSuccess)
                                    {
                                        if (b.weaponBannerInfo.master.num == 1)
                                        {
                                            OpenGachaWeaponEffectPage();
                                        }
                                        else if(b.weaponBannerInfo.master.num > 1)
                                        {
                                            OpenGachaWeaponMultiEffectPage();
                                        }
                                    }
                                });
                        }
                    };
                    break;
                case GachaWeaponInfoModel.Param.Info.LINK_TYPE.STORY:
                    cGachaEventBanner.m_OnButton = (UI_GachaEventBanner b) =>
                    {
                        if (b.weaponBannerInfo != null)
                        {
                            string path = b.weaponBannerInfo.LinkUrl;
                            m_PageTop.SetActive(false);
                            m_ObjGachaBG.SetActive(false);
                            m_ObjGachaWeaponBG.SetActive(false);

                            Singleton<UIManager>.I.CommonUI.OpenTalk(
                                path,
                                gameObject,
                                () =>
                                {
                                    OpenGachaWeaponTopPage();
                                });
                        }
                    };
                    break;
                default:
                case GachaWeaponInfoModel.Param.Info.LINK_TYPE.NONE:
                    cGachaEventBanner.SetEnableHit(false);
                    break;
            }

            obj.SetActive(false);
            return addPosUi;
        };

        // ImmediatelyBelow banners go first, above every crystal row.
        foreach (GachaWeaponInfoModel.Param.Info gacha in m_GachaWeaponInfo.gachaMasterList)
        {
            if (String.IsNullOrEmpty(gacha.bannerImg) || gacha.AdPlacementType != GachaWeaponInfoModel.Param.Info.AD_PLACEMENT_TYPE.ImmediatelyBelow)
            {
                continue;
            }

            posUi -= createGachaEventBanner(gacha);
        }

        int maxGachaCount = m_GachaWeaponInfo.gachaMasterList.Count;
        foreach (GachaWeaponInfoModel.Param.Info gachaInfo in m_GachaWeaponInfo.gachaMasterList)
        {
            if (!String.IsNullOrEmpty(gachaInfo.bannerImg) && gachaInfo.AdPlacementType == GachaWeaponInfoModel.Param.Info.AD_PLACEMENT_TYPE.ImmediatelyAbove)
            {
                posUi -= createGachaEventBanner(gachaInfo);
            }

            int idx = m_GachaWeaponInfo.gachaMasterList.IndexOf(gachaInfo);
            bool isLast = (maxGachaCount - 1) == idx;

            // The _v2 crystal prefab is used when weapon skills are enabled; both prefabs must
            // carry UI_GachaWeaponCrystal.
            string path = Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill ? "UI/Prefabs/Gacha/UI_GachaWeaponCrystal_v2" : "UI/Prefabs/Gacha/UI_GachaWeaponCrystal";

            // プレハブインスタンス生成
            GameObject crystalObj = UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
            // スクリプト取得
            UI_GachaWeaponCrystal cGachaCrystal2 = crystalObj.GetComponent<UI_GachaWeaponCrystal>();
            m_ObjectListItems.Add(crystalObj);
            crystalObj.transform.parent = m_PanelGacha.transform;
            // 拡大するのをなめらかに
            crystalObj.transform.localScale = Vector3.one;
            crystalObj.transform.localPosition = new Vector3(0, posUi, 0);
            cGachaCrystal2.SetupSpriteBottom(isLast);

            // After a successful pull, num 1 opens the single effect and num above 1 the multi
            // effect; with num 0 or less nothing opens.
            cGachaCrystal2.Setup(gachaInfo, (info) =>
                {
                    RequestWeaponGacha(info, (b) =>
                    {
                        if (b == true)
                        {
                            if (info.num == 1)
                            {
                                OpenGachaWeaponEffectPage();
                            }
                            else if(info.num > 1)
                            {
                                OpenGachaWeaponMultiEffectPage();
                            }
                        }
                    });
                }
            );
            if (!String.IsNullOrEmpty(gachaInfo.buttonImg))
            {
                string pathb = gachaInfo.PathButtonImg;
                if (m_AssetsGachaWeaponImg != null && m_AssetsGachaWeaponImg.results.ContainsKey(pathb))
                {
                    AssetModel assetModel = m_AssetsGachaWeaponImg.results[pathb];
                    cGachaCrystal2.SetupButtonTexture(assetModel);
                }
            }
            // Weapon rows use a 12 unit gap instead of 10.
            posUi -= cGachaCrystal2.Height;
            posUi -= 12;
            crystalObj.SetActive(false);
        }


        if (m_ObjectListItems.Count > 0)
        {
            // アイテムの表示を一括で変更
            m_ObjectListItems.ForEach((x) => x.SetActive(true));

            // The weapon terms row uses its own prefab but is read through UI_GachaTermsRune for
            // its height.
            GameObject termsRune = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsWeapon")) as GameObject;
            m_ObjectListItems.Add(termsRune);
            termsRune.transform.parent = m_PanelGacha.transform;
            termsRune.transform.localScale = Vector3.one;
            termsRune.transform.localPosition = new Vector3(0, posUi, 0);
            posUi -= termsRune.GetComponent<UI_GachaTermsRune>().Height;
            posUi -= 12;

            GameObject termsLink = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsLink")) as GameObject;
            m_ObjectListItems.Add(termsLink);
            termsLink.transform.parent = m_PanelGacha.transform;
            termsLink.transform.localScale = Vector3.one;
            termsLink.transform.localPosition = new Vector3(0, posUi, 0);

            m_LabelNotFound.gameObject.SetActive(false);
        }
        else
        {
            // ガチャに対応したキャラがいなかった
            m_LabelNotFound.gameObject.SetActive(true);
        }

        // スクロールビューのリセット
        ResetScrollViewWeapon();
        // イベントバナーを設定
        SetupEventBanner();

        TutorialGachaWeaponTop();
    }


    private void RequestWeaponGacha(GachaWeaponInfoModel.Param.Info gachaInfo, Action<bool> onComplete = null)
    {
        // Starts a weapon pull with the same price check as RequestCharaGacha: too few crystals
        // opens the shortage dialog with no request. lastWeaponGachaInfo is set before the
        // free-or-confirm branch, and paid pulls confirm with GACHA_CONFIRM_FORGE filled with
        // price and current crystals. onComplete gets the request's outcome, or false on any
        // decline.
        if (gachaInfo.crystalNum > Singleton<GlobalDataManager>.I.m_Player.status.crystal)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.YesNo,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
                    (Dialog.Result s) =>
                    {
                        if (s == Dialog.Result.Yes) {
                            GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                            obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                            obj.transform.localScale = Vector3.one;
                            obj.transform.localPosition = Vector3.zero;
                            UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
                            purchase.m_OnClose = (bool bPurchased) => {
                                Destroy(purchase.gameObject);
                                if (onComplete != null) {
                                    onComplete(false);
                                }
                            };
                        } else if (onComplete != null) {
                            onComplete(false);
                        }
                    }, false);
            return;
        }

        GachaWeaponExeSendParam sendParam = new GachaWeaponExeSendParam();
        sendParam.gId = gachaInfo.id;
        sendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
        lastWeaponGachaInfo = gachaInfo;
        if (0 >= gachaInfo.crystalNum)
        {
            RequestExeGachaWeapon(sendParam, onComplete);
        }
        else
        {
            string message =
                string.Format(
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_CONFIRM_FORGE),
                    gachaInfo.crystalNum,
                    Singleton<GlobalDataManager>.I.m_Player.status.crystal);
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.YesNo,
                message,
                (Dialog.Result sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        RequestExeGachaWeapon(sendParam, onComplete);
                    }
                    else
                    {
                        if (onComplete != null)
                        {
                            onComplete(false);
                        }
                    }
                },
                false);
        }

    }

    /// <summary>
    /// Weapon-side copy of UnloadAssetsGachaCharaImg, with the same early return when
    /// ResourceManager is no longer valid.
    /// </summary>
    void UnloadAssetsGachaWeaponImg()
    {
        if (!Singleton<ResourceManager>.IsValid())
        {
            return;
        }
        if (m_AssetsGachaWeaponImg != null)
        {
            foreach (var path in m_AssetsGachaWeaponImg.results.Keys)
            {
                Singleton<ResourceManager>.I.Unload(path, this);
            }
            m_AssetsGachaWeaponImg.results.Clear();
            m_AssetsGachaWeaponImg = null;
        }
    }

    /// <summary>
    /// Replaces the weapon list images the same way LoadAllGachaCharaImg does for characters.
    /// </summary>
    void LoadAllGachaWeaponImg(GachaWeaponInfoModel.Param gachaInfo, Action onComplete)
    {
        //一旦アンロードする
        UnloadAssetsGachaWeaponImg();

        List<string> paths = new List<string>();
        foreach (GachaWeaponInfoModel.Param.Info gm in gachaInfo.gachaMasterList)
        {
            if (!String.IsNullOrEmpty(gm.bannerImg))
            {
                paths.Add(gm.PathBannerImg);
            }
            if (!String.IsNullOrEmpty(gm.buttonImg))
            {
                paths.Add(gm.PathButtonImg);
            }
        }

        Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (assetsModel) =>
            {
                m_AssetsGachaWeaponImg = assetsModel;
                onComplete();
            });
    }

    // 結果
    void OpenGachaWeaponEffectPage()
    {
        // Started by name so OpenGachaWeaponResultPage can stop it.
        StartCoroutine("OpenGachaWeaponEffectPage_Impl");
    }
    /// <summary>
    /// Single weapon cut-scene: tears down the previous weapon effect, fades, loads the forge
    /// effect, rarity logo, three forge textures and the weapon model, wires every
    /// GachaWeaponEvent, attaches the weapon and plays until the animation ends. The result page
    /// opens only from a tap.
    /// </summary>
    IEnumerator OpenGachaWeaponEffectPage_Impl()
    {
        // Set before any wait so taps during the fade already route to the weapon branch of
        // OnButton.
        m_state = State.WeaponGacha;

        Action<GameObject> SafeDestroy = (obj) =>
        {
            if (obj != null)
            {
                Destroy(obj);
                obj = null;
            }
        };
        // m_ObjGachaWeaponEffectRarity is a child of the effect it came from, and
        // m_ObjGachaEffectRarity is shared with the character effects; all three are cleared
        // before new ones are made.
        SafeDestroy(m_ObjGachaWeaponEffect);
        SafeDestroy(m_ObjGachaWeaponEffectRarity);
        SafeDestroy(m_ObjGachaEffectRarity);
        if (m_PathEffect != null)
        {
            if (m_PathEffect.Count > 0)
            {
                Singleton<ResourceManager>.I.Unload(m_PathEffect, this);
                Util.GCCollect();
            }

            m_PathEffect.Clear();
        }
        else
        {
            m_PathEffect = new List<string>();
        }

        // 暗転
        float time = Singleton<GlobalDataManager>.I.m_Environment.autoPullMapWeaponGacha ? 0.0f : 0.3f;
        // A map auto-pull uses a fade time of 0, so its effect appears without a timed black fade.
        Singleton<TransitionManager>.I.FadeOut(0.0f, time);
        yield return new WaitForSeconds(time);


        // メニュー閉じる
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        m_PageTop.SetActive(false);
        m_PageActing.SetActive(true);
        m_ObjGachaBG.SetActive(false);
        m_ObjGachaWeaponBG.SetActive(false);

        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        // isNew is true when no stock weapon has the first result's wId.
        bool isNew = 0 > Singleton<GlobalDataManager>.I.m_Player.stockWeapons.FindIndex(o => o.wId == m_GachaWeaponResult.weapons[0].wId);

        string pathBGTextureNormal = "OutGame/WeaponGacha/Textures/bukigachakamado.png";
        string pathBGTextureSilver = "OutGame/WeaponGacha/Textures/bukigachakamado_silver.png";
        string pathBGTextureGold = "OutGame/WeaponGacha/Textures/bukigachakamado_gold.png";
        string pathGachaWeaponEffect = "OutGame/WeaponGacha/Prefabs/WeaponGacha.prefab";
        string pathGachaEffectRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity.prefab";

        // 武器モデル開く
        string pathWeaponModel = m_GachaWeaponResult.weapons[0].GetModelPath();

        List<string> paths = new List<string>();
        paths.Add(pathGachaWeaponEffect);
        paths.Add(pathGachaEffectRarity);
        paths.Add(pathBGTextureNormal);
        paths.Add(pathBGTextureSilver);
        paths.Add(pathBGTextureGold);
        paths.Add(pathWeaponModel);

        AssetsModel assets = null;
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (a) => assets = a));
        m_PathEffect.AddRange(paths);

        // 準備
        m_ObjGachaWeaponEffect = GameObject.Instantiate(assets.results[pathGachaWeaponEffect].asset) as GameObject;
        WeaponGacha weaponGacha = m_ObjGachaWeaponEffect.GetComponent<WeaponGacha>();
        // sharedMaterial is changed, so every renderer using that material shows the normal
        // texture until an event swaps it.
        weaponGacha.m_MeshRendererLion.sharedMaterial.mainTexture = assets.results[pathBGTextureNormal].asset as Texture;

        // Back light by rarity: 4 or more uses the super rare child, 3 the rare child, anything
        // lower the normal one; e.g. rar 3 selects m_ObjRare.
        if (4 <= m_GachaWeaponResult.weapons[0].rar)
        {
            m_ObjGachaWeaponEffectRarity = weaponGacha.m_ObjSuperRare;
        }
        else if (3 <= m_GachaWeaponResult.weapons[0].rar)
        {
            m_ObjGachaWeaponEffectRarity = weaponGacha.m_ObjRare;
        }
        else
        {
            m_ObjGachaWeaponEffectRarity = weaponGacha.m_ObjNormal;
        }

        m_ObjGachaEffectRarity = GameObject.Instantiate(assets.results[pathGachaEffectRarity].asset) as GameObject;
        m_ObjGachaEffectRarity.SetActive(false);
        GameObject objRearityStar1 = m_ObjGachaEffectRarity.transform.FindChild("star_01").gameObject;
        GameObject objRearityStar2 = m_ObjGachaEffectRarity.transform.FindChild("star_02").gameObject;
        GameObject objRearityStar3 = m_ObjGachaEffectRarity.transform.FindChild("star_03").gameObject;
        GameObject objRearityStar4 = m_ObjGachaEffectRarity.transform.FindChild("star_04").gameObject;
        GameObject objRearityStar5 = m_ObjGachaEffectRarity.transform.FindChild("star_05").gameObject;
        GameObject objRearityRainbow1 = m_ObjGachaEffectRarity.transform.FindChild("rainbow_lune").gameObject;
        GameObject objRearityRainbow2 = m_ObjGachaEffectRarity.transform.FindChild("rainbow_highlune").gameObject;
        GameObject objRearityRainbow3 = m_ObjGachaEffectRarity.transform.FindChild("raobow_starlune").gameObject;
        GameObject objRearityNew = m_ObjGachaEffectRarity.transform.FindChild("new").gameObject;


        // Every GachaWeaponEvent under the effect gets the same rarity, textures, material, back
        // light and logo.
        GachaWeaponEvent[] gachaEvents = m_ObjGachaWeaponEffect.GetComponentsInChildren<GachaWeaponEvent>();
        foreach (GachaWeaponEvent eventItem in gachaEvents)
        {
            eventItem.Rarity = m_GachaWeaponResult.weapons[0].rar;
            eventItem.SilverTexture = assets.results[pathBGTextureSilver].asset as Texture;
            eventItem.GoldTexture = assets.results[pathBGTextureGold].asset as Texture;
            eventItem.RarityMaterial = weaponGacha.m_MeshRendererLion.sharedMaterial;
            eventItem.ObjBackLight = m_ObjGachaWeaponEffectRarity;
            eventItem.ObjLogo = m_ObjGachaEffectRarity;
        }
        m_ObjGachaWeaponEffect.gameObject.SetActive(false);

        m_ObjGachaWeaponEffectRarity.gameObject.SetActive(false);
        objRearityRainbow1.SetActive(false);
        objRearityRainbow2.SetActive(false);
        objRearityRainbow3.SetActive(false);
        objRearityStar1.SetActive(false);
        objRearityStar2.SetActive(false);
        objRearityStar3.SetActive(false);
        objRearityStar4.SetActive(false);
        objRearityStar5.SetActive(false);

        // One star is shown for the rarity, star_05 for anything outside 1 to 4, and new only when
        // isNew.
        switch (m_GachaWeaponResult.weapons[0].rar)
        {
            case 1:
                objRearityStar1.SetActive(true);
                break;
            case 2:
                objRearityStar2.SetActive(true);
                break;
            case 3:
                objRearityStar3.SetActive(true);
                break;
            case 4:
                objRearityStar4.SetActive(true);
                break;
            default:
                objRearityStar5.SetActive(true);
                break;
        }
        objRearityNew.SetActive(isNew);

        // Every material on the weapon's mesh and skinned renderers is switched to the unlit
        // mobile shader; reading .materials gives each renderer its own material copies.
        // MaterialDisposer is then added to the weapon object.
        GameObject objWeapon = GameObject.Instantiate(assets.results[pathWeaponModel].asset) as GameObject;
        var customShader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
        var renderers = new List<Renderer>();
        renderers.AddRange(objWeapon.GetComponentsInChildren<MeshRenderer>());
        renderers.AddRange(objWeapon.GetComponentsInChildren<SkinnedMeshRenderer>());
        foreach (var r in renderers)
        {
            foreach (var m in r.materials)
            {
                m.shader = customShader;
            }
        }

        objWeapon.AddComponent<MaterialDisposer>();

        m_Weapons.Add(objWeapon);
        // The transform is reset after AttachWeapon so the model sits at the attach point's
        // origin.
        weaponGacha.AttachWeapon(objWeapon, m_GachaWeaponResult.weapons[0].WeaponType);

        objWeapon.transform.localPosition = Vector3.zero;
        objWeapon.transform.localScale = Vector3.one;
        objWeapon.transform.localRotation = Quaternion.identity;

        // 音鳴らす
        Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_W, false);
        Singleton<SoundManager>.I.Play(SoundManager.SE.weapongacha, false, 0.0f);
        m_ObjGachaWeaponEffect.gameObject.SetActive(true);


        weaponGacha.Play();

        // 画面を徐々に明るく
        Singleton<TransitionManager>.I.FadeIn(0.0f, time);
        yield return new WaitForSeconds(time * 0.75f);

        Animation anim = m_ObjGachaWeaponEffect.GetComponentInChildren<Animation>();
        // Waits each frame until the effect animation ends; a missing Animation ends the wait at
        // once.
        while (null != anim && anim.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // おすすめガチャを指差し(チュートリアルの１つ目武器ガチャは戻れないので次のガチャを指差し)
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial())
        {
            CreateFinger(
                m_ButtonGachaChara.gameObject,
                true,
                true,
                false);
        }
        else
        {
            DestroyFinger(true);
        }
    }

    void OpenGachaWeaponMultiEffectPage()
    {
        // Started by name so OpenWeaponResultMultiPage_Imp can stop it.
        StartCoroutine("OpenGachaWeaponMultiEffectPage_Impl");
    }
    /// <summary>
    /// Multi weapon cut-scene for 5, 11 or another number of results. It prepares one rarity logo
    /// and one hidden weapon model per result in result order, then lets the effect's events walk
    /// those lists through UpdateRarity, UpdateRarityLogo and UpdateWeaponModel; the result opens
    /// from the fade-out event, the end of the animation or a tap, whichever comes first.
    /// </summary>
    IEnumerator OpenGachaWeaponMultiEffectPage_Impl()
    {
        m_state = State.WeaponGacha;

        Action<GameObject> SafeDestroy = (obj) =>
        {
            if (obj != null)
            {
                Destroy(obj);
                obj = null;
            }
        };
        SafeDestroy(m_ObjGachaWeaponEffect);
        SafeDestroy(m_ObjGachaWeaponEffectRarity);
        SafeDestroy(m_ObjGachaEffectRarity);

        // Logos left from an earlier run are destroyed; when none exist the list is created for
        // the loop below.
        if (m_ObjGachaWeaponEffectRarities != null)
        {
            foreach (var effect in m_ObjGachaWeaponEffectRarities)
            {
                if (effect != null)
                {
                    Destroy(effect);
                }
            }
            m_ObjGachaWeaponEffectRarities.Clear();
            m_ObjGachaWeaponEffectRarities = null;
        }
        else
        {
            m_ObjGachaWeaponEffectRarities = new List<GameObject>();
        }

        if (m_PathEffect != null)
        {
            if (m_PathEffect.Count > 0)
            {
                Singleton<ResourceManager>.I.Unload(m_PathEffect, this);
                Util.GCCollect();
            }

            m_PathEffect.Clear();
        }
        else
        {
            m_PathEffect = new List<string>();
        }

        // 暗転
        float time = 0.3f;
        Singleton<TransitionManager>.I.FadeOut(0.0f, time);
        yield return new WaitForSeconds(time);

        // メニュー閉じる
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        m_PageTop.SetActive(false);
        m_PageActing.SetActive(true);
        m_ObjGachaBG.SetActive(false);
        m_ObjGachaWeaponBG.SetActive(false);

        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        // 武器が新しいかどうかをリストから先に求めておく。
        Dictionary<int, bool> newWeapons = new Dictionary<int, bool>();
        // New flags are computed once per distinct wId before any logo is made, so duplicates in
        // one pull share the flag; e.g. two copies of an unowned weapon both show new.
        foreach (var weapon in m_GachaWeaponResult.weapons)
        {
            int wId = weapon.wId;
            if (!newWeapons.ContainsKey(wId))
            {
                bool isNewWeapon = 0 > Singleton<GlobalDataManager>.I.m_Player.stockWeapons.FindIndex(o => o.wId == weapon.wId);
                newWeapons.Add(wId, isNewWeapon);
            }
        }

        string pathBGTextureNormal = "OutGame/WeaponGacha/Textures/bukigachakamado.png";
        string pathBGTextureSilver = "OutGame/WeaponGacha/Textures/bukigachakamado_silver.png";
        string pathBGTextureGold = "OutGame/WeaponGacha/Textures/bukigachakamado_gold.png";
        string pathGachaWeaponEffect = "OutGame/WeaponGacha/Prefabs/WeaponGacha.prefab";
        // The effect prefab depends on the count: 5 results use WeaponGachaFive, 11 use
        // WeaponGachaTen, and any other count keeps the WeaponGacha prefab.
        if (5 == m_GachaWeaponResult.weapons.Count())
        {
            pathGachaWeaponEffect = "OutGame/WeaponGacha/Prefabs/WeaponGachaFive.prefab";
        }
        else if (11 == m_GachaWeaponResult.weapons.Count())
        {
            pathGachaWeaponEffect = "OutGame/WeaponGacha/Prefabs/WeaponGachaTen.prefab";
        }
        string pathGachaEffectRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity_fast.prefab";

        // 武器モデル読み込み
        List<string> weaponPaths = new List<string>();
        // Model paths are added per result, so duplicates appear in the load list and in
        // m_PathEffect as often as they were pulled.
        m_GachaWeaponResult.weapons.ForEach(w => weaponPaths.Add(w.GetModelPath()));

        List<string> paths = new List<string>();
        paths.Add(pathGachaWeaponEffect);
        paths.Add(pathGachaEffectRarity);
        paths.Add(pathBGTextureNormal);
        paths.Add(pathBGTextureSilver);
        paths.Add(pathBGTextureGold);
        paths.AddRange(weaponPaths);

        AssetsModel assets = null;
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (a) => assets = a));
        m_PathEffect.AddRange(paths);

        // 準備
        m_ObjGachaWeaponEffect = GameObject.Instantiate(assets.results[pathGachaWeaponEffect].asset) as GameObject;
        WeaponGachaMultiple weaponGachaMulti = m_ObjGachaWeaponEffect.GetComponent<WeaponGachaMultiple>();

        // 背景差し替え
        UnityEngine.Texture bgTexture = assets.results[pathBGTextureNormal].asset as Texture;
        weaponGachaMulti.SetLionTexture(bgTexture);

        // For each result in order, a hidden rarity logo with its star and new flag goes into
        // m_ObjGachaWeaponEffectRarities and a hidden unlit weapon model into m_Weapons, keeping
        // index i of both lists tied to weapons[i].
        foreach (var weapon in m_GachaWeaponResult.weapons)
        {
            GameObject weaponLogo = GameObject.Instantiate(assets.results[pathGachaEffectRarity].asset) as GameObject;
            weaponLogo.SetActive(false);
            GameObject objRearityStar1 = weaponLogo.transform.FindChild("star_01").gameObject;
            GameObject objRearityStar2 = weaponLogo.transform.FindChild("star_02").gameObject;
            GameObject objRearityStar3 = weaponLogo.transform.FindChild("star_03").gameObject;
            GameObject objRearityStar4 = weaponLogo.transform.FindChild("star_04").gameObject;
            GameObject objRearityStar5 = weaponLogo.transform.FindChild("star_05").gameObject;
            GameObject objRearityRainbow1 = weaponLogo.transform.FindChild("rainbow_lune").gameObject;
            GameObject objRearityRainbow2 = weaponLogo.transform.FindChild("rainbow_highlune").gameObject;
            GameObject objRearityRainbow3 = weaponLogo.transform.FindChild("raobow_starlune").gameObject;
            GameObject objRearityNew = weaponLogo.transform.FindChild("new").gameObject;

            weaponLogo.SetActive(false);
            objRearityRainbow1.SetActive(false);
            objRearityRainbow2.SetActive(false);
            objRearityRainbow3.SetActive(false);
            objRearityStar1.SetActive(false);
            objRearityStar2.SetActive(false);
            objRearityStar3.SetActive(false);
            objRearityStar4.SetActive(false);
            objRearityStar5.SetActive(false);

            switch (weapon.rar)
            {
                case 1:
                    objRearityStar1.SetActive(true);
                    break;
                case 2:
                    objRearityStar2.SetActive(true);
                    break;
                case 3:
                    objRearityStar3.SetActive(true);
                    break;
                case 4:
                    objRearityStar4.SetActive(true);
                    break;
                default:
                    objRearityStar5.SetActive(true);
                    break;
            }
            bool isNewWeapon = newWeapons.ContainsKey(weapon.wId) ? newWeapons[weapon.wId] : false;
            objRearityNew.SetActive(isNewWeapon);
            m_ObjGachaWeaponEffectRarities.Add(weaponLogo);


            // Each model is looked up by its own path, so duplicate results each get their own
            // instance from the same loaded asset.
            GameObject objWeapon = GameObject.Instantiate(assets.results[weapon.GetModelPath()].asset) as GameObject;
            var customShader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
            var renderers = new List<Renderer>();
            renderers.AddRange(objWeapon.GetComponentsInChildren<MeshRenderer>());
            renderers.AddRange(objWeapon.GetComponentsInChildren<SkinnedMeshRenderer>());
            foreach (var r in renderers)
            {
                foreach (var m in r.materials)
                {
                    m.shader = customShader;
                }
            }

            objWeapon.SetActive(false);
            m_Weapons.Add(objWeapon);
        }
        
        // 設定
        foreach (GachaWeaponEvent eventItem in m_ObjGachaWeaponEffect.GetComponentsInChildren<GachaWeaponEvent>())
        {
            // Events start with the first result's rarity, the first forge material and no back
            // light or logo; the four callbacks then swap in the next model, rarity and logo, or
            // open the result, whenever the event invokes them.
            eventItem.Rarity = m_GachaWeaponResult.weapons[0].rar;
            eventItem.SilverTexture = assets.results[pathBGTextureSilver].asset as Texture;
            eventItem.GoldTexture = assets.results[pathBGTextureGold].asset as Texture;
            eventItem.RarityMaterial = weaponGachaMulti.m_MeshRendererLionList[0].sharedMaterial;
            eventItem.ObjBackLight = null;
            eventItem.ObjLogo = null;
            eventItem.OnChangeModelAction = (item) => { UpdateWeaponModel(weaponGachaMulti); };
            eventItem.OnChangeTexturePreAction = (item) => { UpdateRarity(weaponGachaMulti, item); };
            eventItem.OnFadeOutAction = (item) => { weaponGachaMulti.Stop(); this.OpenGachaWeaponResultMultiPage(); };
            eventItem.OnRareryLogoPreAction = (item) => { UpdateRarityLogo(weaponGachaMulti, item); };
        }
        // All three counters restart at 0 so the first callback of each kind uses weapons[0].
        m_IndexRarityList = 0;
        m_IndexLogoList = 0;
        m_IndexWeaponModel = 0;
        

        // Music and the one-shot sound effect follow the result count, with the single-pull pair
        // as the default.
        switch (m_GachaWeaponResult.weapons.Count)
        {
            case 5:
                Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_W_Five, false);
                Singleton<SoundManager>.I.Play(SoundManager.SE.weapongacha_five, false, 0.0f);
                break;
            case 11:
                Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_W_Ten, false);
                Singleton<SoundManager>.I.Play(SoundManager.SE.weapongacha_ten, false, 0.0f);
                break;
            default:
                Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_W, false);
                Singleton<SoundManager>.I.Play(SoundManager.SE.weapongacha, false, 0.0f);
                break;
        }
        
        m_ObjGachaWeaponEffect.gameObject.SetActive(true);

        weaponGachaMulti.Play();
        // Set after Play so the result page may open from this point on.
        m_bInPlayGachaWeaponMultiEffect = true;

        // 画面を徐々に明るく
        Singleton<TransitionManager>.I.FadeIn(0.0f, time);
        yield return new WaitForSeconds(time * 0.75f);

        Animation anim = m_ObjGachaWeaponEffect.GetComponentInChildren<Animation>();
        while (null != anim && anim.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        // When the animation ends before any fade-out event or tap opened the result, it opens
        // here; the guard flag stops a second opening.
        weaponGachaMulti.Stop();
        OpenGachaWeaponResultMultiPage();

        yield break;
    }

    /// <summary>
    /// Applies the next result's rarity to the event and alternates between the first two forge
    /// materials by index parity: index 0 uses material 0, index 1 material 1, index 2 material 0
    /// again. Past the end of the result list nothing changes.
    /// </summary>
    private void UpdateRarity(WeaponGachaMultiple weaponGacha, GachaWeaponEvent eventItem)
    {
        if (null == m_GachaWeaponResult.weapons)
        {
            return;
        }
        if (m_GachaWeaponResult.weapons.Count <= m_IndexRarityList)
        {
            return;
        }
        int rarity = m_GachaWeaponResult.weapons[m_IndexRarityList].rar;
        eventItem.Rarity = rarity;
        eventItem.RarityMaterial = weaponGacha.m_MeshRendererLionList[m_IndexRarityList % 2].sharedMaterial;
        m_IndexRarityList++;       
    }
    
    /// <summary>
    /// Hands the next prepared logo to the event, reparented at the effect's logo locator with
    /// identity transform and the WCAT_UI layer on its root; past the end of the list nothing
    /// changes.
    /// </summary>
    private void UpdateRarityLogo(WeaponGachaMultiple weaponGacha, GachaWeaponEvent eventItem)
    {
        if(null == m_ObjGachaWeaponEffectRarities)
        {
            return;
        }
        if(m_ObjGachaWeaponEffectRarities.Count <= m_IndexLogoList)
        {
            return;
        }
        GameObject logo = m_ObjGachaWeaponEffectRarities[m_IndexLogoList];
        eventItem.ObjLogo = logo;
        logo.transform.parent = weaponGacha.m_LocatorLogoRarity.transform;
        logo.transform.localPosition = Vector3.zero;
        logo.transform.localScale = Vector3.one;
        logo.transform.localRotation = Quaternion.identity;
        logo.layer = LayerMask.NameToLayer("WCAT_UI");
        m_IndexLogoList++;
    }

    /// <summary>
    /// Shows the next weapon model and hides the rest, attaching it by the result's weapon type and
    /// resetting its transform. It returns without changes when the result or model list is
    /// exhausted. The multi effect passes a WeaponGachaMultiple here, so that type is assignable to
    /// WeaponGacha.
    /// </summary>
    private void UpdateWeaponModel(WeaponGacha weaponGacha)
    {
        if(null == m_GachaWeaponResult.weapons)
        {
            return;
        }
        if(m_GachaWeaponResult.weapons.Count <= m_IndexWeaponModel)
        {
            return;
        }
        Refer.WeaponType wType = m_GachaWeaponResult.weapons[m_IndexWeaponModel].WeaponType;

        if (m_Weapons == null)
        {
            return;
        }
        if (m_Weapons.Count <= m_IndexWeaponModel)
        {
            return;
        }

        m_Weapons.ForEach(x => x.SetActive(false));
        GameObject obj = m_Weapons[m_IndexWeaponModel];
        obj.SetActive(true);
        if (weaponGacha != null)
        {
            weaponGacha.AttachWeapon(obj, wType);
        }

        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;
        m_IndexWeaponModel++;
    }

    void OpenGachaWeaponResultMultiPage()
    {
        // Opens the multi weapon result only while the effect flag is set.
        if (m_bInPlayGachaWeaponMultiEffect)
        {
            StartCoroutine(OpenWeaponResultMultiPage_Imp());
        }
    }
    /// <summary>
    /// Clears every effect object, logo, character and weapon model and shows the multi result
    /// window after a 0.1 second fade. The flag is cleared first so later triggers return early.
    /// Effect paths stay loaded until the next weapon effect unloads them.
    /// </summary>
    IEnumerator OpenWeaponResultMultiPage_Imp()
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        m_bInPlayGachaWeaponMultiEffect = false;

        // 演出ページ非表示
        m_PageActing.SetActive(false);

        // 暗転
        float time = 0.1f;
        Singleton<TransitionManager>.I.FadeOut(0.0f, time);
        yield return new WaitForSeconds(time);


        // 演出専用エフェクトの破棄
        StopCoroutine("OpenGachaWeaponMultiEffectPage_Impl");
        if (m_ObjGachaEffectCut01 != null)
        {
            Destroy(m_ObjGachaEffectCut01);
            m_ObjGachaEffectCut01 = null;
        }
        if (m_ObjGachaEffectCut02 != null)
        {
            Destroy(m_ObjGachaEffectCut02);
            m_ObjGachaEffectCut02 = null;
        }
        if (m_ObjGachaEffectCut03 != null)
        {
            Destroy(m_ObjGachaEffectCut03);
            m_ObjGachaEffectCut03 = null;
        }
        if (m_ObjGachaEffectRarity != null)
        {
            Destroy(m_ObjGachaEffectRarity);
            m_ObjGachaEffectRarity = null;
        }
        if (m_ObjGachaWeaponEffect != null)
        {
            Destroy(m_ObjGachaWeaponEffect);
            m_ObjGachaWeaponEffect = null;
        }
        if (m_ObjGachaWeaponEffectRarity != null)
        {
            Destroy(m_ObjGachaWeaponEffectRarity);
            m_ObjGachaWeaponEffectRarity = null;
        }
        if (m_ObjGachaWeaponEffectRarities != null)
        {
            foreach (var effect in m_ObjGachaWeaponEffectRarities)
            {
                if (effect != null)
                {
                    Destroy(effect);
                }
            }
            m_ObjGachaWeaponEffectRarities.Clear();
            m_ObjGachaWeaponEffectRarities = null;
        }

        // Characters are destroyed directly here rather than through DePopCharacter.
        m_Players.ForEach(x => Destroy(x.gameObject));
        m_Players.Clear();
        foreach (var weapon in m_Weapons)
        {
            Destroy(weapon.gameObject);
        }
        m_Weapons.Clear();

        // 背景を元に戻す
        m_ObjGachaWeaponBG.SetActive(true);
        // メニュー閉じる
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        // プレハブインスタンス生成
        string prefabName = "UI/Prefabs/Gacha/UI_GachaWeaponResultMulti";

        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(prefabName)) as GameObject;
        UI_GachaWeaponResultMulti shopResult = obj.GetComponent<UI_GachaWeaponResultMulti>();
        shopResult.Owner = this;
        shopResult.transform.parent = transform;
        shopResult.transform.localPosition = Vector3.zero;
        shopResult.transform.localScale = Vector3.one;
        shopResult.transform.localRotation = Quaternion.identity;
        // ダイアログ表示
        shopResult.Open(
            m_GachaWeaponResult.weapons,
            (isDecide) =>
            {
                // Pull again uses lastWeaponGachaInfo and on success always opens the multi effect
                // without checking num; the crystal count is refreshed both right away and when
                // the request finishes. Leaving fetches the weapon list and rebuilds its page.
                if (isDecide)
                {
                    // もう一度引く
                    RequestWeaponGacha(lastWeaponGachaInfo,
                        (b) =>
                        {
                            if (b)
                            {
                                if (null != obj)
                                {
                                    Destroy(obj);
                                }
                                OpenGachaWeaponMultiEffectPage();
                            }
                            shopResult.RefreshCrystalNum();
                        });
                    shopResult.RefreshCrystalNum();
                }
                else
                {
                    RequestGachaWeaponInfo(() =>
                    {
                        if (null != obj)
                        {
                            Destroy(obj);
                        }
                        OpenGachaWeaponTopPage();
                    });
                }
            });

    }
    
    // 結果
    void OpenGachaWeaponResultPage()
    {
        // Started from an enumerator, so StopCoroutine calls that use a name do not affect it.
        StartCoroutine(OpenGachaWeaponResultPage_Imp());
    }
    /// <summary>
    /// Tears down the single weapon effect the same way the multi page does, with a 0.3 second
    /// fade, then opens the single result window.
    /// </summary>
    IEnumerator OpenGachaWeaponResultPage_Imp()
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // 演出ページ非表示
        m_PageActing.SetActive(false);

        // 暗転
        float time = 0.3f;
        Singleton<TransitionManager>.I.FadeOut(0.0f, time);
        yield return new WaitForSeconds(time);


        // 演出専用エフェクトの破棄
        StopCoroutine("OpenGachaWeaponEffectPage_Impl");
        if (m_ObjGachaEffectCut01 != null)
        {
            Destroy(m_ObjGachaEffectCut01);
            m_ObjGachaEffectCut01 = null;
        }
        if (m_ObjGachaEffectCut02 != null)
        {
            Destroy(m_ObjGachaEffectCut02);
            m_ObjGachaEffectCut02 = null;
        }
        if (m_ObjGachaEffectCut03 != null)
        {
            Destroy(m_ObjGachaEffectCut03);
            m_ObjGachaEffectCut03 = null;
        }
        if (m_ObjGachaEffectRarity != null)
        {
            Destroy(m_ObjGachaEffectRarity);
            m_ObjGachaEffectRarity = null;
        }
        if (m_ObjGachaWeaponEffect != null)
        {
            Destroy(m_ObjGachaWeaponEffect);
            m_ObjGachaWeaponEffect = null;
        }
        if (m_ObjGachaWeaponEffectRarity != null)
        {
            Destroy(m_ObjGachaWeaponEffectRarity);
            m_ObjGachaWeaponEffectRarity = null;
        }
        if (m_ObjGachaWeaponEffectRarities != null)
        {
            foreach (var effect in m_ObjGachaWeaponEffectRarities)
            {
                if (effect != null)
                {
                    Destroy(effect);
                }
            }
            m_ObjGachaWeaponEffectRarities.Clear();
            m_ObjGachaWeaponEffectRarities = null;
        }

        m_Players.ForEach(x => Destroy(x.gameObject));
        m_Players.Clear();
        foreach (var weapon in m_Weapons)
        {
            Destroy(weapon.gameObject);
        }
        m_Weapons.Clear();

        // 背景を元に戻す
        m_ObjGachaWeaponBG.SetActive(true);
        // メニュー閉じる
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        // プレハブインスタンス生成
        string prefabName = !Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill ? "UI/Prefabs/Gacha/UI_GachaWeaponResult" : "UI/Prefabs/Gacha/UI_GachaWeaponResult_v2";

        // The _v2 result prefab is used when weapon skills are enabled.
        GameObject resultObject = UnityEngine.Object.Instantiate(Resources.Load(prefabName)) as GameObject;
        UI_GachaWeaponResult shopResult = resultObject.GetComponent<UI_GachaWeaponResult>();
        shopResult.Owner = this;
        shopResult.transform.parent = transform;
        shopResult.transform.localPosition = Vector3.zero;
        shopResult.transform.localScale = Vector3.one;
        shopResult.transform.localRotation = Quaternion.identity;
        // ダイアログ表示
        shopResult.Open(
            m_GachaWeaponResult.weapons[0],
            m_GachaWeaponResult.presentCnt > 0,
            true,
            (ret) =>
            {
                // Open receives the first weapon, whether presentCnt is above 0, and true. Pull
                // again reuses lastWeaponGachaInfo and opens the single effect on success; leaving
                // clears a map auto-pull and returns to the Area scene, or otherwise rebuilds the
                // weapon list.
                if (ret)
                {
                    // もう一度引く
                    RequestWeaponGacha(
                        lastWeaponGachaInfo,
                        (b) =>
                        {
                            if (b == true)
                            {
                                Destroy(resultObject);
                                OpenGachaWeaponEffectPage();
                            }
                            shopResult.RefreshCrystalNum();
                        });
                }
                else
                {
                    RequestGachaWeaponInfo(() =>
                    {
                        Destroy(resultObject);
                        if (Singleton<GlobalDataManager>.I.m_Environment.autoPullMapWeaponGacha == true)
                        {
                            // Same one-shot reset as the character result page, here for the
                            // weapon map pull.
                            Singleton<GlobalDataManager>.I.m_Environment.autoPullMapWeaponGacha = false;
                            Singleton<GlobalDataManager>.I.m_Environment.autoPullMapGachaNum = -1;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                        }
                        else
                        {
                            OpenGachaWeaponTopPage();
                        }
                    });
                }
            }
        );
    }
    #endregion // GACHA_WEAPON
}
