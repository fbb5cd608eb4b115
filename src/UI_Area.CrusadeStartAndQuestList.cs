/*
 * Drives the crusade start flow and the quest list of the area screen. A crusade party editor
 * opens over the system GUI camera with the deck's crusade units. Its weapon hook opens a shared
 * equipment panel that moves weapons between deck units, and its confirm path sends the crusade
 * generate request, whose error code picks a dialog and a scene change. The quest list is rebuilt
 * from scratch each time; its talk rows report reads to the server and then rebuild the list
 * again. The rest unloads the location prefab, shows the skip-quest result screen and sets news
 * links on background colliders.
 */
using App;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XUI;

/// <summary>
/// 地域選択画面クラス
/// </summary>
public partial class UI_Area : UIController
{
	#region CrusadeStart
	/// <summary>
	/// Builds the crusade party editor, hides the top and bottom menus and the environment effect,
	/// and hands the editor two callbacks. Both callbacks undo that hiding and destroy the editor,
	/// but only confirm sends the start request.
	/// </summary>
	void EditCrusadeParty()
	{
		var currentDeck = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck;
		var currentUnits = new List<UnitModel.Param>();
		// The fresh list is discarded here, so currentUnits is the deck's own crusadeUnits list,
		// not a copy.
		currentUnits = currentDeck.crusadeUnits;

		var editCrusadeUnitPrefab = Resources.Load("UI/Prefabs/UI_UnitCrusadeList");
		var editCrusadeUnitObject = Instantiate(editCrusadeUnitPrefab) as GameObject;
		editCrusadeUnitObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		editCrusadeUnitObject.transform.localScale = Vector3.one;
		editCrusadeUnitObject.transform.localPosition = Vector3.zero;
		GameObjectHelper.SetLayerRecursively (editCrusadeUnitObject, LayerMask.NameToLayer ("SystemGUI"));
		m_EditCrusadeUnit = editCrusadeUnitObject.GetComponent<UI_UnitCrusadeList> ();
		m_EditCrusadeUnit.m_OpenWeaponEdit =  OnButtonCrusadeEquip;
		// Bitwise AND of the camera's culling mask and its event receiver mask, so the editor only
		// reacts on layers that are both drawn and able to receive events.
		m_EditCrusadeUnit.m_TouchEventMask = Singleton<UIManager>.I.SystemGUICamera.camera.cullingMask & ( int)Singleton<UIManager>.I.SystemGUICamera.eventReceiverMask;
		m_CrusadeInfo.m_ColliderBG.gameObject.SetActive (true);
		// Turns on the background collider behind the editor; both close paths turn it off again.
		m_EditCrusadeUnit.SetCameraDepth (6);

        Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu();
        Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu();
		Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive(false);

		m_EditCrusadeUnit.gameObject.SetActive (true);
		m_EditCrusadeUnit.Open (currentUnits,
			//決定
			(cardIds, weaponIds) => {
				isOpenCrusadeParty = false;
				Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive(true);
				Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
				Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu();
				// The start request is sent before the editor is destroyed. Unity defers Destroy
				// to the end of the frame, so destroying the editor from inside its own callback
				// is allowed.
				RequestCrusadeStart(cardIds, weaponIds);
				m_CrusadeInfo.m_ColliderBG.gameObject.SetActive(false);
				Destroy(m_EditCrusadeUnit.gameObject);
			},
			//戻る.
			(based, units) => {
				isOpenCrusadeParty = false;
				Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive(true);
				Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
				Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu();
				m_CrusadeInfo.m_ColliderBG.gameObject.SetActive(false);
				Destroy(m_EditCrusadeUnit.gameObject);
			});
	}

	/// <summary>
	/// Opens the crusade weapon panel for one unit. On close it moves the chosen weapon to that
	/// unit and takes it off any other deck unit. Example: unit A holds W and unit B picks W, so A
	/// gets UwId "0" and a default weapon, and B gets W.
	/// </summary>
	void OnButtonCrusadeEquip(UnitModel.Param unit, System.Action onClose)
	{
		// The panel is created once, kept in m_CrusadeWeaponEditList and reused. It stays hidden
		// until the activation below.
		if(m_CrusadeWeaponEditList == null)
		{ //●武器編集画面(クルセイド用)
			var weaponEditListEQObject = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditListEq_v2")) as GameObject;
			weaponEditListEQObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
			weaponEditListEQObject.transform.localScale = Vector3.one;
			weaponEditListEQObject.transform.localPosition = Vector3.zero;

			m_CrusadeWeaponEditList = weaponEditListEQObject.GetComponent<UI_WeaponEditList>();
			m_CrusadeWeaponEditList.mMode = UI_WeaponEditList.MODE.EQUIPMENT;
			m_CrusadeWeaponEditList.isCrusade = true;

			m_CrusadeWeaponEditList.gameObject.SetActive(false);
			GameObjectHelper.SetLayerRecursively(m_CrusadeWeaponEditList.gameObject, LayerMask.NameToLayer("SystemGUI"));
			m_CrusadeWeaponEditList.cameraPlayer = m_CrusadeInfo.CameraCrusadeEquipPlayer;
		}

		var editUnit = unit;
		var panel = m_CrusadeWeaponEditList;
		panel.gameObject.SetActive(true);
		// Candidates are stock weapons of the unit card's weapon type. The first default weapon of
		// that type, if there is one, is put at index 0.
		IEnumerable<WeaponModel.Param> weapons = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w => w.WeaponType == editUnit.Card.WeaponType);
		List<WeaponModel.Param> tmpWeapons = weapons.ToList();
		IEnumerable<WeaponModel.Param> defaultWeapons = Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons.Where(w => w.WeaponType == editUnit.Card.WeaponType);
		WeaponModel.Param defaultWeapon = defaultWeapons.FirstOrDefault();
		if (defaultWeapon != null)
		{
			tmpWeapons.Insert(0, defaultWeapon);
		}

		List<UnitModel.Param> equipments =new List<UnitModel.Param>();
		Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.crusadeUnits.ForEach(
			cunit => 
				{
					// "0" marks a unit with no owned weapon; the close handler writes the same
					// value when it strips a weapon. Only units holding a real weapon are passed
					// as the current equipment.
					if (cunit.UwId != "0") 
					{
						equipments.Add (cunit);
					}
				});

		m_CrusadeInfo.CameraCrusadeEquipPlayer.gameObject.SetActive (true);
		panel.Open(tmpWeapons, Vector3.zero, equipments, editUnit);
		// Set after Open and replaced on every call, so only the latest unit's handler runs. A
		// null weapon, or the unit's current one, changes nothing but still calls onClose.
		panel.m_OnClose = weapon =>
		{
			m_CrusadeInfo.CameraCrusadeEquipPlayer.gameObject.SetActive(false);
			bool isChangeWeapon = weapon != null && weapon.uwId != editUnit.Weapon.uwId;
			if (isChangeWeapon)
			{
				//現在装備してるデッキを剥がす
				var nowEquipUnit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.crusadeUnits.Find(cu => cu.UwId == weapon.uwId);
				if (nowEquipUnit != null)
				{
					nowEquipUnit.UwId = "0";
					nowEquipUnit.Weapon = WeaponModel.GetDefaultWeapon(unit.Card.WeaponType);
				}

				//デッキに武器をセットする
				editUnit.Weapon = weapon;
				// The deck entry is matched by ucId, and its UwId is what marks the weapon as held
				// by this unit.
				var unitEquipTag = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.crusadeUnits.Find(cu => cu.ucId == editUnit.ucId);
				unitEquipTag.UwId = weapon.uwId;

				if (onClose != null) onClose();
				return;
			}
			if (onClose != null) onClose();
		};
	}

	/// <summary>
	/// ●クエスト生成：クルセイド
	/// </summary>
	void RequestCrusadeStart(List<string> cardIds, List<string> weaponIds)
	{
		// Each call makes a new quest token, so a retry from the error dialog sends a fresh token
		// with the same card and weapon ids.
		var sendParam = new CrusadeGenerateModelSendParam();
		//クエストトークン生成
		sendParam.questToken = QuestGenerateModel.CreateQuestToken();
		sendParam.userCardIds = cardIds;
		sendParam.userWeaponIds = weaponIds;

		sendParam.eventId = Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventId;
		sendParam.floor = Singleton<GlobalDataManager>.I.m_CrusadeStatus.userStatus.floor;
		
		// The generate request is only sent after the startup data check passes.
		RequestCheckStartupData(isValid =>
			{
				// ボタン押下直後の操作抑止
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

				if (!isValid)
				{
					return;
				}

				// Shared by the error cases below, which each fill it from the message table
				// before opening their dialog.
				var msg = string.Empty;
				Singleton<NetworkManager>.I.Request<CrusadeGenerateModelSendParam, QuestGenerateModel>(CrusadeGenerateModel.URL, sendParam,
				(ret) =>
				{
					switch (ret.Error)
					{
						//失敗
					case App.Network.Error.ERR_QUEST_NOT_OPEN:
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) =>
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
							});
						break;
					}
					case App.Network.Error.ERR_QUEST_COST_OVER :
					{
						msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) =>
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
							}, false);
						break;
					}
					
					case App.Network.Error.ERR_QUEST_WEAPON_OVER :
					{
						msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_WEAPON_OVER);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) =>
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
							}, false);
						break;
					}

					// Yes leaves for the Inn. No lowers the front collider so the player can
					// change the party on this screen.
					case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
					{
						msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (sel) =>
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
						break;
					}

					// Clears the saved world, area and location to -1 and sets the crusade flag in
					// the save data. It then stores the generated quest, stops the BGM, clears
					// co-op state and moves to the in-game scene.
					case App.Network.Error.Success:
					{
						Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId = -1;
						Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = -1;
						Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = -1;
						Singleton<GlobalDataManager>.I.m_CommonSaveData.isCrusadeMode = true;
						Singleton<GlobalDataManager>.I.m_HelperInfo = null;
						Singleton<GlobalDataManager>.I.isCrusade = false;

						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

						SetOverAll(true);
						Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
						Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionstart, false);
						Singleton<SoundManager>.I.StopBGM(0.0f);
						Singleton<CoopManager>.I.Clear();
						Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
						break;
					}
					// Any other error asks to retry, which reruns the whole method including the
					// startup check. Declining lowers the collider and goes to the Fatal scene.
					default:
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
							{
								if (sel == Dialog.Result.Yes)
								{
									RequestCrusadeStart(cardIds, weaponIds);
								}
								else
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});
						break;
					}
				}
				});
		});
	}
	#endregion

	#region Location prefab instance
	/// <summary>
	/// Destroys the location prefab instance and unloads its resource path with this screen as
	/// owner. Each part is guarded and reset, so a second call does nothing.
	/// </summary>
	void CleanUpLocationPrefab ()
	{
		if (null != m_LocationInfo.LocationPrefabObject)
		{
			Destroy (m_LocationInfo.LocationPrefabObject);
			m_LocationInfo.LocationPrefabObject = null;
		}

		if (!string.IsNullOrEmpty (m_LocationPrefabPath))
		{
			Singleton<ResourceManager>.I.Unload (m_LocationPrefabPath, this as Object);
			m_LocationPrefabPath = string.Empty;
		}
	}
	#endregion

	/// <summary>
	/// Rebuilds the quest list of the current location from m_LocationInfo.m_Quests: a row for each
	/// shown quest, 160 apart from y = 255 as the helper list, and under a cleared quest whose
	/// after-talk is unread a talk row (a child of the quest row, so it goes with it). A quest row
	/// makes its quest current and goes to the helper list; a talk row plays the talk, reports it
	/// read and rebuilds the list. The warning shows when the location has no quest.
	/// </summary>
	void UpdateQuestList()
	{
		// Talk rows are children of quest rows, so destroying the quest rows removes them too
		// before the list is cleared.
		foreach (UI_QuestListItem questListItem in m_LocationInfo.m_QuestListItems)
		{
			Destroy(questListItem.gameObject);
		}
		m_LocationInfo.m_QuestListItems.Clear();
		Util.ClearPanelScroll(m_LocationInfo.m_QuestList, Vector3.zero);

		int locationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
		List<QuestModel.Param> quests = m_LocationInfo.m_Quests.FindAll(q => q.locationId == locationId && q.QuestStatus != QuestModel.Param.Status.Undisplayed);
		// row counts placed rows, including talk rows, while i counts quests. Example: if the
		// first quest has a talk row, its talk sits at y 95 and the second quest moves to row 2, y
		// -65.
		int row = 0;
		for (int i = 0; i < quests.Count; i++)
		{
			QuestModel.Param quest = quests[i];
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_QuestListItem")) as GameObject;
			obj.transform.parent = m_LocationInfo.m_QuestList.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.up * 255f + Vector3.down * 160f * row++;
			// "Quest 3-2": the area and the quest's place in the location's list.
			string questCode = string.Format("{0}-{1}", Singleton<GlobalDataManager>.I.m_CurrentArea.areaId, i + 1);
			UI_QuestListItem item = obj.GetComponent<UI_QuestListItem>();
			item.Open(quest, (item_) =>
			{
				Singleton<GlobalDataManager>.I.m_CurrentQuest = item_.m_Quest;
				m_CurrentQuestCode = questCode;
				ChangePlace(Place.Friend);
			});
			m_LocationInfo.m_QuestListItems.Add(item);

			// A talk row is added for a quest that is cleared but not complete. Its row++ pushes
			// the following quest one slot down.
			if (quest.IsCleared && !quest.IsComplete)
			{
				GameObject talkObj = Instantiate(Resources.Load("UI/Prefabs/UI_QuestListTalkItem")) as GameObject;
				talkObj.transform.parent = obj.transform;
				talkObj.transform.localScale = Vector3.one;
				talkObj.transform.localPosition = Vector3.down * 160f;
				row++;
				talkObj.GetComponent<UI_QuestListTalkItem>().Open(quest, (talkItem) =>
				{
					string talkName = talkItem.m_Quest.afterTalkEventName;
					Singleton<UIManager>.I.CommonUI.OpenTalk(talkName, gameObject, () =>
					{
						SendTalkReadModel(talkItem, talkName, () =>
						{
							// afterRead is set locally before the rebuild so the list reflects the
							// read. ChangeQuestViewMode is then given the current index, so the
							// view mode is applied to the new rows.
							talkItem.m_Quest.afterRead = 1;
							UpdateQuestList();
							m_LocationInfo.m_ShowParamIndex = ChangeQuestViewMode(m_LocationInfo.m_ShowParamIndex);
						});
					});
				});
			}
		}
		m_LocationInfo.m_ObjWarnNoQuest.SetActive(quests.Count <= 0);
	}

	/// <summary>
	/// Reports a talk as read. The server answers with new player status and maybe a reward, and
	/// onComplete runs only after any reward screen closes.
	/// </summary>
	void SendTalkReadModel(UI_QuestListTalkItem item, string talkName, System.Action onComplete)
	{
		var form = new TalkReadModel.RequestSendForm();
		form.qid = item.m_Quest.questId;
		// From the quest list the name passed is always the quest's afterTalkEventName, so this
		// sends AFTER_TALK there.
		form.baType = item.m_Quest.afterTalkEventName == talkName ?
			(int)TalkReadModel.REQUEST_BA_TYPE_INDEX.AFTER_TALK :
			(int)TalkReadModel.REQUEST_BA_TYPE_INDEX.BEFORE_TALK;

		// Event mode always sends NORMAL; otherwise HARD is sent when the last difficulty chosen
		// was hard.
		form.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode ?
			(int)TalkReadModel.REQUEST_TALK_TYPE.NORMAL :
			Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard ?
			(int)TalkReadModel.REQUEST_TALK_TYPE.HARD :
			(int)TalkReadModel.REQUEST_TALK_TYPE.NORMAL;

		Singleton<NetworkManager>.I.Request<TalkReadModel.RequestSendForm, TalkReadModel>(TalkReadModel.addres, form, (talkRead) =>
		{
			if (talkRead.Error == App.Network.Error.Success)
			{
				Singleton<GlobalDataManager>.I.m_Player.status = talkRead.result.userStatus;

				if (talkRead.result.reward.rewardType != (int)TalkReadModel.REWARD_TYPE.NONE)
				{
					Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.SetupReward(talkRead.result, () =>
					{
						onComplete();
					});
				}
				else
				{
					onComplete();
				}
			}
			else if (talkRead.Error == App.Network.Error.ERR_QUEST_READED)
			{
				onComplete();
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, talkRead.Error, (sel) =>
				{
					// Retrying repeats the same request with the same callback. Declining goes to
					// the Fatal scene and never calls onComplete.
					if (sel == Dialog.Result.Yes) SendTalkReadModel(item, talkName, onComplete);
					else SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				});
			}
		});
	}

	/// <summary>
	/// Shows the skip result screen. After Setup, the screen is opened and faded in. When the
	/// player closes it, a color-out transition runs and then OnCompleteQuestSkipFadeOut.
	/// </summary>
	void OnSkipQuestComplete(QuestSkipCompleteModel completeModel)
	{
		// ResultObject
		var resultObject = Resources.Load("UI/Prefabs/UI_Result");
		m_ResultObject = Instantiate(resultObject) as GameObject;
		m_ResultObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		m_ResultObject.transform.localScale = Vector3.one;
		m_ResultObject.transform.localPosition = Vector3.zero;
		var result = m_ResultObject.GetComponent<UI_Result>();
		result.Setup(completeModel.result, () =>
			{
				result.Open(()=>
					{
						var ti = new TransitionManager.TransitionInfo()
						{
							onComplete = () => { OnCompleteQuestSkipFadeOut(); }
						};
						Singleton<TransitionManager>.I.ColorOut(ti);
					}, true);

				Singleton<TransitionManager>.I.FadeIn(0.0f, 1.0f, null, ()=>{
					/* no effect */
				});
			});
	}

	/// <summary>
	/// Ends the skip result: destroys the result object stored by OnSkipQuestComplete, fades back
	/// in, and refreshes the top menu only while OutGameManager still exists.
	/// </summary>
	public void OnCompleteQuestSkipFadeOut()
	{
		Destroy(m_ResultObject);

		Singleton<TransitionManager>.I.FadeIn(0.0f, 1.0f);

		if (Singleton<OutGameManager>.IsValid())
		{
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
		}
	}
		
	/// <summary>
	/// A null event or an empty news path clears the background link. Otherwise the link is the app
	/// host plus the path, passed through ReplaceUrl. A missing UI_CommonBG component is skipped.
	/// </summary>
	void SetLinkCommonBGNews(LocationEventModel.Param eventParam)
	{
		var newUrl = (eventParam != null) ? eventParam.newsUrl : string.Empty;
		var uiCommonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
		if (string.IsNullOrEmpty(newUrl) == false)
		{
			var url = Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + newUrl);
			if (uiCommonBG != null)
			{
				uiCommonBG.LinkUrl = url;
			}
		}
		else
		{
			if (uiCommonBG != null)
			{
				uiCommonBG.LinkUrl = string.Empty;
			}
		}
	}

	/// <summary>
	/// Opens the single NewsUrl stored by SetLinkLocationImage; with no select info or no URL,
	/// nothing happens.
	/// </summary>
	void OpenLinkLocationImage()
	{
		if (m_EventSelectInfo == null)
			return;

		if (string.IsNullOrEmpty(m_EventSelectInfo.NewsUrl))
			return;
		
		Singleton<NotificationManager>.I.Open(m_EventSelectInfo.NewsUrl);
	}

	/// <summary>
	/// Enables one advertise collider by index. NewsUrl is one field for all colliders, so the last
	/// call with a non-empty url sets it.
	/// </summary>
	void SetLinkLocationImage(int index, string url)
	{
		if (m_EventSelectInfo == null)
			return;
		if (m_EventSelectInfo.m_ColliderAdvertiseBG == null)
			return;
		// Out-of-range indexes at or above Count are ignored.
		if (m_EventSelectInfo.m_ColliderAdvertiseBG.Count <= index)
			return;
			
		var collider = m_EventSelectInfo.m_ColliderAdvertiseBG[index];
		if (collider != null)
		{
			// An empty url disables the collider but leaves the NewsUrl from any earlier call in
			// place.
			if (string.IsNullOrEmpty(url))
			{
				collider.enabled = false;
			}
			else
			{
				collider.enabled = true;
				m_EventSelectInfo.NewsUrl = Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + url);
			}
		}
		else
		{
			// A null collider entry clears the shared NewsUrl.
			m_EventSelectInfo.NewsUrl = string.Empty;
		}
	}
}
