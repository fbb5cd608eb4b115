/*
 * Runs the in-battle HUD for the local player. Awake rebuilds the skill button root, spawns the
 * virtual stick and wires the emotion menu. SetupPlayerInfos later clones one party icon per slot,
 * fills it and places it. Each Update refreshes the skill buttons and time-attack popups first;
 * once a local Player with a resolvable UI slot exists, it also redraws the HP, SP and shield
 * gauges, the layout and the event log queue. Party icons are indexed by UI slot, which
 * GetUISlotNo derives from the player slot. ResetPosition reapplies the config-driven layout and
 * raises UIWidget.ForceUpdate for two frames so Update recomputes widths.
 */
using UnityEngine;
using Message;
using static Refer;
using System.Collections;
using System.Collections.Generic;

public class UI_InGame : UIController
{
	/// <summary>
	/// Number of party icon slots that SetupPlayerInfos creates and that the coop and ResetPosition
	/// loops walk. playerIconsPos holds exactly four rows, so at most four other players can be
	/// placed by SetupTransforms and PlayAppearMyChara.
	/// </summary>
	public	const	int				maxPlayerNum			= 4;
	/// <summary>
	/// Local Y of the top event log row under its anchor. Each later row sits 32 units lower, so
	/// row index 2 lands at -134 - 64 = -198.
	/// </summary>
	private	static	float			eventLogOffsetY			= -134f;
	/// <summary>
	/// Vertical step between stacked boss HP bars, applied once per occupied index in
	/// CurrentBossHpBarOffset.
	/// </summary>
	private	const	float			bossHpBarDiff			= -60f;
	/// <summary>
	/// Cap on how many logs eventLogs holds at once. AddEventLog parks any extra log in
	/// eventLogsWait, and UpdateEnemyAppearLog promotes one per frame when a row frees up.
	/// </summary>
	private const	int				EVENT_LOG_DISPLAY_MAX	= 8;
	public  static	Color			hpGaugeColor			= new Color(0f, .5f, 0f, 1f);
	public  static	Color			hpGaugePinchColor		= new Color(0f, .5f, 0f, 1f);
	public  static	Color			hpBGColor				= new Color(0f, 0f, 0f, 1f);
	/// <summary>
	/// While HP is at or below 20%, the HP background ping-pongs between hpBGColor and this color
	/// over 0.5 s.
	/// </summary>
	public  static	Color			hpBGPinchColor			= new Color(.5f, 0f, 0f, 1f);
	public  static	Color			spGaugeColor			= new Color(.5f, 0f, .5f, 1f);
	public  static	Color			spGaugeInvalidColor		= new Color(0f, 0f, 0f, 1f);

	public	MiniMap					MiniMap					{ get { return miniMap; } }

	public	GameObject				pauseButton;
	[SerializeField]
	private MiniMap					miniMap;

	public	float					panelWidth				= 600f;
	public	float					panelHeight				= 600f;
	
	public	UIFont					font;

	public	UI_InGamePlayer			uiInGamePlayer;
	public	UI_InGameHelper			uiInGameHelper;

	public	UI_InGamePlayer[]		playerInfos				{ get; set; }
	public	UI_InGameHelper[]		helperInfos				{ get; set; }

	public	GameObject				headerCharaRoot;
	public	GameObject				footerCharaRoot;

	public	ChainLogo				chainLogo;

	public	Transform				damageFontRoot;

	public	UI_ItemIcon				goldIcon;
	public	UI_ItemIcon				soulIcon;
	public	UI_ItemIcon				itemIcon;

	public	UILabel					locationName;
	public	UILabel					questName;

	public	UIPanel					panel;

	[SerializeField]
	private List<GameObject>		notAvailableList		= new List<GameObject>();
	public	GameObject				NotAvailableSkill00		{ get { return notAvailableSkill00; } }
	public	GameObject				NotAvailableSkill01		{ get { return notAvailableSkill01; } }
	public	GameObject				NotAvailableSkill02		{ get { return notAvailableSkill02; } }
	public	GameObject				NotAvailableSkill03		{ get { return notAvailableSkill03; } }

	public	VirtualStick			VirtualStick			{ get; set; }

	[SerializeField]
	private List<UI_SkillButton>	skillButtons			= new List<UI_SkillButton>();
	/// <summary>
	/// Visible event logs, oldest first. Entry 0 is the one UpdateEnemyAppearLog starts removing
	/// and releases once it reaches DestroyWait.
	/// </summary>
	private	List<UI_EventLog>		eventLogs				= new List<UI_EventLog>();
	/// <summary>
	/// Logs already borrowed and given their text but kept inactive until a visible row frees up.
	/// </summary>
	private	List<UI_EventLog>		eventLogsWait			= new List<UI_EventLog>();
	/// <summary>
	/// Counts the logs made visible during the current frame. AddEventLog multiplies it by 0.3 s to
	/// stagger their appear delays, e.g. the third log in one frame waits 0.6 s. It is reset in
	/// LateUpdate and CleanupEventLogs.
	/// </summary>
	private	int						eventLogAddCurrentFrameNum;
	private	float					defaultBossHpBarOffset	= -40f;

	private	InGameManager			gameManager;

	/// <summary>
	/// Boss HP bars by bar index. A destroyed Unity object compares equal to null, so a bar
	/// destroyed without OnBossHpBarDestroyed leaves a slot that CurrentBossHpIndex reuses.
	/// </summary>
	private	List<UI_BossLife>				bossHpBars			= new List<UI_BossLife>();
	/// <summary>
	/// Offset for the next bar. For example, index 0 gives -40 and index 2 gives -40 + 2 * -60 =
	/// -160.
	/// </summary>
	public	float							CurrentBossHpBarOffset	{ get { return defaultBossHpBarOffset + bossHpBarDiff * CurrentBossHpIndex; } }
	/// <summary>
	/// Allows at most three bars (indices 0 to 2). In crusade battles it also requires the current
	/// map to be a boss map.
	/// </summary>
	public	bool							CanShowBossHpBar		{
		get {
			// ボス戦中かでおおざっぱに制限する
			if (Singleton<InGameManager>.I.IsCrusade) {
				if (Singleton<StageManager>.I.Map.IsBoss && CurrentBossHpIndex <= 2) {
					return true;
				}
				return false;
			} else {
				if (CurrentBossHpIndex <= 2) {
					return true;
				}
				return false;
			}
		}
	}
	/// <summary>
	/// Returns the first null slot, or Count when there is none. [bar, null, bar] gives 1, and
	/// [bar, bar] gives 2.
	/// </summary>
	public	int								CurrentBossHpIndex		{
		get {
			int index = 0;
			int i = bossHpBars.FindIndex((e) => { return e == null; });
			if (i >= 0) {
				index = i;
			} else {
				index = bossHpBars.Count;
			}
			return index;
		}
	}

	public	UIAnchor		bodyRoot;

	public	UIAnchor		bottomLeftRoot;
	public	UIAnchor		bottomRightRoot;
	public	GameObject		radarRoot;

	// UI Hierarchy
	public	UI_FaceIcon		myCharaIcon;

	public	UISprite		myCharaHpGauge1;
	public	UISprite		myCharaHpGauge2;
	public	UILabel			myCharaHpLabel;
	public	UILabel			myCharaMaxHpLabel;
	public	UISprite		myCharaHpBG;

	public	UISprite		myCharaSpGauge1;
	public	UISprite		myCharaSpGauge2;
	public	UILabel			myCharaSpLabel;
	public	UILabel			myCharaMaxSpLabel;
	public	UISprite		myCharaSpBG;

	public	UISprite		myCharaWeaponIcon;

	public	UISprite		skillButton;
	public	UISprite		skillWeaponLabel;

	public	UISprite		myCharaShieldGauge1;
	public	UISprite		myCharaShieldGauge2;
	public	GameObject		myCharaShield;
	public	List<UISprite>	myCharaShieldLabel;
	public	UISprite		myCharaShieldBG;

	public	UIAnchor		leftTopAnchor;
	public	UIAnchor		rightTopAnchor;
	public	UIAnchor		rightBottomAnchor;
	public	UIAnchor		topAnchor;
	public  UISprite        topBG;
	public	UISprite		miniMapFrame;
	
	public	GameObject		bgRoot;
	public	GameObject		hpspRoot;
	public	GameObject		miniMapRoot;
	public	GameObject		propertyRoot;
	public	GameObject		myCharaIconRoot;

	public	CutIn			cutIn;

	public UI_EmotionMenu emotionMenu;

	/// <summary>
	/// Together with oldPanelWidth, this caches the layout inputs last applied in Update's position
	/// section, so topBG and the HP/SP roots are only recomputed when one of them changes.
	/// </summary>
	protected bool oldIsMiniMapLeft = false;
	
	#region Private Member
	/// <summary>
	/// Starts at -1 so it cannot match panelWidth, which forces the first Update to compute the
	/// topBG width.
	/// </summary>
	protected float oldPanelWidth = -1;

	/// <summary>
	/// These start at -1 so the first Update sees a change and writes the labels and shield digits.
	/// Readings of zero or more never equal -1.
	/// </summary>
	protected int oldHp = -1;
	protected int oldMaxHp = -1;
	protected int oldSp = -1;
	protected int oldMaxSp = -1;
	protected int oldShield = -1;
	#endregion
	
	private EffectController charaChangeEffect;

	public UITexture crossfade;

	private	UIButton m_SkillButton1;
	private	UIButton m_SkillButton2;
	private	UIButton m_SkillButton3;
	private	UIButton m_SkillButton4;

	[SerializeField]
	private UISprite autoPlayButton = null;
	[SerializeField]
	private UITexture autoPlayLight = null;
	[SerializeField]
	private UILabel autoLabel = null;
	[SerializeField]
	private UILabel autoSpeedLabel1 = null;
	[SerializeField]
	private UILabel autoSpeedLabel2 = null;
	[SerializeField]
	private UILabel autoSpeedLabel3 = null;

	private	GameObject notAvailableSkill00;
	private	GameObject notAvailableSkill01;
	private	GameObject notAvailableSkill02;
	private	GameObject notAvailableSkill03;
	[SerializeField]
	private	GameObject skillButtonRoot;

	private UI_InGamePauseMenu pauseMenu;

	private	GameObject bossCounter;

	public	UISprite miniMapBlack;

	#region Skill Root Setup
	/// <summary>
	/// Destroys the serialized skill root and instantiates a fresh one from Resources. It then
	/// points each of the four buttons' UIButtonMessage at this object and collects the buttons and
	/// their "not available" placeholders by child name. Destroy takes effect at the end of the
	/// frame, so reassigning skillButtonRoot right away is fine.
	/// </summary>
	private void SetSkillRoot()
	{
		Destroy(skillButtonRoot);
		skillButtons.Clear();
		GameObject skillRootObj = Instantiate(Resources.Load("UI/Prefabs/UI_US/SkillRoot")) as GameObject;
		// The root is first parented under rightBottomAnchor only to take scale and Y. The
		// IsSkillButtonLeft branch below then moves it to the chosen bottom corner, keeping Y at
		// 540.
		skillRootObj.transform.parent		= rightBottomAnchor.gameObject.transform;
		skillRootObj.transform.localScale	= Vector3.one;
		skillRootObj.transform.localPosition= new Vector3(-70f, 540f, 0f);	// イベントログとぶつからないように。
		skillButtonRoot						= skillRootObj;

		// The side is mirrored by the sign of X (85 on the left, -85 on the right).
		// UpdateSkillButton applies the same rule again while UIWidget.ForceUpdate is raised.
		if (Singleton<GlobalDataManager>.I.m_Config.IsSkillButtonLeft)
		{
			skillButtonRoot.transform.parent = bottomLeftRoot.transform;
			skillButtonRoot.transform.transform.localPosition = new Vector3(85f, skillRootObj.transform.localPosition.y, skillRootObj.transform.localPosition.z);
		}
		else
		{
			skillButtonRoot.transform.parent = bottomRightRoot.transform;
			skillButtonRoot.transform.transform.localPosition = new Vector3(-85f, skillRootObj.transform.localPosition.y, skillRootObj.transform.localPosition.z);
		}

		// スキルボタン0番
		GameObject skillButtonObj = skillRootObj.transform.FindChild("UI_SkillButton00").gameObject;
		var messageObj = skillButtonObj.GetComponent<UIButtonMessage>();
		messageObj.target = gameObject;
		// The order of Add matters: skillButtons[i] must be UI_SkillButton0i, because
		// UpdateSkillButton treats the list index as the skill slot and OnClickSkill maps button
		// names to the same slots.
		skillButtons.Add(skillButtonObj.GetComponent<UI_SkillButton>());
		m_SkillButton1						= skillButtonObj.GetComponent<UIButton>();

		// スキルボタン1番
		skillButtonObj = skillRootObj.transform.FindChild("UI_SkillButton01").gameObject;
		messageObj = skillButtonObj.GetComponent<UIButtonMessage>();
		messageObj.target = gameObject;
		skillButtons.Add(skillButtonObj.GetComponent<UI_SkillButton>());
		m_SkillButton2						= skillButtonObj.GetComponent<UIButton>();

		// スキルボタン2番
		skillButtonObj = skillRootObj.transform.FindChild("UI_SkillButton02").gameObject;
		messageObj = skillButtonObj.GetComponent<UIButtonMessage>();
		messageObj.target = gameObject;
		skillButtons.Add(skillButtonObj.GetComponent<UI_SkillButton>());
		m_SkillButton3						= skillButtonObj.GetComponent<UIButton>();

		// スキルボタン3番
		skillButtonObj = skillRootObj.transform.FindChild("UI_SkillButton03").gameObject;
		messageObj = skillButtonObj.GetComponent<UIButtonMessage>();
		messageObj.target = gameObject;
		skillButtons.Add(skillButtonObj.GetComponent<UI_SkillButton>());
		m_SkillButton4						= skillButtonObj.GetComponent<UIButton>();

		// スキル使用不可表示
		notAvailableSkill00 = skillRootObj.transform.FindChild("UI_NotAvailable00").gameObject;
		// The placeholders are added in the same 00 to 03 order so notAvailableList[i] pairs with
		// skillButtons[i].
		notAvailableList.Add(notAvailableSkill00);
		notAvailableSkill01 = skillRootObj.transform.FindChild("UI_NotAvailable01").gameObject;
		notAvailableList.Add(notAvailableSkill01);
		notAvailableSkill02 = skillRootObj.transform.FindChild("UI_NotAvailable02").gameObject;
		notAvailableList.Add(notAvailableSkill02);
		notAvailableSkill03 = skillRootObj.transform.FindChild("UI_NotAvailable03").gameObject;
		notAvailableList.Add(notAvailableSkill03);

		skillRootObj.SetActive(true);
	}
	#endregion
	
	#region Auto Mode Object Setup
	private void SetAutoModeObject()
	{
		Destroy(pauseButton.transform.FindChild("AutoPlayRoot/UI_AutoPlayButton").gameObject);
		GameObject autoRunObj = Instantiate(Resources.Load("UI/Prefabs/UI_US/UI_AutoPlayButton")) as GameObject;
		autoRunObj.transform.parent			= rightTopAnchor.gameObject.transform;
		autoRunObj.transform.localScale		= Vector3.one;
		autoRunObj.transform.localPosition	= new Vector3(-250f, -50f, 0f);
		var guiButton = autoRunObj.GetComponent<UIButtonMessage>();
		guiButton.target = gameObject;
		autoPlayButton						= autoRunObj.GetComponent<UISprite>();
		autoPlayLight						= autoRunObj.transform.FindChild("Light").GetComponent<UITexture>();
		autoLabel							= autoRunObj.transform.FindChild("Label").GetComponent<UILabel>();
		autoSpeedLabel1						= autoRunObj.transform.FindChild("Label1").GetComponent<UILabel>();
		autoSpeedLabel2						= autoRunObj.transform.FindChild("Label2").GetComponent<UILabel>();
		autoSpeedLabel3						= autoRunObj.transform.FindChild("Label3").GetComponent<UILabel>();

		int modeConfigValue					= 0;
		SetupSpeedIcon();	
		
		autoRunObj.SetActive(false);//not use now
	}
	#endregion

	#region FrameWork
	void Awake()
	{
		// SetSkillRoot runs first so skillButtonRoot and the button lists exist before the first
		// Update calls UpdateSkillButton.
		this.SetSkillRoot();
		myCharaShieldBG.gameObject.SetActive(false);

		gameManager = Singleton<InGameManager>.I;
		GameObject vstick = (GameObject)Instantiate(Resources.Load("Common/Prefabs/VirtualJoyStick"));
		VirtualStick = vstick.GetComponent<VirtualStick>();
		// The stick lives on the common UI's game-GUI layer rather than under this HUD, then is
		// reset to the layer's origin at unit scale.
		VirtualStick.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[UIManager.ObjectLayerIndex.UI_GAMEGUI].transform;

		VirtualStick.transform.localPosition = Vector3.zero;
		VirtualStick.transform.localScale = Vector3.one;

		if (chainLogo != null)
		{
			chainLogo.gameObject.SetActive(false);
		}
		
		this.emotionMenu.inGameUI = this;

		// Checking IsValid first means that without a CoopManager the single-player branch is
		// taken instead of touching a missing singleton.
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop) {
			// マルチ・パーティ感情表現
			emotionMenu.gameObject.SetActive(true);

			// コールバック登録
			this.emotionMenu.EmotionCallBack = (Refer.EmotionType emotionType) =>
			{
				Player myPlayer = Singleton<CharacterManager>.I.myChara as Player;
				if (myPlayer == null) return;
				if (!(myPlayer.StateContext.CurrentState is CharacterStateIdle)) return;

				// 感情表現を流す
				myPlayer.PlayEmotion(emotionType, true);
			};

			// ２Ｐモードフキダシ
			uiInGameHelper.gameObject.SetActive(Singleton<CoopManager>.I.IsCoop2p);

		} else {
			// シングル感情表現は使わない
			emotionMenu.gameObject.SetActive(false);
		}

		// In crusade battles the score panel is built once here and later fed by
		// PlayAddCrusadePoint.
		if (Singleton<InGameManager>.I.IsCrusade) {
			// クルセード戦
			DrawCrusadeUI();
		}
	}
	
	void Start()
	{
		// Derives the usable HUD width from the panel: ratio = min(0.82, ph/pw) and width =
		// min(pw, ph*ratio). With pw 600 and ph 800, ratio is 0.82, ph*ratio is 656 and the width
		// stays 600. Update uses these values for the topBG width and the crossfade size.
		if (panel != null) {
			var pw = panel.width;
			var ph = panel.height;
			var ratio = Mathf.Min(0.82f, ph / pw);
			panelWidth  = Mathf.Min(pw, ph * ratio);
			panelHeight = ph;
		}
	}
	#endregion

	#region OnDestroy
	void OnDestroy() {
		// Clears the set of icons currently shaking. The ShakeIcon coroutines end with this
		// object.
		m_ShakeIconList.Clear();
	}
	#endregion
	
	#region Setup

	public void SetupPlayerInfos()
	{
		// Clones the uiInGamePlayer template once per slot under headerCharaRoot, named " Player1"
		// to " Player4". It then picks which slots start visible by mode and fills icons, bases
		// and positions. SetupTransforms hides any slot without a Player afterwards.
		playerInfos = new UI_InGamePlayer[maxPlayerNum];

		for (int i = 0; i < maxPlayerNum; ++i)
		{
			playerInfos[i]							= ((GameObject)Instantiate(uiInGamePlayer.gameObject)).GetComponent<UI_InGamePlayer>();
			playerInfos[i].name						= playerInfos[i].name + " Player" + (i + 1);
			playerInfos[i].transform.parent			= headerCharaRoot.transform;
			playerInfos[i].transform.localScale		= Vector3.one;
			playerInfos[i].transform.localPosition	= Vector3.zero;
		}

		if (Singleton<CoopManager>.I.IsCoop4)
		{
			for (int i = 0; i < maxPlayerNum; ++i) {
				playerInfos[i].IsPlayerChangeable = false;

				// クライアントが登録されているスロットは表示（クライアントが退室しても表示したまま）
				bool isClient = (Singleton<CoopManager>.I.SlotList[i].status == RoomModel.SlotInfo.Status.APPLIED);
				playerInfos[i].gameObject.SetActive(isClient);
			}

			// In 4-player coop the local client's slot becomes the current character slot, so
			// SetupTransforms hides that slot's small icon in favour of myCharaIcon.
			gameManager.CurrentCharacterSlotNo = Singleton<CoopManager>.I.GetLocalClientInfo().slotIndex;
		}
		else if (Singleton<CoopManager>.I.IsCoop2p)
		{
			// 予約データはフレンダイデータをもとに生成する
			int characterCount = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count;

			// With 3 hand units, slots 0 to 2 are shown and slot 3 is hidden. The single-player
			// branch below applies the same rule.
			for (int i = 0; i < maxPlayerNum; ++i)
			{
				if (i < characterCount)
				{
					playerInfos[i].gameObject.SetActive(true);
				}
				else
				{
					playerInfos[i].gameObject.SetActive(false);
				}
			}
		}
		else
		{
			int characterCount = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count;
			for (int i = 0; i < maxPlayerNum; ++i)
			{
				if (i < characterCount)
				{
					playerInfos[i].gameObject.SetActive(true);
				}
				else
				{
					playerInfos[i].gameObject.SetActive(false);
				}
			}
		}

		SetupIcons();
		SetupIconBases();
		// SetupTransforms expects a UI slot, so the player slot is converted first. In 2p coop
		// this can differ from the raw slot.
		SetupTransforms(GetUISlotNo(gameManager.CurrentCharacterSlotNo));
	}

	void SetupIcons()
	{	
		// In 4-player coop each icon comes from the connected client's card, and empty client
		// entries are skipped. Otherwise the icons come from the player's own hand units, plus the
		// helper or 2p buddy.
		if (Singleton<CoopManager>.I.IsCoop4)
		{
			for (int i = 0; i < maxPlayerNum; ++i) {
				if (Singleton<CoopManager>.I.ClientList[i] == null) continue;
				
				CardModel.Param card = Singleton<CoopManager>.I.ClientList[i].card;
				
				Texture2D image	  = Singleton<ResourceManager>.I.Load(card.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D;
				Texture2D mask	  = Singleton<ResourceManager>.I.Load(card.GetIconMaskPath()) as Texture2D;
				playerInfos[i].icon.Setup(image, mask, card.cId);

				playerInfos[i].icon.SetBG(card.WeaponType);
				playerInfos[i].icon.SetEvol((int)card.evolveStep);
				playerInfos[i].icon.SetRare(card.rarity);
			}
		}
		else
		{
			// 予約データはフレンダイデータをもとに生成する
			int characterCount = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count;

			List<Texture2D> images = new List<Texture2D>();
			List<Texture2D> masks = new List<Texture2D>();
			List<int> evols = new List<int>();
			List<int> rares = new List<int>();
			List<Refer.WeaponType> weaponTypes = new List<Refer.WeaponType>();
			List<int> cardIds = new List<int>();
			// These parallel lists are filled in hand order, so index i of every list describes
			// the same unit.
			foreach (UnitModel.Param unit in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
			{
				images.Add(Singleton<ResourceManager>.I.Load(unit.Card.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D);
				masks.Add(Singleton<ResourceManager>.I.Load(unit.Card.GetIconMaskPath()) as Texture2D);
				evols.Add((int)unit.Card.evolveStep);
				rares.Add(unit.Card.rarity);
				weaponTypes.Add(unit.Card.WeaponType);
				cardIds.Add(unit.Card.cId);
			}

			// Assumes the hand holds at most maxPlayerNum units, since playerInfos has exactly
			// that length.
			for (int i = 0; i < characterCount; ++i)
			{
				playerInfos[i].icon.Setup(images[i], masks[i], cardIds[i]);

				playerInfos[i].icon.SetBG(weaponTypes[i]);
				playerInfos[i].icon.SetEvol(evols[i]);
				playerInfos[i].icon.SetRare(rares[i]);
			}

			if (Singleton<GlobalDataManager>.I.m_Helper != null)
			{
				uiInGameHelper.gameObject.SetActive(true);
				SetupHelperIcon(Singleton<GlobalDataManager>.I.m_Helper.Card);
			}
			else
			{
				uiInGameHelper.gameObject.SetActive(false);
			}

			// In 2p coop the buddy's card replaces any helper set just above and forces the helper
			// icon visible.
			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				uiInGameHelper.gameObject.SetActive(true);
				SetupHelperIcon(Singleton<CoopManager>.I.buddyPlayer.Card);
			}
		}
	}

	/// <summary>
	/// Loads the card's icon texture and mask, then sets the helper icon's frame, evolution, rarity
	/// and weapon-type base in one place. PlayAppearBuddyChara uses it as well.
	/// </summary>
	void SetupHelperIcon(CardModel.Param card)
	{
		Texture2D image = Singleton<ResourceManager>.I.Load(card.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D;
		Texture2D mask	= Singleton<ResourceManager>.I.Load(card.GetIconMaskPath()) as Texture2D;
		uiInGameHelper.icon.Setup(image, mask, card.cId);
		uiInGameHelper.icon.SetBG(card.WeaponType);
		uiInGameHelper.icon.SetEvol((int)card.evolveStep);
		uiInGameHelper.icon.SetRare(card.rarity);
		uiInGameHelper.SetIconBases(card.WeaponType);
	}

	/// <summary>
	/// Sets each icon base from the weapon type, using the same sources as SetupIcons: client slot
	/// data in 4-player coop, hand units otherwise, with the helper base taken from buddyInfo in 2p
	/// coop or from m_Helper in single play.
	/// </summary>
	void SetupIconBases()
	{
		if (Singleton<CoopManager>.I.IsCoop4)
		{
			for (int i = 0; i < maxPlayerNum; ++i)
			{
				if (Singleton<CoopManager>.I.SlotList[i].clientInfo == null) continue;
				Refer.WeaponType wt = Singleton<CoopManager>.I.SlotList[i].clientInfo.UnitParam.Weapon.WeaponType;
				playerInfos[i].SetIconBases(wt);
			}
		}
		else if (Singleton<CoopManager>.I.IsCoop2p)
		{
			// 予約データはフレンダイデータをもとに生成する
			int characterCount = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count;

			for (int i = 0; i < characterCount; ++i)
			{
				Refer.WeaponType wt = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits[i].Weapon.WeaponType;
				playerInfos[i].SetIconBases(wt);
			}

			Refer.WeaponType helperWeaponType = Singleton<CoopManager>.I.buddyInfo.weapon.WeaponType;
			uiInGameHelper.SetIconBases(helperWeaponType);
		}
		else
		{
			int characterCount = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count;
			for (int i = 0; i < characterCount; ++i)
			{
				Refer.WeaponType wt = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits[i].Weapon.WeaponType;
				playerInfos[i].SetIconBases(wt);
			}
		
			if (Singleton<GlobalDataManager>.I.m_Helper != null)
			{
				Refer.WeaponType wt = Singleton<GlobalDataManager>.I.m_Helper.Weapon.WeaponType;
				uiInGameHelper.SetIconBases(wt);
			}
		}
	}

	public void SetupTransforms(int currentCharacterSlotNo)
	{
		int placeIndex = 0;
		//プレイヤーデータをもとにスロット0~3に対して位置を設定していく
		for (int i = playerInfos.Length - 1; i >= 0; --i)
		{
			UI_InGamePlayer playerInfo = playerInfos[i];
			if (i == currentCharacterSlotNo)
			{
				playerInfo.gameObject.SetActive(false);
			} else if (playerInfos[i].Player == null)
			{
				playerInfo.gameObject.SetActive(false);
			} else
			{
				//プレイヤーがいる場合は親を元に戻して、場所を定める
				playerInfo.gameObject.SetActive(true);
				// The icon is reparented to headerCharaRoot before the local position is set, so
				// the row coordinates are relative to the header.
				playerInfo.transform.parent = headerCharaRoot.transform;
				float x = playerIconsPos[placeIndex].x;
				float y = playerIconsPos[placeIndex].y;
				if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
				{
					x *= -1;
				}
				playerInfo.transform.localPosition = new Vector3(x, y, 0);
				placeIndex++;
			}
		}
	}

	/// <summary>
	/// クエスト情報表示用のデータを設定する
	/// </summary>
	public void SetupQuestInfos()
	{
		locationName.text	= Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
		questName.text		= Singleton<GlobalDataManager>.I.m_CurrentQuest.name;
	}
	
	public void AddEventLog(string text)
	{
		GameObject prefab	= Resources.Load("UI/Prefabs/UI_EventLog") as GameObject;
		UI_EventLog e		= Singleton<CachedObjectManager>.I.BorrowObject(prefab) as UI_EventLog;
		if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			e.transform.parent = rightTopAnchor.transform;
			e.label.pivot = UIWidget.Pivot.TopRight;
		}
		else
		{
			e.transform.parent = leftTopAnchor.transform;
			e.label.pivot = UIWidget.Pivot.TopLeft;
		}
		e.label.transform.localPosition = Vector3.zero;
		e.transform.localPosition		= new Vector3(0, (eventLogs.Count * -32f) + eventLogOffsetY, 0);
		e.transform.localScale			= Vector3.one;
		e.Appear(text, eventLogAddCurrentFrameNum * 0.3f, Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft);
		// Logs past the cap are deactivated and queued. They keep the Y given above until
		// UpdateEnemyAppearLog promotes them and slides them into a row.
		if (eventLogs.Count < EVENT_LOG_DISPLAY_MAX) {
			eventLogs.Add(e);
			++eventLogAddCurrentFrameNum;
		} else {
			// 表示数以上の場合は表示待ち
			e.gameObject.SetActive(false);
			eventLogsWait.Add(e);
		}
	}
	
	public void CleanupEventLogs()
	{
		// Hands every visible and waiting log back through Release and resets the stagger counter,
		// leaving the HUD with no logs.
		if (eventLogs == null) return;
		foreach (UI_EventLog eventLog in eventLogs)
		{
			eventLog.Release();
		}
		eventLogs.Clear();

		foreach (UI_EventLog eventLog in eventLogsWait)
		{
			// Waiting logs were deactivated in AddEventLog, so they are reactivated before Release
			// hands them back.
			eventLog.gameObject.SetActive(true);
			eventLog.Release();
		}
		eventLogsWait.Clear();

		eventLogAddCurrentFrameNum = 0;
	}

	private UILabel remainingTimeLabel;
	// 残り時間表示
	private string _RemainingTimeText = null;
	private string RemainingTimeText { get {
		// The format string is fetched on first use and cached. It is fetched again while the
		// cached value is null or empty.
		if (string.IsNullOrEmpty(_RemainingTimeText)) {
			_RemainingTimeText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INGAME_REMAINING_TIME);
		}
		return _RemainingTimeText;
	} }
	private string _AttackResultWaitTime = null;
	private string AttackResultWaitTime { get {
		if (string.IsNullOrEmpty(_AttackResultWaitTime)) {
			_AttackResultWaitTime = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INGAME_TIME_ATTACK_RESULT_WAIT_TIME);
		}
		return _AttackResultWaitTime;
	} }
	public void DrawRemainingTime(float leastTime, bool isWaitResult) {
		// A negative time removes the label. Otherwise the label is created on demand with a
		// 32-point bitmap font and reanchored on every call, so a config side change takes effect
		// on the next call.
		if (leastTime >= 0f) {
			if (remainingTimeLabel == null) {
				GameObject obj = new GameObject("RemainingTime");
				remainingTimeLabel = obj.AddComponent<UILabel>();
				remainingTimeLabel.bitmapFont = font;
				remainingTimeLabel.fontSize = 32;
			}
			if (remainingTimeLabel != null) {
				if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft) {
					remainingTimeLabel.transform.parent = rightTopAnchor.transform;
					remainingTimeLabel.pivot = UIWidget.Pivot.TopRight;
					remainingTimeLabel.transform.localScale = Vector3.one;
					remainingTimeLabel.transform.localPosition = new Vector3(-20, -100, 0);
				} else {
					remainingTimeLabel.transform.parent = leftTopAnchor.transform;
					remainingTimeLabel.pivot = UIWidget.Pivot.TopLeft;
					remainingTimeLabel.transform.localScale = Vector3.one;
					remainingTimeLabel.transform.localPosition = new Vector3(20, -100, 0);
				}
			}
			// フォント変更による刷新のついでにスケール演出を追加
			if (prevRemainingTime != (int)leastTime) {
				iTween.StopByName(remainingTimeLabel.gameObject, "RemainingScale");
				remainingTimeLabel.transform.localScale = Vector3.one * 1.05f;
				iTween.ScaleTo (remainingTimeLabel.gameObject, iTween.Hash (
					"name", "RemainingScale",
					"scale", Vector3.one,
					"time", 0.5f
				));
			}
			prevRemainingTime = (int)leastTime;
			if (!isWaitResult) {
				// The arguments are minutes, seconds and hundredths, each zero-padded to two
				// digits. For 75.5 they are "01", "15" and "50".
				remainingTimeLabel.text = string.Format(RemainingTimeText
					, ((int)(leastTime / 60)).ToString("00"), ((int)leastTime % 60).ToString("00"), ((int)(leastTime * 100) % 100).ToString("00"));
			} else {
				remainingTimeLabel.text = string.Format(AttackResultWaitTime
					, ((int)(leastTime / 60)).ToString("00"), ((int)leastTime % 60).ToString("00"), ((int)(leastTime * 100) % 100).ToString("00"));
			}
		} else {
			if (remainingTimeLabel != null) {
				Destroy(remainingTimeLabel.gameObject);
				remainingTimeLabel = null;
			}
		}
	}

	/// <summary>
	/// Holds the last whole-second time shown. Both the plain and the time-attack timers write it.
	/// </summary>
	private	int						prevRemainingTime		= -1;
	/// <summary>
	/// Previous fractional time, passed to SetTime together with the new time so the display can
	/// compare the two.
	/// </summary>
	private	float					prevRemainingTimeF		= -1f;
	private	UI_InGameTimeAttackRemainTime	timeAttackRemainingTimeObj;
	private	EffectController		remainingTimeAddEffect;
	/// <summary>
	/// Prefabs are loaded on first use and then reused for each popup borrowed from the object
	/// pool.
	/// </summary>
	private	UnityEngine.Object addTimeScore;
	private	UnityEngine.Object timeScoreSub;

	/// <summary>
	/// Popups still flying toward the timer. UpdateTimeAttackUI destroys each one once it reports
	/// IsEnd.
	/// </summary>
	private	List<AddTimeScore>		addTimeScores			= new List<AddTimeScore>();
	private	List<TimeScoreSub>		timeScoreSubs			= new List<TimeScoreSub>();

	public void DrawRemainingTime_TimeAttack(float leastTime)
	{
		if (leastTime >= 0f)
		{
			// The time-attack timer is instantiated under topAnchor the first time a non-negative
			// time arrives. The Open callback destroys it and clears the field when its opening
			// animation ends.
			if (timeAttackRemainingTimeObj == null)
			{
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_InGameTimeAttackRemainTime")) as GameObject;
				obj.transform.parent					= topAnchor.transform;
				obj.transform.localPosition				= Vector3.zero;
				obj.transform.localScale				= Vector3.one;
				timeAttackRemainingTimeObj				= obj.GetComponent<UI_InGameTimeAttackRemainTime>();

				// 開始時アニメーション終了時のコールバック。
				// 太陽オブジェクトを削除する
				timeAttackRemainingTimeObj.Open(() => {
					Destroy(timeAttackRemainingTimeObj.gameObject);
					timeAttackRemainingTimeObj = null;
				});
			}
			if (timeAttackRemainingTimeObj != null)
			{
				timeAttackRemainingTimeObj.SetTime(leastTime, prevRemainingTimeF);
			}
			prevRemainingTime = (int)leastTime;
			prevRemainingTimeF = leastTime;
		}
		else
		{
			if (timeAttackRemainingTimeObj != null)
			{
				Destroy(timeAttackRemainingTimeObj.gameObject);
				timeAttackRemainingTimeObj = null;
			}
		}
	}

	public void PlayTimeAttackScoreTime(float score, Vector3 startPos3D)
	{
		// Chooses the popup by sign; a zero score counts as an addition.
		if(score >= 0)
		{
			PlayAddTimeAttackScoreTime(score, startPos3D);
		}
		else
		{
			PlaySubTimeAttackScoreTime(score, startPos3D);
		}
	}

	public void PlayAddTimeAttackScoreTime(float score, Vector3 startPos3D)
	{
		// Only acts while the time-attack timer exists and the mission is not finished. It borrows
		// a pooled popup under damageFontRoot that flies from the 3D start position toward the
		// timer's digits, then adds the time to the timer.
		if (timeAttackRemainingTimeObj != null && !Singleton<InGameManager>.I.IsMissionFinished())
		{
			if(addTimeScore == null)
			{
				addTimeScore = Resources.Load("Common/Prefabs/AddTimeScore");
			}
			CachedObject	obj				= Singleton<CachedObjectManager>.I.BorrowObject(addTimeScore as GameObject);
			AddTimeScore	score3D			= ((Component)obj).GetComponent<AddTimeScore>();
			score3D.transform.parent		= Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			score3D.transform.position		= score3D.Get2DStartPosition();
			score3D.transform.localScale	= Vector3.one;
			score3D.parentLabel				= timeAttackRemainingTimeObj.objNumsRoot;
			score3D.scoreValue				= score;
			score3D.startPosition			= startPos3D;
			addTimeScores.Add(score3D);

			Singleton<SoundManager>.I.PlaySE("addScoreTimeAttack", false, 0f, false);

			// Any time-extension effect still playing is destroyed first, so only one exists at a
			// time.
			if (remainingTimeAddEffect != null)
			{
				Singleton<EffectManager>.I.Destroy(remainingTimeAddEffect, true);
				remainingTimeAddEffect = null;
			}
			remainingTimeAddEffect					= Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeExtension);
			remainingTimeAddEffect.Parent			= timeAttackRemainingTimeObj.transform;
			remainingTimeAddEffect.LocalPosition	= new Vector3(0, -100, 0);
			remainingTimeAddEffect.LocalScale		= Vector3.one;
			
			timeAttackRemainingTimeObj.AddTime(score);
		}
	}

	public void PlaySubTimeAttackScoreTime(float score, Vector3 startPos3D)
	{
		// Same flow as the add case for a negative score, without the sound or the extension
		// effect, and it ends by subtracting from the timer.
		if (timeAttackRemainingTimeObj != null && !Singleton<InGameManager>.I.IsMissionFinished())
		{
			if(timeScoreSub == null)
			{
				timeScoreSub = Resources.Load("Common/Prefabs/TimeScoreSub");
			}
			CachedObject	obj				= Singleton<CachedObjectManager>.I.BorrowObject(timeScoreSub as GameObject);
			TimeScoreSub	score3D			= ((Component)obj).GetComponent<TimeScoreSub>();
			score3D.transform.parent		= Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			score3D.transform.position		= score3D.Get2DStartPosition();
			score3D.transform.localScale	= Vector3.one;
			score3D.parentLabel				= timeAttackRemainingTimeObj.objNumsRoot;
			score3D.scoreValue				= score;
			score3D.startPosition			= startPos3D;
			timeScoreSubs.Add(score3D);
			
			timeAttackRemainingTimeObj.SubTime(score);
		}
	}

	private void UpdateTimeAttackUI()
	{
		// Finished popups are collected first and removed afterwards, because removing from a List
		// while foreach walks it throws InvalidOperationException.
		List<AddTimeScore> removes = new List<AddTimeScore>();
		foreach(AddTimeScore addTimeScore in addTimeScores)
		{
			if(addTimeScore.IsEnd)
			{
				removes.Add(addTimeScore);
			}
		}

		foreach(AddTimeScore addTimeScore in removes)
		{
			Destroy(addTimeScore.gameObject);
			addTimeScores.Remove(addTimeScore);
		}

		List<TimeScoreSub> removesSub = new List<TimeScoreSub>();
		foreach(TimeScoreSub timeScoreSub in timeScoreSubs)
		{
			if(timeScoreSub.IsEnd)
			{
				removesSub.Add(timeScoreSub);
			}
		}

		foreach(TimeScoreSub timeScoreSub in removesSub)
		{
			Destroy(timeScoreSub.gameObject);
			timeScoreSubs.Remove(timeScoreSub);
		}
	}


	//UI全更新を行うフレーム以降ForceUpdateをfalseにしておく
	private IEnumerator TurnOffFlag()
	{
		// ResetPosition starts this coroutine by name, so a second ResetPosition can stop it by
		// name and restart the two-frame window.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		UIWidget.ForceUpdate = false;
	}

	#endregion

	void Update()
	{
		// These two run every frame even without a local character, before the early returns
		// below.
		UpdateSkillButton();
		UpdateTimeAttackUI();

		if (!Singleton<CharacterManager>.IsValid()) return;
		if (Singleton<CharacterManager>.I.myChara == null) return;

		var myChara = Singleton<CharacterManager>.I.myChara;
		Player myPlayer = Singleton<CharacterManager>.I.myChara as Player;
		if (myPlayer == null) return;

		// GetUISlotNo returns -1 only in 2p coop when the player's slot is not in partyMembers.
		// The rest of the HUD update, the event logs included, is skipped for that frame.
		int placeIndex = GetUISlotNo(myPlayer.PlayerSlotNo);
		if (placeIndex == -1) {
			// ２ｐは本人操作するプレイヤを２ｐに交換を一回スキップ。その間、handUnitからインデックス参照できない
			return;
		}

		#region 自キャラのステータス
		if (null != myChara && playerInfos.Length > placeIndex)
		{
			// The large icon reuses the textures already loaded into the matching party icon, and
			// takes weapon, evolution and rarity from the live Player.
			UI_InGamePlayer info = playerInfos[placeIndex];
			myCharaIcon.Setup(info.icon.charaTex, info.icon.maskTex, myPlayer.unit.Card.cId);
			myCharaIcon.SetBG(myPlayer.EquipWeapon.type);
			myCharaIcon.SetEvol((int)myPlayer.unit.Card.evolveStep);
			myCharaIcon.SetRare(myPlayer.unit.Card.rarity);
		}

		int currentHp		= myPlayer.Hp;
		int maxHp			= myPlayer.MaxHp;
		int currentSp		= (int)myPlayer.Sp;
		int maxSp			= (int)myPlayer.MaxSp;
		// Shield is shown as a whole percentage; a non-positive maximum shows 0. With 37 of 50 the
		// result is 100 * 37 / 50 = 74, and integer division drops any fraction.
		int currentShield	= (int)myPlayer.ShieldValueMax <= 0 ? 0 : 100 * (int)myPlayer.ShieldValue / (int)myPlayer.ShieldValueMax;

		float hpRatio		= (float)currentHp / (float)maxHp;
		float spRatio		= (float)currentSp / (float)maxSp;

		// The labels are rewritten only when the current value changes. The maximum label is
		// refreshed along with it.
		if (currentHp != oldHp)
		{
			myCharaHpLabel.text		= currentHp.ToString();
			myCharaMaxHpLabel.text	= "/" + maxHp.ToString();
		}

		if (currentSp != oldSp)
		{
			myCharaSpLabel.text		= currentSp.ToString();
			myCharaMaxSpLabel.text	= "/" + maxSp.ToString();
		}

		#region Hp

		// Two-layer gauge: Gauge1 jumps straight to the ratio, while Gauge2 lerps toward it by
		// DeltaTime3D and leaves a trailing bar. From 1.0 to 0.5 with DeltaTime3D 0.02, Gauge2
		// moves to 0.99 this frame. Once within 1e-5 both stop being written, and a zero
		// DeltaTime3D freezes the trail.
		if (1e-5f < Mathf.Abs(myCharaHpGauge2.transform.localScale.x - hpRatio)) {
			myCharaHpGauge1.transform.localScale		= new Vector3(hpRatio, 1, 1);
			myCharaHpGauge2.transform.localScale		= new Vector3(Mathf.Lerp(myCharaHpGauge2.transform.localScale.x, hpRatio, Singleton<TimeManager>.I.DeltaTime3D), 1, 1);
		}

		#endregion Hp

		#region Sp

		if (1e-5f < Mathf.Abs(myCharaSpGauge2.transform.localScale.x - spRatio)) {
			myCharaSpGauge1.transform.localScale		= new Vector3(spRatio, 1, 1);
			myCharaSpGauge2.transform.localScale		= new Vector3(Mathf.Lerp(myCharaSpGauge2.transform.localScale.x, spRatio, Singleton<TimeManager>.I.DeltaTime3D), 1, 1);
		}

		#endregion Sp

		#region Status

		myCharaIcon.chara.color = myPlayer.StatusColor;

		// ピンチ表示
		if (hpRatio <= 0.2f) {
			if (myCharaHpBG.GetComponent<TweenColor>() == null) {
				TweenColor tw = myCharaHpBG.gameObject.AddComponent<TweenColor>();
				tw.from      = hpBGColor;
				tw.to        = hpBGPinchColor;
				tw.style     = UITweener.Style.PingPong;
				tw.duration  = 0.5f;
			}
		} else {
			StopColorLoop(myCharaHpBG, hpBGColor);
		}

		#region Shield 

		// The value is capped at what the digit sprites can show: with 3 labels the limit is 10^3
		// - 1 = 999. Label 0 holds the ones digit. For 74 the labels show 4, 7 and a hidden third
		// label, because higher labels appear only while digits remain.
		int val = Mathf.Min((int)Mathf.Pow(10, myCharaShieldLabel.Count) - 1, currentShield);
		if (oldShield != val) {
			oldShield = val;
			for (int i = 0; i < myCharaShieldLabel.Count; i++) {
				UISprite label = myCharaShieldLabel[i];
				int number = val % 10;
				if (i == 0 || val > 0) {
					label.gameObject.SetActive(true);
				} else {
					label.gameObject.SetActive(false);
				}
				label.spriteName = "battle_font_" + number;
				// Integer division drops the digit just handled.
				val /= 10;
			}
			// The gauge color is refreshed only when the digits change: cyan normally, red while
			// the shield is broken.
			myCharaShieldGauge1.color = !myPlayer.IsShieldBreak ? Color.cyan : Color.red;
		}

		#endregion Shield

		#endregion Status

		#region Weapon Type

		Refer.WeaponType weaponType = myPlayer.EquipWeapon.type;

		if (weaponType != Refer.WeaponType.NONE) {
			// The table is indexed by the enum's integer value, so its order must match
			// Refer.WeaponType from NONE upward. Sprites are reassigned only when the composed
			// name differs from the current one.
			string[] weapString = { "None", "swd", "glv", "axe", "lnc", "bow", "rod", "wswd", "ride" };

			if (skillWeaponLabel != null && skillWeaponLabel.spriteName != "btn_skill_" + weapString[(int)weaponType]) {
				skillWeaponLabel.spriteName = "btn_skill_" + weapString[(int)weaponType];
			}

			if (myCharaWeaponIcon.spriteName != "elm_" + weapString[(int)weaponType]) {
				myCharaWeaponIcon.spriteName = "elm_" + weapString[(int)weaponType];
			}
		}

		#endregion Weapon Type

		oldHp = currentHp;
		oldSp = currentSp;
		#endregion 自キャラのステータス

		#region Position Setting

		// Recomputes the top bar only when panelWidth or the minimap side changes. With panelWidth
		// 600, topBG x 0 and a 200-wide minimap frame, the width is 600 + 16 - 200 + 64 = 480. On
		// the left layout that puts the HP/SP root at x = -396 and the property root at x = -430.
		if (oldPanelWidth != panelWidth || oldIsMiniMapLeft != Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft)
		{
			oldPanelWidth = panelWidth;
			oldIsMiniMapLeft = Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft;
			if (topBG != null && miniMapRoot != null)
			{
				topBG.width = (int)(panelWidth - topBG.transform.localPosition.x + 16) - miniMapFrame.width + 64;

				if (!Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft)
				{
					hpspRoot.transform.localPosition = new Vector3(154, hpspRoot.transform.localPosition.y, 0);
					propertyRoot.transform.localPosition = new Vector3(134, propertyRoot.transform.localPosition.y, 0);
				}
				else
				{
					hpspRoot.transform.localPosition = new Vector3(-topBG.width + 84, hpspRoot.transform.localPosition.y, 0);
					propertyRoot.transform.localPosition = new Vector3(-topBG.width + 50, propertyRoot.transform.localPosition.y, 0);
				}
			}
		}

		// Runs only during the two-frame ForceUpdate window opened by ResetPosition. With topBG
		// width 480 the bars become 130 wide, the fill gauges 138 wide, and the value labels sit
		// at x = 160.
		if (UIWidget.ForceUpdate)
		{
			myCharaHpBG.width			= topBG.width - 350;
			myCharaSpBG.width			= topBG.width - 350;
			myCharaHpGauge1.width		= myCharaHpBG.width + 8;
			myCharaSpGauge1.width		= myCharaHpBG.width + 8;
			myCharaHpLabel.transform.localPosition = new Vector3(myCharaHpBG.width + 30, myCharaHpLabel.transform.localPosition.y, 0);
			myCharaSpLabel.transform.localPosition = new Vector3(myCharaSpBG.width + 30, myCharaSpLabel.transform.localPosition.y, 0);
			myCharaMaxHpLabel.transform.localPosition = new Vector3(myCharaHpLabel.width, myCharaMaxHpLabel.transform.localPosition.y, 0);
			myCharaMaxSpLabel.transform.localPosition = new Vector3(myCharaSpLabel.width, myCharaMaxSpLabel.transform.localPosition.y, 0);
		}
		#endregion

		#region SP
		// The SP gauge and labels are greyed while SP is below the cheapest action skill's cost. A
		// minimum of zero or less counts as no requirement and keeps the normal colors.
		int minSp = myPlayer.GetMinNeedSPForActionSkill();
		if (minSp > 0)
		{
			if ((int)myPlayer.Sp < minSp)
			{
				myCharaSpGauge1.color				= Color.black;
				myCharaSpLabel.color				= new Color(0.75f, 0.75f, 0.75f, 1f);
				myCharaMaxSpLabel.color				= new Color(0.75f, 0.75f, 0.75f, 1f);
			}
			else
			{
				myCharaSpGauge1.color				= spGaugeColor;
				myCharaSpLabel.color				= Color.white;
				myCharaMaxSpLabel.color				= Color.white;
			}
		}
		else
		{
			myCharaSpGauge1.color					= spGaugeColor;
			myCharaSpLabel.color					= Color.white;
			myCharaMaxSpLabel.color					= Color.white;
		}
		#endregion

		#region Crossfade
		// Sizes the crossfade texture to the panel dimensions computed in Start, and writes only
		// when they differ.
		if (crossfade.width != (int)panelWidth)
			crossfade.width = (int)panelWidth;
		if (crossfade.height != (int)panelHeight)
			crossfade.height = (int)panelHeight;
		#endregion
		#region MiniMap Black
		// While the Darkness status is present the minimap is covered with 80% black; otherwise
		// the cover is fully transparent.
		if (myPlayer.GetStatus(Refer.Status.Darkness) != null) {
			miniMapBlack.color = new Color(0f, 0f, 0f, 0.8f);
		} else {
			miniMapBlack.color = new Color(0f, 0f, 0f, 0f);
		}
		#endregion

		UpdateEnemyAppearLog();
	}
	
	/// <summary>
	/// 出現ログの削除処理
	/// イベントログの移動離脱処理
	/// </summary>
	private void UpdateEnemyAppearLog() {
		// Advances the log queue by one step per frame. It promotes one waiting log when there is
		// room and releases the head log once it reaches DestroyWait. It then freezes all motion
		// while any log is appearing or hiding, and otherwise slides idle logs up toward their
		// rows, starting removal of the head log once it is in place.
		if (eventLogs.Count == 0) return;
		// 表示待ちのログがあれば表示
		if (eventLogs.Count < EVENT_LOG_DISPLAY_MAX && eventLogsWait.Count > 0) {
			UI_EventLog eventLog = eventLogsWait[0];
			eventLog.gameObject.SetActive(true);
			eventLogs.Add(eventLog);
			eventLogsWait.Remove(eventLog);
		}
		// 消滅待ちのログがあれば削除
		if (eventLogs[0].state == UI_EventLog.State.DestroyWait) {
			UI_EventLog eventLog = eventLogs[0];
			eventLogs.Remove(eventLog);
			eventLog.Release();
		}
		
		int index = 0;
		// 出現アニメーション中は移動処理を止める
		foreach (UI_EventLog eventLog in eventLogs) {
			if (eventLog.state == UI_EventLog.State.Appear || eventLog.state == UI_EventLog.State.Hide) {
				return;
			}
		}
		index = 0;
		foreach (UI_EventLog eventLog in eventLogs) {
			if (eventLog.state == UI_EventLog.State.Idle) {
				// The target Y of row index is -index * 32 - 134, e.g. -166 for row 1. A log lower
				// than its row slides up, taking 0.1 s while others are waiting and 0.3 s
				// otherwise.
				if (eventLog.transform.localPosition.y < (-index * 32 + eventLogOffsetY)) {
					if (eventLogsWait.Count > 0) {
						// 消える予定のものがあれば、素早く下にめり込ませる
						eventLog.MoveToY(-index * 32 + eventLogOffsetY, 0.1f);
					} else {
						eventLog.MoveToY(-index * 32 + eventLogOffsetY, 0.3f);
					}
					++index;
					continue;
				} else {
					// 下に沈み込んでいるガード。
					if (index == 0) {
						if (eventLogsWait.Count > 0) {
							eventLog.RemoveStart(true);
						} else {
							eventLog.RemoveStart(false);
						}
					}
				}
			}
			++index;
		}
	}

	void LateUpdate() {
		// Resets the same-frame counter so the appear stagger in AddEventLog restarts from zero
		// each frame.
		eventLogAddCurrentFrameNum = 0;
	}

	void StopColorLoop(UISprite sp, Color col) {
		// Does nothing unless a color tween is attached. Otherwise it removes the tween and sets
		// the color back.
		if (sp.GetComponent<TweenColor>() != null) {
			Destroy(sp.GetComponent<TweenColor>());
			sp.color = col;
		}
	}

	#region Virtual Functions

	public override void Open(System.Action<bool> onComplete)
	{
		// Opens synchronously and reports success to the callback at once.
		gameObject.SetActive(true);
		if(onComplete != null)
		{
			onComplete(true);
		}
	}
	
	public override void Close()
	{
		gameObject.SetActive(false);
	}

	#endregion
	public void ShakeHelperIcon() {
		// Icon shaking only happens in the Quality graphics mode.
		if (Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Quality)
			ShakeIcon(uiInGameHelper.icon.gameObject);
	}

	public void ShakeCharaIcon(int id) {
		if (Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Quality)
			ShakeIcon(playerInfos[id].icon.gameObject);
	}
	
	public void ShakeMyCharaIcon()
	{
		if (Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Quality)
			ShakeIcon(myCharaIcon.gameObject);
	}

	private List<Transform> m_ShakeIconList = new List<Transform>();

	private void ShakeIcon(GameObject obj)
	{
		StartCoroutine(ShakeIcon(obj.transform));
	}

	IEnumerator ShakeIcon(Transform trans)
	{
		// A second shake request for a transform already shaking is ignored, so the saved original
		// position is never a mid-shake one.
		if (m_ShakeIconList.Contains(trans)) {
			yield break;
		}
		m_ShakeIconList.Add(trans);
		var timeStart = Time.time;
		var timeNow = timeStart;
		var timeEnd = timeStart + 0.5f;
		float diff = 0;
		var originPos = trans.localPosition;
		while (timeNow < timeEnd) {
			timeNow = Time.time;
			diff = timeNow - timeStart;
			// The X offset is sin(50t) * (10 - 20t), an oscillation whose amplitude decays from 10
			// to 0 over the 0.5 s. At t = 0.25 the amplitude is 5. The original position is
			// restored at the end.
			trans.localPosition = new Vector3(originPos.x + Mathf.Sin(diff * 50) * (10f - diff * 20), originPos.y, originPos.z);
			yield return null;
		}
		trans.localPosition = originPos;
		m_ShakeIconList.Remove(trans);
	}

	public void SetColorCharaIcon(int id, Color col) {
		playerInfos[id].icon.SetCharaColor(col);
	}

	public	bool IsHideWithoutMap		{ get; private set; }

	/// <summary>
	/// Hides the helper icon and the background bar, and records that state in IsHideWithoutMap.
	/// </summary>
	public void HideWithoutMap()
	{
		uiInGameHelper.gameObject.SetActive(false);
		bgRoot.SetActive(false);
		IsHideWithoutMap = true;
	}
	#region 1PCキャラ継続処理
	public void CallOneCharaContinueDialog(int id)
	{
		// ポーズ中
		if (Singleton<TimeManager>.I.DeltaTime3D <= 0) return;

		// ステータス変動スロー解除
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (!isCoop) {
			Singleton<TimeManager>.I.StopTimeScale();
		}

		// When continuing is disabled, an OK notice is shown instead, and time resumes on close
		// only in the non-coop case where it was stopped.
		if (!Singleton<InGameManager>.I.IsEnableContinue)
		{
			// 自動発動OFFだったら
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INGAME_DISABLE_CONTINUE), (Dialog.Result r) => {
				if (!isCoop) {
					Singleton<TimeManager>.I.ResetTimeScaleFromStop();
				}
			});

			return;
		}

		string CharacterName = "";
		if (Singleton<CoopManager>.I.IsCoop4) {
			// In 4-player coop the prompt names the client user of that slot; otherwise it names
			// the unit in that slot.
			CharacterName = Singleton<CoopManager>.I.SlotList[id].clientInfo.userName;
		} else {
			CharacterName = Singleton<InGameManager>.I.players[id].unit.Name;
		}
		string message = CharacterName;

		var value = 0;
		{
			value = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.continueCostList.one;
			// The prompt is formatted with the single-continue cost, the character name and the
			// player's current crystal count.
			message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REVIVAL_QUESTION), value, CharacterName, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
		}
		// 以下はダイアログ出力
		Singleton<InGameManager>.I.ShowRevivePlayerDialog(id, message, (bool ret) => {
			Singleton<TimeManager>.I.ResetTimeScaleFromStop();
			if (ret)// continue
			{
				// In 4-player coop, accepting only bumps the continue count. Otherwise the current
				// character is returned, slot id is brought in, and in 2p coop the coop-side
				// character position is updated as well.
				if (Singleton<CoopManager>.I.IsCoop4)
				{
					// Ver CO-OP4 リスポーンリクエストは継続アイテム使用時（InGameManager.RevivePlayer内）
					Singleton<CoopManager>.I.IncrementMyCountinueCount();
				}
				else
				{//リスポーンリクエスト
					Singleton<InGameManager>.I.ReturnPlayer((Player)Singleton<CharacterManager>.I.myChara);
					Singleton<InGameManager>.I.AppearPlayer(id, null);
					if (Singleton<CoopManager>.I.IsCoop2p) {// coopデータ上の位置も更新しておく
						Singleton<CoopManager>.I.OnCoopCharacterChange(id, false);
						Singleton<CoopManager>.I.IncrementMyCountinueCount();
					}
				}
			}
		});
	}
	#endregion

	void OnClickAutoRun(GameObject buttonObj)
	{
		Debug.Log("OnClickAutoRun() " + buttonObj.name);
	}

	void OnClickSkill(GameObject buttonObj)
	{
		if (!Singleton<InGameManager>.IsValid()) return;
		if (!Singleton<StageManager>.I.IsUserControlable()) return;
		if (!IsUseActionSkill()) return;

		// Button names map to skill slots 0 to 3. Button 01 falls back to slot 2 when slot 1 has
		// no skill (id below 0).
		switch(buttonObj.name)
		{
		case "UI_SkillButton00":	Singleton<InGameManager>.I.RequestSkill(0);	break;
		case "UI_SkillButton01":	if( (Singleton<CharacterManager>.I.myChara as Player).GetSlotActionSkillId(1) >= 0 ) { Singleton<InGameManager>.I.RequestSkill(1); } else { Singleton<InGameManager>.I.RequestSkill(2); }  break;
		case "UI_SkillButton02":	Singleton<InGameManager>.I.RequestSkill(2);	break;
		case "UI_SkillButton03":	Singleton<InGameManager>.I.RequestSkill(3);	break;
		}
	}
	
	public bool IsUseActionSkill()
	{
		// Action skills are refused for a missing player or state, during blast, upper or
		// predation damage states, while warping, while not user-controllable, when dead, or under
		// Sleep, Stun, Freeze, Shock or Stickiness.
		Player player = Singleton<InGameManager>.I.players[Singleton<InGameManager>.I.CurrentCharacterSlotNo];
		if (player == null) return false;

		if (player.StateContext.CurrentState == null) return false;
		switch ((Character.StateID)player.StateContext.CurrentState.GetID())
		{
		case Character.StateID.DamageBlast:
		case Character.StateID.DamageUpper:
		case Character.StateID.Predation:			return false;
		}
		if (Singleton<StageManager>.I.IsDuringWarp) return false;
		if (!Singleton<StageManager>.I.IsUserControlable()) return false;
		if (player.IsDead()) return false;
		if (player.GetStatus(Refer.Status.Sleep)		!= null) return false;
		if (player.GetStatus(Refer.Status.Stun)			!= null) return false;
		if (player.GetStatus(Refer.Status.Freeze)		!= null) return false;
		if (player.GetStatus(Refer.Status.Shock)		!= null) return false;
		if (player.GetStatus(Refer.Status.Stickiness)	!= null) return false;
		return true;
	}
	
	public bool IsOpenPauseDialog {
		get {
			// The pause menu counts as open for exactly as long as the instance created in
			// OpenPauseDialog exists.
			return pauseMenu != null;
		}
	}
	public void OpenPauseDialog() {
		// Refused when time is already stopped, or when the stage is not in Playing. In GT
		// single-2p mode the TalkWaiting state is allowed too.
		if (Singleton<TimeManager>.I.TimeScale <= 0) return;
		if (Singleton<CoopManager>.I.IsGTSingle2p) {
			if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)
			 && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateTalkWaiting)
			) {
			   return;
			}
		} else {
			if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) {
				return;
			}
		}
		// ゲージは非表示に
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.virtualStick != null) {
			Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(false);
			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
		}
		// Marks the pause for the whole menu lifetime. Both close paths below clear it.
		Singleton<InGameManager>.I.IsDuringPause = true;	// ポーズメニュー中はカメラモードの変化を抑える

		bool isCoop = false;
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			isCoop = true;
		}

		// ステータス変動スロー解除
		if (!isCoop) {
			Singleton<TimeManager>.I.StopTimeScale();
		} else {
			if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateTalkWaiting) {
				// 掛け合い中はラインだけ開く
				Singleton<UIManager>.I.CommonUI.SetActiveLineDialog(false);
			}
		}

		bool isRetireEnable = false;
		bool isOptionTrainingMode = false;
		if (Singleton<CoopManager>.I.IsCoop) {
			if (Singleton<CoopManager>.I.IsGTSingle2p) {
				// Retire is offered in any coop session, but in GT single-2p only to a player who
				// is not the lobby host.
				isRetireEnable = (Singleton<CoopManager>.I.RoomInfo.userLobby.hostUserId != Singleton<GlobalDataManager>.I.m_Player.info.id);
			} else {
				isRetireEnable = true;
			}
		}
		if (Singleton<InGameManager>.I.IsCrusade) {
			isOptionTrainingMode = true;
		}
		
		pauseMenu = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_InGamePauseMenu"))).GetComponent<UI_InGamePauseMenu>();
		pauseMenu.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		pauseMenu.transform.localPosition = Vector3.zero;
		pauseMenu.transform.localScale = Vector3.one;
		pauseMenu.Setup(isRetireEnable, isOptionTrainingMode);
		pauseMenu.panel = panel;

		// The callbacks read the pauseMenu field, so the menu must still be referenced when they
		// run. Close and a confirmed Retire both destroy it, restart time and clear the pause
		// flag, and Retire then ends the mission.
		pauseMenu.onComplete = (UI_InGamePauseMenu.PushedButton push) => {
			switch (push) {
			case UI_InGamePauseMenu.PushedButton.Close:
				pauseMenu.Close(() => {
					Destroy(pauseMenu.gameObject);
					pauseMenu = null;
					Singleton<TimeManager>.I.ResetTimeScaleFromStop();
					Singleton<InGameManager>.I.IsDuringPause = false;
					if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateTalkWaiting) {
						// 掛け合い中の場合は、閉じたあと、再開する
						Singleton<UIManager>.I.CommonUI.SetActiveLineDialog(true);
					}
				});
				break;
			case UI_InGamePauseMenu.PushedButton.Option:
				pauseMenu.OpenOption();
				break;
			case UI_InGamePauseMenu.PushedButton.Retire:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RETURN_TITLE), (Dialog.Result result) => {
					if (result == Dialog.Result.Yes) {
						pauseMenu.Close(() => {
							Destroy(pauseMenu.gameObject);
							pauseMenu = null;
							Singleton<TimeManager>.I.ResetTimeScaleFromStop();
							Singleton<InGameManager>.I.IsDuringPause = false;
							Singleton<StageManager>.I.RetireMission();
						});
					}
				});
				break;
			}
		};
	}
	void OnClickPause(GameObject buttonObj)
	{
		OpenPauseDialog();
	}

	public void RequestExplamationMark(Transform enemy)
	{
		// The icon tracks the given transform and is parented under damageFontRoot with the other
		// world-following markers.
		GameObject obj = (GameObject)Instantiate(Resources.Load("MiniMap/ExclamationIcon"));
		obj.GetComponent<ExclamationIcon>().parent = enemy;
		obj.transform.parent = damageFontRoot;
	}

	public void RequestJustTouchMark(Transform t) {
		GameObject obj = (GameObject)Instantiate(Resources.Load("MiniMap/JustTouchIcon"));
		obj.GetComponent<JustTouchIcon>().parent = t;
		obj.transform.parent = damageFontRoot;
	}

	#region アップデートの前に遷移が発行されるので、発行から実際に実行までの間のかチャンジUIの描画方法
	
	//プレイヤーが自キャラに遷移する際
	//アイコンがすっと移動するアニメーションを再生する
	//自キャラの座標に、一般キャラの座標まで移動させ
	//到着時に一般キャラを非アクティブにする
	
	public void PlayAppearMyChara(Player nextPlayer)
	{
		// Animates the icons when nextPlayer becomes the active character. Its icon flies along a
		// curved path into myCharaIcon and hides on arrival; the old active character's icon
		// starts at myCharaIcon and curves out to its row. Other icons slide to new rows, assigned
		// in the same descending order as SetupTransforms, with each tween named per slot.
		int placeIndex = 0;
		for (int i = playerInfos.Length - 1; i >= 0; --i)
		{
			UI_InGamePlayer playerInfo = playerInfos[i];

			// A missing icon entry stops the whole animation pass.
			if (playerInfo == null) return;
			
			if (playerInfo.Player == null) continue;

			var name = "PlayerChangeMove" + i.ToString();

			// 自分（交代された側）を退場
			if (playerInfo.Player == nextPlayer)
			{
				var p0 = playerInfo.transform.position;
				var p2 = new Vector3(p0.x, myCharaIcon.transform.position.y, 0);
				// The curve's middle point sits between the two icons, pulled 60% toward the point
				// below the start at the big icon's height. From (100,0) to (0,-100) the midpoint
				// (50,-50) moves to (80,-80).
				var p1 = Vector3.Lerp((playerInfo.transform.position + myCharaIcon.transform.position) / 2, p2, 0.6f);

				iTween.MoveTo(playerInfo.gameObject, iTween.Hash(
						  "name", 		name
						, "path", 		new[]
				                		{
											playerInfo.transform.position
											, new Vector3(playerInfo.transform.position.x, (playerInfo.transform.position.y + p1.y) / 2, 0f)
											, p1
											, new Vector3((myCharaIcon.transform.position.x + p1.x) / 2, myCharaIcon.transform.position.y, 0f)
											, myCharaIcon.transform.position
										}
						, "time", 		0.5f
			        	, "easetype",	iTween.EaseType.easeInQuad
						, "oncomplete",	(System.Action)(() =>
						{
							playerInfo.gameObject.SetActive(false);
							myCharaIcon.gameObject.SetActive(true);
						})
				));
			}
			else
			{
				playerInfo.gameObject.SetActive(true);

				// もし、自キャラならマイキャラアイコンの位置から、
				bool isAniStart = false;
				if (playerInfo.Player == Singleton<CharacterManager>.I.myChara)
				{
					playerInfo.transform.position = myCharaIcon.transform.position;
					myCharaIcon.gameObject.SetActive(false);
					isAniStart = true;
				}

				float x = playerIconsPos[placeIndex].x;
				float y = playerIconsPos[placeIndex].y;

				if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
				{
					x *= -1;
				}

				// マイキャラが配置されていくアニメーション
				if (isAniStart)
				{
					// 開始地点
					var p1 = playerInfo.gameObject.transform.localPosition;
					// 配置場所
					var p2 = new Vector3(p1.x, y, 0);
					// The same 60% curve, computed in local space from the big icon's position to
					// the target row.
					var p3 = Vector3.Lerp((p1 + new Vector3(x, y, 0)) / 2, p2, 0.6f);
					iTween.MoveTo(playerInfo.gameObject, iTween.Hash(
						"name",			name
						, "path",		new Vector3[]{ p1, new Vector3(p1.x, (p1.y + p3.y) / 2, 0f), p3, new Vector3((p3.x + x) / 2, y, 0f), new Vector3(x, y, 0) }
						, "islocal",	true
						, "time" ,		0.5f
						, "movetopath", false
			        	, "easetype",	iTween.EaseType.easeInQuad
					));
				} else {
					iTween.MoveTo(playerInfo.gameObject,iTween.Hash(
						"name", 		name
						, "position",	new Vector3(x, y, 0)
						, "islocal", 	true
						, "time", 		0.5f
			        	, "easetype",	iTween.EaseType.easeInQuad
					));
				}
				placeIndex++;
			}
		}
	}

	private void OnUpdateCharaChange(float value) {
	}

	public void PlayAppearBuddyChara(Player nextPlayer)
	{
		//ヘルパーアイコンの設定を、空のヘルパーから、ヘルパーを指定したものにする
		//nextPlayerから生成してアタッチすれば、おしまい
		SetupHelperIcon(Singleton<CoopManager>.I.buddyPlayer.Card);
		// The helper icon is rebuilt from the buddy's card before the new player is attached to
		// it.
		uiInGameHelper.AttachPlayer(nextPlayer);
	}
	#endregion

	/// <summary>
	/// Set by RemoveForSkillCutIn and cleared only when the header tween in AppearForSkillCutInEnd
	/// completes.
	/// </summary>
	private	bool	isSkillPlaying					= false;	// スキルカットイン（マルチ限定）が演出中であることを示すフラグ

	public	bool IsSkillPlaying {
		get {
			return isSkillPlaying;
		}
	}

	public void RemoveForSkillCutIn()
	{
		// Over 0.5 s the party icons slide 180 units toward their side, the emotion menu 150 units
		// toward its side, and the background bar and minimap 300 units down.
		isSkillPlaying = true;

		// 味方アイコン、感情表現、フキダシ、HP、QEXゲージをサイドへフレームアウトさせる
		if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft) {
			iTween.MoveTo(headerCharaRoot.gameObject, iTween.Hash("x", -180, "islocal", true, "time", 0.5f));
		} else {
			iTween.MoveTo(headerCharaRoot.gameObject, iTween.Hash("x", 180, "islocal", true, "time", 0.5f));
		}
		if (Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft) {
			iTween.MoveTo(emotionMenu.gameObject, iTween.Hash("x", 150, "islocal", true, "time", 0.5f));
		} else {
			iTween.MoveTo(emotionMenu.gameObject, iTween.Hash("x", -150, "islocal", true, "time", 0.5f));
		}
		iTween.MoveTo(bgRoot.gameObject, iTween.Hash("y", -300, "islocal", true, "time", 0.5f));
		iTween.MoveTo(miniMapRoot.gameObject, iTween.Hash("y", -300, "islocal", true, "time", 0.5f));
	}

	public void AppearForSkillCutInEnd()
	{
		// 味方アイコン、感情表現、フキダシ、HP、QEXゲージをカメラ内に戻す
		iTween.MoveTo(headerCharaRoot.gameObject, iTween.Hash("x", 0, "islocal", true, "time", 0.5f,
			"oncomplete", "OnCompleteAppearCutInEnd", "oncompletetarget", gameObject));
		emotionMenu.Close();
		iTween.MoveTo(bgRoot.gameObject, iTween.Hash("y", 0, "islocal", true, "time", 0.5f));
		iTween.MoveTo(miniMapRoot.gameObject, iTween.Hash("y", 0, "islocal", true, "time", 0.5f));
	}

	public void OnCompleteAppearCutInEnd()
	{
		isSkillPlaying = false;
	}

	public void ResetPosition()
	{
		// Raises ForceUpdate so Update and UpdateSkillButton recompute widths and anchors.
		// StopCoroutine with a string only stops coroutines started with that string, which is why
		// both calls use the name.
		UIWidget.ForceUpdate = true;

		//強制再描画が必要なプロパティが変更された場合、1フレーム目：再描画待ち　1フレーム目終了時：再描画 2フレーム目：再描画済み　2フレーム目終了時：フラグ解除
		StopCoroutine("TurnOffFlag");
		StartCoroutine("TurnOffFlag");

		// With the minimap on the left the background bar goes to the bottom right. Otherwise
		// everything mirrors, and topBG flips 180 degrees around Y instead of changing its pivot.
		if (Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft)
		{
			miniMapFrame.pivot = UIWidget.Pivot.BottomLeft;
			miniMapFrame.transform.localPosition = new Vector3(0f, 0f, 0f);
			miniMapRoot.transform.parent = bottomLeftRoot.transform;
			miniMapRoot.transform.localPosition = new Vector3(-15f, 0, 0);
			topBG.pivot = UIWidget.Pivot.BottomRight;
			topBG.transform.localScale = Vector3.one;
			topBG.transform.localPosition = Vector3.zero;
			topBG.transform.localRotation = Quaternion.identity;
			bgRoot.transform.parent = bottomRightRoot.transform;
			bgRoot.transform.localPosition = Vector3.zero;
			myCharaIconRoot.transform.localPosition = new Vector3(-81.25589f, 77.28357f, 0);
			emotionMenu.transform.parent = bottomRightRoot.transform;
		}
		else
		{
			miniMapFrame.pivot = UIWidget.Pivot.BottomRight;
			miniMapFrame.transform.localPosition = new Vector3(0f, 0f, 0f);
			miniMapRoot.transform.parent = bottomRightRoot.transform;
			miniMapRoot.transform.localPosition = new Vector3(15f, 0, 0);
			topBG.pivot = UIWidget.Pivot.BottomRight;
			topBG.transform.localScale = Vector3.one;
			topBG.transform.localPosition = Vector3.zero;
			topBG.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
			bgRoot.transform.parent = bottomLeftRoot.transform;
			bgRoot.transform.localPosition = Vector3.zero;
			myCharaIconRoot.transform.localPosition = new Vector3(81.25589f, 77.28357f, 0);
			emotionMenu.transform.parent = bottomLeftRoot.transform;
		}

		emotionMenu.SetupPosition(!Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft);
		MiniMap.SetupPosition(Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft);
		uiInGameHelper.SetupPosition(Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft);

		if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			headerCharaRoot.transform.parent = leftTopAnchor.transform;
			pauseButton.transform.parent = rightTopAnchor.transform;
			pauseButton.GetComponent<UISprite>().pivot = UIWidget.Pivot.TopRight;
			pauseButton.transform.localPosition = new Vector3(-20f, -20f, 0f);
			pauseButton.transform.FindChild("Button (btn_pause)").localPosition = new Vector3(-30, -30, 0f);
		}
		else
		{
			headerCharaRoot.transform.parent = rightTopAnchor.transform;
			pauseButton.transform.parent = leftTopAnchor.transform;
			pauseButton.GetComponent<UISprite>().pivot = UIWidget.Pivot.TopLeft;
			pauseButton.transform.localPosition = new Vector3(20f, -20f, 0f);
			pauseButton.transform.FindChild("Button (btn_pause)").localPosition = new Vector3(30, -30, 0f);
		}

		//残りの一般キャラのスクリーンからの位置をチェックし、移動する
		for (int i = 0; i < maxPlayerNum; ++i)
		{
			UI_InGamePlayer playerInfo = playerInfos[i];
			if (playerInfo == null) continue;
			if (playerInfo.Player == null) continue;
			iTween.StopAndCompleteByName(playerInfo.gameObject, "PlayerChangeMove" + i.ToString());
		}

		// Clears any offset left by the skill cut-in slide before the rows are laid out again.
		headerCharaRoot.transform.localPosition = Vector3.zero;

		SetupTransforms(GetUISlotNo(gameManager.CurrentCharacterSlotNo));
		SetupBossCounterPosition();
	}

	public	void	SetupBossCounter()
	{
		// Created once here and placed on the side opposite the friend icons; ResetPosition
		// repositions it whenever the layout flips.
		bossCounter = (GameObject)Instantiate(Resources.Load("Common/Prefabs/BossCounter"));
		SetupBossCounterPosition();
	}

	private	void	SetupBossCounterPosition()
	{
		if (bossCounter == null) return;
		if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			bossCounter.transform.parent = Singleton<InGameManager>.I.InGameUI.rightTopAnchor.transform;
			bossCounter.transform.localPosition = new Vector3(-170, -45, 0);
		}
		else
		{
			bossCounter.transform.parent = Singleton<InGameManager>.I.InGameUI.leftTopAnchor.transform;
			bossCounter.transform.localPosition = new Vector3(140, -45, 0);
		}
		bossCounter.transform.localRotation =  Quaternion.identity;
		bossCounter.transform.localScale = Vector3.one;
	}

	// スロット番号から、UIのアイコン番号に変換
	public int GetUISlotNo(int slotNo) {
		// In 2p coop the UI slot is the player's index in partyMembers, or -1 if absent. With
		// partyMembers slots [2,0], slot 0 maps to 1. In every other mode the slot number is used
		// as is.
		if (Singleton<CoopManager>.I.IsCoop2p) {
			// ２ｐコープはalivePlayersに積まれた順
			var partyMembers = Singleton<InGameManager>.I.partyMembers;
			for (int i=0;i<partyMembers.Count;i++) {
				if (partyMembers[i].PlayerSlotNo == slotNo) {
					return i;
				}
			}
		} else {
			// スロット番号そのまま
			return slotNo;
		}
		return -1;
	}

	/// <summary>
	/// Four icon rows 128 units apart. SetupTransforms and PlayAppearMyChara negate X when friend
	/// icons are on the left.
	/// </summary>
	private static Vector2[] playerIconsPos = {
		new Vector2(-91f, -80f),
		new Vector2(-91f, -208f),
		new Vector2(-91f, -336f),
		new Vector2(-91f, -464f)
	};

	private void OnClickAutoPlay(GameObject buttonObj) {
		if (!Singleton<InGameManager>.IsValid()) {
			return;
		}
		Singleton<InGameManager>.I.SetupAutoModeSpeed();
		SetupSpeedIcon();
	}

	private void SetupSpeedIcon() {
		// とりあえず非表示
		autoSpeedLabel1.gameObject.SetActive(false);
		autoSpeedLabel2.gameObject.SetActive(false);
		autoSpeedLabel3.gameObject.SetActive(false);

		autoLabel.gameObject.SetActive(true);

	}

	private void UpdateAutoMode()
	{
		if (!Singleton<CharacterManager>.IsValid())
		{
			autoPlayButton.gameObject.SetActive(false);
			this.UpdatePauseButton();
			return;
		}
		if (Singleton<CharacterManager>.I.myChara == null)
		{
			autoPlayButton.gameObject.SetActive(false);
			this.UpdatePauseButton();
			return;
		}
		bool dispTool = Singleton<InGameManager>.I.IsEnableAutoMode;
		if (!dispTool) {
			autoPlayButton.gameObject.SetActive(false);
			autoPlayButton.collider.enabled = false;
		}

		Vector3 pos = autoPlayButton.transform.localPosition;
		if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			autoPlayButton.transform.parent = rightTopAnchor.transform;
			autoPlayButton.transform.localPosition = new Vector3(-59f, -150, pos.z);
		}
		else
		{
			autoPlayButton.transform.parent = leftTopAnchor.transform;
			autoPlayButton.transform.localPosition = new Vector3(59f, -150, pos.z);
		}

		UpdatePauseButton();

		if (Singleton<InGameManager>.I.IsAutoMode)
		{
			autoPlayLight.gameObject.SetActive(true);
			TweenColor tc = autoPlayLight.GetComponent<TweenColor>();
			if (tc == null) tc = autoPlayLight.gameObject.AddComponent<TweenColor>();
			tc.style = UITweener.Style.PingPong;
			tc.duration = 0.5f;
			tc.from = Color.green;
			tc.to = new Color(1, 1, 1, 0);
			SetupBossCounterPosition();
		}
		else
		{
			autoPlayLight.gameObject.SetActive(false);

			skillButtonRoot.SetActive(true);
			SetupBossCounterPosition();
		}
	}

	// フレンドアイコンの位置が変わったら、ポーズボタンも移動させないと重なる
	private void UpdatePauseButton()
	{
		if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			pauseButton.transform.localPosition = new Vector3(-18f, -16, 0f);
		}
		else
		{
			pauseButton.transform.localPosition = new Vector3(20f, -16, 0f);
		}
	}

	private void UpdateSkillButton()
	{
		// The root is re-enabled every frame and hidden again while there is no local character.
		skillButtonRoot.SetActive(true);
		if (!Singleton<CharacterManager>.IsValid())
		{
			skillButtonRoot.gameObject.SetActive(false);
			return;
		}
		if (Singleton<CharacterManager>.I.myChara == null)
		{
			skillButtonRoot.gameObject.SetActive(false);
			return;
		}
		Vector3 pos = skillButtonRoot.transform.localPosition;
		// The side is reapplied only during the ForceUpdate window, keeping the current Y and Z.
		if (UIWidget.ForceUpdate)
		{
			if (Singleton<GlobalDataManager>.I.m_Config.IsSkillButtonLeft)
			{
				skillButtonRoot.transform.parent = bottomLeftRoot.transform;
				skillButtonRoot.transform.transform.localPosition = new Vector3(85f, pos.y, pos.z);
			}
			else
			{
				skillButtonRoot.transform.parent = bottomRightRoot.transform;
				skillButtonRoot.transform.transform.localPosition = new Vector3(-85f, pos.y, pos.z);
			}
		}
		Character humanoid = Singleton<CharacterManager>.I.myChara;
		Player player = Singleton<InGameManager>.I.players[Singleton<InGameManager>.I.CurrentCharacterSlotNo];
		if (player == null) return;
		int setCounter = 0;

		#region スキル
		// Buttons stack in 140-unit rows starting at y = -140. Empty slots 0 and 1 keep a row with
		// a placeholder, while empty slots 2 and 3 take none. With skills in slots 0 and 2 only,
		// slot 0 sits at -140, its placeholder-free slot 1 at 0, slot 2 at 140, and slot 3 is
		// hidden.
		for (int i = 0; i < 4; ++i)
		{
			int skillId = player.GetSlotActionSkillId(i);
			if (skillId == -1)
			{
				// スキルがないところはnotAvailableを表示にして（0、1のみ）アイコンを非表示
				if (i <= 1)
				{
					notAvailableList[i].SetActive(true);
					skillButtons[i].transform.localPosition = new Vector3(0, setCounter - 1) * 140;
					notAvailableList[i].transform.localPosition = new Vector3(0, setCounter - 1) * 140;
					++setCounter;
				}
				else
				{
					notAvailableList[i].SetActive(false);
				}
				skillButtons[i].gameObject.SetActive(false);
			}
			else
			{
				// アイコンが何かある場合はnotAvailableを非表示でアイコン表示
				notAvailableList[i].SetActive(false);
				skillButtons[i].gameObject.SetActive(true);
				// Setup receives the slot index and whether the player currently has enough SP for
				// that skill.
				skillButtons[i].Setup(skillId, i, player.HasSkillSp(skillId));
				skillButtons[i].transform.localPosition = new Vector3(0, setCounter - 1) * 140;
				++setCounter;
			}
		}
		
		// アクションスキル用ボタンは使用可能判定をする。
		bool enable = true;
		// The same gate as OnClickSkill is applied to every active button, so a disabled look
		// matches a refused tap.
		if (!IsUseActionSkill()) {
			enable = false;
		}
		if (m_SkillButton1 != null && m_SkillButton1.gameObject.activeSelf) {
			m_SkillButton1.isEnabled = enable;
		}
		if (m_SkillButton2 != null && m_SkillButton2.gameObject.activeSelf) {
			m_SkillButton2.isEnabled = enable;
		}
		if (m_SkillButton3 != null && m_SkillButton3.gameObject.activeSelf) {
			m_SkillButton3.isEnabled = enable;
		}
		if (m_SkillButton4 != null && m_SkillButton4.gameObject.activeSelf) {
			m_SkillButton4.isEnabled = enable;
		}
		#endregion
	}
	
	public void OnBossHpBarInstantiated(UI_BossLife bar, int index)
	{
		// An index inside the list overwrites that slot. Any larger index appends at the end, so
		// index 5 with Count 2 lands at position 2.
		if (bossHpBars.Count > index)
		{
			bossHpBars[index] = bar;
		}
		else
		{
			bossHpBars.Add(bar);
		}
	}
	
	public void OnBossHpBarDestroyed(UI_BossLife bar)
	{
		// Removing shifts later bars down one index, so CurrentBossHpIndex then returns Count
		// unless a null slot remains.
		if (bossHpBars.Contains(bar))
			bossHpBars.Remove(bar);
	}
	#region クルセード戦作成中
	private	UI_InGameCrusade	inGameCrusadeUI;
	private void DrawCrusadeUI() {
		// Built once under leftTopAnchor at (60, -134) and initialised with 0.
		if (inGameCrusadeUI == null) {
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_InGameCrusade")) as GameObject;
			obj.transform.parent = leftTopAnchor.transform;
			obj.transform.localPosition = new Vector3(60f, -134, 0);
			obj.transform.localScale = Vector3.one;
			inGameCrusadeUI = obj.GetComponent<UI_InGameCrusade>();
			inGameCrusadeUI.Init(0);
		}
	}

	public	void PlayAddCrusadePoint(int score, Vector3 startPos3D)
	{
		// Mirrors the time-attack add flow for crusade points. The popup flies toward the crusade
		// score and is tracked in addTimeScores so UpdateTimeAttackUI destroys it when finished,
		// and any previous extension effect is replaced before the score is added.
		if (inGameCrusadeUI != null && !Singleton<InGameManager>.I.IsMissionFinished()) // inGameCrusadeの有無がタイムアタックでもある。
		{
			if(addTimeScore == null) {
				addTimeScore = Resources.Load("Common/Prefabs/AddScore");
			}
			CachedObject	obj				= Singleton<CachedObjectManager>.I.BorrowObject(addTimeScore as GameObject);
			AddTimeScore	score3D			= ((Component)obj).GetComponent<AddTimeScore>();
			score3D.transform.parent		= Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			score3D.transform.position		= score3D.Get2DStartPosition();
			score3D.transform.localScale	= Vector3.one;
			score3D.parentLabel				= inGameCrusadeUI.scoreObj;
			score3D.scoreValue				= score;
			score3D.startPosition			= startPos3D;
			addTimeScores.Add(score3D);
			
			Singleton<SoundManager>.I.PlaySE("addScoreTimeAttack", false, 0f, false);
			
			if (remainingTimeAddEffect != null)
			{
				Singleton<EffectManager>.I.Destroy(remainingTimeAddEffect, true);
				remainingTimeAddEffect = null;
			}
			remainingTimeAddEffect					= Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeExtension);
			remainingTimeAddEffect.Parent			= inGameCrusadeUI.transform;
			remainingTimeAddEffect.LocalPosition	= new Vector3(0, -100, 0);
			remainingTimeAddEffect.LocalScale		= Vector3.one;
			
			inGameCrusadeUI.AddScore(score);
		}
	}
	#endregion
}
