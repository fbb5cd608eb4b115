/*
 * Moves the area screen between its places (map, event select, location, friend, deck, coop,
 * room-number search and crusade). For each destination a start action builds the view and a
 * complete action finishes it; the switch picks the animation from the pair of place being left
 * and target place. Most transitions hide or show the panel being left, run the start action,
 * chain slide animations through their completion callbacks, and end in the complete action, which
 * turns SetOverAll off and usually calls ForceRefresh. m_CurrentPlace holds the place being left
 * while the switch decides, and is overwritten with the target only after the switch. Item picks,
 * coop room results and back actions call ChangePlace again, so control loops among these places.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Area : UIController
{
	/// <summary>
	/// The target comes in as the argument; the source is read from m_CurrentPlace. The actions
	/// declared below only capture state and do nothing until the switch invokes them, so their
	/// declaration order has no effect.
	/// </summary>
	private void ChangePlace(Place place)
	{
		// The world, coop and difficulty buttons are hidden for every destination. Within this
		// method only the end of the map chain in onCompleteToMap shows them again, so they stay
		// hidden in all other places and while the map popups run.
		DestroyFinger(is_delete_variety: true);
		m_MapInfo.m_ButtonWorld.gameObject.SetActive(value: false);
		m_MapInfo.m_ButtonCoop.gameObject.SetActive(value: false);
		difficultButton.gameObject.SetActive(value: false);
		// Builds the map view: the screen effect goes on, and the shared background, every other
		// place panel, the frontal collider and the crusade button go off. Friend list items are
		// destroyed here, so the friend list is rebuilt on its next visit.
		Action onStartToMap = delegate
		{
			SetOverAll(on: true);
			Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive(is_active: true);
			m_CommonBG.SetActive(is_active: false);
			m_PlaceMap.SetActive(is_active: true);
			m_PlaceEventSelect.SetActive(is_active: false);
			m_PlaceLocation.SetActive(is_active: false);
			m_PlaceFriend.SetActive(is_active: false);
			m_PlaceDeck.SetActive(is_active: false);
			m_PlaceCoop.SetActive(is_active: false);
			m_PlaceSearchNum.SetActive(is_active: false);
			m_PlaceCrusade.SetActive(is_active: false);
			m_MapInfo.m_FrontalCollider.gameObject.SetActive(value: false);
			m_MapInfo.m_ButtonCrusade.gameObject.SetActive(value: false);
			foreach (UI_FriendListItem friendListItem in m_FriendInfo.m_FriendListItems)
			{
				// Button callbacks are cleared before Destroy because Unity removes the object
				// only at the end of the frame, and no item waiting for removal should keep
				// callbacks into this controller.
				friendListItem.m_OnButton = null;
				friendListItem.m_OnButtonBG = null;
				UnityEngine.Object.Destroy(friendListItem.gameObject);
			}
			m_FriendInfo.m_FriendListItems.Clear();
			System.GC.Collect();
		};
		// Runs once the map is on screen. It clears the quest items, event items and location
		// prefab, and hides the event banner. It then runs the map popups one after another, each
		// started from the previous one's completion callback, and ends with the location spawn
		// and the button restore.
		Action onCompleteToMap = delegate
		{
			ForceRefresh();
			foreach (UI_QuestListItem questListItem in m_LocationInfo.m_QuestListItems)
			{
				UnityEngine.Object.Destroy(questListItem.gameObject);
			}
			m_LocationInfo.m_QuestListItems.Clear();
			CleanUpLocationPrefab();
			foreach (UI_EventLocationListItem eventLocationListItem in m_EventSelectInfo.m_EventLocationListItems)
			{
				UnityEngine.Object.Destroy(eventLocationListItem.gameObject);
			}
			m_EventSelectInfo.m_EventLocationListItems.Clear();
			if (m_MapInfo.m_EventBanner != null)
			{
				m_MapInfo.m_EventBanner.SetEnable(is_active: false);
			}
			// Chain order: chapter title, login stamp, daily bonus, area talk, camera intro,
			// notification, update recommendation, register recommendation, then location spawn. A
			// step that never calls back stops every step after it.
			OccurChapterTitle(delegate
			{
				ShowLoginStamp(delegate
				{
					ShowDailyBobus(delegate
					{
						ShowAreaTalkEvent(delegate
						{
							// Camera intro timing is 1.2 s with a 0.4 s delay the first time an
							// area is entered at a difficulty, and 0.72 s with a 0.2 s delay after
							// that.
							float duration = 1.2f;
							float delay = 0.4f;
							string difficultKey = (!Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard) ? "norm" : "hard";
							int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
							// Example: area 3 with isLastDifficultHard set gives
							// area_in_camera_3_hard, and without it area_in_camera_3_norm. Each
							// area therefore has one flag per difficulty.
							string cameraTalkName = string.Format("area_in_camera_{0}_{1}", areaId, difficultKey);
							if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk(cameraTalkName))
							{
								duration = 0.72f;
								delay = 0.2f;
							}
							else
							{
								// The flag is written as the long intro is chosen, so the next
								// entry to this area at this difficulty takes the short timing.
								Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(cameraTalkName);
							}
							MapInAnimationFirst(duration, delay, delegate
							{
								ShowNotification(delegate
								{
									ShowRecommendUpdateVersion(delegate
									{
										ShowRecommendAdvancedRegister(delegate
										{
											AreaLocationSpawnStart(delegate
											{
												// SetOverAll goes off only here, after the whole
												// chain. The hidden buttons then come back from the
												// current data below.
												SetOverAll(on: false);
												m_MapInfo.m_ButtonWorld.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableWorld());
												// The crusade button, hidden in onStartToMap, is
												// shown only while crusadeEventId is positive.
												if (Singleton<GlobalDataManager>.I.crusadeEventId > 0)
												{
													m_MapInfo.m_ButtonCrusade.gameObject.SetActive(value: true);
												}
												bool isEnableCoop = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.IsEnableCoop;
												m_MapInfo.m_ButtonCoop.gameObject.SetActive(isEnableCoop);
												// The difficulty button appears only when the
												// current area's status is Cleared.
												difficultButton.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentArea.AreaStatus == AreaModel.Param.Status.Cleared);
												if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial())
												{
													CreateFinger(m_MapInfo.m_ButtonWorld.gameObject, w_r: true, down: true, is_anim: false);
												}
												TutorialMapTalkEvent();
												TutorialMapFinger();
												// The walk target is the next location by index.
												// m_AreaLocations must therefore hold an entry at
												// m_CurrentLocationNo + 1 whenever one of these
												// tutorials is active.
												int nextLocationNo = m_CurrentLocationNo + 1;
												if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWalkPlayer2ndQuestTutorial() || Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckSelectTutorial() || Singleton<GlobalDataManager>.I.m_Tutorial.IsWalkPlayer6thQuestTutorial())
												{
													WalkCharacter(m_CurrentLocationNo, nextLocationNo);
													// Keeps clipOffset equal to the negated local
													// position of the 3D root on each tween update and
													// at the end, so the clip region follows the moving
													// content.
													Action updateClipOffset = delegate
													{
														m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
													};
													// Moves the root so the next location lands on
													// m_Ofs. Example: a location at (300,0,0) with m_Ofs
													// (100,0,0) puts the root at (-200,0,0), and
													// clipOffset ends at (200,0,0).
													Vector3 localPosition = (m_AreaLocations[nextLocationNo].transform.localPosition - m_Ofs) * -1f;
													iTween.MoveTo(m_MapInfo.m_3DRoot.gameObject, iTween.Hash("position", localPosition, "islocal", true, "time", m_CameraTime, "delay", m_CameraDelay, "onupdate", updateClipOffset, "oncomplete", updateClipOffset));
												}
												// The banner hidden at the start of onCompleteToMap
												// returns only after the whole chain.
												if (m_MapInfo.m_EventBanner != null)
												{
													m_MapInfo.m_EventBanner.SetEnable(is_active: true);
												}
												// While the guild is enabled and not ended, each map
												// entry clears all four guild tutorial flags before
												// the check below reads guild_start.
												if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() && Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGuild())
												{
													Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("guild_start");
													Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("guild_join");
													Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("guild_create");
													Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("guild_quest_call");
												}
												if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() && Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGuild() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("guild_start"))
												{
													GuildTutorial();
												}
												// The review dialog opens only in area 2, only once
												// quest 7 there is cleared, and only while the
												// reviewlink flag is unset.
												if (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId == 2 && Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests.Where((QuestModel.Param quest) => quest.questId == 7 && quest.IsCleared).FirstOrDefault() != null && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("reviewlink"))
												{
													// The flag is written before the dialog is created,
													// so later map entries skip this block.
													Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk("reviewlink");
													GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_US/UI_ReviewDialog"));
													gameObject.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[6].transform;
													gameObject.transform.localScale = Vector3.one;
													gameObject.transform.localPosition = Vector3.zero;
													UI_ReviewDialog reviewDialog = gameObject.GetComponent<UI_ReviewDialog>();
													reviewDialog.Open();
												}
											});
										});
									});
								});
							});
						});
					});
				});
			});
		};
		// Background texture requested ahead of time for image-based event locations, shared by
		// the closures below. Each closure reads it when it runs, so it is still null if the load
		// request has not called back by then.
		Texture preloadedEventBg = null;
		// Builds the event list. It shows the shared background and event panel, hides the others,
		// resets the scroll, links the background to the first event's news, and recreates one
		// list item per current event.
		Action onStartToEventSelect = delegate
		{
			SetOverAll(on: true);
			CleanUpLocationPrefab();
			m_CommonBG.SetActive(is_active: true);
			m_PlaceEventSelect.SetActive(is_active: true);
			m_PlaceLocation.SetActive(is_active: false);
			m_PlaceFriend.SetActive(is_active: false);
			m_PlaceDeck.SetActive(is_active: false);
			m_PlaceCoop.SetActive(is_active: false);
			m_PlaceSearchNum.SetActive(is_active: false);
			m_DropWeapon.gameObject.SetActive(value: false);
			Util.ClearPanelScroll(m_EventSelectInfo.m_EventLocationList, Vector3.zero);
			if (Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Count > 0)
			{
				LocationEventModel.Param firstEvent = Singleton<GlobalDataManager>.I.m_CurrentEvent.events[0];
				SetLinkCommonBGNews(firstEvent);
			}
			foreach (UI_EventLocationListItem eventLocationListItem in m_EventSelectInfo.m_EventLocationListItems)
			{
				UnityEngine.Object.Destroy(eventLocationListItem.gameObject);
			}
			m_EventSelectInfo.m_EventLocationListItems.Clear();
			if (Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Count > 0)
			{
				// Pairs each event with its index, which sets both its row and whether it drives
				// the background.
				IEnumerable<tk<LocationEventModel.Param, int>> indexedEvents = Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Select((LocationEventModel.Param v, int i) => new tk<LocationEventModel.Param, int>(v, i));
				foreach (tk<LocationEventModel.Param, int> item in indexedEvents)
				{
					GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_EventLocationListItem"));
					gameObject.transform.parent = m_EventSelectInfo.m_EventLocationList.transform;
					gameObject.transform.localScale = Vector3.one;
					// Rows step 190 units down from y = 160: index 0 sits at 160, index 1 at -30,
					// index 2 at -220.
					gameObject.transform.localPosition = Vector3.up * 160f + Vector3.down * 190f * (float)item.i;
					UI_EventLocationListItem eventListItem = gameObject.GetComponent<UI_EventLocationListItem>();
					// Picking an event makes it the current location, takes the event's quests for
					// the location list, clears the news link, and moves on to Location.
					eventListItem.Open(item.v, delegate(LocationEventModel.Param ret)
					{
						Singleton<GlobalDataManager>.I.m_CurrentLocation = ret;
						m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.quests;
						SetLinkCommonBGNews(null);
						ChangePlace(Place.Location);
					});
					m_EventSelectInfo.m_EventLocationListItems.Add(eventListItem);
					// Only the first event loads the background: from its image when
					// IsEventBgImage is true, from its prefab otherwise.
					if (item.i != 0)
					{
						continue;
					}
					if (item.v.IsEventBgImage())
					{
						LoadLocationImageTexture(m_EventSelectInfo, preloadedEventBg, item.v);
					}
					else
					{
						LoadLocationPrefab(m_EventSelectInfo, item.v);
					}
				}
			}
			else
			{
				// With no events, the background shows the not-found advertisement image instead.
				LoadLocationImageTexture(m_EventSelectInfo, preloadedEventBg, null, LocationEventModel.Param.GetAdvertiseNotFoundImgPath());
			}
			// The not-found label shows exactly when no items were created.
			m_EventSelectInfo.m_LabelNotFound.gameObject.SetActive(m_EventSelectInfo.m_EventLocationListItems.Count <= 0);
		};
		Action onCompleteToEventSelect = delegate
		{
			ForceRefresh();
			SetOverAll(on: false);
		};
		// Builds the location view for m_CurrentLocation, which must already be set, as the event
		// pick and coop callbacks here do. It saves the location id as the last one, clears the
		// old prefab and texture, and loads the new background.
		Action onStartToLocation = delegate
		{
			SetOverAll(on: true);
			m_CommonBG.SetActive(is_active: true);
			m_PlaceEventSelect.SetActive(is_active: false);
			m_PlaceLocation.SetActive(is_active: true);
			m_PlaceFriend.SetActive(is_active: false);
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
			m_LocationInfo.SetLocationName(Singleton<GlobalDataManager>.I.m_CurrentLocation.name);
			m_DeckInfo.m_LocationNameLabel.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
			// Epic locations show the drop weapon and hide the location name; other locations do
			// the reverse.
			m_DropWeapon.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEpic());
			m_LocationInfo.m_LocationName.SetActive(!Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEpic());
			CleanUpLocationPrefab();
			m_LocationInfo.m_TextureImage.mainTexture = null;
			m_LocationInfo.m_TextureImage.shader = null;
			if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEpic())
			{
				string weaponAssetPath = AssetModel.EpicMonster.GetWeaponAssetPath(Singleton<GlobalDataManager>.I.m_CurrentLocation.epic.weapon.weaponId);
				// The weapon model is instantiated only if its asset is already in
				// m_Resources.results. Otherwise the weapon panel is shown without Open.
				if (m_Resources.results.ContainsKey(weaponAssetPath))
				{
					GameObject weaponPrefab = m_Resources.results[weaponAssetPath].asset as GameObject;
					GameObject weaponObj = (GameObject)UnityEngine.Object.Instantiate(weaponPrefab);
					m_DropWeapon.Open(Singleton<GlobalDataManager>.I.m_CurrentLocation.epic.weapon, weaponObj);
				}
			}
			if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventBgImage())
			{
				LoadLocationImageTexture(m_LocationInfo, preloadedEventBg, Singleton<GlobalDataManager>.I.m_CurrentLocation);
			}
			else
			{
				LoadLocationPrefab(m_LocationInfo, Singleton<GlobalDataManager>.I.m_CurrentLocation);
			}
			// Each location entry starts at Normal difficulty. The quest list is then rebuilt and
			// the view mode reset to 0, and that call's result is kept in m_ShowParamIndex.
			ChangeLocationDifficult(Difficult.Normal);
			UpdateQuestList();
			m_LocationInfo.m_ShowParamIndex = ChangeQuestViewMode(0);
			// Friend items are destroyed here as in onStartToMap.
			foreach (UI_FriendListItem friendListItem in m_FriendInfo.m_FriendListItems)
			{
				friendListItem.m_OnButton = null;
				friendListItem.m_OnButtonBG = null;
				UnityEngine.Object.Destroy(friendListItem.gameObject);
			}
			m_FriendInfo.m_FriendListItems.Clear();
			System.GC.Collect();
		};
		Action onCompleteToLocation = delegate
		{
			ForceRefresh();
			TutorialLocationTalkEvent();
			TutorialLocationFinger();
			SetOverAll(on: false);
		};
		// Builds the friend view. It destroys the old helper items, resets the scroll, removes the
		// friend finger, and creates fresh items from m_FriendInfo.m_HelperInfos.
		Action onStartToFriend = delegate
		{
			SetOverAll(on: true);
			m_CommonBG.SetActive(is_active: true);
			m_PlaceLocation.SetActive(is_active: false);
			m_PlaceFriend.SetActive(is_active: true);
			m_PlaceDeck.SetActive(is_active: false);
			m_PlaceCoop.SetActive(is_active: false);
			m_PlaceSearchNum.SetActive(is_active: false);
			foreach (UI_FriendListItem friendListItem in m_FriendInfo.m_FriendListItems)
			{
				friendListItem.m_OnButton = null;
				friendListItem.m_OnButtonBG = null;
				UnityEngine.Object.Destroy(friendListItem.gameObject);
			}
			m_FriendInfo.m_FriendListItems.Clear();
			System.GC.Collect();
			Util.ClearPanelScroll(m_FriendInfo.m_FriendList, Vector3.zero);
			if (m_FingerObjFriend != null)
			{
				UnityEngine.Object.Destroy(m_FingerObjFriend);
				m_FingerObjFriend = null;
			}
			CreateHelperInfoList(m_FriendInfo.m_HelperInfos);
		};
		// Quest list items are destroyed only once the friend panel is in, so they stay visible
		// while the location slides out.
		Action onCompleteToFriend = delegate
		{
			foreach (UI_QuestListItem questListItem in m_LocationInfo.m_QuestListItems)
			{
				UnityEngine.Object.Destroy(questListItem.gameObject);
			}
			m_LocationInfo.m_QuestListItems.Clear();
			TutorialFriendTalkEvent();
			TutorialFriendFinger();
			GuildTutorialFriendFinger();
			SetOverAll(on: false);
			ForceRefresh();
		};
		// Builds the deck view for m_CurrentQuestCode. Unlike friend and quest items, deck items
		// are kept between visits: an item is created only for a deck index that has none yet, and
		// existing items are reopened.
		Action onStartToDeck = delegate
		{
			SetOverAll(on: true);
			m_CommonBG.SetActive(is_active: true);
			m_PlaceFriend.SetActive(is_active: false);
			m_PlaceDeck.SetActive(is_active: true);
			m_DeckInfo.ShowQuestInfo();
			m_DeckInfo.SetQuestInfo(m_CurrentQuestCode);
			// During any tutorial the deck list cannot scroll; nothing in this method turns
			// scrolling back on.
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
			{
				m_DeckInfo.m_DeckList.gameObject.GetComponent<UIScrollView>().enabled = false;
			}
			IEnumerable<tk<DeckModel.Param, int>> indexedDecks = Singleton<GlobalDataManager>.I.m_Player.decks.Select((DeckModel.Param v, int i) => new tk<DeckModel.Param, int>(v, i));
			foreach (tk<DeckModel.Param, int> deckEntry in indexedDecks)
			{
				UI_DeckListItem deckListItem = null;
				if (deckEntry.i >= m_DeckInfo.m_DeckListItems.Count)
				{
					GameObject deckListItemObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_DeckListItem"));
					deckListItemObject.name = "UI_DeckListItem" + deckEntry.i;
					deckListItemObject.transform.parent = m_DeckInfo.m_DeckList.transform;
					deckListItemObject.transform.localScale = Vector3.one;
					// Decks sit 720 units apart with the saved deck at x = 0. Example: deckNo 1
					// puts deck 0 at -720, deck 1 at 0 and deck 2 at 720. Only newly created items
					// get this position.
					deckListItemObject.transform.localPosition = Vector3.right * 720f * (float)(deckEntry.i - Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo);
					deckListItem = deckListItemObject.GetComponent<UI_DeckListItem>();
					m_DeckInfo.m_DeckListItems.Add(deckListItem);
				}
				else
				{
					deckListItem = m_DeckInfo.m_DeckListItems[deckEntry.i];
				}
				deckListItem.Open(deckEntry.v, Singleton<GlobalDataManager>.I.m_HelperInfo, m_PlaceDeck);
				// The saved deck number picks the item that is centered.
				if (deckEntry.i == Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo)
				{
					OnCenterOfChild(deckListItem.gameObject);
				}
			}
		};
		Action onCompleteToDeck = delegate
		{
			TutorialDeckTalkEvent();
			TutorialDeckFinger();
			GuildTutorialDeckFinger();
			SetOverAll(on: false);
			ForceRefresh();
		};
		// Builds the coop view for m_CurrentQuestCode and makes leaving the room return to the
		// map.
		Action onStartToCoop = delegate
		{
			SetOverAll(on: true);
			m_CommonBG.SetActive(is_active: true);
			m_PlaceEventSelect.SetActive(is_active: false);
			m_PlaceFriend.SetActive(is_active: false);
			m_PlaceSearchNum.SetActive(is_active: false);
			m_PlaceCoop.SetActive(is_active: true);
			m_CoopInfo.ShowQuestInfo();
			m_CoopInfo.SetQuestInfo(m_CurrentQuestCode);
			m_CoopInfo.OnLeaveRoom = delegate
			{
				ChangePlace(Place.Map);
			};
		};
		// The coop panel is opened only after its slide-in finishes.
		Action onCompleteToCoop = delegate
		{
			SetOverAll(on: false);
			ForceRefresh();
			m_CoopInfo.Open();
		};
		// Sets up the room-number search: the banner goes off, coop state is cleared and set to
		// Single2p, and the number entry opens with a join action and a back action.
		Action onStartToSearchNum = delegate
		{
			if (null != m_MapInfo.m_EventBanner)
			{
				m_MapInfo.m_EventBanner.SetEnable(is_active: false);
			}
			m_PlaceSearchNum.SetActive(is_active: true);
			Singleton<CoopManager>.I.Clear();
			Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;
			string applicationMassage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_APPLY);
			string coopCode = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_QUESTCODE);
			// Joining sets the current quest code to the coop quest code message and copies the
			// room's location and quest into the global state before moving to Coop. Back returns
			// to the map.
			m_SearchNumInfo.m_SearchNum.Open(5, -1, applicationMassage, delegate
			{
				m_SearchNumInfo.OnJoin();
				m_CurrentQuestCode = coopCode;
				SetCoopLocation(Singleton<CoopManager>.I.RoomInfo.locationInfo);
				Singleton<GlobalDataManager>.I.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
				Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
				ChangePlace(Place.Coop);
			}, delegate
			{
				m_SearchNumInfo.OnBack();
				ChangePlace(Place.Map);
			});
			SetOverAll(on: true);
		};
		Action onCompleteToSearchNum = delegate
		{
			SetOverAll(on: false);
			ForceRefresh();
			m_PlaceLocation.SetActive(is_active: false);
		};
		// Builds the crusade view. It hides every other place panel and the screen effect, fills
		// in the crusade info, then loads crusade data asynchronously.
		Action onStartToCrusade = delegate
		{
			SetOverAll(on: true);
			CleanUpLocationPrefab();
			Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive(is_active: false);
			m_PlaceEventSelect.SetActive(is_active: false);
			m_PlaceLocation.SetActive(is_active: false);
			m_PlaceFriend.SetActive(is_active: false);
			m_PlaceDeck.SetActive(is_active: false);
			m_PlaceCoop.SetActive(is_active: false);
			m_PlaceMap.SetActive(is_active: false);
			m_PlaceSearchNum.SetActive(is_active: false);
			m_DropWeapon.gameObject.SetActive(value: false);
			m_PlaceCrusade.gameObject.SetActive(value: true);
			m_CrusadeInfo.SetLocationName("Crusade");
			m_CrusadeInfo.SetInfo();
			m_CrusadeInfo.SetReward();
			m_CrusadeInfo.SetProgress();
			// The background and one monster animation coroutine per boss info start only after
			// LoadAsyncCrusadeTopData calls back.
			StartCoroutine(LoadAsyncCrusadeTopData(delegate
			{
				PlayBackground();
				foreach (CrusadeBosssInfo bossInfo in Singleton<GlobalDataManager>.I.m_CrusadeStatus.bossMonster.infos)
				{
					StartCoroutine(PlayMonsterAnimation(bossInfo));
				}
			}));
		};
		Action onCompleteToCrusade = delegate
		{
			ForceRefresh();
			SetOverAll(on: false);
		};
		// Every branch below reads m_CurrentPlace as the place being left.
		switch (place)
		{
		// Map: from Location, EventSelect, SearchNum, Coop or Crusade, the old panel animates away
		// and the map slides in before onCompleteToMap runs. From any other place, onCompleteToMap
		// runs at once.
		case Place.Map:
			onStartToMap();
			// onStartToMap has just hidden the location panel and shared background. They are
			// switched back on so their slide-out can be seen.
			if (m_CurrentPlace == Place.Location)
			{
				m_CommonBG.SetActive(is_active: true);
				m_PlaceLocation.SetActive(is_active: true);
				m_LocationInfo.AnimateToBackward(delegate
				{
					m_PlaceLocation.SetActive(is_active: false);
					m_CommonBG.SetActive(is_active: false);
					m_MapInfo.AnimateFromForWard(delegate
					{
						m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
						{
							x.SetTutorialFingerEnable(is_enable: true);
						});
						onCompleteToMap();
					});
				});
			}
			else if (m_CurrentPlace == Place.EventSelect)
			{
				m_CommonBG.SetActive(is_active: true);
				// The shared background is reset to non-crusade mode with an empty link before it
				// slides out.
				UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
				commonBG.Init();
				commonBG.SetCommonBGMode(is_crusade: false);
				commonBG.LinkUrl = string.Empty;
				m_PlaceEventSelect.SetActive(is_active: true);
				m_EventSelectInfo.AnimateToBackward(delegate
				{
					m_PlaceEventSelect.SetActive(is_active: false);
					m_CommonBG.SetActive(is_active: false);
					m_MapInfo.AnimateFromForWard(delegate
					{
						m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
						{
							x.SetTutorialFingerEnable(is_enable: true);
						});
						onCompleteToMap();
					});
				});
			}
			else if (m_CurrentPlace == Place.SearchNum)
			{
				m_PlaceSearchNum.SetActive(is_active: true);
				m_SearchNumInfo.AnimateToForward(delegate
				{
					m_PlaceSearchNum.SetActive(is_active: false);
					m_MapInfo.AnimateFromForWard(delegate
					{
						m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
						{
							x.SetTutorialFingerEnable(is_enable: true);
						});
						onCompleteToMap();
					});
				});
			}
			else if (m_CurrentPlace == Place.Coop)
			{
				// The coop panel is closed only after its slide-out ends.
				m_PlaceCoop.SetActive(is_active: true);
				m_CoopInfo.AnimateToBackward(delegate
				{
					m_CoopInfo.Close();
					m_PlaceCoop.SetActive(is_active: false);
					m_CommonBG.SetActive(is_active: false);
					m_MapInfo.AnimateFromForWard(delegate
					{
						m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
						{
							x.SetTutorialFingerEnable(is_enable: true);
						});
						onCompleteToMap();
					});
				});
			}
			else if (m_CurrentPlace == Place.Crusade)
			{
				m_CommonBG.SetActive(is_active: true);
				UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
				commonBG.Init();
				commonBG.SetCommonBGMode(is_crusade: false);
				commonBG.LinkUrl = string.Empty;
				m_CrusadeInfo.AnimateToBackward(delegate
				{
					m_CommonBG.SetActive(is_active: false);
					m_MapInfo.AnimateFromForWard(delegate
					{
						m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
						{
							x.SetTutorialFingerEnable(is_enable: true);
						});
						onCompleteToMap();
					});
				});
			}
			else
			{
				// Friend and Deck land here, with no animation.
				onCompleteToMap();
			}
			// Removing before adding keeps exactly one pinch handler however often the map is
			// entered. Every other destination except Crusade removes it.
			Gesture.onPinchE -= OnPinch;
			Gesture.onPinchE += OnPinch;
			break;
		// EventSelect: if the first event uses an image, its texture starts preloading. The list
		// then slides in from the map or from the location panel, or is built at once from any
		// other place.
		case Place.EventSelect:
		{
			// Only the first event is checked because only it drives the background.
			LocationEventModel.Param param = Singleton<GlobalDataManager>.I.m_CurrentEvent.events.FirstOrDefault();
			if (param != null && param.IsEventBgImage())
			{
				Singleton<ResourceManager>.I.LoadAsyncRequest(param.GetImageAssetPath(), this, delegate(AssetModel asset)
				{
					preloadedEventBg = (asset.asset as Texture);
				}, loading: true, show_now_loading: false, skip_load: true);
			}
			// From Map, nothing waits for the preload. preloadedEventBg holds the texture only if
			// the request has called back before the map animation finishes.
			if (m_CurrentPlace == Place.Map)
			{
				if (null != m_MapInfo.m_EventBanner)
				{
					m_MapInfo.m_EventBanner.SetEnable(is_active: false);
				}
				SetOverAll(on: true);
				m_PlaceEventSelect.SetActive(is_active: false);
				m_CommonBG.SetActive(is_active: false);
				m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
				{
					x.SetTutorialFingerEnable(is_enable: false);
				});
				m_MapInfo.AnimateToForWard(delegate
				{
					m_CommonBG.SetActive(is_active: true);
					UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					commonBG.Init();
					commonBG.SetCommonBGMode(is_crusade: false);
					m_LocationInfo.m_WindowImage.SetActive(is_active: true);
					onStartToEventSelect();
					m_EventSelectInfo.AnimateFromBackWard(delegate
					{
						onCompleteToEventSelect();
						SetOverAll(on: false);
					});
				});
			}
			else if (m_CurrentPlace == Place.Location)
			{
				// From Location, the list is built before the location slides out.
				onStartToEventSelect();
				m_LocationInfo.AnimateToBackward(delegate
				{
					StartCoroutine(WaitOneFrame(delegate
					{
						UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Init();
						commonBG.SetCommonBGMode(is_crusade: false);
						m_EventSelectInfo.AnimateFromForward(delegate
						{
							m_EventSelectInfo.m_BtnBack.transform.localPosition = m_EventSelectInfo.m_BtnBackPos;
							Vector3 localPosition = m_EventSelectInfo.m_LocationName.transform.localPosition;
							localPosition.x = 0f;
							m_EventSelectInfo.m_LocationName.transform.localPosition = localPosition;
							foreach (UI_EventLocationListItem eventLocationListItem in m_EventSelectInfo.m_EventLocationListItems)
							{
								Vector3 itemPosition = eventLocationListItem.transform.localPosition;
								itemPosition.x = 0f;
								eventLocationListItem.transform.localPosition = itemPosition;
							}
							// The list is built a second time here. This destroys and recreates
							// the items just repositioned and reloads the first background.
							onStartToEventSelect();
							onCompleteToEventSelect();
						});
					}));
				});
			}
			else
			{
				onStartToEventSelect();
				onCompleteToEventSelect();
			}
			Gesture.onPinchE -= OnPinch;
			break;
		}
		// Location: from Map, EventSelect, Friend or Deck with slide animations. From anywhere
		// else, onStartToLocation and onCompleteToLocation run at once.
		case Place.Location:
			if (m_CurrentPlace == Place.Map)
			{
				if (null != m_MapInfo.m_EventBanner)
				{
					m_MapInfo.m_EventBanner.SetEnable(is_active: false);
				}
				SetOverAll(on: true);
				m_PlaceLocation.SetActive(is_active: false);
				m_CommonBG.SetActive(is_active: false);
				m_LocationInfo.m_WindowImage.SetActive(is_active: false);
				m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
				{
					x.SetTutorialFingerEnable(is_enable: false);
				});
				if (null != m_FingerObjLocation)
				{
					UnityEngine.Object.Destroy(m_FingerObjLocation);
					m_FingerObjLocation = null;
				}
				m_MapInfo.AnimateToForWard(delegate
				{
					onStartToLocation();
					// The panel is hidden again right after being built. It is shown only when
					// WaitLocationTextureLoad calls back.
					m_PlaceLocation.SetActive(is_active: false);
					StartCoroutine(WaitLocationTextureLoad(delegate
					{
						m_PlaceLocation.SetActive(is_active: true);
						m_CommonBG.SetActive(is_active: true);
						m_LocationInfo.m_WindowImage.SetActive(is_active: true);
						UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Init();
						commonBG.Height = 0f;
						commonBG.LinkUrl = string.Empty;
						m_LocationInfo.AnimateFromBackWard(delegate
						{
							onCompleteToLocation();
						});
					}));
				});
			}
			else if (m_CurrentPlace == Place.EventSelect)
			{
				// From EventSelect, the slide waits for the background preload. For image-based
				// locations this action runs from the load callback, so onStartToLocation sees the
				// loaded preloadedEventBg; for other locations it runs at once.
				Action onCompletePreloadEventBg = delegate
				{
					m_PlaceLocation.SetActive(is_active: false);
					m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
					{
						x.SetTutorialFingerEnable(is_enable: false);
					});
					m_EventSelectInfo.AnimateToForward(delegate
					{
						StartCoroutine(WaitOneFrame(delegate
						{
							UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
							commonBG.Init();
							commonBG.SetCommonBGMode(is_crusade: false);
							onStartToLocation();
							StartCoroutine(WaitLocationTextureLoad(delegate
							{
								m_PlaceLocation.SetActive(is_active: true);
								m_CommonBG.SetActive(is_active: true);
								m_LocationInfo.m_WindowImage.SetActive(is_active: true);
								m_LocationInfo.AnimateFromBackWard(delegate
								{
									onCompleteToLocation();
								}, false);
							}));
						}));
					});
				};
				SetOverAll(on: true);
				if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventBgImage())
				{
					Singleton<ResourceManager>.I.LoadAsyncRequest(Singleton<GlobalDataManager>.I.m_CurrentLocation.GetImageAssetPath(), this, delegate(AssetModel asset)
					{
						preloadedEventBg = (asset.asset as Texture);
						onCompletePreloadEventBg();
					}, loading: true, show_now_loading: false, skip_load: true);
				}
				else
				{
					onCompletePreloadEventBg();
				}
			}
			else if (m_CurrentPlace == Place.Friend)
			{
				// From Friend, the location is rebuilt first while its panel stays hidden, then
				// revealed as the friend panel slides out.
				onStartToLocation();
				m_PlaceFriend.SetActive(is_active: true);
				m_PlaceLocation.SetActive(is_active: false);
				m_FriendInfo.AnimateToBackward(delegate
				{
					m_PlaceFriend.SetActive(is_active: false);
					m_PlaceLocation.SetActive(is_active: true);
					m_LocationInfo.AnimateFromForward(delegate
					{
						// After the slide-in, the back and detail buttons return to their stored
						// positions. The name and quest items get x = 0 with y kept, and the
						// shared background takes the stored location height.
						m_LocationInfo.m_BtnBack.transform.localPosition = m_LocationInfo.m_BtnBackPos;
						m_LocationInfo.m_BtnDetail.transform.localPosition = m_LocationInfo.m_BtnDetailPos;
						Vector3 localPosition = m_LocationInfo.m_LocationName.transform.localPosition;
						localPosition.x = 0f;
						m_LocationInfo.m_LocationName.transform.localPosition = localPosition;
						foreach (UI_QuestListItem questListItem in m_LocationInfo.m_QuestListItems)
						{
							Vector3 itemPosition = questListItem.transform.localPosition;
							itemPosition.x = 0f;
							questListItem.transform.localPosition = itemPosition;
						}
						UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Height = m_LocationInfo.CommonBGHeight;
						commonBG.HeightLocationImg = m_LocationInfo.CommonBGHeight;
						onCompleteToLocation();
					});
				});
			}
			else if (m_CurrentPlace == Place.Deck)
			{
				onStartToLocation();
				m_PlaceDeck.SetActive(is_active: true);
				m_PlaceLocation.SetActive(is_active: false);
				m_FriendInfo.AnimateToBackward(delegate
				{
					m_PlaceDeck.SetActive(is_active: false);
					m_PlaceLocation.SetActive(is_active: true);
					m_LocationInfo.AnimateFromForward(delegate
					{
						m_LocationInfo.m_BtnBack.transform.localPosition = m_LocationInfo.m_BtnBackPos;
						m_LocationInfo.m_BtnDetail.transform.localPosition = m_LocationInfo.m_BtnDetailPos;
						Vector3 localPosition = m_LocationInfo.m_LocationName.transform.localPosition;
						localPosition.x = 0f;
						m_LocationInfo.m_LocationName.transform.localPosition = localPosition;
						foreach (UI_QuestListItem questListItem in m_LocationInfo.m_QuestListItems)
						{
							Vector3 itemPosition = questListItem.transform.localPosition;
							itemPosition.x = 0f;
							questListItem.transform.localPosition = itemPosition;
						}
						UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Height = m_LocationInfo.CommonBGHeight;
						commonBG.HeightLocationImg = m_LocationInfo.CommonBGHeight;
						onCompleteToLocation();
					});
				});
			}
			else
			{
				UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
				commonBG.Init();
				onStartToLocation();
				onCompleteToLocation();
			}
			Gesture.onPinchE -= OnPinch;
			break;
		// Friend: onStartToFriend runs first in every case, then the slide depends on the place
		// being left. From anywhere else, only onCompleteToFriend runs.
		case Place.Friend:
			onStartToFriend();
			if (m_CurrentPlace == Place.Location)
			{
				m_PlaceLocation.SetActive(is_active: true);
				m_PlaceFriend.SetActive(is_active: false);
				if (null != m_FingerObjFriend)
				{
					UnityEngine.Object.Destroy(m_FingerObjFriend);
					m_FingerObjFriend = null;
				}
				m_LocationInfo.AnimateToForward(delegate
				{
					m_PlaceFriend.SetActive(is_active: true);
					m_PlaceLocation.SetActive(is_active: false);
					m_FriendInfo.AnimateFromBackWard(delegate
					{
						onCompleteToFriend();
					});
				});
			}
			else if (m_CurrentPlace == Place.Deck)
			{
				m_PlaceDeck.SetActive(is_active: true);
				m_PlaceFriend.SetActive(is_active: false);
				m_DeckInfo.AnimateToBackward(delegate
				{
					// Quest drops in the deck view are cleared once the deck panel has slid away.
					m_DeckInfo.clearQuestDrops();
					m_PlaceDeck.SetActive(is_active: false);
					m_PlaceFriend.SetActive(is_active: true);
					m_FriendInfo.AnimateFromForward(delegate
					{
						m_FriendInfo.m_BtnBack.transform.localPosition = m_FriendInfo.m_BtnBackPos;
						Vector3 localPosition = m_FriendInfo.m_LocationName.transform.localPosition;
						localPosition.x = 0f;
						m_FriendInfo.m_LocationName.transform.localPosition = localPosition;
						foreach (UI_FriendListItem friendListItem in m_FriendInfo.m_FriendListItems)
						{
							Vector3 itemPosition = friendListItem.transform.localPosition;
							itemPosition.x = 0f;
							friendListItem.transform.localPosition = itemPosition;
						}
						UI_CommonBG commonBG = m_FriendInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Height = m_FriendInfo.CommonBGHeight;
						commonBG.HeightLocationImg = m_FriendInfo.CommonBGHeight;
						onCompleteToFriend();
					});
				});
			}
			else if (m_CurrentPlace == Place.Coop)
			{
				m_PlaceCoop.SetActive(is_active: true);
				m_PlaceFriend.SetActive(is_active: false);
				m_CoopInfo.AnimateToBackward(delegate
				{
					m_CoopInfo.Close();
					m_PlaceCoop.SetActive(is_active: false);
					m_PlaceFriend.SetActive(is_active: true);
					m_FriendInfo.AnimateFromForward(delegate
					{
						m_FriendInfo.m_BtnBack.transform.localPosition = m_FriendInfo.m_BtnBackPos;
						Vector3 localPosition = m_FriendInfo.m_LocationName.transform.localPosition;
						localPosition.x = 0f;
						m_FriendInfo.m_LocationName.transform.localPosition = localPosition;
						foreach (UI_FriendListItem friendListItem in m_FriendInfo.m_FriendListItems)
						{
							Vector3 itemPosition = friendListItem.transform.localPosition;
							itemPosition.x = 0f;
							friendListItem.transform.localPosition = itemPosition;
						}
						UI_CommonBG commonBG = m_FriendInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Height = m_FriendInfo.CommonBGHeight;
						commonBG.HeightLocationImg = m_FriendInfo.CommonBGHeight;
						onCompleteToFriend();
					});
				});
			}
			else
			{
				onCompleteToFriend();
			}
			Gesture.onPinchE -= OnPinch;
			break;
		// Deck: the view is built first, then slides in from Location or Friend, or completes at
		// once from anywhere else.
		case Place.Deck:
			onStartToDeck();
			if (m_CurrentPlace == Place.Location)
			{
				m_PlaceLocation.SetActive(is_active: true);
				m_PlaceDeck.SetActive(is_active: false);
				if (null != m_FingerObjFriend)
				{
					UnityEngine.Object.Destroy(m_FingerObjFriend);
					m_FingerObjFriend = null;
				}
				m_LocationInfo.AnimateToForward(delegate
				{
					m_PlaceDeck.SetActive(is_active: true);
					m_PlaceLocation.SetActive(is_active: false);
					m_DeckInfo.AnimateFromBackWard(delegate
					{
						onCompleteToDeck();
					});
				});
			}
			else if (m_CurrentPlace == Place.Friend)
			{
				m_PlaceFriend.SetActive(is_active: true);
				m_PlaceDeck.SetActive(is_active: false);
				m_FriendInfo.AnimateToForward(delegate
				{
					m_PlaceFriend.SetActive(is_active: false);
					m_PlaceDeck.SetActive(is_active: true);
					m_DeckInfo.AnimateFromBackWard(delegate
					{
						onCompleteToDeck();
					});
				});
			}
			else
			{
				onCompleteToDeck();
			}
			Gesture.onPinchE -= OnPinch;
			break;
		// Coop from Map: the map's forward slide is not waited on, while a room is entered or
		// created. Any other source builds the coop view directly or with a friend slide.
		case Place.Coop:
			if (m_CurrentPlace == Place.Map)
			{
				if (null != m_MapInfo.m_EventBanner)
				{
					m_MapInfo.m_EventBanner.SetEnable(is_active: false);
				}
				SetOverAll(on: true);
				m_PlaceLocation.SetActive(is_active: false);
				m_CommonBG.SetActive(is_active: false);
				m_LocationInfo.m_WindowImage.SetActive(is_active: false);
				m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
				{
					x.SetTutorialFingerEnable(is_enable: false);
				});
				if (null != m_FingerObjLocation)
				{
					UnityEngine.Object.Destroy(m_FingerObjLocation);
					m_FingerObjLocation = null;
				}
				m_MapInfo.AnimateToForWard(delegate
				{
				});
				// Records the map as the source. The Friend and SearchNum paths below set
				// m_isOpenMapCoop back to false.
				m_isBackToMapFromCoopRoom = false;
				m_isOpenMapCoop = true;
				// On success, the room's location and quest become current and ChangePlace(Coop)
				// is called again. On failure, a not-found dialog opens and the map is restored.
				Action<App.Network.Error> onRoom = delegate(App.Network.Error ret)
				{
					if (ret == App.Network.Error.None)
					{
						Singleton<CoopManager>.I.IsCoop = true;
						SetCoopLocation(Singleton<CoopManager>.I.RoomInfo.locationInfo);
						Singleton<GlobalDataManager>.I.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
						Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
						ChangePlace(Place.Coop);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_LOBBY_SEARCH_NOT_FOUND));
						ChangePlace(Place.Map);
					}
				};
				if (Singleton<CoopManager>.I.IsCoop)
				{
					// The map's coop button is already in a room (joined, or made when none was
					// found): that room is entered, no other is created.
					m_CurrentPlace = place;
					// Setting m_CurrentPlace just above is what sends the nested ChangePlace(Coop)
					// into the else branch. Left at Map, the call would re-enter this branch, find
					// IsCoop still true, and recurse without end. In that nested call neither
					// Friend nor SearchNum matches, so isHardMode, isEventQuests and
					// m_isOpenMapCoop keep their values.
					onRoom(App.Network.Error.None);
				}
				else
				{
					// Otherwise a new room is created, and onRoom runs with its result.
					m_CoopInfo.CreateRoom(onRoom);
				}
				break;
			}
			else
			{
				if (m_CurrentPlace == Place.Friend)
				{
					// Friend source: hard mode and event quests come from the saved last
					// difficulty and event mode.
					m_CoopInfo.isHardMode = Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard;
					m_CoopInfo.isEventQuests = Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode;
					m_isOpenMapCoop = false;
				}
				else if (m_CurrentPlace == Place.SearchNum)
				{
					// SearchNum source: hard mode and event quests come from the joined room's
					// lobby.
					m_CoopInfo.isHardMode = Singleton<CoopManager>.I.RoomInfo.userLobby.isHard;
					m_CoopInfo.isEventQuests = Singleton<CoopManager>.I.RoomInfo.userLobby.isEvent;
					m_isOpenMapCoop = false;
				}
				onStartToCoop();
				if (m_CurrentPlace == Place.Friend)
				{
					m_PlaceFriend.SetActive(is_active: true);
					m_PlaceCoop.SetActive(is_active: false);
					m_FriendInfo.AnimateToForward(delegate
					{
						m_PlaceFriend.SetActive(is_active: false);
						m_PlaceCoop.SetActive(is_active: true);
						m_CoopInfo.AnimateFromBackWard(delegate
						{
							onCompleteToCoop();
						});
					});
				}
				else
				{
					// Any other source, including the nested call from the map branch, opens the
					// coop view without a slide.
					onCompleteToCoop();
				}
			}
			Gesture.onPinchE -= OnPinch;
			break;
		// SearchNum: entered the same way from any place. The map slides forward, then the search
		// panel is built and slides in.
		case Place.SearchNum:
			m_PlaceEventSelect.SetActive(is_active: false);
			m_CommonBG.SetActive(is_active: false);
			m_MapInfo.AnimateToForWard(delegate
			{
				onStartToSearchNum();
				m_SearchNumInfo.AnimateToBackWard(delegate
				{
					onCompleteToSearchNum();
				});
			});
			Gesture.onPinchE -= OnPinch;
			break;
		// Crusade: only from Map. From any other place nothing is built, yet m_CurrentPlace still
		// becomes Crusade below, and the pinch handler is left as it was.
		case Place.Crusade:
			if (m_CurrentPlace == Place.Map)
			{
				SetOverAll(on: true);
				m_PlaceCrusade.SetActive(is_active: false);
				m_CommonBG.SetActive(is_active: false);
				m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
				{
					x.SetTutorialFingerEnable(is_enable: false);
				});
				m_MapInfo.AnimateToForWard(delegate
				{
					UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					commonBG.Init();
					commonBG.SetCommonBGMode(is_crusade: false);
					m_LocationInfo.m_WindowImage.SetActive(is_active: true);
					onStartToCrusade();
					m_EventSelectInfo.AnimateFromBackWard(delegate
					{
						onCompleteToCrusade();
						SetOverAll(on: false);
						// isCrusade is set true only once the crusade view has finished its
						// slide-in.
						Singleton<GlobalDataManager>.I.isCrusade = true;
					});
				});
			}
			break;
		}
		// Assigned after the switch has started the transition. Callbacks that fire later,
		// including nested ChangePlace calls, see the target as the place being left.
		m_CurrentPlace = place;
	}
}
