/*
 * Holds the nested types of UI_Area that drive three screens: the mission-count search menu, the
 * crusade event panel and the co-op room panel. SearchNumInfo and CrusadeInfo move their parts
 * with iTween and call the caller's onComplete once the tween that ends the animation is done.
 * CrusadeInfo reads GlobalDataManager.m_CrusadeStatus to fill labels, progress gauges and reward
 * icons; its animations use m_BtnBackPos, so SetupDefaultPos must run first. CoopInfo reads
 * CoopManager for owner or guest state and shows or enables buttons, sprites and quest details to
 * match.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Message;

/// <summary>
/// 各エリアでのUIを制御するクラス
/// </summary>
public partial class UI_Area : UIController
{
	#region SearchNumInfo
	/// <summary>
	/// ミッション数検索UIの情報
	/// </summary>
	[Serializable]
	public class SearchNumInfo
	{
		/// <summary>
		/// ミッション数検索UI
		/// </summary>
		public UI_PortalSearchNumMenu	m_SearchNum;

		/// <summary>
		/// Ease types, times and offsets are set per part (header, panel, footer); the "In" values
		/// drive AnimateToBackWard and the "Out" values drive AnimateToForward.
		/// </summary>
		public	iTween.EaseType		m_EaseTypeHeaderOut;
		public	iTween.EaseType		m_EaseTypePanelOut;
		public	iTween.EaseType		m_EaseTypeFooterOut;

		public	iTween.EaseType		m_EaseTypeHeaderIn;
		public	iTween.EaseType		m_EaseTypePanelIn;
		public	iTween.EaseType		m_EaseTypeFooterIn;

		public	float				m_EaseTimeHeaderOut;
		public	float				m_EaseTimePanelOut;
		public	float				m_EaseTimeFooterOut;

		public	float				m_EaseTimeHeaderIn;
		public	float				m_EaseTimePanelIn;
		public	float				m_EaseTimeFooterIn;

		/// <summary>
		/// Distances from the resting local position (0) at which each part sits while off screen:
		/// header to the left, panel to the right, footer below.
		/// </summary>
		public	float				m_EaseHeaderOffset;
		public	float				m_EasePanelOffset;
		public	float				m_EaseFooterOffset;

		public	GameObject			m_HeaderInfo;
		public	GameObject			m_NumPanel;
		public	GameObject			m_FooterInfo;

		/// <summary>
		/// ちょっと後ろへ
		/// </summary>
		public void AnimateToBackWard( System.Action onComplete )
		{
			// Snaps the three parts to their off-screen spots before tweening them back, so the
			// slide-in always starts from the same place whatever state the menu was left in.
			m_HeaderInfo.transform.localPosition = Vector3.left * m_EaseHeaderOffset;
			m_NumPanel.transform.localPosition = Vector3.right * m_EasePanelOffset;
			m_FooterInfo.transform.localPosition = Vector3.down * m_EaseFooterOffset;

			// Counts the three tweens started below; onComplete runs once, when the last of them
			// finishes, whatever order they finish in.
			int							remainTweenCount = 3;
			System.Action				worksComplete = delegate(){
				remainTweenCount--;
				if(remainTweenCount==0){
					onComplete();
				}
			};

			// Header and panel tween only x back to 0, and the footer only y, so each part moves
			// along the axis of its own offset.
			iTween.MoveTo( m_HeaderInfo, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeHeaderIn,
				"easetype", m_EaseTypeHeaderIn,
				"oncomplete", worksComplete ) );

			iTween.MoveTo( m_NumPanel, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimePanelIn,
				"easetype", m_EaseTypePanelIn,
				"oncomplete", worksComplete ) );

			iTween.MoveTo( m_FooterInfo, iTween.Hash(
				"y", 0,
				"islocal", true,
				"time", m_EaseTimeFooterIn,
				"easetype", m_EaseTypeFooterIn,
				"oncomplete", worksComplete ) );
		}

		/// <summary>
		/// 画面外へ飛ばす
		/// </summary>
		public void AnimateToForward( System.Action onComplete )
		{
			// Same three-tween countdown as AnimateToBackWard, so onComplete waits for the slowest
			// of the three parts.
			int							remainTweenCount = 3;
			System.Action				worksComplete = delegate(){
				remainTweenCount--;
				if(remainTweenCount==0){
					onComplete();
				}
			};
			// The header and footer go to the negative of their offsets (left and down) and the
			// panel to the positive offset (right), the spots AnimateToBackWard starts from.
			iTween.MoveTo( m_HeaderInfo, iTween.Hash(
				"x", -1.0f * m_EaseHeaderOffset,
				"islocal", true,
				"time", m_EaseTimePanelOut,
				"easetype", m_EaseTypeHeaderOut,
				"oncomplete", worksComplete ) );
			iTween.MoveTo( m_NumPanel, iTween.Hash(
				"x", m_EasePanelOffset,
				"islocal", true,
				"time", m_EaseTimePanelOut,
				"easetype", m_EaseTypePanelOut,
				"oncomplete", worksComplete ) );
			iTween.MoveTo( m_FooterInfo, iTween.Hash(
				"y", -1.0f * m_EaseFooterOffset,
				"islocal", true,
				"time", m_EaseTimeFooterOut,
				"easetype", m_EaseTypeFooterOut,
				"oncomplete", worksComplete ) );
		}

		/// <summary>
		/// 参加ボタンを押した
		/// </summary>
		public void OnJoin()
		{
			// Joining closes the search menu and sets the co-op flag to true; OnBack does the same
			// with false.
			m_SearchNum.Close();
			Singleton<CoopManager>.I.IsCoop = true;
		}

		/// <summary>
		/// 戻るボタンを押した
		/// </summary>
		public void OnBack()
		{
			m_SearchNum.Close();
			Singleton<CoopManager>.I.IsCoop = false;
		}
	}
	#endregion //SearchNumInfo

	#region CrusadeInfo
	/// <summary>
	/// ミッション情報
	/// </summary>
	[Serializable]
	public class CrusadeInfo : IHasLocationPrefabObject
	{
		public	iTween.EaseType		m_EaseTypeImageOut;
		public	iTween.EaseType		m_EaseTypeBGOut;
		public	iTween.EaseType		m_EaseTypeListItemOut;
		public	iTween.EaseType		m_EaseTypeTitleOut;
		public	iTween.EaseType		m_EaseTypeButtonOut;

		public	iTween.EaseType		m_EaseTypeImageIn;
		public	iTween.EaseType		m_EaseTypeBGIn;
		public	iTween.EaseType		m_EaseTypeListItemIn;
		public	iTween.EaseType		m_EaseTypeTitleIn;
		public	iTween.EaseType		m_EaseTypeButtonIn;

		public	float				m_EaseTimeImageOut;
		public	float				m_EaseTimeBGOut;
		public	float				m_EaseTimeListItemOut;
		public	float				m_EaseTimeTitleOut;
		public	float				m_EaseTimeButtonOut;

		public	float				m_EaseTimeImageIn;
		public	float				m_EaseTimeBGIn;
		public	float				m_EaseTimeListItemIn;
		public	float				m_EaseTimeTitleIn;
		public	float				m_EaseTimeButtonIn;

		/// <summary>
		/// Delay for the list items; no method shown in this file reads it.
		/// </summary>
		public float m_DelayTimeListItem;

		public	float				m_EaseTitleLeft;
		public	float				m_EaseListItemRight;
		public	float				m_EaseListItemLeft;
		public	float				m_EaseButtonDown;
		public	float				m_EaseBGDown;

		public	GameObject			m_LocationName;

		public	GameObject			m_WindowList;
		public	GameObject			m_BtnBack;

		public UISprite				m_ColliderBG;
		public GameObject			CommonBG;
		public int					CommonBGHeight;

		/// <summary>
		/// Resting local positions, captured by SetupDefaultPos; the back button animations move
		/// relative to m_BtnBackPos and return to it.
		/// </summary>
		public Vector3				m_BtnBackPos;
		public Vector3              m_BtnDetailPos;
		public Vector3				m_WindowListPos;

		public	UIPanel				m_QuestList;

		public int					m_ShowParamIndex;

		public	UISprite			m_SpriteNameBG;
		public	UILabel				m_LabelName;
		public	UITexture			m_TextureImage;
		public	RenderTexture		m_RenderTexture;
		public	Shader				m_RenderShader;

		public UIButton m_ResetButton;

		public GameObject m_BossMonsterRoot;
		public List<GameObject> m_BossMonsters;
		public GameObject m_BossMonsterHP;
		public UISprite m_BossMonsterHPGuage;

		public GameObject m_BackgroudRoot;
		public List<UITexture> m_TextureAdvertiseBG = new List<UITexture>();
		public List<BoxCollider> m_ColliderAdvertiseBG = new List<BoxCollider>();
		public string NewsUrl = String.Empty;

		public GameObject m_BackgroundObj;
		public Camera CameraCrusadeEquipPlayer;

		public UILabel m_MaxFloor;
		public UILabel m_Floor;
		public UILabel m_MaxPoint;
		public UILabel m_TotalPoint;
		public UILabel m_Point;

		public UILabel m_BossName;
		public UILabel m_MonseterLevel;

		public UILabel m_TargetPoint;
		public UILabel m_ResetLabel;
		public UILabel m_ResetTime;
		public UILabel m_EventEndTime;

		public GameObject m_GaugeRoot;
		public GameObject m_NightmareRoot;
		public UILabel m_NormalFloorMax;
		public UILabel m_HardFloorMax;
		public UILabel m_NightmareDesc;

		public UILabel m_NormalGPMultiplier;
		public UILabel m_HardGPMultiplier;
		public UILabel m_NMGPMultiplier;

		public UILabel m_NormalSPMultiplier;
		public UILabel m_HardSPMultiplier;
		public UILabel m_NMSPMultiplier;

		public UISprite m_NormalGuage;
		public UISprite m_HardGuage;
		public UISprite m_NightmareGauge;
		public UISprite m_PointGuage;

		public GameObject m_HardRewardIconContainer;
		UI_TownMissionIcon hardRewardIcon;
		public GameObject m_NMRewardIconContainer;
		UI_TownMissionIcon nightmareRewardIcon;

		public UITexture m_CrusadeTexture;

		/// <summary>
		/// Needs SetupDefaultPos first, since the button both starts from and returns to
		/// m_BtnBackPos.
		/// </summary>
		public void AnimateFromBackWard( System.Action onComplete )
		{
			// The button is placed m_EaseButtonDown below its resting spot, while the title is
			// moved by += from wherever it is now, so the title offset adds up if this runs again
			// before its tween has returned it to x 0.
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;

			// The title tween has no callback; only the button tween below ends the animation and
			// calls onComplete.
			iTween.MoveTo( m_LocationName, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeTitleIn,
				"easetype", m_EaseTypeTitleIn ) );

			// Stops any tween still on the button before handing control back, so a later
			// animation starts from a clean state.
			System.Action buttonComplete = delegate(){
				iTween.Stop( m_BtnBack.gameObject );
				onComplete();
			};

			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos,
				"islocal", true,
				"time", m_EaseTimeButtonIn,
				"oncomplete", buttonComplete ) );
		}

		static Action bti;
		static Action btj;

		/// <summary>
		/// No animation here; onComplete is called at once.
		/// </summary>
		public void AnimateToBackward( System.Action onComplete )
		{
			onComplete();
		}


		public void AnimateToForward( System.Action onComplete )
		{
			Vector3						targetPos = Vector3.left * m_EaseListItemLeft;
			System.Action				buttonComplete = delegate(){
				iTween.Stop( m_BtnBack.gameObject );
				onComplete();
			};
			System.Action				detailComplete = delegate {
            };
			// Moves the button down by m_EaseButtonDown from its resting spot, in a scaled time:
			// with m_EaseTimeButtonOut 0.5 and timescale 0.4 it takes 0.2 seconds.
			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut * timescale,
				"easetype", m_EaseTypeButtonOut,
				"oncomplete", buttonComplete ) );

		}

		/// <summary>
		/// Multiplier on the button's "out" tween time in AnimateToForward.
		/// </summary>
		private float timescale = 0.4f;

		/// <summary>
		/// No animation here; onComplete is called at once.
		/// </summary>
		public void AnimateFromForward( System.Action onComplete )
		{
			onComplete();
		}

		/// <summary>
		/// 始点終点をセットアップ
		/// `Start()` 等から呼び出してください
		/// </summary>
		public void SetupDefaultPos()
		{
			// Takes the current local positions as the resting spots, so it must run while the
			// objects are still in their layout positions and before any tween moves them.
			m_BtnBackPos = m_BtnBack.transform.localPosition;
			m_WindowListPos = m_WindowList.transform.localPosition;
		}

		/// <summary>
		/// ロケーション名をセットアップ
		/// </summary>
		public void SetLocationName( string locationName )
		{
			m_LabelName.text = locationName;
		}

		public void SetInfo()
		{
			// All values come from the global crusade status at call time; call again after that
			// status changes to update the labels.
			CrusadeStatusModel crusadeStatus = Singleton<GlobalDataManager>.I.m_CrusadeStatus;

			m_MaxFloor.text = crusadeStatus.userStatus.maxFloor.ToString();
			m_Floor.text = crusadeStatus.userStatus.floor.ToString();
			m_MaxPoint.text = crusadeStatus.userStatus.maxPoint.ToString();
			m_TotalPoint.text = crusadeStatus.userStatus.totalPoint.ToString();
			m_MonseterLevel.text = crusadeStatus.bossMonster.level.ToString();
			m_Point.text = crusadeStatus.userStatus.point.ToString();

			// A char plus a string gives a string, so a rate of 1.5 shows as "x1.5" and 2 as
			// "x2.0".
			m_NormalSPMultiplier.text = ('x' + crusadeStatus.spRegenRate.normal.ToString("0.0"));
			m_HardSPMultiplier.text = ('x' + crusadeStatus.spRegenRate.hard.ToString("0.0"));
			m_NMSPMultiplier.text = ('x' + crusadeStatus.spRegenRate.nightmare.ToString("0.0"));

			//MONSTER＿STATE
			m_BossName.text = crusadeStatus.bossMonster.name;
			
			// The HP bar is scaled only while the boss has HP left; at 0 or below the whole HP
			// object is hidden instead.
			if (crusadeStatus.bossMonster.hp > 0)
			{
				// The ratio is capped at 1 so the bar never grows past full: hp 150 with maxHp 100
				// gives 1.5, then 1.0.
				float bossMonsterHPRate = (float)crusadeStatus.bossMonster.hp / (float)crusadeStatus.bossMonster.maxHp;
				if (bossMonsterHPRate > 1.0f)
					bossMonsterHPRate = 1.0f;
				m_BossMonsterHPGuage.transform.localScale = new Vector3(bossMonsterHPRate, 1.0f, 1.0f);
			}
			else
			{
				m_BossMonsterHP.SetActive(false);
			}
		}

		/// <summary>
		/// Creates the two reward icons on the first call only and reuses them on later calls, each
		/// under its own container at 0.75 scale.
		/// </summary>
		public void SetReward()
		{
			GameObject rewardIcon;
			if (hardRewardIcon == null)
			{
				rewardIcon = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon"));
				rewardIcon.transform.parent = m_HardRewardIconContainer.transform;
				rewardIcon.transform.localScale = new Vector3(0.75f,0.75f,0.75f);
				rewardIcon.transform.localPosition = Vector3.zero;
				hardRewardIcon = rewardIcon.GetComponent<UI_TownMissionIcon>();
			}
			if (nightmareRewardIcon == null)
			{
				rewardIcon = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon"));
				rewardIcon.transform.parent = m_NMRewardIconContainer.transform;
				rewardIcon.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
				rewardIcon.transform.localPosition = Vector3.zero;
				nightmareRewardIcon = rewardIcon.GetComponent<UI_TownMissionIcon>();
			}

			// アイコンに報酬データをセットして描画
			var crusade = Singleton<GlobalDataManager>.I.m_CrusadeStatus;
			// The reward matched is the one whose target number equals the event's floor count
			// minus one: with eventFloors.hard 11, the hard icon shows the reward whose targetNum
			// is 10.
			var hardFloors = crusade.eventFloors.hard - 1;
			var nmFloors = crusade.eventFloors.nightmare - 1;
			foreach (var reward in crusade.rewards.rewardFloorPresents)
			{
				// An icon is switched on and filled only when a reward matches; with no match it
				// is left as it was, and when several rewards match, the last one in the list is
				// what shows.
				if (reward.targetNum == hardFloors)
				{
					hardRewardIcon.gameObject.SetActive(true);
					hardRewardIcon.setIcon(reward.items.First(), true);
					hardRewardIcon.SetLabelColor(Color.white);
				}
				if (reward.targetNum == nmFloors)
				{
					nightmareRewardIcon.gameObject.SetActive(true);
					nightmareRewardIcon.setIcon(reward.items.First(), true);
					nightmareRewardIcon.SetLabelColor(Color.white);
				}
			}
		}


		/// <summary>
		/// Sets the gauges from the floor counts minus one, the same values SetReward matches
		/// rewards against.
		/// </summary>
		public void SetProgress()
		{
			var crusadeStatus = Singleton<GlobalDataManager>.I.m_CrusadeStatus;
			var bossFloors = crusadeStatus.eventFloors.hard - 1;
			var nmFloors = crusadeStatus.eventFloors.nightmare - 1;
			var currFloor = crusadeStatus.userStatus.floor;

			if (this.m_GaugeRoot != null)
			{
				m_GaugeRoot.SetActive(true);

				// テキストで大討伐セクションと動的セクションそれぞれの最大値を表示
				if (m_NormalFloorMax != null)
				{
					m_NormalFloorMax.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.CRUSADE_FLOOR_NUMBER), bossFloors);
				}
				if (m_HardFloorMax != null)
				{
					m_HardFloorMax.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.CRUSADE_FLOOR_NUMBER), nmFloors);
				}
				// 大討伐セクションのゲージ（0除算を避ける）
				if (m_NormalGuage != null && bossFloors != 0)
				{
					// Gauge scales are kept between 0 and 1. With hard 11, nightmare 21 and floor
					// 15, bossFloors is 10 and nmFloors 20, so the first gauge is min(1, 1.5) = 1.
					m_NormalGuage.transform.localScale = new Vector3(Mathf.Max(0, Mathf.Min(1.0f, (float)currFloor / bossFloors)), 1, 1);
				}
				// 動的セクションのゲージ（0除算を避ける）
				if (m_HardGuage != null && nmFloors - bossFloors != 0)
				{
					// This gauge covers only the floors between the two limits: (15 - 10) / (20 -
					// 10) = 0.5, and any floor at or below bossFloors gives 0 after the clamp.
					m_HardGuage.transform.localScale = new Vector3(Mathf.Max(0, Mathf.Min(1.0f, (float)(currFloor - bossFloors) / (nmFloors - bossFloors))), 1, 1);
				}

				// The last gauge is all or nothing: full once the floor is past nmFloors (21 with
				// the numbers above) and hidden by a zero scale until then.
				if (currFloor > nmFloors)
				{
					m_NightmareGauge.transform.localScale = Vector3.one;
				}
				else
				{
					m_NightmareGauge.transform.localScale = Vector3.zero;
				}
			}
		}

		
		/// <summary>
		/// Every icon GenerateIcon makes is added here, whatever kind of icon it turns out to be.
		/// </summary>
		public List<GameObject> RewardObjs = new List<GameObject>();
		
		public List<GameObject> floorRewards = new List<GameObject>();
		public List<GameObject> pointRewards = new List<GameObject>();
		
		/// <summary>
		/// Builds one reward icon under parent, at local 0, in the WCAT_UI layer and scaled by
		/// scale.
		/// </summary>
		public void GenerateIcon(int boxRarity, Transform parent, List<GlobalDataManager.Item> rewards, float scale = 1.0f)
		{
			var rewardIcon = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
			rewardIcon.transform.parent = parent;
			rewardIcon.transform.localPosition = Vector3.zero;
			rewardIcon.transform.localScale = Vector3.one * scale;
			GameObjectHelper.SetLayerRecursively(rewardIcon.gameObject, LayerMask.NameToLayer("WCAT_UI"));

			var icon = rewardIcon.GetComponent<UI_TownMissionIcon>();

			// A non-zero boxRarity makes a box icon that carries the full reward list for its
			// dialog; with 0 the icon shows one item only when the list has exactly one entry, and
			// otherwise it is left unset.
			if (boxRarity != 0)
			{
				icon.setSumIcon(boxRarity);
				icon.setDialogInfo(String.Empty, String.Empty, rewards, null);
			}
			else
			{
				if (rewards.Count == 1)
					icon.setIcon(rewards.First(), true);
			}

			RewardObjs.Add(rewardIcon);
		}
		#region IHasLocationPrefabInfo_linking
		/// <summary>
		/// These members expose the serialized fields under the names IHasLocationPrefabObject
		/// uses.
		/// </summary>
		public UITexture TextureImage { get { return this.m_TextureImage; } }
		public RenderTexture RenderTexture { get { return this.m_RenderTexture; } }
		public Shader RenderShader { get { return this.m_RenderShader; } }

		public GameObject LocationPrefabObject
		{
			get; set;
		}
		#endregion //IHasLocationPrefabInfo_linking
	}
	#endregion //CrusadeInfo


	/// <summary>
	/// ゲーム情報
	/// </summary>
	public partial class CoopInfo
	{
		/// <summary>
		/// Sets sprites and button states from this client's role; the host and guest branches set
		/// different sets of objects.
		/// </summary>
		void UpdateUIInfo()
		{
			if( Singleton<CoopManager>.I.IsRoomOwner() )
			{
				leaveSprite.gameObject.SetActive( true );
				quitSprite.gameObject.SetActive( false );
				hostSprite.gameObject.SetActive( true );
				guestSprite.gameObject.SetActive( false );


				// Counts slots whose status is APPLIED; the host can press decide only when more
				// than one slot has applied, so two applied slots enable it and one keeps it
				// disabled.
				int readyCount = 0;
				foreach( var item in Singleton<CoopManager>.I.SlotList )
				{
					if( item.status == RoomModel.SlotInfo.Status.APPLIED )
					{
						readyCount++;
					}
				}
				if( readyCount > 1 )
				{
					// In every branch the decide button is deactivated, its enabled flag and
					// collider set, and then reactivated, and buttonSweep is shown only when
					// decide is usable.
					decideButton.gameObject.SetActive( false );
					decideButton.isEnabled = true;
					decideButton.collider.enabled = true;
					decideButton.gameObject.SetActive( true );
					buttonSweep.SetActive( true );
				}
				else
				{
					decideButton.gameObject.SetActive( false );
					decideButton.isEnabled = false;
					decideButton.collider.enabled = false;
					decideButton.gameObject.SetActive( true );
					buttonSweep.SetActive( false );
				}
			}
			else
			{
				hostSprite.gameObject.SetActive( false );
				guestSprite.gameObject.SetActive( true );

				CoopManager.ClientInfo	info = Singleton<CoopManager>.I.GetLocalClientInfo();
				// A READY guest sees the quit sprite, and both decide and change party are
				// disabled until the guest leaves READY.
				if( info.status == CoopManager.ClientStatus.READY )
				{
					leaveSprite.gameObject.SetActive( false );
					quitSprite.gameObject.SetActive( true );

					decideButton.gameObject.SetActive( false );
					decideButton.isEnabled = false;
					decideButton.collider.enabled = false;
					decideButton.gameObject.SetActive( true );
					buttonSweep.SetActive( false );
					changeButton.isEnabled = false;
					changeButton.collider.enabled = false;
				}
				else
				{
					leaveSprite.gameObject.SetActive( true );
					quitSprite.gameObject.SetActive( false );

					decideButton.gameObject.SetActive( false );
					decideButton.isEnabled = true;
					decideButton.collider.enabled = true;
					decideButton.gameObject.SetActive( true );
					buttonSweep.SetActive( true );
					changeButton.isEnabled = true;
					changeButton.collider.enabled = true;
				}
			}
		}


		/// <summary>
		/// Calls OnLeaveRoom only when a handler is set, so with none it does nothing.
		/// </summary>
		void LeaveRoomMenu()
		{
			if( OnLeaveRoom != null )
			{
				OnLeaveRoom();
			}
		}


		/// <summary>
		/// needReturn tells the caller whether to leave the room screen; it is false in one case
		/// only, a READY guest.
		/// </summary>
		public void OnCancel( out bool needReturn )
		{
			if( Singleton<CoopManager>.I.IsRoomOwner() )
			{
				needReturn = true;
			}
			else
			{
				CoopManager.ClientInfo	info = Singleton<CoopManager>.I.GetLocalClientInfo();
				if( info.status == CoopManager.ClientStatus.READY )
				{
					// A READY guest's cancel steps back to WAIT instead of leaving; the status is
					// set before the refresh and the send.
					info.status = CoopManager.ClientStatus.WAIT;
					RefreshRoomInfo();
					SendClientStatus();
					needReturn = false;
				}
				else
				{
					needReturn = true;
				}
			}
		}

		/// <summary>
		/// 始点終点をセットアップ
		/// `Start()` 等から呼び出してください
		/// </summary>
		public void SetupDefaultPos()
		{
			// The location name's resting spot is a fixed value, while the two buttons take their
			// current local positions, so this must run before they are moved.
			m_LocationNamePos = new Vector3( -10f, 545f );
			m_BtnBackPos = m_BtnBack.transform.localPosition;
			m_BtnOkPos = m_BtnOk.transform.localPosition;
		}


		/// <summary>
		/// クエストの詳細情報を表示
		/// </summary>
		public void ShowQuestDetail()
		{
			// Only the room owner swaps between the summary and detail windows; for a guest, this
			// and ShowQuestInfo do nothing.
			if( Singleton<CoopManager>.I.IsRoomOwner() )
			{
				m_QuestInfoWindow.gameObject.SetActive( false );
				m_QuestInfoDetailWindow.gameObject.SetActive( true );
			}
		}

		/// <summary>
		/// クエストの情報を表示
		/// </summary>
		public void ShowQuestInfo()
		{
			if( Singleton<CoopManager>.I.IsRoomOwner() )
			{
				m_QuestInfoWindow.gameObject.SetActive( true );
				m_QuestInfoDetailWindow.gameObject.SetActive( false );
			}
		}


		/// <summary>
		/// メンバー変更
		/// </summary>
		public void ChangeParty()
		{
			// Room refresh is stopped while the unit edit list is open and started again in its
			// close callback.
			StopRefreshRoomInfo();
			Owner.OpenUnitEditList( delegate() {
				StartRefreshRoomInfo();

				// Index i is used for both partySlotObjects and SlotList, so SlotList must have at
				// least as many entries as there are slot objects.
				for( int i = 0; i < partySlotObjects.Length; i++ )
				{//パーティスロットを更新
					var slotObj = partySlotObjects[i];
					var slotInfo = Singleton<CoopManager>.I.SlotList[i];
					var clientInfo = slotInfo.clientInfo;
					slotObj.Setup( slotObj.StyleType, clientInfo );
					if( slotInfo.lobbyPlayer != null )
					{
						slotInfo.lobbyPlayer.PlayMotionIdle();
					}
				}
			} );
		}


		public void SetQuestInfo( string questCode )
		{
			if( Singleton<CoopManager>.I.IsRoomOwner() )
			{
				// The owner reads the current quest from GlobalDataManager, while a guest reads it
				// from the room info.
				QuestModel.Param	q =  Singleton<GlobalDataManager>.I.m_CurrentQuest;
				List<QuestModel.Param.SubMission>			subs = q.SubMissions;

				m_QuestLabel.text = "Quest " + questCode;
				m_QuestTitle.text = q.name;
				m_QuestClearCondition.text = q.clearRequirement;
				// The restriction line is shown only when a restriction with non-empty text
				// exists; otherwise it is hidden.
				if( q.restrict != null && !string.IsNullOrEmpty( q.restrict.text ) )
				{
					m_QuestRestrict.gameObject.SetActive( true );
					m_QuestRestrict.text = string.Format( Singleton<MessageManager>.I.GetMessage( Common_msg.QUEST_RESTRICT_CONDITION ),
															q.restrict.text );
				}
				else
				{
					m_QuestRestrict.gameObject.SetActive( false );
				}


				// Each crown at index i shows sub-mission i as cleared or not, so subs needs at
				// least as many entries as each crown and label array.
				foreach( var item in m_Crown.Select( ( v, i ) => new { v = v, i = i } ) )
				{
					item.v.gameObject.SetActive( true );
					item.v.spriteName = ( subs[item.i].IsCleared == false ) ? "icn_bonus_s_off" : "icn_bonus_s_on";
				}
				foreach( var item in m_CrownShine.Select( ( v, i ) => new { v = v, i = i } ) )
				{
					item.v.gameObject.SetActive( subs[item.i].IsCleared == true );
				}
				foreach( var item in m_CrownDetail.Select( ( v, i ) => new { v = v, i = i } ) )
				{
					item.v.gameObject.SetActive( true );
					item.v.spriteName = ( subs[item.i].IsCleared == false ) ? "icn_bonus_s_off" : "icn_bonus_s_on";
				}
				foreach( var item in m_CrownDetailShaines.Select( ( v, i ) => new { v = v, i = i } ) )
				{
					item.v.gameObject.SetActive( subs[item.i].IsCleared == true );
				}
				foreach( var item in m_LabelSubMissions.Select( ( v, i ) => new { v = v, i = i } ) )
				{
					item.v.gameObject.SetActive( true );
					// Line breaks are removed from sub-mission names so each one fits on a single
					// line.
					item.v.text = subs[item.i].name.Replace( "\n", string.Empty );
				}
			}
			else
			{//ゲスト向け実装
				// Guests see the bare quest code with no "Quest " prefix, and no restriction line.
				QuestModel.Param		q = Singleton<CoopManager>.I.RoomInfo.questInfo;

				m_QuestLabel.text = questCode;
				m_QuestTitle.text = q.name;
				m_QuestClearCondition.text = q.clearRequirement;
				m_QuestRestrict.gameObject.SetActive( false );


				// For guests every crown, shine and sub-mission label is hidden.
				foreach( var item in m_Crown )
				{
					item.gameObject.SetActive( false );
				}
				foreach( var item in m_CrownShine )
				{
					item.gameObject.SetActive( false );
				}
				foreach( var item in m_CrownDetail )
				{
					item.gameObject.SetActive( false );
				}
				foreach( var item in m_CrownDetailShaines )
				{
					item.gameObject.SetActive( false );
				}
				//ゲスト向け、見やすさ考えて、バグ回避のためすべてのサブクエ情報はすべて非表示
				foreach( var item in m_LabelSubMissions )
				{
					item.gameObject.SetActive( false );
				}
			}
		}

		public void SetQuestRestricted(int deckNo)
		{
		}

		public void OnGlobalChatButton()
		{
			// The button is disabled before the request, and the empty response callback does not
			// enable it again here.
			globalchatButton.isEnabled = false;

			BoardCoopInviteSendParam param = new BoardCoopInviteSendParam();
			// The room type sent is the integer value of the COOP category.
			param.roomType = (int)BoardCoopInviteModel.Category.COOP;	// 1
			param.roomId = Singleton<GlobalDataManager>.I.m_BoardParameter.globalRoomId;
			param.lobbyId = Singleton<CoopManager>.I.RoomInfo.userLobby.id;
			param.questId = Singleton<CoopManager>.I.RoomInfo.userLobby.questId;
			param.hard = Singleton<CoopManager>.I.RoomInfo.userLobby.hard;
			param.gt = (int)Singleton<CoopManager>.I.gameType;
			// Sends the invite to the board's global room with the lobby, quest, difficulty and
			// game type taken from the current room.
			Singleton<NetworkManager>.I.Request<BoardCoopInviteSendParam, BoardCoopInviteModel>(BoardCoopInviteModel.URL, param, delegate( BoardCoopInviteModel ret ) { }, string.Empty );
		}

		void OnConfirm()
		{
			// Closes the unit detail first, if it is open, and then shows the wait-confirmation
			// message.
			if( Singleton<OutGameManager>.I.Menu.IsUnitDetailOpen )
			{
				Singleton<OutGameManager>.I.Menu.CloseUnitDetail();
			}
			UI_WaitStatusDialog.ShowConfirmWaitingMessage();
		}
	}
}
