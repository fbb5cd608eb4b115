/*
 * Drives a paged weapon list screen for several modes: equip, enhance, sell, evolve and trade. It
 * shows nine weapons per page, plus a stat panel and a 3D preview for the tapped weapon. Open
 * builds three item lists that act as a ring keyed by page number modulo ROW_MAX, fills the
 * current page, preloads its neighbours and eases the panels in once any unit model is placed.
 * Swipes and arrow buttons change the page number first, slide the ring, then refill the neighbour
 * that came into place. Taps set m_TempWeapon and, in sell and material-trade modes, toggle
 * m_SelectWeapons; decide or cancel ends in m_OnClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SM;
using Evolution;
using App;
using Message;
using App.Network;
using Master;

/// <summary>
/// 武器編集リストのコントローラー
/// </summary>
public class UI_WeaponEditList : UIController
{
	#region Enum
	/// <summary>
	/// Selects behaviour across the screen. EQUIPMENT eases the unit name and model panels and
	/// ignores weapon-type filters. SELL and TRADE_MATERIAL turn taps into selection toggles. SELL,
	/// TRADE_PRIZE and TRADE_MATERIAL open with no weapon previewed.
	/// </summary>
	public enum MODE
	{
		EQUIPMENT = 0,
		SHOP,
		ENHANCE,
		SELL,
		EVOL,
		TRADE_PRIZE,
		TRADE_MATERIAL,
	}
	private enum STATE
	{
		CURRENT = 0,
		PREV,
		NEXT,
	}
	protected enum State
	{
		INIT = 0,
		EASEIN,
		WAIT,
		EASEOUT,
	}
	#endregion

	#region Inspector
	[SerializeField]
	protected GameObjectEase m_EaseUnitName;
	[SerializeField]
	protected GameObjectEase m_EaseParam;
	[SerializeField]
	protected GameObjectEase m_EaseGold;
	[SerializeField]
	protected GameObjectEase m_EaseModel;
	[SerializeField]
	protected GameObjectEase m_EaseList;
	[SerializeField]
	protected GameObjectEase m_EaseWeaponName;
	[SerializeField]
	protected GameObjectEase m_EaseWeaponObject;
	[SerializeField]
	protected GameObjectEase m_EaseBottom;

	[SerializeField]
	protected UILabel m_LabelName;
	[SerializeField]
	protected UILabel m_LabelHeader;
	[SerializeField]
	protected UILabel m_LabelLevel;
	[SerializeField]
	protected List<UISprite> m_SpriteRare;

	[SerializeField]
	protected List<UISprite> m_SpriteEvolFrame;
	[SerializeField]
	protected List<UISprite> m_SpriteEvolIcon;

	[SerializeField]
	protected UILabel m_LabelAtk;
	[SerializeField]
	protected UILabel m_LabelAtkChara;
	[SerializeField]
	protected UILabel m_LabelDef;
	[SerializeField]
	protected UILabel m_LabelDefChara;
	[SerializeField]
	protected UILabel m_LabelHit;
	[SerializeField]
	protected UILabel m_LabelHitChara;
	[SerializeField]
	protected UILabel m_LabelAgi;
	[SerializeField]
	protected UILabel m_LabelAgiChara;

	[SerializeField]
	protected UILabel m_LabelElmName;
	[SerializeField]
	protected UILabel m_LabelElm;
	[SerializeField]
	protected UISprite m_SpriteElm;
	[SerializeField]
	protected UILabel m_LabelBadName;
	[SerializeField]
	protected UILabel m_LabelBad;
	[SerializeField]
	protected UISprite m_SpriteBad;

	[SerializeField]
	protected UILabel m_LabelWeaponSkill1;

	[SerializeField]
	protected UIPanel m_WeaponList;
	[SerializeField]
	protected UISprite m_SpriteCursor;
	/// <summary>
	/// Item slots per page. MakeWeaponList creates this many per ring list, while the paging
	/// arithmetic elsewhere uses the literal 9, so the two must stay equal.
	/// </summary>
	private const int LIST_VISIBLE_MAX = 9;
	private const int ONE_LISTPAGE_NUM = 1;
	/// <summary>
	/// Minimum horizontal drag, in screen pixels between press and release, that
	/// UpdateListPageRoutine treats as a page swipe.
	/// </summary>
	private const float LIST_CHANGE_SWIPE_DISTANCE = 100.0f;
	/// <summary>
	/// Rows per page column, and also the modulus that rotates the three ring lists. The ring
	/// getters handle only remainders 0 to 2. With 3, MakeWeaponList lays the nine slots out as a 3
	/// by 3 grid.
	/// </summary>
	public int ROW_MAX = 3;
	/// <summary>
	/// Largest number of weapons that can be selected at once in SELL mode; also shown in the
	/// default sell prompt.
	/// </summary>
	public int SEQ_SELL_MAX = 10;

	[SerializeField]
	protected UILabel m_LabelWeaponCount;
	[SerializeField]
	protected UILabel m_LabelWeaponMax;
	[SerializeField]
	protected UILabel m_LabelPageCount;
	[SerializeField]
	protected UISprite m_SpriteCursorLeft;
	[SerializeField]
	protected UISprite m_SpriteCursorRight;

	[SerializeField]
	protected UILabel m_InnWeaponLabelNickName;
	[SerializeField]
	protected UILabel m_InnWeaponLabelName;
	[SerializeField]
	protected UILabel m_InnWeaponLabelPlayerLV;
	[SerializeField]
	protected UISprite[] m_InnWeaponSpritePlayerRarities;
	[SerializeField]
	protected UISprite m_InnWeaponSpritePlayerElm;
	[SerializeField]
	protected UISprite m_InnWeaponSpritePlayerElmFoot;
	[SerializeField]
	protected UILabel m_LabelMoney;

	[SerializeField]
	public MODE mMode = MODE.ENHANCE;

	[SerializeField]
	public GameObject m_ModelRoot;
	[SerializeField]
	public GameObject m_WeaponObjectParent;

	[SerializeField]
	protected UIButton m_ButtonOK;

	[SerializeField]
	protected UIScrollBar m_ScrollBar;

	public Camera cameraPlayer;

	[SerializeField]
	protected UILabel m_LabelSort;

	[SerializeField]
	protected UILabel m_LabelNoItem;

	[SerializeField]
	protected UIButton m_ButtonDescription;

	[SerializeField]
	protected GameObject m_ObjButtonFavorite;
	[SerializeField]
	protected GameObject m_ObjButtonUnFavorite;

	[SerializeField]
	protected UIButton m_buttonSkillDetail;
	[SerializeField]
	protected UISprite m_spriteWeaponSkillNone;

	[SerializeField]
	private UIButton m_ButtonAccessory;
	/// <summary>
	/// In TRADE_MATERIAL mode, both the cap on selections and the exact count needed before OK is
	/// enabled.
	/// </summary>
	public int TRADE_SELECT_MAX = 0;

	/// <summary>
	/// Rarity threshold on rar. A tap in SELL mode warns above it, and the decide-time check warns
	/// at or above it.
	/// </summary>
	[SerializeField]
	private int RARITY_SELL_WARN = 3;

	[SerializeField]
	private UISprite m_SpriteOK;
	[SerializeField]
	private UISprite m_SpriteOKText;

	#endregion

	/// <summary>
	/// Weapon the unit held when Open ran; passed again whenever pages are refilled after a slide.
	/// </summary>
	private WeaponModel.Param m_EquipWeapon;
	/// <summary>
	/// Resource path of the weapon model last set on m_Player; it is unloaded when another weapon's
	/// model replaces it.
	/// </summary>
	protected string m_TempWeaponPath;

	/// <summary>
	/// Unsorted source list from Open; every refill re-sorts and re-filters it.
	/// </summary>
	private List<WeaponModel.Param> m_Weapons = null;
	private List<UnitModel.Param> m_Equipments = null;
	/// <summary>
	/// Page count of the filtered list, rounded up: 20 weapons give 20 / 9 = 2, plus 1 for the
	/// remainder, so 3.
	/// </summary>
	private int m_MaxListPageNum = 0;
	/// <summary>
	/// Zero-based page on show. The ring getters derive the current, next and previous lists from
	/// it, so changing it re-points them at once.
	/// </summary>
	private int m_CurrentListPageNum = 0;
	/// <summary>
	/// Filtered weapon count shown in the count label.
	/// </summary>
	private int m_TotalWeaponCount;
	private UIScrollView m_ScrollView;
	private bool m_IsFiltered = false;

	private Transform m_EquipIconParent;

	public System.Action<WeaponModel.Param> m_OnClose;
	public System.Action<WeaponModel.Param> m_OnClickAccessory;
	public System.Action<WeaponModel.Param> m_OnUpdateWeapon;
	public System.Action m_OnSwitchAccessory;
	public System.Action m_OnClickDescription;

	/// <summary>
	/// Weapons picked in selection modes. Open clears it, and the first-time fill drops any entry
	/// that no longer passes the filter.
	/// </summary>
	public List<WeaponModel.Param> m_SelectWeapons = null;
	public WeaponModel.Param m_EquipedWeapon = null;
	/// <summary>
	/// Weapon currently previewed. It is set by Open and by a tap, and it is the one passed to
	/// m_OnClose on decide.
	/// </summary>
	protected WeaponModel.Param m_TempWeapon = null;
	/// <summary>
	/// Last tapped item; its m_EquipedUnit drives the swap confirmation and GetSnatchedUnit.
	/// </summary>
	protected UI_WeaponEditListItem m_WeaponListItemLast = null;
	protected Player m_Player;
	protected UnitModel.Param m_Unit;
	protected string m_TempWeaponPathMain;
	protected string m_TempWeaponPathSub;
	protected GameObject m_FilterActiveButtonObject;

	private float WEAPON_EVOL_DEF_POS_X = 112f;
	private float WEAPON_EVOL_DIFF_NEXT = 32f;

	/// <summary>
	/// Set for a whole slide by PrevPage and NextPage. While true, new page changes and page-label
	/// updates are refused.
	/// </summary>
	private bool isMovingPage;
	private bool isMovingNextPage;
	private bool isMovingPrevPage;

	/// <summary>
	/// Preview model instances under m_WeaponObjectParent. They are destroyed before each new load
	/// and when this component is disabled or destroyed.
	/// </summary>
	private GameObject m_WeaponObject;
	private GameObject m_WeaponObjectSub;
	private GameObject m_StartDraggingObject;

	#region working params
	/// <summary>
	/// Three item lists forming a ring of pages. The properties below pick current, next and
	/// previous by page number modulo ROW_MAX.
	/// </summary>
	protected List<UI_WeaponEditListItem> m_WeaponListItems0 = new List<UI_WeaponEditListItem>();
	protected List<UI_WeaponEditListItem> m_WeaponListItems1 = new List<UI_WeaponEditListItem>();
	protected List<UI_WeaponEditListItem> m_WeaponListItems2 = new List<UI_WeaponEditListItem>();
	protected List<UI_WeaponEditListItem> m_CurrentWeaponListItems
	{
		get
		{
			// Page 4 gives 4 % 3 = 1, so list 1 is current, list 2 next and list 0 previous.
			// Moving to page 5 makes the old next current without moving any items between lists.
			int mod = m_CurrentListPageNum % ROW_MAX;
			if (mod == 0)
			{
				return m_WeaponListItems0;
			}
			if (mod == 1)
			{
				return m_WeaponListItems1;
			}
			return m_WeaponListItems2;
		}
		// Writes to whichever slot is current at call time, so SetUpWeaponPrefabs assigns all
		// three before the page number changes.
		set
		{
			int mod = m_CurrentListPageNum % ROW_MAX;
			if (mod == 0)
			{
				m_WeaponListItems0 = value;
			}
			else if (mod == 1)
			{
				m_WeaponListItems1 = value;
			}
			else if (mod == 2)
			{
				m_WeaponListItems2 = value;
			}
		}
	}

	protected List<UI_WeaponEditListItem> m_NextWeaponListItems
	{
		get
		{
			int mod = m_CurrentListPageNum % ROW_MAX;
			if (mod == 0)
			{
				return m_WeaponListItems1;
			}
			else if (mod == 1)
			{
				return m_WeaponListItems2;
			}
			return m_WeaponListItems0;
		}
		set
		{
			int mod = m_CurrentListPageNum % ROW_MAX;
			if (mod == 0)
			{
				m_WeaponListItems1 = value;
			}
			else if (mod == 1)
			{
				m_WeaponListItems2 = value;
			}
			else if (mod == 2)
			{
				m_WeaponListItems0 = value;
			}
		}
	}

	protected List<UI_WeaponEditListItem> m_PrevWeaponListItems
	{
		get
		{
			int mod = m_CurrentListPageNum % ROW_MAX;
			if (mod == 0)
			{
				return m_WeaponListItems2;
			}
			else if (mod == 1)
			{
				return m_WeaponListItems0;
			}
			return m_WeaponListItems1;
		}
		set
		{
			int mod = m_CurrentListPageNum % ROW_MAX;
			if (mod == 0)
			{
				m_WeaponListItems2 = value;
			}
			else if (mod == 1)
			{
				m_WeaponListItems0 = value;
			}
			else if (mod == 2)
			{
				m_WeaponListItems1 = value;
			}
		}
	}
	
	/// <summary>
	/// Parents of the three ring lists; x positions of -1000, 0 and 1000 put previous, current and
	/// next side by side.
	/// </summary>
	[SerializeField]
	private GameObject m_WeaponListObj0;
	[SerializeField]
	private GameObject m_WeaponListObj1;
	[SerializeField]
	private GameObject m_WeaponListObj2;
	protected GameObject m_CurrentWeaponListObj
	{
		get
		{
			int mod = m_CurrentListPageNum % ROW_MAX;
			if (mod == 0)
			{
				return m_WeaponListObj0;
			}
			else if (mod == 1)
			{
				return m_WeaponListObj1;
			}
			return m_WeaponListObj2;
		}
		set
		{

		}
	}
	protected GameObject m_NextWeaponListObj
	{
		get
		{
			int mod = m_CurrentListPageNum % ROW_MAX;
			if (mod == 0)
			{
				return m_WeaponListObj1;
			}
			else if (mod == 1)
			{
				return m_WeaponListObj2;
			}
			return m_WeaponListObj0;
		}
		set
		{

		}
	}
	protected GameObject m_PrevWeaponListObj
	{
		get
		{
			int mod = m_CurrentListPageNum % ROW_MAX;
			if (mod == 0)
			{
				return m_WeaponListObj2;
			}
			else if (mod == 1)
			{
				return m_WeaponListObj0;
			}
			return m_WeaponListObj1;
		}
		set
		{

		}
	}
	public bool isCrusade = false;

	protected State mState;
	protected System.Action<ConfigModel.Param.SortTypeWeapon, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeWeapon>> m_OnSortListClose;
	protected UI_WeaponSortList m_SortList;

	public Player Player
	{
		get
		{
			return m_Player;
		}
	}

	/// <summary>
	/// Sort type, order and filters are read from and written to the shared save data, so a change
	/// persists beyond this screen.
	/// </summary>
	protected ConfigModel.Param.SortTypeWeapon SortType
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.weaponEditType;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.weaponEditType = value;
		}
	}

	protected ConfigModel.Param.SortOrder SortOrder
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.weaponEditOrder;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.weaponEditOrder = value;
		}
	}

	protected List<ConfigModel.Param.FilterTypeWeapon> FilterTypes
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.weaponEditFilterTypes;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.weaponEditFilterTypes = value;
		}
	}
	
	#endregion
	
	#region WeaponModelParams

	/// <summary>
	/// Preview placement per weapon type. LoadWeaponObject indexes these tables with
	/// (int)WeaponType - 1, so type value 1 reads the first row.
	/// </summary>
	private static Vector3[] WeaponPositionTable = new Vector3[]
	{
		new Vector3(-80f, 50f, 0f),
		new Vector3(0f, 100f, 0f),
		new Vector3(-30f, 80f, 0f),
		new Vector3(-110f, -20f, 0f),
		new Vector3(0f, 60f, 0f),
		new Vector3(0f, 80f, 0f),
		new Vector3(-70f, 220f, -20f),
		new Vector3(-100f, 20f, 0f),
	};

	private static Vector3[] WeaponScaleTable = new Vector3[]
	{
		new Vector3(400f, 400f, 400f),
		new Vector3(750f, 750f, 750f),
		new Vector3(280f, 280f, 280f),
		new Vector3(250f, 250f, 250f),
		new Vector3(440f, 440f, 440f),
		new Vector3(400f, 400f, 400f),
		new Vector3(500f, 500f, 500f),
		new Vector3(250f, 250f, 250f),
	};

	private static Quaternion[] WeaponRotationTable = new Quaternion[]
	{
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(60f, Vector3.up), // sword
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(-30f, Vector3.up), // spear
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(60f, Vector3.up), // unknown
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(50f, Vector3.up), // bow
		Quaternion.AngleAxis(90f, Vector3.right) * Quaternion.AngleAxis(120f, Vector3.up), // stick
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(40f, Vector3.up), // knuckle
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(-42f, Vector3.up), // dagger
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(40f, Vector3.up), // double sword
	};

	/// <summary>
	/// Placement for the second model. LoadWeaponObject reads these tables only for DoubleSword
	/// weapons, with the same index as the main tables.
	/// </summary>
	private static Vector3[] SubWeaponPositionTable = new Vector3[]
	{
		new Vector3(0f, 0f, 0f), // sword
		new Vector3(0f, 0f, 0f), // spear
		new Vector3(0f, 0f, 0f), // unknown
		new Vector3(0f, 0f, 0f), // bow
		new Vector3(0f, 0f, 0f), // stick
		new Vector3(0f, 0f, 0f), // knuckle
		new Vector3(70f, 220f, 20f), // dagger
		new Vector3(0f, 0f, 0f), // double sword
	};

	private static Vector3[] SubWeaponScaleTable = new Vector3[]
	{
		new Vector3(1f, 1f, 1f), // sword
		new Vector3(1f, 1f, 1f), // spear
		new Vector3(1f, 1f, 1f), // unknown
		new Vector3(1f, 1f, 1f), // bow
		new Vector3(1f, 1f, 1f), // stick
		new Vector3(1f, 1f, 1f), // knuckle
		new Vector3(500f, 500f, 500f), // dagger
		new Vector3(1f, 1f, 1f), // double sword
	};

	private static Quaternion[] SubWeaponRotationTable = new Quaternion[]
	{
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up), // sword
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up), // spear
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up), // unknown
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up), // bow
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up), // stick
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up), // knuckle
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(42f, Vector3.up), // dagger
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up), // double sword
	};
#endregion

	/// <summary>
	/// Paths of the models now instantiated. LoadWeaponObject skips reloading when the main path
	/// matches, and it releases an old path once a different one is in place.
	/// </summary>
	private string m_LastPathMain = string.Empty;
	private string m_LastPathSub = string.Empty;
	/// <summary>
	/// Screen position at the last press, compared with the release position to measure a swipe.
	/// </summary>
	private Vector3 m_InputDownPos = Vector3.zero;

	#region MonoBehaviour
	/// <summary>
	/// Gives both page-arrow sprites a collider and a UIButtonMessage that calls OnButton on this
	/// object. OnButton then tells them apart by GameObject name.
	/// </summary>
	void Awake()
	{
		{
			var moveObj = m_SpriteCursorLeft.gameObject;
			moveObj.AddComponent<BoxCollider>().size = new Vector3(70, 160, 1);
			var buttonMassageComponent = moveObj.AddComponent<UIButtonMessage>();
			buttonMassageComponent.target = base.gameObject;
			buttonMassageComponent.functionName = "OnButton";
		}

		{
			var moveObj = m_SpriteCursorRight.gameObject;
			moveObj.AddComponent<BoxCollider>().size = new Vector3(70, 160, 1);
			var buttonMassageComponent = moveObj.AddComponent<UIButtonMessage>();
			buttonMassageComponent.target = base.gameObject;
			buttonMassageComponent.functionName = "OnButton";
		}

		m_EquipIconParent = this.transform.FindChild("Anchor UnitName/Sprite Status/Sprite Equip");
	}

	private void OnDisable()
	{
		if (m_WeaponObject != null)
		{
			UnityEngine.Object.Destroy(m_WeaponObject);
			this.m_WeaponObject = null;
		}

		if (m_WeaponObjectSub != null)
		{
			UnityEngine.Object.Destroy(m_WeaponObjectSub);
			this.m_WeaponObjectSub = null;
		}

		// Stops this component's coroutines, including page slides and model loads started here.
		StopAllCoroutines();

		// Clearing the cached paths forces the next LoadWeaponObject to instantiate again. Its
		// cached-path branch only reactivates the parent, and the instances were just destroyed.
		m_LastPathMain = string.Empty;
		m_LastPathSub = string.Empty;
	}

	private void OnDestroy()
	{
		if (m_WeaponObject != null)
		{
			UnityEngine.Object.Destroy(m_WeaponObject);
			this.m_WeaponObject = null;
		}

		if (m_WeaponObjectSub != null)
		{
			UnityEngine.Object.Destroy(m_WeaponObjectSub);
			this.m_WeaponObjectSub = null;
		}

		m_LastPathMain = string.Empty;
		m_LastPathSub = string.Empty;
	}
	#endregion

	#region UIController

	/// <summary>
	/// Entry point; mMode must be set beforehand. The unit's weapon becomes both the equipped and
	/// the previewed weapon. Without a unit, no model is popped and the panels ease in at once.
	/// </summary>
	public void Open(List<WeaponModel.Param> weapons, Vector3 modelPosition, List<UnitModel.Param> equipments = null, UnitModel.Param unit = null)
	{
		bool hasTutorialAccessoryChangeButton = false;

		//パーツのアクセサリー変更ボタンインスタンスを設定する
		Transform tfaccessory = base.gameObject.transform.FindChild("Anchor WeaponName/Button Accessory");
		if (tfaccessory != null)
		{
			m_ButtonAccessory = tfaccessory.GetComponent<UIButton>();
		}
		if (m_ButtonAccessory != null)
		{
			// The accessory button is shown only when the local flag is set, the mode is SELL or
			// EQUIPMENT and no tutorial is running.
			if (hasTutorialAccessoryChangeButton &&
				(mMode == MODE.SELL || mMode == MODE.EQUIPMENT) &&
				!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
			{
				m_ButtonAccessory.gameObject.SetActive(true);
			}
			else
			{
				m_ButtonAccessory.gameObject.SetActive(false);
			}
		}

		// Panels are moved to their hidden positions first, so they can slide in once the model is
		// ready.
		ReadyToEaseInUI();

		WeaponModel.Param equipedWeapon = (unit != null) ? unit.Weapon : null;
		m_TempWeapon
		= m_EquipedWeapon
		= equipedWeapon;
		if (m_SelectWeapons != null)
		{
			m_SelectWeapons.Clear();
		}
		else
		{
			m_SelectWeapons = new List<WeaponModel.Param>();
		}

		// Paging is driven by Update and the arrow buttons, and the scroll view stays disabled.
		m_ScrollView = m_WeaponList.gameObject.GetComponent<UIScrollView>();
		m_ScrollView.enabled = false;
		isMovingPage = false;

		m_EquipWeapon = equipedWeapon;
		m_Weapons = weapons;
		m_Equipments = equipments;
		m_CurrentListPageNum = 0;

		// Selection modes start with nothing previewed, so OnAttachWeapon later shows the default
		// prompt and a disabled OK.
		if (mMode == MODE.SELL || mMode == MODE.TRADE_PRIZE || mMode == MODE.TRADE_MATERIAL)
		{
			m_TempWeapon = null;
		}

		// Builds the three item lists while the page is 0; the first-time fill may then move to
		// the page holding the equipped weapon.
		SetUpWeaponPrefabs();

		// The first call picks the page and fills the items. The second computes the page count,
		// the no-item label and the filter button, then refreshes the page labels.
		SetupWeapoListFirstTime(weapons, equipedWeapon, equipments, equipedWeapon != null);
		SetupWeapoList(weapons, equipedWeapon, equipments, equipedWeapon != null);
		SetupSortList(weapons, equipedWeapon, equipments);

		// Runs after the unit model is placed, so the stat panel and cursor are set just before
		// the panels slide in.
		Action onEaseInComplete = () =>
		{
			OnUpdateWeaponList(equipedWeapon);
			OnAttachWeapon(this.m_TempWeapon);

			EaseInUI();
		};


		if (cameraPlayer != null)
		{
			cameraPlayer.ResetProjectionMatrix();
			// Skews the player camera's projection; CleanUp sets the obliqueness back to zero.
			FieldCamera.SetObliqueness(cameraPlayer, -.6f, -.4f);
		}

		// ユニットを非表示にした場合の考慮
		if (unit == null)
		{
			// Fade in decorations without models
			onEaseInComplete();
		}
		else
		{
			SetUnit(unit, modelPosition, onEaseInComplete);
			UpdateUnitEquipIcons();
		}
	}

	/// <summary>
	/// Turns a release delta into a page step; a delta beyond the threshold in the positive
	/// direction means the finger moved left, and shows the next page. Example: press at x=500 and
	/// release at x=350 give 150, so page index 2 becomes 3 when m_MaxListPageNum is at least 4.
	/// </summary>
	private IEnumerator UpdateListPageRoutine(float distance)
	{
		float to = 0f;
		Vector3 spos = Vector3.zero;
		if (isMovingPage)
		{
			yield break;
		}
		if (distance < -LIST_CHANGE_SWIPE_DISTANCE)
		{
			if (m_CurrentListPageNum - 1 < 0)
			{
				yield break;
			}
			// The page number changes before the slide starts, so inside the slide the ring
			// getters already name the destination page as current.
			m_CurrentListPageNum--;
			yield return StartCoroutine(PrevPage());
		}
		else if (distance > LIST_CHANGE_SWIPE_DISTANCE)
		{
			if (m_CurrentListPageNum + 1 >= m_MaxListPageNum)
			{
				yield break;
			}
			m_CurrentListPageNum++;
			yield return StartCoroutine(NextPage());
		}
		else
		{
			yield break;
		}
	}

	private IEnumerator PrevPage()
	{
		float to = 1000f;
		// With ROW_MAX 3 this is -(236 * (3 - 2)) + 236 = 0, the same offset NextPage passes.
		Vector3 spos = new Vector3(-(236f * ((9 / ROW_MAX) - 2)) + 236, 0f, 0f);
		isMovingPage = true;
		yield return StartCoroutine(SwitchListPageRoutine(spos, to));
		isMovingPage = false;
		// After moving back, the list now acting as previous is refilled with the page before the
		// new one; NextPage does the same for the page after.
		PreLoadNextImage(false);
		// Page labels refresh here because OnUpdatePageInfo returned early while isMovingPage was
		// still set during the slide.
		OnUpdatePageInfo();
	}

	private IEnumerator NextPage()
	{
		float to = -1000f;
		Vector3 spos = Vector3.zero;
		isMovingPage = true;
		yield return StartCoroutine(SwitchListPageRoutine(spos, to));
		isMovingPage = false;
		PreLoadNextImage(true);
		OnUpdatePageInfo();
	}
	
	/// <summary>
	/// Called on returning to this screen. In EQUIPMENT mode it re-reads the unit's weapon and
	/// re-marks which deck units hold each listed weapon, then snaps all panels to their shown
	/// positions.
	/// </summary>
	public void Resume()
	{
		if (this.mMode == MODE.EQUIPMENT)
		{
			ResumeEquip();
		}
		else if (this.mMode == MODE.SELL)
		{
			ResumeSell();
		}

		ResetEaseObjectPosition();

		isMovingPage = false;

		this.UpdateUnitEquipIcons();
	}

	private void ResetEaseObjectPosition()
	{
		if (m_EaseUnitName != null)
		{
			m_EaseUnitName.ResetPosition();
		}
		if (m_EaseGold != null)
		{
			m_EaseGold.ResetPosition();
		}
		if (m_EaseModel != null)
		{
			m_EaseModel.ResetPosition();
		}
		if (m_EaseList != null)
		{
			m_EaseList.ResetPosition();
		}
		if (m_EaseWeaponName != null)
		{
			m_EaseWeaponName.ResetPosition();
		}
		if (m_EaseWeaponObject != null)
		{
			m_EaseWeaponObject.ResetPosition();
		}
		if (m_EaseBottom != null)
		{
			m_EaseBottom.ResetPosition();
		}
	}

	private void ResumeEquip()
	{
		if (this.m_Unit != null)
		{
			this.m_EquipedWeapon = this.m_TempWeapon = this.m_Unit.Weapon;

			var unitlist = new List<UnitModel.Param>();
			// Collects units from every deck, skipping those whose UwId is "0", so an item is
			// marked only if some remaining deck unit holds that weapon.
			Singleton<GlobalDataManager>.I.m_Player.decks.ForEach((deck) =>
			{
				var deckunits = deck.units.Where((u) => { return u.UwId != "0"; });
				unitlist.AddRange(deckunits);
			});

			for (int a = 0; a < m_CurrentWeaponListItems.Count; a++)
			{
				var weapon = m_CurrentWeaponListItems[a].m_Weapon;
				var equipedUnit = GetEquipedUnit(weapon, unitlist);
				m_CurrentWeaponListItems[a].SetEquiped(equipedUnit != null, equipedUnit);
			}
		}
	}

	private void ResumeSell()
	{

	}

	/// <summary>
	/// Returns the first unit whose UwId equals the weapon's uwId, or null when the list is null or
	/// no unit matches.
	/// </summary>
	private UnitModel.Param GetEquipedUnit(WeaponModel.Param weapon, List<UnitModel.Param> units)
	{
		UnitModel.Param unit = null;
		if (units != null)
		{
			var units2 = units.Where((u) => { return u.UwId == weapon.uwId; });
			if (units2.Count() > 0)
			{
				unit = units2.First();
			}
		}
		return unit;
	}

	/// <summary>
	/// Slides the three ring lists by a tween value running from 0 to toX. For a next step (toX
	/// -1000), the new current starts at 1000, the old current at 0 and the old previous at -1000.
	/// All three move left by 1000, and the list pushed to -2000 is then parked at +1000 as the new
	/// next. A previous step mirrors this.
	/// </summary>
	private IEnumerator SwitchListPageRoutine(Vector3 startPos, float toX)
	{
		m_SpriteCursorRight.gameObject.SetActive(false);
		m_SpriteCursorLeft.gameObject.SetActive(false);

		// Colliders of the current items are turned off while the controls are hidden, and turned
		// back on below before the tween starts.
		foreach (var item in this.m_CurrentWeaponListItems)
		{
			var coll = item.GetComponentInChildren<BoxCollider>();
			if (coll != null)
			{
				coll.enabled = false;
			}
		}
		m_SpriteCursor.gameObject.SetActive(false);

		m_ScrollView.enabled = false;
		// A SpringPanel left on the list would keep moving the panel, so it is removed before the
		// manual slide.
		SpringPanel springpanel = m_WeaponList.gameObject.GetComponent<SpringPanel>();
		if (springpanel != null)
		{
			Destroy(springpanel);
		}

		bool isNext = toX < 0;
		bool isMoveStart = false;
		bool isMoveEnd = false;

		if (!isMoveStart && !isMoveEnd)
		{
			isMoveStart = true;

			float currentPosx = isNext ? Mathf.Abs(toX) : -(Mathf.Abs(toX));
			float nextPosx = isNext ? -(Mathf.Abs(toX)) : 0f;
			float prevPosx = isNext ? 0f : Mathf.Abs(toX);

			foreach (var item in this.m_CurrentWeaponListItems)
			{
				var coll = item.GetComponentInChildren<BoxCollider>();
				if (coll != null)
				{
					coll.enabled = true;
				}
			}

			// One tween value drives all three parents. The loop below waits until oncomplete sets
			// isMoveEnd, then stops the value tween.
			iTween.ValueTo(base.gameObject, iTween.Hash(
				"from", 0, "to", toX, "time", 0.2f,
				"looptype", iTween.LoopType.pingPong,
				"onupdate", (Action<float>)((v) =>
				{
					m_CurrentWeaponListObj.transform.localPosition = new Vector3(currentPosx + v, m_CurrentWeaponListObj.transform.localPosition.y, m_CurrentWeaponListObj.transform.localPosition.z);
					m_NextWeaponListObj.transform.localPosition = new Vector3(nextPosx + v, m_NextWeaponListObj.transform.localPosition.y, m_NextWeaponListObj.transform.localPosition.z);
					m_PrevWeaponListObj.transform.localPosition = new Vector3(prevPosx + v, m_PrevWeaponListObj.transform.localPosition.y, m_PrevWeaponListObj.transform.localPosition.z);
				}),
				"oncomplete", (Action)(() =>
				{
					isMoveEnd = true;
				})
			));
		}

		while (!isMoveEnd)
		{
			yield return 0;
		}

		iTween.Stop(base.gameObject, "value");

		if (isNext)
		{
			m_NextWeaponListObj.transform.localPosition = new Vector3(Mathf.Abs(toX), m_NextWeaponListObj.transform.localPosition.y, m_NextWeaponListObj.transform.localPosition.z);
		}
		else
		{
			m_PrevWeaponListObj.transform.localPosition = new Vector3(Mathf.Abs(toX) * -1f, m_PrevWeaponListObj.transform.localPosition.y, m_PrevWeaponListObj.transform.localPosition.z);
		}

		// Snaps the current list exactly to the origin, whatever the last tween step left.
		m_CurrentWeaponListObj.transform.localPosition = Vector3.zero;

		// Refreshes the page count, the no-item label and the filter button. Page labels wait
		// until PrevPage or NextPage clears isMovingPage.
		SetupWeapoList(m_Weapons, m_EquipWeapon, m_Equipments);
		// Re-marks selected weapons on the items that are now current, since selection marks are
		// set per item.
		UpdateSelectIcons();

		Util.GCCollect();

		// isMovingPage stays set until this routine ends, so the half-second wait also delays the
		// next slide.
		yield return new WaitForSeconds(0.5f);

		m_ScrollView.Press(true);
		m_ScrollView.MoveRelative(startPos);

		yield return new WaitForEndOfFrame();
		yield break;
	}

	/// <summary>
	/// Each of these three checks reports whether every item of one ring list has finished loading.
	/// OnButton uses the next and previous versions to refuse an arrow step while that page is
	/// still loading.
	/// </summary>
	private bool IsFinishItemLoading()
	{
		foreach (var item in this.m_CurrentWeaponListItems)
		{
			if (!item.IsFinishLoading())
			{
				return false;
			}
		}
		return true;
	}

	private bool IsFinishNextItemLoading()
	{
		foreach (var item in this.m_NextWeaponListItems)
		{
			if (!item.IsFinishLoading())
			{
				return false;
			}
		}
		return true;
	}

	private bool IsFinishPrevItemLoading()
	{
		foreach (var item in this.m_PrevWeaponListItems)
		{
			if (!item.IsFinishLoading())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Stores the unit, fills its stat labels and pops its model asynchronously; onComplete runs
	/// after the model is placed. A null unit returns without calling onComplete.
	/// </summary>
	public void SetUnit(UnitModel.Param unit, Vector3 position, Action onComplete)
	{
		if (unit == null)
		{
			return;
		}

		m_Unit = unit;

		PutPlayerInfo();

		StartCoroutine(PopCharacter(m_Unit, position, onComplete));
	}
	public void SetUnit(UnitModel.Param unit)
	{
		m_Unit = unit;
	}

	private int m_UnitListIndex = 0;
	private List<UnitModel.Param> m_UnitList;
	/// <summary>
	/// Remembers a unit list for stepping. The index is -1 when the current unit is not in it,
	/// which makes GetNextUnit return null.
	/// </summary>
	public void SetUnitList(List<UnitModel.Param> units)
	{
		if (m_Unit == null)
		{
			return;
		}

		if (units == null)
		{
			return;
		}

		m_UnitListIndex = -1;
		m_UnitList = units;
		if (m_UnitList.Contains(m_Unit))
		{
			m_UnitListIndex = m_UnitList.IndexOf(m_Unit);
		}
	}
	private UnitModel.Param GetNextUnit(int dir)
	{
		if (m_Unit == null)
		{
			return null;
		}

		if (m_UnitList == null)
		{
			return null;
		}

		if (m_UnitListIndex < 0)
		{
			return null;
		}

		// １体のみの場合、常に自分自身を返す
		if (dir == 0 || m_UnitList.Count < 2)
		{
			return m_Unit;
		}

		// Adding Count keeps the sum non-negative for a step back: index 0 of 5 with dir -1 gives
		// (0 + 5 - 1) % 5 = 4, the last unit.
		int next = (m_UnitListIndex + m_UnitList.Count + dir) % m_UnitList.Count;
		return m_UnitList[next];
	}

	/// <summary>
	/// Loads the unit's assets and waits for the end of the frame. It then replaces any earlier
	/// model with a freshly popped one under m_ModelRoot, turned to face 180 degrees. onComplete is
	/// called even when no model was created.
	/// </summary>
	IEnumerator PopCharacter(UnitModel.Param unit, Vector3 position, Action onComplete)
	{
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForEquip(unit));
		yield return new WaitForEndOfFrame();

		if (m_Player != null)
		{
			Destroy(m_Player.gameObject);
			m_Player = null;
		}

		m_Player = Singleton<CharacterManager>.I.PopWeaponEquipPlayer(unit.Card, unit.Weapon);

		if (m_Player != null)
		{
			m_Player.gameObject.transform.parent = m_ModelRoot.transform;
			m_Player.gameObject.transform.localScale = Vector3.one;
			m_Player.gameObject.transform.localPosition = position;
			m_Player.gameObject.transform.eulerAngles = new Vector3(0f, 180f, 0f);
		}

		onComplete();

		yield break;
	}

	/// <summary>
	/// Adopts an existing player model instead of popping one; its scale and rotation are left
	/// unchanged.
	/// </summary>
	public void SetModelParent(Player player, Vector3 pos)
	{
		m_Player = player;
		if (m_Player != null)
		{
			m_Player.gameObject.transform.parent = m_ModelRoot.transform;
			m_Player.gameObject.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Each frame this detects swipes over the list and spins the preview model.
	/// </summary>
	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			m_InputDownPos = Input.mousePosition;

			// タッチした場所が状態の変化しないボタンの上かどうか、
			// はっきり分からないので、生のタッチ情報から情報を送ってもらう。
			var ray = UIManager.I.UICamera.camera.ScreenPointToRay(m_InputDownPos);
			// Limits the ray to layers that the UI camera both draws and receives events on. The
			// distance is rangeDistance when positive, otherwise the span between the clip planes.
			int mask = UIManager.I.UICamera.camera.cullingMask & (int)UIManager.I.UICamera.eventReceiverMask;
			float dist = UIManager.I.UICamera.rangeDistance > 0f ? UIManager.I.UICamera.rangeDistance : UIManager.I.UICamera.camera.farClipPlane - UIManager.I.UICamera.camera.nearClipPlane;
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, dist, mask))
			{
				m_StartDraggingObject = hit.collider.gameObject;
			}
			else
			{
				m_StartDraggingObject = null;
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			// Releases are ignored while a dialog is open, so closing one cannot also turn the
			// page.
			if (UIManager.I.CommonUI.IsOpenDialog())
			{
				return;
			}
			// Press minus release: dragging left gives a positive value, which
			// UpdateListPageRoutine reads as next page.
			var deltaX = m_InputDownPos.x - Input.mousePosition.x;

			if (m_StartDraggingObject != null)
			{
				// Only presses that began on the list's cull or scroll colliders count as swipes,
				// so drags that start on other controls do not turn the page.
				if (m_StartDraggingObject.name.Contains("Collider Cull") ||
					m_StartDraggingObject.name.Contains("Collider Scroll"))
				{
					StartCoroutine(UpdateListPageRoutine(deltaX));
					m_InputDownPos = Vector3.zero;
				}
			}
		}


		if (m_WeaponObject == null || m_WeaponObjectParent == null)
		{
			return;
		}
		// Spins the preview 20 degrees per unit of DeltaTime3D about the parent's y axis.
		m_WeaponObjectParent.transform.Rotate(0f, 20f * Singleton<TimeManager>.I.DeltaTime3D, 0f);
	}
	#endregion

	#region EquipWeapon OR InsertWeapon
	/// <summary>
	/// 武器をリストにセットする プレファブは最初に並んでいるものを読み込んでいく
	/// </summary>
	private void SetUpWeaponPrefabs()
	{
		// Destroys the old item objects first. The new lists are assigned while
		// m_CurrentListPageNum is unchanged, so each one lands in its own ring slot.
		ClearList();

		m_PrevWeaponListItems = MakeWeaponList(m_PrevWeaponListObj.transform);
		m_CurrentWeaponListItems = MakeWeaponList(m_CurrentWeaponListObj.transform);
		m_NextWeaponListItems = MakeWeaponList(m_NextWeaponListObj.transform);
	}

	/// <summary>
	/// Creates LIST_VISIBLE_MAX items, filled column by column. With ROW_MAX 3, item 4 gets x =
	/// -236 + 236 * (4 / 3) = 0 and y = -(116 * (4 % 3 - 1)) = 0, the centre, and item 0 sits at
	/// (-236, 116).
	/// </summary>
	private List<UI_WeaponEditListItem> MakeWeaponList(Transform parent, float defaultPosition = 0f)
	{
		var arr_list_items = new List<UI_WeaponEditListItem>();
		for (int a = 0; a < LIST_VISIBLE_MAX; a++)
		{
			// Each item is a new instance of the list item prefab loaded from Resources.
			var obj = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_WeaponEditListItem"));
			obj.transform.parent = parent;
			obj.transform.localScale = Vector3.one;

			float posx = (-236 + 236 * (a / ROW_MAX) + defaultPosition);
			int mod = (a % ROW_MAX);
			int posy = -(116 * (mod - (ROW_MAX / 2)));

			obj.transform.localPosition = new Vector3(posx, posy, 0f);

			UI_WeaponEditListItem listitem = obj.GetComponent<UI_WeaponEditListItem>();
			arr_list_items.Add(listitem);
		}
		return arr_list_items;
	}

	private void SetUpWeaponPosition()
	{
	}

	/// <summary>
	/// Sorts and filters, trims the selection, picks the starting page and fills the current page,
	/// the following one and, past page 0, the previous one. The equipped weapon is only looked for when isOffset is true, and
	/// equipedWeapon must then not be null.
	/// </summary>
	protected void SetupWeapoListFirstTime(List<WeaponModel.Param> weapons, WeaponModel.Param equipedWeapon
		, List<UnitModel.Param> equipments = null, bool isOffset = false)
	{
		// リストに並べる武器をソート
		var sortFunc = SortTypeToSortFunc(SortType);
		// The query is deferred, so each Count or enumeration re-runs the filter and sort.
		// Enumerable.OrderBy is stable, so weapons with equal keys keep their order in weapons.
		IOrderedEnumerable<WeaponModel.Param> ex = null;
		if (SortOrder == ConfigModel.Param.SortOrder.Ascending)
		{
			ex = weapons.Where(w => FilterWeapon(w)).OrderBy(w => sortFunc(w));
		}
		else
		{
			ex = weapons.Where(w => FilterWeapon(w)).OrderByDescending(w => sortFunc(w));
		}
		m_TotalWeaponCount = ex.Count();

		// SelectWeaponsからリストに無い武器を除くループ
		var tmp = new List<WeaponModel.Param>();
		// Keeps only selected weapons that pass the current filter, in sorted order, so a filter
		// change can drop selections.
		if (m_SelectWeapons != null)
		{
			foreach (WeaponModel.Param w in ex)
			{
				if (m_SelectWeapons.Contains(w))
				{
					tmp.Add(w);
				}
			}

			m_SelectWeapons = tmp;
		}

		// リストに9つずつ武器を並べる
		int offset;
		{
			int i = 0;
			if (isOffset)
			{
				// If the equipped weapon is not in the filtered list, i ends at the list count; when
				// that is a multiple of nine this is past the last page and is reset to 0 below.
				foreach (var tk in ex.Select((v, i2) => new { v = v, i = i2 }))
				{
					if (tk.v.uwId == equipedWeapon.uwId)
						break;
					i++;
				}

				// An equipped weapon at sorted index 20 gives page 20 / 9 = 2, the third page.
				m_CurrentListPageNum = (int)
				(
					i / 9
				);
			}

			// Rounds the page count up: 19 weapons give 2 full pages plus 1, so 3. Zero weapons
			// give 0 pages, and the reset below keeps page 0.
			m_MaxListPageNum = weapons.Where(w => FilterWeapon(w)).Count() / 9;
			if (weapons.Where(w => FilterWeapon(w)).Count() % 9 > 0)
			{
				m_MaxListPageNum++;
			}
			if (m_CurrentListPageNum >= m_MaxListPageNum)
			{
				m_CurrentListPageNum = 0;
			}

			// Places the ring for the chosen page: previous on the left, current at the origin,
			// next on the right.
			m_PrevWeaponListObj.transform.localPosition = Vector3.left * 1000f;
			m_CurrentWeaponListObj.transform.localPosition = Vector3.zero;
			m_NextWeaponListObj.transform.localPosition = Vector3.right * 1000f;

			offset = m_CurrentListPageNum * 9;
			int limit = offset + LIST_VISIBLE_MAX;
			int last = 0;
			// All 27 items start hidden, and the loop shows only those given a weapon, so a short
			// page leaves its remaining slots hidden.
			foreach (var wi in m_CurrentWeaponListItems)
			{
				wi.gameObject.SetActive(false);
			}
			foreach (var wi in m_NextWeaponListItems)
			{
				wi.gameObject.SetActive(false);
			}
			foreach (var wi in m_PrevWeaponListItems)
			{
				wi.gameObject.SetActive(false);
			}
			m_SpriteCursorRight.gameObject.SetActive(false);
			m_SpriteCursorLeft.gameObject.SetActive(false);
			foreach (var tk in ex.Select((v, i) => new { v = v, i = i }))
			{
				// Weapons of the chosen page fill the current list at index minus offset; weapons
				// of the following page go to the next list below.
				if (tk.i < limit && tk.i >= offset)
				{
					var item = m_CurrentWeaponListItems[tk.i - offset];
					if (item == null)
					{
						continue;
					}
					item.gameObject.SetActive(true);
					UnitModel.Param equipedUnit = null;
					equipedUnit = LoadImage(item, equipments, tk.v);
					SetClickDeligate(item);

					// In ENHANCE mode, a weapon already at its level cap is drawn with an overlay.
					if (mMode == MODE.ENHANCE && tk.v.level >= tk.v.levelMax)
					{
						item.SetOverlay(true);
					}

					item.SetEquiped(equipedUnit != null, equipedUnit);

					// In TRADE_MATERIAL mode, the overlay marks NotCovered weapons instead, and
					// exchanged weapons get their own mark.
					if (mMode == MODE.TRADE_MATERIAL)
					{
						item.SetOverlay(item.m_Weapon.mTradeType == WeaponModel.Param.TradeType.NotCovered);
						item.SetExchanged(item.m_Weapon.mTradeType == WeaponModel.Param.TradeType.IsExchanged);
					}
				}
				else
				{
					if (m_CurrentListPageNum >= m_MaxListPageNum)
					{
						continue;
					}
					// Slot in the next list: on page 1 (offset 9), sorted index 20 gives 20 - 9 -
					// 9 = 2. Indexes outside 0 to 8 belong to other pages and are skipped.
					last = (tk.i - offset) - 9;
					if (last > 8 || last < 0)
					{
						continue;
					}

					var item = m_NextWeaponListItems[last];
					if (item == null)
					{
						continue;
					}
					item.gameObject.SetActive(true);
					UnitModel.Param equipedUnit = null;
					equipedUnit = LoadImage(item, equipments, tk.v);
					SetClickDeligate(item);
					item.SetEquiped(equipedUnit != null, equipedUnit);
					// The right arrow appears as soon as any weapon falls on the following page.
					m_SpriteCursorRight.gameObject.SetActive(true);
				}
			}
			// The previous list is filled only when an earlier page exists.
			if (m_CurrentListPageNum > 0)
			{
				PreLoadNextImage(false);
			}
		}
	}

	/// <summary>
	/// Recomputes the page count and labels without touching item contents; called after each
	/// first-time fill and after every slide.
	/// </summary>
	protected void SetupWeapoList(List<WeaponModel.Param> weapons, WeaponModel.Param equipedWeapon
		, List<UnitModel.Param> equipments = null, bool isOffset = false)
	{
		// リストに並べる武器をソート
		var sortFunc = SortTypeToSortFunc(SortType);
		IOrderedEnumerable<WeaponModel.Param> ex = null;
		if (SortOrder == ConfigModel.Param.SortOrder.Ascending)
		{
			ex = weapons.Where(w => FilterWeapon(w)).OrderBy(w => sortFunc(w));
		}
		else
		{
			ex = weapons.Where(w => FilterWeapon(w)).OrderByDescending(w => sortFunc(w));
		}

		// The no-item label shows when the filter leaves no weapon.
		m_LabelNoItem.gameObject.SetActive(ex.Count() == 0);

		m_MaxListPageNum = ex.Count() / 9;
		if (ex.Count() % 9 > 0)
		{
			m_MaxListPageNum++;
		}
		if (m_CurrentListPageNum > m_MaxListPageNum)
		{
			m_CurrentListPageNum = 0;
		}

		// When filtering hides some weapons, the filter button is placed in the slot after the
		// last filtered weapon. Example: 7 weapons left give slot 7, x = -236 + 236 * 2 = 236 and
		// y = -(116 * (1 - 1)) = 0.
		if (weapons.Count() > ex.Count() && ex.Count() > 0 && m_CurrentListPageNum == m_MaxListPageNum)
		{
			var offset = ex.Count() % 9;
			var posX = -236 + 236 * (offset / ROW_MAX);
			var posY = -(116 * ((offset % ROW_MAX) - (ROW_MAX / 2)));
			if (m_FilterActiveButtonObject == null)
			{
				// Created once and reused. Its name is set so that OnButton's switch opens the
				// sort list when it is tapped.
				m_FilterActiveButtonObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEdit_FilterActiveButton"));
			}
			m_FilterActiveButtonObject.transform.parent = m_WeaponList.transform;
			m_FilterActiveButtonObject.transform.localScale = Vector3.one;
			m_FilterActiveButtonObject.transform.localPosition = new Vector3(posX, posY, 0);
			m_FilterActiveButtonObject.GetComponent<UIButtonMessage>().target = base.gameObject;
			m_FilterActiveButtonObject.name = "UI_WeaponEdit_FilterActiveButton";
			m_FilterActiveButtonObject.SetActive(true);
		}
		else if (m_FilterActiveButtonObject != null)
		{
			m_FilterActiveButtonObject.SetActive(false);
		}
		OnUpdatePageInfo();
	}

	/// <summary>
	/// The tap handler remembers the item and previews its weapon, which in selection modes also
	/// toggles it. The disabled-tap handler opens an OK dialog when the unit holding the item's
	/// weapon is out exploring.
	/// </summary>
	private void SetClickDeligate(UI_WeaponEditListItem weaponListItem)
	{
		weaponListItem.m_OnClick = new Action<UI_WeaponEditListItem>((item) =>
		{
			m_WeaponListItemLast = item;
			m_TempWeapon = item.m_Weapon;

			OnAttachWeapon(m_TempWeapon);
		});
		weaponListItem.m_OnClickDisable = (item) =>
		{
			if(item.m_EquipedUnit.Card.IsInExplore)
			{
				string message = string.Empty;
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
			}
		};
	}

	/// <summary>
	/// Opens the item with its weapon, flagging it as not unequippable when the unit holding it is
	/// exploring. It sets the info label for the sort type and starts the model load. Returns the
	/// first unit in equipments holding this weapon, or null.
	/// </summary>
	private UnitModel.Param LoadImage(UI_WeaponEditListItem weaponListItem, List<UnitModel.Param> equipments, WeaponModel.Param weapon)
	{
		weaponListItem.gameObject.SetActive(true);
		UnitModel.Param equipedUnit = null;
		bool isunequip = true;

		if (equipments != null)
		{
			var tmp = equipments.Where((u) =>
			{
				return (u.UwId == weapon.uwId);
			});
			if (tmp.Count() > 0)
			{
				equipedUnit = tmp.First();
				if (equipedUnit.Card.IsInExplore)
				{
					isunequip = false;
				}
			}
		}
		weaponListItem.Open(weapon, isunequip);
		weaponListItem.PutLabel(GetItemInfoType());
		weaponListItem.LoadWeaponObject();

		return equipedUnit;
	}

	/// <summary>
	/// SELL mode defaults to showing price. Sorting by level, ATK, DEF, HIT or sell price overrides
	/// that default in any mode; other sort types keep it.
	/// </summary>
	protected UI_WeaponEditListItem.InfoType GetItemInfoType()
	{
		var sort = SortType;
		UI_WeaponEditListItem.InfoType type =
			mMode == MODE.SELL ? UI_WeaponEditListItem.InfoType.Price : UI_WeaponEditListItem.InfoType.None;
		switch (sort)
		{
			case ConfigModel.Param.SortTypeWeapon.Date:
				break;
			case ConfigModel.Param.SortTypeWeapon.Rare:
				break;
			case ConfigModel.Param.SortTypeWeapon.Level:
				return UI_WeaponEditListItem.InfoType.Lv;
			case ConfigModel.Param.SortTypeWeapon.Evol:
				break;
			case ConfigModel.Param.SortTypeWeapon.ATK:
				return UI_WeaponEditListItem.InfoType.AtkParam;
			case ConfigModel.Param.SortTypeWeapon.DEF:
				return UI_WeaponEditListItem.InfoType.DefParam;
			case ConfigModel.Param.SortTypeWeapon.HIT:
				return UI_WeaponEditListItem.InfoType.HitParam;
			case ConfigModel.Param.SortTypeWeapon.AGI:
				break;
			case ConfigModel.Param.SortTypeWeapon.Total:
				break;
			case ConfigModel.Param.SortTypeWeapon.Sell:
				return UI_WeaponEditListItem.InfoType.Price;
			case ConfigModel.Param.SortTypeWeapon.Style:
				break;
			default:
				break;
		}
		return type;
	}

	/// <summary>
	/// Sort key for each sort type; Date, AGI, Total and any other value fall back to the weapon's
	/// UwId.
	/// </summary>
	protected Func<WeaponModel.Param, int> SortTypeToSortFunc(ConfigModel.Param.SortTypeWeapon s)
	{
		switch (s)
		{
			case ConfigModel.Param.SortTypeWeapon.Date:
				break;
			case ConfigModel.Param.SortTypeWeapon.Level:
				return (w) => w.level;
			case ConfigModel.Param.SortTypeWeapon.Rare:
				return (w) => w.rarity;
			case ConfigModel.Param.SortTypeWeapon.Evol:
				return (w) => w.evolStep;
			case ConfigModel.Param.SortTypeWeapon.ATK:
				return (w) => w.atk;
			case ConfigModel.Param.SortTypeWeapon.DEF:
				return (w) => w.def;
			case ConfigModel.Param.SortTypeWeapon.HIT:
				return (w) => w.hit;
			case ConfigModel.Param.SortTypeWeapon.AGI:
				break;
			case ConfigModel.Param.SortTypeWeapon.Total:
				break;
			case ConfigModel.Param.SortTypeWeapon.Style:
				return (w) => (int)w.WeaponType;
			case ConfigModel.Param.SortTypeWeapon.Sell:
				return (w) => w.sMoney;
		}
		return (w) => (int)w.UwId;
	}

	/// <summary>
	/// Returns true to keep a weapon. A weapon is hidden when the filter for its rarity is set;
	/// rarity r maps to filter value r + 10, so rarity 3 checks 13. Outside EQUIPMENT mode it is
	/// also hidden when the filter for its type is set.
	/// </summary>
	protected bool FilterWeapon(WeaponModel.Param w)
	{
		var ret = mMode != MODE.EQUIPMENT && FilterTypes.Contains((ConfigModel.Param.FilterTypeWeapon)(w.WeaponType));
		ret = ret || FilterTypes.Contains((ConfigModel.Param.FilterTypeWeapon)((int)w.rarity + 11 - 1));
		return !ret;
	}
	#endregion

	#region SortList
	/// <summary>
	/// Creates the sort list once, parented here on the SystemGUI layer, and builds its close
	/// callback. The callback captures this call's arguments, so later rebuilds use the lists
	/// passed at Open.
	/// </summary>
	protected void SetupSortList(List<WeaponModel.Param> weapons, WeaponModel.Param equipedWeapon, List<UnitModel.Param> equipments = null)
	{
		if (m_SortList == null)
		{
			var obj = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_WeaponSortList"));
			obj.transform.parent = this.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.gameObject.layer = LayerMask.NameToLayer("SystemGUI");

			m_SortList = obj.GetComponent<UI_WeaponSortList>();
			m_SortList.gameObject.SetActive(false);
		}
		m_LabelSort.text = SortTypeToMessage(SortType);

		m_OnSortListClose = (type, order, filters) =>
		{
			if (m_SortList == null)
			{
				return;
			}
			m_SortList.gameObject.SetActive(false);

			if (this.m_WeaponObjectParent != null)
			{
				this.m_WeaponObjectParent.gameObject.SetActive(true);
			}

			// Rebuilds only when something changed. SequenceEqual is order-sensitive, so the same
			// filters in a new order also trigger a rebuild.
			if (SortType != type || SortOrder != order || !FilterTypes.SequenceEqual(filters))
			{
				// Resets to page 0 before rebuilding, though the first-time fill may still jump to
				// the equipped weapon's page.
				m_CurrentListPageNum = 0;
				SortType = type;
				SortOrder = order;
				FilterTypes = filters;
				if (mMode == MODE.SELL || mMode == MODE.TRADE_PRIZE || mMode == MODE.TRADE_MATERIAL)
				{
					m_TempWeapon = null;
				}
				SetUpWeaponPrefabs();
				SetupWeapoListFirstTime(weapons, equipedWeapon, equipments, equipedWeapon != null);
				SetupWeapoList(weapons, equipedWeapon, equipments);
				OnUpdateWeaponList(equipedWeapon);

				// Selection modes redraw with isDraw, so OK follows the kept selection even though
				// nothing is previewed.
				if (mMode == MODE.SELL || mMode == MODE.TRADE_PRIZE || mMode == MODE.TRADE_MATERIAL)
				{
					OnAttachWeapon(this.m_TempWeapon, true);
				}
				else
				{
					OnAttachWeapon(this.m_TempWeapon);
				}
				m_LabelSort.text = SortTypeToMessage(SortType);
			}
		};
	}
	#endregion

	#region EaseInAndOutModule
	/// <summary>
	/// Snaps each panel to its hidden position. EQUIPMENT uses the unit name and model panels,
	/// other modes the gold panel, and EaseInUI slides the same set back in.
	/// </summary>
	public void ReadyToEaseInUI()
	{
		if (mMode == MODE.EQUIPMENT)
		{
			m_EaseUnitName.ReadyToEaseIn();
			m_EaseModel.ReadyToEaseIn();

		}
		else
		{
			m_EaseGold.ReadyToEaseIn();
		}

		m_EaseParam.ReadyToEaseIn();
		m_EaseList.ReadyToEaseIn();

		m_EaseWeaponName.ReadyToEaseIn();
		m_EaseWeaponObject.ReadyToEaseIn();
		m_EaseBottom.ReadyToEaseIn();

		m_SpriteCursor.gameObject.SetActive(false);
	}

	public void EaseInUI()
	{
		if (mMode == MODE.EQUIPMENT)
		{
			m_EaseUnitName.EaseIn(() => { });
			m_EaseModel.EaseIn(() => { });
		}

		if (mMode != MODE.EQUIPMENT)
		{
			m_EaseGold.EaseIn(() => { });
		}

		m_EaseParam.EaseIn(() => { });

		m_EaseList.EaseIn(() => { });

		m_EaseWeaponName.EaseIn(() => { });

		m_EaseWeaponObject.EaseIn(() => { });

		m_EaseBottom.EaseIn(() => { });
	}
	#endregion

	private void PutPlayerInfo()
	{
		if (m_Unit != null)
		{
			m_LabelAtkChara.text = m_Unit.Card.atk.ToString();
			m_LabelDefChara.text = m_Unit.Card.def.ToString();
			m_LabelHitChara.text = m_Unit.Card.hit.ToString();
			SetUnitParam(m_Unit);
		}
	}
	/// <summary>
	/// Shows one rarity sprite per rarity level of the card, so rarity 3 shows sprites 0 to 2. Also
	/// shows the unit's name, level and weapon element, and expects the unit to have a weapon.
	/// </summary>
	public void SetUnitParam(UnitModel.Param unitParam)
	{
		for (int a = 0; a < m_InnWeaponSpritePlayerRarities.Count(); a++)
		{
			if (a < unitParam.Card.rarity)
			{
				m_InnWeaponSpritePlayerRarities[a].gameObject.SetActive(true);
				m_InnWeaponSpritePlayerRarities[a].spriteName = unitParam.Card.GetRaritySpriteName();
			}
			else
			{
				m_InnWeaponSpritePlayerRarities[a].gameObject.SetActive(false);
			}
		}
		m_InnWeaponLabelName.text = unitParam.Card.name;
		m_InnWeaponLabelPlayerLV.text = unitParam.Level.ToString();
		m_InnWeaponSpritePlayerElm.spriteName = unitParam.Weapon.GetSpriteElmName();
		m_InnWeaponSpritePlayerElmFoot.spriteName = unitParam.Weapon.GetSpriteElmName();
	}

	/// <summary>
	/// Unit recorded as holding the last tapped weapon, or null when no item has been tapped.
	/// </summary>
	public UnitModel.Param GetSnatchedUnit()
	{
		if (m_WeaponListItemLast == null)
		{
			return null;
		}
		return m_WeaponListItemLast.m_EquipedUnit;
	}

	/// <summary>
	/// Confirmation gate before equipping; other modes pass straight on. A weapon exclusive to
	/// another card shows a dialog and stops without calling onComplete. A weapon held by no one,
	/// or already on this unit, passes. One held by another unit asks first and passes only on Yes.
	/// </summary>
	private void ProcessEquipedWeapon(Action onComplete)
	{
		if (mMode != UI_WeaponEditList.MODE.EQUIPMENT)
		{
			// 装着画面以外の場合は、Trueを返すようにしてＯＫ

			onComplete();
			return;
		}

		if (m_TempWeapon != null &&
			m_Unit != null &&
			m_TempWeapon.exclusiveUseCardId > 0 &&
			m_TempWeapon.exclusiveUseCardId != m_Unit.Card.cId)
		{
			var message = string.Format(MessageManager.I.GetMessage(Common_msg.EXCLUSIVE_USE_WEAPON), m_TempWeapon.exclusiveUseCardName);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);

			return;
		}

		if (m_WeaponListItemLast == null)
		{
			onComplete();
			return;
		}

		UnitModel.Param equipedUnit = m_WeaponListItemLast.m_EquipedUnit;
		if (equipedUnit == null)
		{
			onComplete();
			return;
		}

		if (m_Unit != null && m_Unit.ucId == equipedUnit.ucId)
		{
			onComplete();
			return;
		}

		string msg = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_EQUIP_CONFIRM_SWAP), equipedUnit.Name);
		UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (sel) =>
		{
			if (sel == Dialog.Result.No)
			{
				return;
			}
			onComplete();
		});
	}

	/// <summary>
	/// In SELL mode, a single Yes/No dialog covers every selected weapon whose rar is at or above
	/// RARITY_SELL_WARN; No leaves the screen open.
	/// </summary>
	private void ProcessCheckRare(Action onComplete)
	{
		if (mMode != MODE.SELL)
		{
			onComplete();
			return;
		}

		var tmp = m_SelectWeapons;
		if (tmp == null)
		{
			onComplete();
			return;
		}

		var selectWeaponList = m_SelectWeapons.Where(x => x.rar >= RARITY_SELL_WARN).ToList();
		if (selectWeaponList.Count == 0)
		{
			onComplete();
			return;
		}

		string msg = MessageManager.I.GetMessage(Common_msg.WEAPON_WARN_SELL_RARE);
		UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (sel) =>
		{
			if (sel == Dialog.Result.No)
			{
				return;
			}
			onComplete();
		});
	}

	private void ProcessCheckTradeMaterial(Action onComplete)
	{
		if (mMode != MODE.TRADE_MATERIAL)
		{
			onComplete();
			return;
		}

		var tmp = m_SelectWeapons;
		if (tmp == null)
		{
			onComplete();
			return;
		}

	}

	// --------------------------------------------------------------
	// 終了時
	// --------------------------------------------------------------
	public void CleanUp()
	{
		// Undoes Open: restores the camera's normal projection, destroys the player model,
		// releases resources loaded for this component and destroys the list items.
		if (cameraPlayer != null)
		{
			cameraPlayer.ResetProjectionMatrix();
			FieldCamera.SetObliqueness(cameraPlayer, 0f, 0f);
		}

		// プレーヤーの削除
		if (m_Player != null)
		{
			Destroy(m_Player.gameObject);
		}

		Singleton<ResourceManager>.I.Unload(this);

		ClearList();
	}

	/// <summary>
	/// Pending favourite changes are sent first, then the panels ease out. When the list panel
	/// finishes, CleanUp runs before m_OnClose receives the previewed weapon, or null when isDecide
	/// is false.
	/// </summary>
	public void Close(bool isDecide)
	{
		Action onClose = () =>
		{
			CloseSortListForce();

			m_SpriteCursor.gameObject.SetActive(false);

			// Stops slides and loads so nothing refills the list during the ease-out.
			StopAllCoroutines();

			Action oncomplete = () =>
			{
				if (m_OnClose != null)
				{
					m_OnClose(!isDecide ? null : m_TempWeapon);
				}
			};

			//EaseOUT
			if (mMode == MODE.EQUIPMENT)
			{
				m_EaseUnitName.EaseOut(() => { });
			}
			else
			{
				m_EaseGold.EaseOut(() => { });
			}

			m_EaseParam.EaseOut(() => { });
			m_EaseList.EaseOut(() =>
			{
				CleanUp();
				oncomplete();
			});

			m_EaseWeaponName.EaseOut(() => { });
			m_EaseWeaponObject.EaseOut(() => { });

			m_EaseBottom.EaseOut(() => { });
		};

		if (m_HasUpdateFavorite)
		{
			RequestWeaponUpdateFavorite(() =>
			{
				m_HasUpdateFavorite = false;

				onClose();
			});
		}
		else
		{
			onClose();
		}
	}

	/// <summary>
	/// Sends the favourite flags and blocks input with the frontal collider until the server
	/// answers. On success the player's stock weapons are replaced and decks refreshed before
	/// onComplete. On error, Yes retries with the same callback and No ends in the fatal scene.
	/// </summary>
	public void RequestWeaponUpdateFavorite(Action onComplete = null)
	{
		var param = new WeaponUpdateFavoriteSendParam();
		param.SetupParam();

		UIManager.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<WeaponUpdateFavoriteSendParam, WeaponUpdateFavoriteModel>
		(WeaponUpdateFavoriteModel.URL, param, (ret) =>
		{
			App.Network.Error res = ret.Error;
			if (res != App.Network.Error.NONE)
			{
				
			}
			else
			{
          	    Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

				UIManager.I.CommonUI.FrontalCollider = false;

				if (onComplete != null)
				{
					onComplete();
				}
				return;
			}

			// NG
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) => 
            {
                if (s == Dialog.Result.Yes)
                {
                    RequestWeaponUpdateFavorite(onComplete);
                }
                else
                {
                    UIManager.I.CommonUI.FrontalCollider = false;
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                }
            });
		}, string.Empty );
	}

	/// <summary>
	/// Updates the count, max and page labels. Page index 1 of 3 shows "2/3" with both arrows; the
	/// first page hides the left arrow and the last page hides the right. Skipped during a slide.
	/// </summary>
	public void OnUpdatePageInfo()
	{
		if (isMovingPage)
		{
			return;
		}

		if (m_CurrentWeaponListItems != null)
		{
			int page = m_CurrentListPageNum + 1;
			int pageWeaponCount = m_CurrentWeaponListItems.Where(x => x.m_Weapon.weaponId > 0).Count();
			int max = Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon;

			m_LabelWeaponCount.text = m_TotalWeaponCount.ToString("#,0");
			m_LabelWeaponMax.text = max.ToString("#,0");
			m_LabelPageCount.text = string.Format("{0}/{1}", page, m_MaxListPageNum);

			if (page < m_MaxListPageNum)
			{
				if (!m_SpriteCursorRight.gameObject.activeSelf)
				{
					m_SpriteCursorRight.gameObject.SetActive(true);
				}
			}
			else
			{
				if (m_SpriteCursorRight.gameObject.activeSelf)
				{
					m_SpriteCursorRight.gameObject.SetActive(false);
				}
			}

			if (page > 1)
			{
				if (!m_SpriteCursorLeft.gameObject.activeSelf)
				{
					m_SpriteCursorLeft.gameObject.SetActive(true);
				}
			}
			else
			{
				if (m_SpriteCursorLeft.gameObject.activeSelf)
				{
					m_SpriteCursorLeft.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			m_SpriteCursorLeft.gameObject.SetActive(false);
			m_SpriteCursorRight.gameObject.SetActive(false);

			m_LabelWeaponCount.text = "-";
			m_LabelPageCount.text = "-/-";
		}
	}

	/// <summary>
	/// Refills the next (isNext) or previous ring list for the page beside the current one, and
	/// recomputes the totals. For next, sorted index i goes to slot i - offset - 9; for previous,
	/// to i - offset + 9. Example: on page 2 (offset 18), next takes indexes 27 to 35.
	/// </summary>
	private void PreLoadNextImage(bool isNext = true, bool isUnload = false)
	{
		//武器順序
		var sortFunc = SortTypeToSortFunc(SortType);
		IOrderedEnumerable<WeaponModel.Param> ex = null;

		if (SortOrder == ConfigModel.Param.SortOrder.Ascending)
		{
			ex = m_Weapons.Where(w => FilterWeapon(w)).OrderBy(w => sortFunc(w));
		}
		else
		{
			ex = m_Weapons.Where(w => FilterWeapon(w)).OrderByDescending(w => sortFunc(w));
		}

		m_TotalWeaponCount = ex.Count();
		m_MaxListPageNum = ex.Count() / 9;
		if (ex.Count() % 9 > 0)
		{
			m_MaxListPageNum++;
		}

		int offset = m_CurrentListPageNum * 9;
		int limit = offset + LIST_VISIBLE_MAX;

		int last = 0;

		foreach (var tk in ex.Select((v, i) => new { v = v, i = i }))
		{
			if (tk.i < limit && tk.i >= offset)
			{
				continue;
			}

			last = tk.i - offset;
			last = isNext ? last - 9 : last + 9;
			if (last > 8 || last < 0)
			{
				continue;
			}

			var item = isNext ? m_NextWeaponListItems[last] : m_PrevWeaponListItems[last];
			if (item == null)
			{
				item.gameObject.SetActive(false);
				continue;
			}

			if ((isNext == false && m_CurrentListPageNum > 0) ||
				(isNext == true && m_CurrentListPageNum < m_MaxListPageNum))
			{
				item.UnloadWeaponObject();
				SetClickDeligate(item);
				UnitModel.Param eu = LoadImage(item, m_Equipments, tk.v);
		
				if (mMode == MODE.ENHANCE && tk.v.level >= tk.v.levelMax)
				{
					item.SetOverlay(true);
				}

				item.SetEquiped(eu != null, eu);

				if (mMode == MODE.TRADE_MATERIAL)
				{
					item.SetOverlay(item.m_Weapon.mTradeType == WeaponModel.Param.TradeType.NotCovered);
					item.SetExchanged(item.m_Weapon.mTradeType == WeaponModel.Param.TradeType.IsExchanged);
				}
			}
			else
			{
				item.gameObject.SetActive(false);
			}
		}
		{
			// last holds the slot of the final sorted weapon, and the slots after it are hidden.
			// With 30 weapons on page 2, index 29 gives slot 2, so slots 3 to 8 are hidden.
			if (last < 8 && last >= 0)
			{
				for (int n = last + 1; n < 9; n++)
				{
					var item = isNext ? m_NextWeaponListItems[n] : m_PrevWeaponListItems[n];
					item.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Refreshes the page labels and shows the equipped weapon's element name, or hides it when
	/// there is none.
	/// </summary>
	private void OnUpdateWeaponList(WeaponModel.Param equipedWeapon)
	{
		OnUpdatePageInfo();

		if (equipedWeapon != null)
		{
			m_LabelElmName.gameObject.SetActive(true);
			m_LabelElmName.text = equipedWeapon.GetElementName();
		}
		else
		{
			m_LabelElmName.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows a weapon's stats, rarity, evolution icons and model, and moves the cursor to its item;
	/// a null weapon clears the panel. Ends by passing the weapon to the mode's selection handler.
	/// </summary>
	private void OnAttachWeapon(WeaponModel.Param weapon, bool isDraw = false)
	{
		//パーツのカーソルの表示判定
		m_SpriteCursor.gameObject.SetActive((weapon != null));

		UpdateButtonFavorite();

		SetWeaponSkillButton();

		// With nothing previewed, isDraw lets selection modes keep OK tied to their selection;
		// otherwise OK is disabled.
		if (weapon == null)
		{
			if (isDraw)
			{
				SetButtonOKEnable(m_SelectWeapons.Count > 0);
				OnAttachWeaponList(weapon);
			}
			else
			{
				SetButtonOKEnable(false);
			}
			PutDefaultMessage();
			m_LabelLevel.text = string.Empty;

			m_LabelAtk.text = string.Empty;
			m_LabelDef.text = string.Empty;
			m_LabelHit.text = string.Empty;
			m_LabelElm.text = string.Empty;
			m_LabelBad.text = string.Empty;

			if (m_LabelWeaponSkill1 != null)
			{
				m_LabelWeaponSkill1.text = string.Empty;
			}

			m_LabelElmName.gameObject.SetActive(false);
			m_SpriteElm.gameObject.SetActive(false);
			m_LabelBadName.gameObject.SetActive(false);
			m_SpriteBad.gameObject.SetActive(false);

			this.m_WeaponObjectParent.gameObject.SetActive(false);

			m_SpriteRare.ForEach((i) => { i.gameObject.SetActive(false); });

			m_SpriteEvolFrame.ForEach((i) => { i.gameObject.SetActive(false); });

			m_SpriteEvolIcon.ForEach((i) => { i.gameObject.SetActive(false); });
			return;
		}

		SetButtonOKEnable(true);

		// A UwId of 0 marks the type's default weapon, shown with the default name and no level.
		var isdefault = (weapon.UwId == 0);

		// In EQUIPMENT mode the stat values are prefixed with "+".
		string sprefix = (mMode == MODE.EQUIPMENT) ? "+" : string.Empty;
		var noSkillMessage = MessageManager.I.GetMessage(Common_msg.HUD_NOSKILL_L);

		if (isdefault)
		{
			m_LabelLevel.text = string.Empty;
			m_LabelLevel.gameObject.SetActive(false);
			m_LabelName.text = WeaponModel.GetDefaultWeapon(weapon.WeaponType).name;
		}
		else
		{
			m_LabelLevel.gameObject.SetActive(true);
			m_LabelLevel.text = string.Format("{0}/{1}", weapon.level, weapon.levelMax);
			m_LabelName.text = weapon.name;
		}

		m_LabelAtk.text = sprefix + weapon.atk.ToString("#,0");
		m_LabelDef.text = sprefix + weapon.def.ToString("#,0");
		m_LabelHit.text = sprefix + weapon.hit.ToString("#,0");

		if (m_LabelWeaponSkill1 != null)
		{
			m_LabelWeaponSkill1.text = string.IsNullOrEmpty(weapon.wsName1) ? noSkillMessage : weapon.wsName1;
		}

		if (weapon.HasElementDamage())
		{
			m_LabelElm.text = sprefix + weapon.elemAtk.ToString("#,0");
			m_LabelElmName.gameObject.SetActive(true);
			m_LabelElmName.text = weapon.GetElementName();
			m_SpriteElm.gameObject.SetActive(true);
		}
		else
		{
			m_LabelElm.text = MessageManager.I.GetMessage(Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);

			m_LabelElmName.gameObject.SetActive(false);
			m_SpriteElm.gameObject.SetActive(false);
		}
		if (weapon.HasBadStatus())
		{
			m_LabelBad.text = string.Format("{0}{1}", MessageManager.I.GetMessage(Common_msg.CMN_LV), weapon.statLv);
			m_LabelBadName.gameObject.SetActive(true);
			m_LabelBadName.text = weapon.GetBadStatusName();
			m_SpriteBad.gameObject.SetActive(true);
		}
		else
		{
			m_LabelBad.text = weapon.GetBadStatusName();
			m_LabelBadName.gameObject.SetActive(false);
			m_SpriteBad.gameObject.SetActive(false);
		}

		foreach (var tk in m_SpriteRare.Select((v, i) => new { v = v, i = i }))
		{
			tk.v.spriteName = weapon.GetRarityStarSpriteName();
			tk.v.gameObject.SetActive(tk.i < weapon.rarity);
		}

		foreach (var tk in m_SpriteEvolFrame.Select((v, i) => new { v = v, i = i }))
		{
			tk.v.gameObject.SetActive(tk.i < weapon.evolMax);
		}

		// Shifts the first frame left one step per extra frame: evolMax 3 gives 112 - 2 * 32 = 48.
		float defx = WEAPON_EVOL_DEF_POS_X;
		for (int a = 1; a < weapon.evolMax; a++)
		{
			defx -= WEAPON_EVOL_DIFF_NEXT;
		}
		if (mMode != MODE.EQUIPMENT)
		{
			m_SpriteEvolFrame[0].transform.localPosition = new Vector3(defx, m_SpriteEvolFrame[0].transform.localPosition.y, m_SpriteEvolFrame[0].transform.localPosition.z);
		}

		foreach (var tk in m_SpriteEvolIcon.Select((v, i) => new { v = v, i = i }))
		{
			tk.v.spriteName = weapon.GetSpriteElmName();
			// Icons show up to and including evolStep, so step 0 shows one icon.
			tk.v.gameObject.SetActive(tk.i <= weapon.evolStep);
		}

		// The cursor sits on the weapon's item when it is on the current page, and is hidden
		// otherwise.
		var item = m_CurrentWeaponListItems.Find((i) => { return i.m_Weapon.uwId == weapon.uwId; });

		if (item != null)
		{
			m_SpriteCursor.transform.localPosition = item.transform.localPosition;
		}
		else
		{
			m_SpriteCursor.gameObject.SetActive(false);
		}

		// Loads the weapon onto the unit model. The earlier path is unloaded only after the new
		// weapon is set, and only while the player still exists.
		if (m_Player != null)
		{
			string path = WeaponModel.GetModelPath(weapon.weaponId, false);
			StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (asset) =>
			{
				if (m_Player != null)
				{
					m_Player.SetupWeapon(weapon.weaponId);
					if (m_TempWeaponPath != null)
					{
						Singleton<ResourceManager>.I.Unload(m_TempWeaponPath, this);
					}
					m_TempWeaponPath = path;
				}
			}));
		}

		// Outside EQUIPMENT mode, the weapon is shown on its own in the spinning preview.
		if (mMode != MODE.EQUIPMENT)
		{
			LoadWeaponObject(weapon);
		}

		OnAttachWeaponList(weapon);
	}

	/// <summary>
	/// Sets the prompt by mode. Sell and material-trade prompts include the selection count and its
	/// cap, and the trade modes also show a header and the description button.
	/// </summary>
	private void PutDefaultMessage()
	{
		if (m_LabelName != null)
		{
			var selCnt = m_SelectWeapons == null ? 0 : m_SelectWeapons.Count;

			switch (mMode)
			{
				case MODE.EQUIPMENT:
					m_LabelName.text = MessageManager.I.GetMessage(Common_msg.WEAPON_DEFAULTMSG_EQUIP);
					break;

				case MODE.ENHANCE:
					m_LabelName.text = MessageManager.I.GetMessage(Common_msg.WEAPON_DEFAULTMSG_ENHANCE);
					break;

				case MODE.EVOL:
					m_LabelName.text = MessageManager.I.GetMessage(Common_msg.WEAPON_DEFAULTMSG_EVOLVE);
					break;

				case MODE.SELL:
					m_LabelName.text = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_DEFAULTMSG_SELL), 
						selCnt ,SEQ_SELL_MAX);
					break;

				case MODE.TRADE_PRIZE:
					m_LabelName.text = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_TRADE_SELECT_RECEIVE));
					break;

				case MODE.TRADE_MATERIAL:
					m_LabelName.text = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_TRADE_SELECT_PAY), 
						selCnt, TRADE_SELECT_MAX);
					break;

				default: m_LabelName.text = string.Empty; break;

			}
		}

		if (m_LabelHeader != null)
		{
			m_LabelHeader.text = string.Empty;

			switch (mMode)
			{
				case MODE.TRADE_PRIZE:
					m_LabelHeader.text = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_TRADE_HEAD), TRADE_SELECT_MAX);
					break;
				case MODE.TRADE_MATERIAL:
					m_LabelHeader.text = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_TRADE_HEAD), TRADE_SELECT_MAX);
					break;
			}
		}

		if (m_ButtonDescription != null)
		{
			switch (mMode)
			{
				case MODE.TRADE_PRIZE:
					this.SetActiveButtonDescription(true);
					break;
				case MODE.TRADE_MATERIAL:
					this.SetActiveButtonDescription(true);
					break;
				default: this.SetActiveButtonDescription(false); break;
			}
		}
	}

	private void SetActiveButtonDescription(bool bActive)
	{
		if (m_ButtonDescription != null)
		{
			m_ButtonDescription.gameObject.SetActive(bActive);
		}
	}

	/// <summary>
	/// Refreshes selection marks, then in SELL or TRADE_MATERIAL mode toggles the weapon in the
	/// selection.
	/// </summary>
	private void OnAttachWeaponList(WeaponModel.Param weapon)
	{
		UpdateSelectIcons();

		switch (mMode)
		{
			case MODE.SELL:
				OnAttachWeaponSellList(weapon);
				break;
			case MODE.TRADE_MATERIAL:
				OnAttachWeaponTradeList(weapon);
				break;
		}
	}

	/// <summary>
	/// Marks each current item whose weapon is in m_SelectWeapons, matched with ==.
	/// </summary>
	private void UpdateSelectIcons()
	{
		if (m_CurrentWeaponListItems != null)
		{
			foreach (var item in m_CurrentWeaponListItems)
			{
				item.OnSelect(false);
				foreach (WeaponModel.Param w in m_SelectWeapons)
				{
					if (w == item.m_Weapon)
					{
						item.OnSelect(true);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Toggles a weapon in the sell selection. Equipped, favourite or exchanged weapons are refused,
	/// and so is any addition beyond SEQ_SELL_MAX.
	/// </summary>
	private void OnAttachWeaponSellList(WeaponModel.Param weapon)
	{
		if (m_SelectWeapons == null)
		{
			return;
		}

		PutDefaultMessage();
		// OK and the prompt are updated before the null check, so a null call only refreshes them.
		SetButtonOKEnable(m_SelectWeapons.Count > 0);

		// NULLの場合は何もしないで抜ける
		if (weapon == null)
		{
			return;
		}

		// Only items on the current page are found, so the equipped check applies only to a weapon
		// listed there.
		var items = m_CurrentWeaponListItems.Where(x => x.m_Weapon.uwId == weapon.uwId).ToList();

		if (items != null && items.Count > 0)
		{
			var item = items[0];

			UnitModel.Param unit = item.m_EquipedUnit;
			if (unit != null)
			{
				string msg2 = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_SELL_WARN_EQUIP), unit.Name);
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg2, null);
				return;
			}
		}

		if (m_SelectWeapons.Contains(weapon))
		{
			if (items != null && items.Count > 0)
			{
				items.ForEach(x => x.OnSelect(false));
			}

			m_SelectWeapons.Remove(weapon);
		}
		else
		{
			if (weapon.favorite)
			{
				string msg2 = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_SELL_WARN_FAVARITE));
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg2, null);
				return;
			}

			// Deselection skips this check, so a tap never takes the count past SEQ_SELL_MAX: with
			// 10 selected and a cap of 10, an eleventh is refused.
			if (m_SelectWeapons.Count >= SEQ_SELL_MAX)
			{
				string msg3 = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_SELL_WARN_MULTI_LIMIT), SEQ_SELL_MAX);
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg3, null);
				return;
			}

			// An exchanged weapon is refused; a rare one only shows a dialog and is still added below.
			if (weapon.mTradeType == WeaponModel.Param.TradeType.IsExchanged)
			{
				//Crusade武器交換済みは削除不可
				string msg4 = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_SELL_WARN_EXCHANGED));
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg4, null);
				return;
			}
			else if (weapon.rar > RARITY_SELL_WARN)
			{
				string msg5 = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_SELL_WARN_HIRARE));
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg5, null);
			}

			if (items != null && items.Count > 0)
			{
				items.ForEach(x => x.OnSelect(true));
			}

			m_SelectWeapons.Add(weapon);
		}

		SetButtonOKEnable(m_SelectWeapons.Count > 0);
		PutDefaultMessage();
	}

	/// <summary>
	/// Works like the sell toggle, but Excluded, exchanged and equipped weapons are refused before
	/// any toggle, and OK needs exactly TRADE_SELECT_MAX selections.
	/// </summary>
	private void OnAttachWeaponTradeList(WeaponModel.Param weapon)
	{
		if (m_SelectWeapons == null)
		{
			return;
		}

		PutDefaultMessage();
		SetButtonOKEnable(m_SelectWeapons.Count == TRADE_SELECT_MAX);

		// NULLの場合は何もしないで抜ける
		if (weapon == null)
		{
			return;
		}

		var items = m_CurrentWeaponListItems.Where(x => x.m_Weapon.uwId == weapon.uwId).ToList();

		if (items != null && items.Count > 0)
		{
			var item = items[0];

			if (item.m_Weapon.mTradeType == WeaponModel.Param.TradeType.Excluded)
			{
				string message = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_TRADE_WARN_COMMON));
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
				return;
			}
			else if (item.m_Weapon.mTradeType == WeaponModel.Param.TradeType.IsExchanged)
			{
				string message = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_TRADE_WARN_TRADED));
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
				return;
			}

			UnitModel.Param unit = item.m_EquipedUnit;
			if (unit != null)
			{
				string msg = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_TRADE_WARN_EQUIPED), unit.Name);
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null);
				return;
			}
		}

		if (m_SelectWeapons.Contains(weapon))
		{
			if (items != null && items.Count > 0)
			{
				items.ForEach(x => x.OnSelect(false));
			}

			m_SelectWeapons.Remove(weapon);
		}
		else
		{
			if (weapon.favorite)
			{
				string message = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_TRADE_WARN_FAVARITE));
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
				return;
			}

			if (m_SelectWeapons.Count >= TRADE_SELECT_MAX)
			{
				string message = string.Format(MessageManager.I.GetMessage(Common_msg.WEAPON_TRADE_WARN_LIMIT), TRADE_SELECT_MAX);
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
				return;
			}

			if (DoesAcceptWeaponToTrade(weapon))
			{
				if (items != null && items.Count > 0)
				{
					items.ForEach(x => x.OnSelect(true));
				}

				m_SelectWeapons.Add(weapon);
			}
		}

		SetButtonOKEnable(m_SelectWeapons.Count == TRADE_SELECT_MAX);
		PutDefaultMessage();
	}

	private bool DoesAcceptWeaponToTrade(WeaponModel.Param weapon)
	{
		return true;
	}

	#region WeaponObjectFunction
	/// <summary>
	/// Shows the weapon on its own under m_WeaponObjectParent. If the main path matches the cached
	/// one, the existing instance is reused. Otherwise both models are destroyed and reloaded, with
	/// a DoubleSword adding its second model.
	/// </summary>
	private void LoadWeaponObject(WeaponModel.Param weapon)
	{
		var pathMain = WeaponModel.GetModelPath(weapon.weaponId);
		if (pathMain == null)
		{
			return;
		}

		if (m_LastPathMain == pathMain)
		{
			this.m_WeaponObjectParent.gameObject.SetActive(true);
			this.m_WeaponObjectParent.transform.localRotation = Quaternion.identity;
		}
		else
		{
			List<string> paths = new List<string>();
			paths.Add(pathMain);

			string pathSub = null;
			switch (weapon.WeaponType)
			{
				case Refer.WeaponType.DoubleSword:
					{
						pathSub = WeaponModel.GetModelPath(weapon.weaponId, true);
						// A DoubleSword without a second path returns before anything is
						// destroyed.
						if (pathSub == null)
						{
							return;
						}
						paths.Add(pathSub);
					}
					break;
				default:
					break;
			}

			if (m_WeaponObject != null)
			{
				Destroy(m_WeaponObject);
				m_WeaponObject = null;
			}
			if (this.m_WeaponObjectSub != null)
			{
				Destroy(m_WeaponObjectSub);
				m_WeaponObjectSub = null;
			}


			StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (assets) =>
			{
				if (assets.Error != App.Network.Error.NONE)
				{
					return;
				}

				// Destroyed again here because another load may have finished between the request
				// and this callback.
				if (m_WeaponObject != null)
				{
					Destroy(m_WeaponObject);
					m_WeaponObject = null;
				}
				if (m_WeaponObjectSub != null)
				{
					Destroy(m_WeaponObjectSub);
					m_WeaponObjectSub = null;
				}

				if (m_WeaponObjectParent == null)
				{
					return;
				}

				var asset = assets.results[pathMain].asset;
				if (asset == null)
				{
					return;
				}

				m_WeaponObject = Instantiate(asset) as GameObject;
				m_WeaponObject.AddComponent<MaterialDisposer>();

				m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;
				Util.SetLayerInChildren(m_WeaponObject.transform, "SystemGUI");

				// The table row is the type value minus one, so type value 1 reads row 0.
				m_WeaponObject.transform.localPosition = WeaponPositionTable[(int)weapon.WeaponType - 1];
				m_WeaponObject.transform.localScale = WeaponScaleTable[(int)weapon.WeaponType - 1];
				m_WeaponObject.transform.localRotation = WeaponRotationTable[(int)weapon.WeaponType - 1];

				// The old main path is released only once the new instance exists and the path
				// differs.
				if (!string.IsNullOrEmpty(m_LastPathMain) && pathMain != m_LastPathMain)
				{
					Singleton<ResourceManager>.I.Unload(m_LastPathMain, this);
				}
				m_LastPathMain = pathMain;

				switch (weapon.WeaponType)
				{
					case Refer.WeaponType.DoubleSword:
						{
							var asset2 = assets.results[pathSub].asset;
							if (asset2 == null)
							{
								return;
							}
							m_WeaponObjectSub = Instantiate(asset2) as GameObject;
							m_WeaponObjectSub.transform.parent = m_WeaponObjectParent.transform;
							Util.SetLayerInChildren(m_WeaponObjectSub.transform, "SystemGUI");

							m_WeaponObjectSub.transform.localPosition = SubWeaponPositionTable[(int)weapon.WeaponType - 1];
							m_WeaponObjectSub.transform.localScale = SubWeaponScaleTable[(int)weapon.WeaponType - 1];
							m_WeaponObjectSub.transform.localRotation = SubWeaponRotationTable[(int)weapon.WeaponType - 1];
						}
						break;
					default:
						break;
				}
				// For any weapon other than a DoubleSword, pathSub is null, so an earlier second
				// path is released and the cache cleared.
				if (!string.IsNullOrEmpty(m_LastPathSub) && pathSub != m_LastPathSub)
				{
					Singleton<ResourceManager>.I.Unload(m_LastPathSub, this);
				}
				m_LastPathSub = pathSub;

				this.m_WeaponObjectParent.gameObject.SetActive(true);
				this.m_WeaponObjectParent.transform.localRotation = Quaternion.identity;
			}));
		}
	}

	/// <summary>
	/// True only in EQUIPMENT mode, when the previewed and equipped weapons both exist and differ
	/// by uwId.
	/// </summary>
	private bool IsModifyWeapon()
	{
		if (mMode != MODE.EQUIPMENT)
		{
			return false;
		}
		if (m_TempWeapon != null && m_EquipedWeapon != null && m_TempWeapon.uwId != m_EquipedWeapon.uwId)
		{
			return true;
		}
		return false;
	}
	#endregion

	#region Events
	/// <summary>
	/// Hides the preview model behind the sort list; the close callback shows it again. The last
	/// argument is false only in EQUIPMENT mode.
	/// </summary>
	public void OnOpenSortListEvent()
	{
		m_SortList.gameObject.SetActive(true);
		m_SortList.Open(SortType, SortOrder, FilterTypes, m_OnSortListClose, !(mMode == MODE.EQUIPMENT));

		if (this.m_WeaponObjectParent != null)
		{
			this.m_WeaponObjectParent.gameObject.SetActive(false);
		}
	}

	public void CloseSortListForce()
	{
		if (m_SortList != null)
		{
			m_SortList.Close();
		}
	}

	/// <summary>
	/// Runs the equip gate, then the sell rarity gate. Each calls the next only when it passes or
	/// gets Yes, and only then does the screen close as decided.
	/// </summary>
	public void OnDecideEvent()
	{
		ProcessEquipedWeapon(() =>
		{
			ProcessCheckRare(() =>
			{
				Close(true);
			});
		});
	}

	/// <summary>
	/// Destroys the list items and clears the selection before any dialog. In EQUIPMENT mode with a
	/// changed weapon, Yes decides with that weapon and No closes without one.
	/// </summary>
	public void OnCancelEvent()
	{
		ClearList();

		if (m_SelectWeapons != null)
		{
			m_SelectWeapons.Clear();
		}

		if (IsModifyWeapon())
		{
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, MessageManager.I.GetMessage(Common_msg.INN_WEAPON_CHANGE_CONFIRM), (sel) =>
			{
				if (sel == Dialog.Result.Yes)
				{
					OnDecideEvent();
				}
				else
				{
					Close(false);
				}
			});
		}
		else
		{
			Close(false);
		}
	}

	/// <summary>
	/// Destroys every item in the three ring lists and empties them; SetUpWeaponPrefabs calls it
	/// before building new ones.
	/// </summary>
	public void ClearList()
	{
		foreach (var obj in this.m_CurrentWeaponListItems)
		{
			UnityEngine.Object.Destroy(obj.gameObject);
		}
		foreach (var obj in this.m_NextWeaponListItems)
		{
			UnityEngine.Object.Destroy(obj.gameObject);
		}
		foreach (var obj in this.m_PrevWeaponListItems)
		{
			UnityEngine.Object.Destroy(obj.gameObject);
		}
		this.m_CurrentWeaponListItems.Clear();
		this.m_NextWeaponListItems.Clear();
		this.m_PrevWeaponListItems.Clear();
	}

	/// <summary>
	/// Swaps the OK sprite, then enables or disables the button and its collider. Without the
	/// sprite, nothing changes.
	/// </summary>
	private void SetButtonOKEnable(bool bEnable)
	{
		if (m_SpriteOK == null)
		{
			return;
		}
		m_SpriteOK.spriteName = (bEnable) ? "btn_yes" : "btn_common2_disable";
		if (m_ButtonOK == null)
		{
			return;
		}
		m_ButtonOK.enabled = bEnable;
		m_ButtonOK.collider.enabled = bEnable;
	}

	private void OpenWeaponSkillDetail()
	{
		if(m_TempWeapon != null)
		{
            Singleton<OutGameManager>.I.Menu.OpenWeaponSkillDetail(m_TempWeapon, m_Unit);
        }
	}

	/// <summary>
	/// Routes button messages by GameObject name. The arrows change the page first and then slide.
	/// An arrow step is refused while a slide runs, at either end, or while the target list is
	/// still loading.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		// button of left/right ?
		if (buttonObj.name == m_SpriteCursorRight.gameObject.name)
		{
			if (isMovingPage ||
				m_CurrentListPageNum + 1 > m_MaxListPageNum ||
				!IsFinishNextItemLoading())
			{
				return;
			}
			m_CurrentListPageNum++;
			StartCoroutine(NextPage());
			return;
		}
		if (buttonObj.name == m_SpriteCursorLeft.gameObject.name)
		{
			if (isMovingPage ||
				m_CurrentListPageNum - 1 < 0 ||
				!IsFinishPrevItemLoading())
			{
				return;
			}
			m_CurrentListPageNum--;
			StartCoroutine(PrevPage());
			return;
		}

		switch (buttonObj.name)
		{
			case "Button Decide":
				OnDecideEvent();
				break;
			case "Button Cancel":
				OnCancelEvent();
				break;
			case "Button WeaponSkillDetail":
				OpenWeaponSkillDetail();
				break;
			case "Button Favorite":
				SetFavorite(true);
				break;
			case "Button UnFavorite":
				SetFavorite(false);
				break;
			case "Button Rotation":
			case "UI_WeaponEdit_FilterActiveButton":
				OnOpenSortListEvent();
				break;
			case "Button Description":
				if (m_OnClickDescription != null)
				{
					m_OnClickDescription();
				}
				break;
			case "Button Accessory":
				if (mMode == MODE.EQUIPMENT)
				{
					TransAccessoryEquipment();
				}
				else
				{
					TransAccessoryShop();
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Sends pending favourites, then switches to accessories. In EQUIPMENT mode a changed weapon
	/// asks first: Yes reports it through m_OnUpdateWeapon, and No restores the equipped weapon
	/// before switching.
	/// </summary>
	private void TransAccessoryEquipment()
	{
		Action onTransition = () =>
		{
			if (IsModifyWeapon())
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, MessageManager.I.GetMessage(Common_msg.INN_WEAPON_CHANGE_CONFIRM), (sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						this.m_OnUpdateWeapon(m_TempWeapon);
					}
					else
					{
						this.m_TempWeapon = this.m_EquipedWeapon;
						this.OnAttachWeapon(m_EquipedWeapon);
						this.m_OnSwitchAccessory();
					}
				});

			} else
			{
				this.m_OnSwitchAccessory();
			}
		};

		if (m_HasUpdateFavorite)
		{
			RequestWeaponUpdateFavorite(() =>
			{
				m_HasUpdateFavorite = false;

				onTransition();
			});
		}
		else
		{
			onTransition();
		}
		
	}

	private void TransAccessoryShop()
	{
		this.m_OnSwitchAccessory();
	}

	#region WeaponSkillButton
	/// <summary>
	/// Shows the skill detail button when the previewed weapon has a skill, and the no-skill sprite
	/// otherwise.
	/// </summary>
	private void SetWeaponSkillButton()
	{
		if (m_TempWeapon != null && m_TempWeapon.HasWewponSkill)
		{
			if (m_buttonSkillDetail != null)
			{
				m_buttonSkillDetail.gameObject.SetActive(true);
			}
			if (m_spriteWeaponSkillNone != null)
			{
				m_spriteWeaponSkillNone.gameObject.SetActive(false);
			}
		}
		else
		{
			if (m_buttonSkillDetail != null)
			{
				m_buttonSkillDetail.gameObject.SetActive(false);
			}
			if (m_spriteWeaponSkillNone != null)
			{
				m_spriteWeaponSkillNone.gameObject.SetActive(true);
			}
		}
	}
	#endregion


	#region Favorite
	/// <summary>
	/// Set by SetFavorite. Close and the accessory transition send the change to the server first,
	/// then clear it.
	/// </summary>
	private bool m_HasUpdateFavorite = false;

	/// <summary>
	/// Changes the favourite flag locally on the previewed weapon, on its items on the current page
	/// and on the matching stock weapon. Weapons with UwId 0 or below are ignored.
	/// </summary>
	private void SetFavorite(bool isFavorite)
	{
		if (m_TempWeapon == null)
		{
			return;
		}
		if (m_TempWeapon.UwId <= 0)
		{
			return;
		}

		m_HasUpdateFavorite = true;

		m_TempWeapon.favorite = isFavorite;
		m_CurrentWeaponListItems.ForEach((item) =>
		{
			if (item.m_Weapon != null && item.m_Weapon.UwId == m_TempWeapon.UwId)
			{
				item.SetFavorite(isFavorite);
			}
		});

		int index = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.IndexOf(m_TempWeapon);
		if (index >= 0)
		{
			var p = Singleton<GlobalDataManager>.I.m_Player.stockWeapons[index];
			p.favorite = isFavorite;
            Singleton<GlobalDataManager>.I.m_Player.stockWeapons[index] = p;
		}

		// In SELL or TRADE_MATERIAL mode this call finds the weapon already selected and, unless a
		// refusal dialog stops it, removes it.
		if (m_SelectWeapons.Contains(m_TempWeapon))
		{
			OnAttachWeaponList(m_TempWeapon);
		}

		UpdateButtonFavorite();

		// お気に入りチュートリアル
		string tutoPhase = "weapon_favorite_first";
		// The tutorial dialog shows once, on the first favourite change recorded in save data.
		if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(tutoPhase))
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(tutoPhase);

			var message = string.Format(MessageManager.I.GetMessage(Common_msg.TUTO_WEAPON_FAV));
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
		}
	}

	/// <summary>
	/// Both buttons hide when nothing is previewed, in TRADE_PRIZE mode, or for UwId 0 or below.
	/// Otherwise the button that flips the current flag is shown.
	/// </summary>
	private void UpdateButtonFavorite()
	{
		WeaponModel.Param wp = m_TempWeapon;
		if (wp == null || mMode == UI_WeaponEditList.MODE.TRADE_PRIZE)
		{
			if (m_ObjButtonFavorite != null)
			{
				m_ObjButtonFavorite.SetActive(false);
			}
			if (m_ObjButtonUnFavorite != null)
			{
				m_ObjButtonUnFavorite.SetActive(false);
			}
		}
		else if (wp.UwId <= 0)
		{
			if (m_ObjButtonFavorite != null)
			{
				m_ObjButtonFavorite.SetActive(false);
			}
			if (m_ObjButtonUnFavorite != null)
			{
				m_ObjButtonUnFavorite.SetActive(false);
			}
		}
		else
		{
			if (m_ObjButtonFavorite != null)
			{
				m_ObjButtonFavorite.SetActive(!wp.favorite);
			}
			if (m_ObjButtonUnFavorite != null)
			{
				m_ObjButtonUnFavorite.SetActive(wp.favorite);
			}
		}
	}

	#endregion


	/// <summary>
	/// Shows the player's current gold with thousands separators.
	/// </summary>
	public void UpdateMoney(int addMoney = 0)
	{
		int m = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		m_LabelMoney.text = (m).ToString("#,0");
	}

	/// <summary>
	/// Label for a sort type; AGI and any unlisted type show the BLANK message.
	/// </summary>
	public static string SortTypeToMessage(ConfigModel.Param.SortTypeWeapon type)
	{
		Common_msg cm = Common_msg.BLANK;
		switch (type)
		{
			case ConfigModel.Param.SortTypeWeapon.Date:
				cm = Common_msg.CMN_GET_DATE;
				break;
			case ConfigModel.Param.SortTypeWeapon.Level:
				cm = Common_msg.CMN_LEVEL;
				break;
			case ConfigModel.Param.SortTypeWeapon.Rare:
				cm = Common_msg.CMN_RARE;
				break;
			case ConfigModel.Param.SortTypeWeapon.ATK:
				cm = Common_msg.CMN_ATK;
				break;
			case ConfigModel.Param.SortTypeWeapon.DEF:
				cm = Common_msg.CMN_DEF;
				break;
			case ConfigModel.Param.SortTypeWeapon.HIT:
				cm = Common_msg.CMN_CRITICAL;
				break;
			case ConfigModel.Param.SortTypeWeapon.Total:
				cm = Common_msg.CMN_TOTAL;
				break;
			case ConfigModel.Param.SortTypeWeapon.Evol:
				cm = Common_msg.CMN_EVOL;
				break;
			case ConfigModel.Param.SortTypeWeapon.Sell:
				cm = Common_msg.CMN_SELL_GOLD;
				break;
			case ConfigModel.Param.SortTypeWeapon.Style:
				cm = Common_msg.CMN_STYLE;
				break;
		}
		return MessageManager.I.GetMessage(cm);
	}

	public void UpdateUnitEquipIcons()
	{
	}
	#endregion

	#region CustomClass
	/// <summary>
	/// Slides a panel between hidePos and its local origin with iTween MoveTo. Each callback snaps
	/// the panel to its end point, marks the tween finished and runs onComplete.
	/// </summary>
	[Serializable]
	public class GameObjectEase
	{
		public GameObject target;
		public Vector3 hidePos;
		public iTween.EaseType easeInType;
		public float easeInTime;
		public float easeInDelay;
		public iTween.EaseType easeOutType;
		public float easeOutTime;
		public float easeOutDelay;
		private string easeInName = "easein";
		private string easeOutName = "easeout";
		private bool isFinishTween = true;

		public bool Tweening
		{
			get
			{
				return !isFinishTween;
			}
		}

		public void EaseIn(Action onComplete)
		{
			if (target == null)
			{
				return;
			}
			// Stops any tween already running on the target, so two moves never overlap.
			iTween.Stop(target.gameObject);
			target.transform.localPosition = hidePos;
			isFinishTween = false;
			Action callback = () =>
			{
				isFinishTween = true;
				target.transform.localPosition = Vector3.zero;
				onComplete();
			};
			iTween.MoveTo(target.gameObject, iTween.Hash("name", easeInName, "position", Vector3.zero, "islocal", true, "delay", easeInDelay, "time", easeInTime, "easetype", easeInType, "oncomplete", callback));
		}

		/// <summary>
		/// Same as EaseIn, but starting from spos.
		/// </summary>
		public void EaseIn(Action onComplete, Vector3 spos)
		{
			if (target == null)
			{
				return;
			}
			iTween.Stop(target.gameObject);
			target.transform.localPosition = spos;
			isFinishTween = false;
			Action callback = () =>
			{
				isFinishTween = true;
				target.transform.localPosition = Vector3.zero;
				onComplete();
			};
			iTween.MoveTo(target.gameObject, iTween.Hash("name", easeInName, "position", Vector3.zero, "islocal", true, "delay", easeInDelay, "time", easeInTime, "easetype", easeInType, "oncomplete", callback));
		}

		public void EaseOut(Action onComplete)
		{
			if (target == null)
			{
				return;
			}
			iTween.Stop(target.gameObject);
			target.transform.localPosition = Vector3.zero;
			isFinishTween = false;
			Action callback = () =>
			{
				isFinishTween = true;
				target.transform.localPosition = hidePos;
				onComplete();
			};
			iTween.MoveTo(target.gameObject, iTween.Hash("name", easeOutName, "position", hidePos, "islocal", true, "delay", easeOutDelay, "time", easeOutTime, "easetype", easeOutType, "oncomplete", callback));
		}

		/// <summary>
		/// Moves toward epos, yet the completion callback snaps the panel to hidePos.
		/// </summary>
		public void EaseOut(Action onComplete, Vector3 epos)
		{
			if (target == null)
			{
				return;
			}
			iTween.Stop(target.gameObject);
			isFinishTween = false;
			Action callback = () =>
			{
				isFinishTween = true;
				target.transform.localPosition = hidePos;
				onComplete();
			};
			iTween.MoveTo(target.gameObject, iTween.Hash("name", easeOutName, "position", epos, "islocal", true, "delay", easeOutDelay, "time", easeOutTime, "easetype", easeOutType, "oncomplete", callback));
		}

		public void ReadyToEaseIn()
		{
			if (target == null)
			{
				return;
			}
			target.transform.localPosition = hidePos;
		}

		/// <summary>
		/// Removes any iTween component and snaps the panel to its shown position at once.
		/// </summary>
		public void ResetPosition()
		{
			isFinishTween = false;
			if (target == null)
			{
				return;
			}
			iTween tw = target.GetComponent<iTween>();
			if (tw != null)
			{
				UnityEngine.Object.Destroy(tw);
			}
			target.transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Jumps any named ease-in or ease-out straight to its end, so its completion callback
		/// runs.
		/// </summary>
		public void Skip()
		{
			iTween.StopAndCompleteByName(target.gameObject, easeInName);
			iTween.StopAndCompleteByName(target.gameObject, easeOutName);
		}
	}
	#endregion

}
