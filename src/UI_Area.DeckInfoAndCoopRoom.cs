/*
 * Two inspector-configured panels of the area screen. DeckInfo fills the quest detail pane from
 * GlobalDataManager's current quest, greys out the OK button when the chosen deck breaks the
 * quest's restriction, and plays the iTween enter and exit sequences. CoopInfo runs a two-player
 * room through CoopManager: it creates or joins the room, polls room info to redraw the party
 * slots, handles the ready and match-start flow, and cancels the room on close unless a match has
 * begun. Call DeckInfo.SetupDefaultPos before its animations, and pair every CoopInfo.Open with a
 * Close, since Open subscribes to CoopManager events that only Close removes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App.Network;

/// <summary>
/// G3_0_1シーン（簡易クエストリスト）のUI
/// </summary>
public partial class UI_Area : UIController
{
	/// <summary>
	/// Serializable so Unity can set its widget references, ease types, durations and offsets in
	/// the inspector; the stored start positions below are filled by SetupDefaultPos instead.
	/// </summary>
	[System.Serializable]
	public class DeckInfo
	{
		public UIPanel m_DeckList;
		public UICenterOnChild m_UICenterOfChild;
		public int m_CurrentDeckNo;
		public UISprite m_SpriteArrowL;
		public UISprite m_SpriteArrowR;
		public List<UISprite> m_SpritePageIcons;

		// ディテール
		public UIPanel m_QuestInfo;
		public GameObject m_QuestInfoWindow;	// 左カラム
		public GameObject m_QuestInfoDetailWindow;	// 右カラム
		private UI_QuestListItem m_QuestListItem;
		public UILabel m_QuestLabel;
		public UILabel m_QuestTitle;
		public UILabel m_QuestClearCondition;
		public UILabel m_QuestClearConditionTitle;
		public UILabel m_QuestRestrict;
		public List<UISprite> m_Crown;
		public List<UISprite> m_CrownShine;
		public List<UISprite> m_CrownDetail;
		public List<UISprite> m_CrownDetailShaines;
		public List<UILabel> m_LabelSubMissions;
		public UITexture m_LocationTextureImage;
		public UILabel m_LocationNameLabel;
		public UIButton m_ButtonOK;
		public UISprite m_SpriteButtonOK;
		public UILabel m_SpriteButtonOKText;
		public UISprite m_SpriteButtonOKSweep;

		// ベース
		public GameObject CommonBG;
		public int CommonBGHeight;
		public GameObject m_LocationName;
		public GameObject m_QuestList;
		public GameObject m_DeckWindow;
		public GameObject m_DeckParts;
		public GameObject m_BtnBack;
		public GameObject m_BtnOk;
		public List<UI_DeckListItem> m_DeckListItems = new List<UI_DeckListItem>();

		// 入りランダムテキスト
		public Color m_RestrictedLabelColor;
		public Color m_DefaultLabelColor;
		// ドロップリスト
		public UI_QuestDropLIst m_QuestDropList;

		// システム初期座標
		Vector3 m_LocationNamePos;
		Vector3 m_DeckPartsPos;
		Vector3 m_BtnBackPos;
		Vector3 m_BtnOkPos;

		// システム設定
		// 出
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		// 入
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		public iTween.EaseType m_EaseTypeDeckIn;
		public iTween.EaseType m_EaseTypeDeckOut;

		// システム時間
		// 出
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		public float m_EaseTimeDeckOut;
		// 入
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		public float m_EaseTimeDeckIn;

		public float m_DelayTimeListItem;

		// システム座標移動量値
		// 平行
		public float m_EaseTitleLeft;
		public float m_EaseDeckRight;
		public float m_EaseDeckLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public float m_EaseBGDown;

		private bool m_isShorcutAnimationBackward = true;
		/// <summary>
		/// Scales every tween duration in this class, so an inspector time of 1.0 plays in 0.4
		/// seconds.
		/// </summary>
		private float timescale = 0.4f;	// 全アニメーションスピード

		#region Setup
		/// <summary>
		/// Records the resting positions that the animations slide from and back to. The
		/// location-name position is a fixed constant, not read from the transform. The button
		/// positions are read from the live transforms, so this must run while the buttons are at
		/// rest, not mid-tween.
		/// </summary>
		public void SetupDefaultPos()
		{
			// 普段イベントクエリスト座標
			m_LocationNamePos = new Vector3(-10f, 767f);
			m_BtnBackPos = m_BtnBack.transform.localPosition;
			m_BtnOkPos = m_BtnOk.transform.localPosition;
		}

		public void ShowQuestDetail()
		{
			m_QuestInfoWindow.gameObject.SetActive(false);
			m_QuestInfoDetailWindow.gameObject.SetActive(true);
		}

		public void ShowQuestInfo()
		{
			m_QuestInfoWindow.gameObject.SetActive(true);
			m_QuestInfoDetailWindow.gameObject.SetActive(false);
		}

		/// <summary>
		/// Only the "Quest" label uses questCode; every other field comes from GlobalDataManager's
		/// current quest. Each crown, shine and sub-mission label list is indexed in step with
		/// SubMissions, so the quest must have at least as many sub-missions as the longest of
		/// these lists.
		/// </summary>
		public void SetQuestInfo(string questCode)
		{
			QuestModel.Param param = Singleton<GlobalDataManager>.I.m_CurrentQuest;
			var subMissions = param.SubMissions;

			// 「QUEST」ラベル
			m_QuestLabel.text = "Quest " + questCode;
			// クエスト名
			m_QuestTitle.text = param.name;
			// 進行条件
			m_QuestClearCondition.text = param.clearRequirement;

			// 制限あり
			if (param.restrict != null && !string.IsNullOrEmpty(param.restrict.text))
			{
				m_QuestRestrict.gameObject.SetActive(true);
				m_QuestRestrict.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), param.restrict.text);
			}
			// 制限なし
			else
			{
				m_QuestRestrict.gameObject.SetActive(false);
			}

			// 王冠アイコン
			foreach (var val in m_Crown.Select((v, i) => new { v, i }))
			{
				// A cleared sub-mission gets the "on" crown sprite and the next loop turns on its
				// shine; an uncleared one gets the "off" sprite and no shine.
				val.v.spriteName = subMissions[val.i].IsCleared ? "icn_bonus_s_on" : "icn_bonus_s_off";
			}

			// 王冠シャインアニメオブジェクト
			foreach (var val in m_CrownShine.Select((v, i) => new { v, i }))
			{
				val.v.gameObject.SetActive(subMissions[val.i].IsCleared);
			}

			// ダイアログ上王冠アイコン
			foreach (var val in m_CrownDetail.Select((v, i) => new { v, i }))
			{
				val.v.spriteName = subMissions[val.i].IsCleared ? "icn_bonus_s_on" : "icn_bonus_s_off";
			}

			// ダイアログ上王冠シャインアニメオブジェクト
			foreach (var val in m_CrownDetailShaines.Select((v, i) => new { v, i }))
			{
				val.v.gameObject.SetActive(subMissions[val.i].IsCleared);
			}

			// サブミッションタイトル表記
			foreach (var val in m_LabelSubMissions.Select((v, i) => new { v, i }))
			{
				// Line breaks are removed so each sub-mission name fits its single-line label.
				val.v.text = subMissions[val.i].name.Replace("\n", string.Empty);
			}

			// Reopens the drop list with false on every quest change; clearQuestDrops empties it
			// separately.
			m_QuestDropList.Open(false);
		}

		/// <summary>
		/// プレイヤーの指定したデッキが出発条件に適しているか確認し、制限メッセージとOKボタンの表示を切り替えます
		/// </summary>
		public void SetQuestRestricted(int deckNo)
		{
			// Starts as unrestricted, so a deckNo outside the player's deck list leaves OK
			// enabled. With 3 decks, deckNo 3 skips the check and the deck counts as allowed.
			bool isRestricted = false;
			if (deckNo < Singleton<GlobalDataManager>.I.m_Player.decks.Count)
			{
				DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.decks[deckNo];
				QuestModel.Param param = Singleton<GlobalDataManager>.I.m_CurrentQuest;
				// A quest with no restrict object never blocks a deck.
				if (param.restrict != null && param.restrict.IsDeckRestricted(deck))
				{
					isRestricted = true;	// 出発できない条件のデッキ
				}
			}
			// The two branches set the same five widgets to opposite states: a restricted deck
			// gets the warning colour, a blinking TweenAlpha, a disabled grey OK button and no
			// sweep effect; an allowed deck restores all of them.
			if (isRestricted)
			{
				m_QuestRestrict.color = m_RestrictedLabelColor;
				m_QuestRestrict.GetComponent<TweenAlpha>().enabled = true;
				m_ButtonOK.isEnabled = false;
				m_SpriteButtonOK.color = Color.gray;
				m_SpriteButtonOKText.color = Color.gray;
				m_SpriteButtonOKSweep.gameObject.SetActive(false);
			}
			else
			{
				m_QuestRestrict.color = m_DefaultLabelColor;
				m_QuestRestrict.GetComponent<TweenAlpha>().enabled = false;
				m_ButtonOK.isEnabled = true;
				m_SpriteButtonOK.color = Color.white;
				m_SpriteButtonOKText.color = Color.white;
				m_SpriteButtonOKSweep.gameObject.SetActive(true);
			}
		}
		public void clearQuestDrops()
		{
			m_QuestDropList.clearObjects();
		}

		#endregion
		#region Animation
		/// <summary>
		/// 逆アサインアニメーション
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			// ボタン
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			// Both buttons start below their resting spots by m_EaseButtonDown so the final step
			// can slide them up into place.
			m_BtnOk.transform.localPosition = m_BtnOkPos + Vector3.down * m_EaseButtonDown;

			// Last step of the chain: both buttons slide back up together, and only the OK
			// button's tween carries onComplete, so the caller is notified once.
			System.Action onCompleteDeck = delegate
			{
				iTween.MoveTo(m_BtnBack.gameObject,
					iTween.Hash(
						"position", m_BtnBackPos, "islocal", true,
						"time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn));
				iTween.MoveTo(m_BtnOk.gameObject,
					iTween.Hash(
						"position", m_BtnOkPos, "islocal", true,
						"time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn, "oncomplete", onComplete));
			};

			// デッキウィンドウ
			m_DeckWindow.SetActive(false);
			// Middle step: the deck window is shown squashed to a 0.001 vertical scale and grows
			// back to full height, then the buttons start.
			System.Action action = delegate
			{
				m_DeckWindow.SetActive(true);
				m_DeckWindow.transform.localScale = new Vector3(1, 0.001f, 1);
				iTween.ScaleTo(m_DeckWindow.gameObject,
					iTween.Hash(
						"y", 1, "islocal", true,
						"time", m_EaseTimeDeckIn * timescale, "easetype", m_EaseTypeDeckIn, "oncomplete", onCompleteDeck));
			};
			// テキスト
			m_LocationName.transform.localPosition = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
			// First step: the title slides in from m_EaseTitleLeft to the left. The order is
			// title, then deck window, then buttons, each started from the previous tween's
			// oncomplete.
			iTween.MoveTo(m_LocationName.gameObject,
				iTween.Hash(
					"position", m_LocationNamePos, "islocal", true,
					"time", m_EaseTimeTitleIn * timescale, "easetype", m_EaseTypeTitleIn, "oncomplete", action));
		}

		/// <summary>
		/// 逆戻しアニメーション
		/// </summary>
		public void AnimateToBackward(System.Action onComplete)
		{
			// ショートカット時スキップ
			if (m_isShorcutAnimationBackward)
			{
				// While this flag is true, as it is initialized, the caller continues at once and
				// no exit tween is started.
				onComplete();
				return;
			}

			// テキスト
			Vector3 to = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
			// ボタン
			Vector3 toBack = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			Vector3 toOK = m_BtnOkPos + Vector3.down * m_EaseButtonDown;
			// The title leaves after a delay of twice m_DelayTimeListItem and carries onComplete.
			// The buttons and deck window tweens run without being awaited, so onComplete can fire
			// while they are still moving.
			iTween.MoveTo(m_LocationName.gameObject,
				iTween.Hash(
					"delay", m_DelayTimeListItem * 2f,
					"position", to, "islocal", true,
					"time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut, "oncomplete", onComplete));
			iTween.MoveTo(m_BtnBack.gameObject,
				iTween.Hash(
					"position", toBack, "islocal", true,
					"time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
			iTween.MoveTo(m_BtnOk.gameObject,
				iTween.Hash(
					"position", toOK, "islocal", true,
					"time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
			// 非表示
			System.Action deckCloseComplete = delegate
			{
				// Deactivated only after the shrink ends, so the collapse stays visible.
				m_DeckWindow.SetActive(false);
			};
			iTween.ScaleTo(m_DeckWindow.gameObject,
				iTween.Hash(
					"y", 0.001f, "islocal", true,
					"time", m_EaseTimeDeckOut * timescale, "easetype", m_EaseTypeDeckOut, "oncomplete", deckCloseComplete));
		}
		#endregion
	}

	[System.Serializable]
	public partial class CoopInfo
	{
		// ディテール
		public UIPanel m_QuestInfo;
		/// <summary>
		/// The same detail-pane and animation fields as DeckInfo, used by the room screen, which
		/// has no deck window.
		/// </summary>
		public GameObject m_QuestInfoWindow;    // 左カラム
		public GameObject m_QuestInfoDetailWindow;  // 右カラム
		private UI_QuestListItem m_QuestListItem;
		public UILabel m_QuestLabel;
		public UILabel m_QuestTitle;
		public UILabel m_QuestClearCondition;
		public UILabel m_QuestClearConditionTitle;
		public UILabel m_QuestRestrict;
		public List<UISprite> m_Crown;
		public List<UISprite> m_CrownShine;
		public List<UISprite> m_CrownDetail;
		public List<UISprite> m_CrownDetailShaines;
		public List<UILabel> m_LabelSubMissions;

		// ベース
		public GameObject m_LocationName;
		public GameObject m_BtnBack;
		public GameObject m_BtnOk;

		// 入りランダムテキスト
		public Color m_RestrictedLabelColor;
		public Color m_DefaultLabelColor;

		// システム初期座標
		Vector3 m_LocationNamePos;
		Vector3 m_DeckPartsPos;
		Vector3 m_BtnBackPos;
		Vector3 m_BtnOkPos;

		// システム設定
		// 出
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		// 入
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		public iTween.EaseType m_EaseTypeDeckIn;
		public iTween.EaseType m_EaseTypeDeckOut;

		// システム時間
		// 出
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		public float m_EaseTimeDeckOut;
		// 入
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		public float m_EaseTimeDeckIn;

		public float m_DelayTimeListItem;

		// システム座標移動量値
		// 平行
		public float m_EaseTitleLeft;
		public float m_EaseDeckRight;
		public float m_EaseDeckLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public float m_EaseBGDown;

		// パーティ情報
		public UI_PortalPlayer[] partySlotObjects;
		public UILabel partyNumberLabel;
		public UISprite buttonYesSprite;
		public UISprite buttonNoSprite;

		public UILabel leaveSprite;
		public UILabel quitSprite;
		public UILabel hostSprite;
		public UILabel guestSprite;

		public GameObject buttonSweep;	// ボタンキラキラ

		public UIButton decideButton;	// 決定ボタン
		public UIButton changeButton;

		public UIButton globalchatButton;

		/// <summary>
		/// Set while a refresh-error dialog is open, so repeated failing refreshes open only one
		/// dialog until it is dismissed.
		/// </summary>
		private bool bShowRefreshRoomCallbackDialog = false;

		// if click ok button of the invitation which is match has been started.
		private bool isMatchStart = false;
		public UI_Area Owner;

		[HideInInspector]
		public bool isHardMode;

		[HideInInspector]
		public bool isEventQuests;

		private bool m_isShorcutAnimationBackward = true;
		private float timescale = 0.4f;	// 全アニメーションスピード
		public UI_EmotionMenu emotionMenu;

		public System.Action OnLeaveRoom;

		#region Setup
		/// <summary>
		/// Resets the pane to the summary column and clears every party slot to an empty public
		/// slot before the entrance plays. Without a deck window, the title tween leads straight to
		/// the buttons, and onComplete fires when the OK button lands.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			// quest info
			m_QuestInfoWindow.gameObject.SetActive(true);
			m_QuestInfoDetailWindow.gameObject.SetActive(false);

			for (int i = 0; i < this.partySlotObjects.Length; i++)
			{
				this.partySlotObjects[i].Open();
				this.partySlotObjects[i].Setup(UI_PortalPlayer.Style.PublicSlot, null);
			}


			// ボタン
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			m_BtnOk.transform.localPosition = m_BtnOkPos + Vector3.down * m_EaseButtonDown;

			// Runs when the title slide ends; both buttons rise together and only the OK tween
			// reports completion.
			System.Action onCompleteDeck = delegate
			{
				iTween.MoveTo(m_BtnBack.gameObject,
					iTween.Hash(
						"position", m_BtnBackPos, "islocal", true,
						"time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn));
				iTween.MoveTo(m_BtnOk.gameObject,
					iTween.Hash(
						"position", m_BtnOkPos, "islocal", true,
						"time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn, "oncomplete", onComplete));
			};

			// テキスト
			m_LocationName.transform.localPosition = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
			iTween.MoveTo(m_LocationName.gameObject,
				iTween.Hash(
					"position", m_LocationNamePos, "islocal", true,
					"time", m_EaseTimeTitleIn * timescale, "easetype", m_EaseTypeTitleIn, "oncomplete", onCompleteDeck));
		}

		/// <summary>
		/// 逆戻しアニメーション
		/// </summary>
		public void AnimateToBackward(System.Action onComplete)
		{
			// ショートカット時スキップ
			if (m_isShorcutAnimationBackward)
			{
				// While this flag is true, as it is initialized, the exit is skipped and the
				// caller continues at once.
				onComplete();
				return;
			}

			// テキスト
			Vector3 to = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
			// ボタン
			Vector3 toBack = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			Vector3 toOK = m_BtnOkPos + Vector3.down * m_EaseButtonDown;
			// As in DeckInfo, onComplete follows only the delayed title tween; the button slides
			// are not awaited.
			iTween.MoveTo(m_LocationName.gameObject,
				iTween.Hash(
					"delay", m_DelayTimeListItem * 2f,
					"position", to, "islocal", true,
					"time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut, "oncomplete", onComplete));
			iTween.MoveTo(m_BtnBack.gameObject,
				iTween.Hash(
					"position", toBack, "islocal", true,
					"time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
			iTween.MoveTo(m_BtnOk.gameObject,
				iTween.Hash(
					"position", toOK, "islocal", true,
					"time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
		}
		#endregion


		/// <summary>
		/// Subscribed in Open. When the match starts, room polling stops and the flag keeps Close
		/// from cancelling the room.
		/// </summary>
		private void OnInvokeMatch()
		{
			Singleton<CoopManager>.I.StopRefreshRoomInfo();
			this.isMatchStart = true;
		}


		/// <summary>
		/// Marks the session as co-op, draws the slots at once from current room info, then starts
		/// the periodic refresh so the screen is correct before the first poll returns.
		/// </summary>
		public void Open()
		{
			Singleton<CoopManager>.I.IsCoop = true;

			this.RefreshRoomInfo();
			this.StartRefreshRoomInfo();

			// show party number
			this.partyNumberLabel.text = Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber;

			// Add events
			Singleton<CoopManager>.I.OnInvokeMatch += this.OnInvokeMatch;

			// Each emote picked in the menu is broadcast to the room as a client action whose id
			// is the emotion's enum value.
			this.emotionMenu.EmotionCallBack = delegate (Refer.EmotionType emotionType)
			{
				Coop_Model_ClientAction param = new Coop_Model_ClientAction();
				param.actionId = (int)emotionType;
				Singleton<CoopManager>.I.SendRoomPacketBroadcast(param, true, true);
			};

			// Broadcasts the local client's current status so the others see this player as soon
			// as the screen opens.
			this.SendClientStatus();

			Singleton<CoopManager>.I.OnConfirm += this.OnConfirm;

			// Only the room owner gets the global chat button; it is deactivated, enabled and
			// reactivated in that order, while guests have it hidden.
			if (Singleton<CoopManager>.I.IsRoomOwner())
			{
				this.globalchatButton.gameObject.SetActive(false);
				this.globalchatButton.isEnabled = true;
				this.globalchatButton.gameObject.SetActive(true);
			}
			else
			{
				this.globalchatButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Undoes Open: closes the slot views, stops polling and removes both event handlers.
		/// IsValid guards the case where CoopManager no longer exists.
		/// </summary>
		public void Close()
		{
			for (int i = 0; i < this.partySlotObjects.Length; i++)
			{
				this.partySlotObjects[i].Close();
			}

			if (Singleton<CoopManager>.IsValid())
			{
				this.StopRefreshRoomInfo();

				Singleton<CoopManager>.I.OnInvokeMatch -= this.OnInvokeMatch;

				Singleton<CoopManager>.I.OnConfirm -= this.OnConfirm;

				// If no match was started, leaving this screen ends the co-op session and cancels
				// the room; a failed cancel sends the game to the fatal scene.
				if (!this.isMatchStart)
				{
					Singleton<CoopManager>.I.IsCoop = false;

					Singleton<CoopManager>.I.CancelRoom(delegate (bool ret)
					{
						if (!ret)
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
			}

			// Hidden on every close, whether or not the manager was still valid.
			this.globalchatButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Send request create room.
		/// </summary>
		public void CreateRoom(System.Action<Error> onComplete)
		{
			// Clears earlier room state and sets the Single2p game type before any request is
			// made.
			Singleton<CoopManager>.I.Clear();

			Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;
			int questId = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
			// Blocks input and shows the create-party wait dialog until the request's callback
			// undoes both.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			UI_WaitStatusDialog.OpenWaitStatusDialog(UI_WaitStatusDialog.WaitStatus.CREATE_PARTY);

			int lobbyId = 0;

			// A nonzero Single2PLobbyId in the environment overrides the lobby and quest for this
			// one request, then is reset to 0 so the next call uses lobby 0 and the current quest
			// again.
			if (Singleton<GlobalDataManager>.I.m_Environment.Single2PLobbyId != 0)
			{
				lobbyId = Singleton<GlobalDataManager>.I.m_Environment.Single2PLobbyId;
				questId = Singleton<GlobalDataManager>.I.m_Environment.Single2PQuestId;
                Singleton<GlobalDataManager>.I.m_Environment.Single2PLobbyId = 0;
			}

			// Passes the saved event-mode flag along with the quest and lobby. The callback always
			// closes the dialog and frees input before forwarding the error, success included.
			Singleton<CoopManager>.I.CreateRoom(questId, string.Empty, 0, Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode, false, lobbyId, delegate(Error ret)
			{
				UI_WaitStatusDialog.CloseWaitStatusDialog();
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				onComplete(ret);
			});
		}

		/// <summary>
		/// Invoke match start.
		/// </summary>
		public void OnButton()
		{
			// The owner starts the match; a guest instead marks itself ready.
			if (Singleton<CoopManager>.I.IsRoomOwner())
			{
				// Rooms with createPartyVersion 1 or higher go through the ready check and
				// PrepareInvokeMatch, then show the waiting message; older rooms start the match
				// at once.
				if (Singleton<CoopManager>.I.RoomInfo.userLobby.createPartyVersion >= 1)
				{
					this.CheckUsersReady(delegate
					{
						Singleton<CoopManager>.I.PrepareInvokeMatch();
						UI_WaitStatusDialog.ShowConfirmWaitingMessage();
					});
				}
				else
				{
					Singleton<CoopManager>.I.InvokeMatchStart();
				}
			}
			else
			{
				// A guest flags the local client READY, redraws its own slot, and broadcasts the
				// new status so the owner's ready count can include it.
				var clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
				clientInfo.status = CoopManager.ClientStatus.READY;

				this.RefreshRoomInfo();
				this.SendClientStatus();
			}
		}

		/// <summary>
		/// Same input blocking and wait dialog as CreateRoom, but joins by the current area's id
		/// and has no lobby override.
		/// </summary>
		public void JoinNormalRoom(System.Action<Error> onComplete)
		{
			Singleton<CoopManager>.I.Clear();

			Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;
			int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			UI_WaitStatusDialog.OpenWaitStatusDialog(UI_WaitStatusDialog.WaitStatus.CREATE_PARTY);
			Singleton<CoopManager>.I.JoinNormalRoom(areaId,delegate (Error ret)
			{
				UI_WaitStatusDialog.CloseWaitStatusDialog();
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				onComplete(ret);
			});
		}

		private void SendClientStatus()
		{
			// The enum status is sent as an int, broadcast through the same call the emote sender
			// uses.
			Coop_Model_ClientStatus param = new Coop_Model_ClientStatus();
			param.status = (int)Singleton<CoopManager>.I.GetLocalClientInfo().status;
			Singleton<CoopManager>.I.SendRoomPacketBroadcast(param, true, false);
		}

		private void CheckUsersReady(System.Action onComplete)
		{
			// Only APPLIED slots count. With 2 applied and 1 ready, 1 < 2 opens a Yes/No dialog,
			// and only Yes continues. With no applied slots, 0 < 0 is false and the callback runs
			// directly.
			int slotCount = Singleton<CoopManager>.I.SlotList.Where(slot => slot.status == RoomModel.SlotInfo.Status.APPLIED).Count();
			int readyCount = Singleton<CoopManager>.I.SlotList.Where(slot => slot.status == RoomModel.SlotInfo.Status.APPLIED && slot.clientInfo.status == CoopManager.ClientStatus.READY).Count();

			if (readyCount < slotCount)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_CONFIRM_READY_START), delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						onComplete();
					}
				}, false);
			}
			else
			{
				onComplete();
			}
		}

		private void StartRefreshRoomInfo()
		{
			// Called for each room-info refresh. Success redraws the slots; the three listed
			// errors each show one OK dialog and end in LeaveRoomMenu; any other error is ignored.
			Singleton<CoopManager>.I.StartRefreshRoomInfo(delegate(Error error)
			{
				var condi = error;
				if (condi == Error.None)
				{
					this.RefreshRoomInfo();
				}
				else if (condi == Error.ERR_COOP_CANCEL_ALREADY)
				{
					if (!this.bShowRefreshRoomCallbackDialog)
					{
						this.bShowRefreshRoomCallbackDialog = true;
						// For an already-cancelled room, the dissolution notice first leaves the
						// room and only then clears the guard flag and returns to the menu, so no
						// second dialog can open in between.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISSOLUTION), delegate(Dialog.Result ret)
						{
							Singleton<CoopManager>.I.LeaveRoom(delegate()
							{
								this.bShowRefreshRoomCallbackDialog = false;
								this.LeaveRoomMenu();
							});
						}, false);
					}
				}
				else if(condi == Error.ERR_COOP_CHECK_NOT_APPLIED)
				{
					if (!this.bShowRefreshRoomCallbackDialog)
					{
						this.bShowRefreshRoomCallbackDialog = true;
						// The not-applied and lobby-not-found cases show the same disconnect
						// message and return to the menu without calling LeaveRoom.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISCONNECT), delegate (Dialog.Result ret)
						{
							this.bShowRefreshRoomCallbackDialog = false;
							this.LeaveRoomMenu();
						}, false);
					}
				}
				else if (condi == Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY)
				{
					if (!this.bShowRefreshRoomCallbackDialog)
					{
						this.bShowRefreshRoomCallbackDialog = true;
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISCONNECT), delegate (Dialog.Result ret)
						{
							this.bShowRefreshRoomCallbackDialog = false;
							this.LeaveRoomMenu();
						}, false);
					}
				}
			}, 0f);
		}

		private void StopRefreshRoomInfo()
		{
			// Safe to call from Close after a match start has already stopped the refresh.
			if (Singleton<CoopManager>.I != null)
			{
				Singleton<CoopManager>.I.StopRefreshRoomInfo();
			}
		}

		private void RefreshRoomInfo()
		{
			// SlotList is indexed by party-slot position, so it must hold at least as many entries
			// as partySlotObjects.
			for (int i = 0; i < this.partySlotObjects.Length; i++)
			{
				var status = Singleton<CoopManager>.I.SlotList[i].status;

				switch (status)
				{
					// A waiting slot shows as an empty public slot; an applied slot shows the
					// joined client's info. Other statuses leave that slot's view as it was.
					case RoomModel.SlotInfo.Status.WAITING:
						this.partySlotObjects[i].Setup(UI_PortalPlayer.Style.PublicSlot, null);
						break;

					case RoomModel.SlotInfo.Status.APPLIED:
						var clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
						this.partySlotObjects[i].Setup(UI_PortalPlayer.Style.Join, clientInfo);
						break;
				}
			}

			// Refreshes the rest of the screen after every slot redraw, both from Open or the
			// ready button and from each successful poll.
			this.UpdateUIInfo();
		}
	}
}
