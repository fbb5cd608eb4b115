/*
 * Routes the area screen's button presses by GameObject name to place changes, coop actions and
 * quest starts, and runs the crusade event screens. Crusade data comes from network requests that,
 * on error, offer a Yes/No retry: Yes repeats the same request with the same callback, and No goes
 * to the Fatal scene. On success they write into GlobalDataManager and then call their callback.
 * Opening the crusade screen sets isOpenCrusade, which the two 0.2-second countdown coroutines
 * poll, so they end once CloseCrusadeTOP clears it. Boss display runs in order:
 * LoadAsyncCrusadeTopData loads motions, models and animations under m_PlaceCrusade, then
 * PlayMonsterAnimation puts each boss into m_BossMonsters, which closing and resetting destroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using App;
using App.Network;

public partial class UI_Area : UIController
{

    /// <summary>
	/// Handles button presses.
    /// </summary>
	/// <param name='buttonObj'>
	/// Button object.
	/// </param>
    public void OnButton ( GameObject buttonObj ) 
	{
		// Dispatch is by the pressed object's name, so a button renamed in the scene stops
		// matching any case; with no default case, an unmatched name does nothing.
		switch ( buttonObj.name )
		{
		case "Button Change Friend Info":
			ChangeHelperInfo ();
			break;

		case "Location Image":
			OpenLinkLocationImage ();
			break;

		case "Button (btn_back) Map":
			Singleton<OutGameManager>.I.ChangeScene ( OutGameManager.Scene.World, true );
			break;

		case "Button (btn_back) Location":
			// The back button leads to EventSelect only when an event is current and one of its
			// entries has the current location's id; with no current event the null check
			// short-circuits and it goes to Map.
			bool isByEvent = Singleton<GlobalDataManager>.I.m_CurrentEvent != null 
								&& Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Find ( e => e.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId ) != null;
			if ( isByEvent )
				ChangePlace ( Place.EventSelect );
			else
				ChangePlace ( Place.Map );
			break;
		
		case "Button (btn_back) Friend":
			ChangePlace ( Place.Location );
			break;
		
		case "Button (btn_back) EventSelect":
			ChangePlace ( Place.Map );
			break;
		
		case "Button (btn_coop_no)":
			bool isOnCancel = false;
			// OnCancel reports through the out flag whether the press really cancelled; the place
			// only changes when it did.
			m_CoopInfo.OnCancel ( out isOnCancel );
			
			// キャンセルではない場合は処理しない
			if ( !isOnCancel ) break;
			
			// A coop screen opened from the map always returns to Map. A room owner who did not
			// come from the map returns to Friend. Anyone else goes to Map.
			if ( m_isOpenMapCoop )
			{
				ChangePlace ( Place.Map );
			}
			else if ( Singleton<CoopManager>.I.IsRoomOwner () && !m_isBackToMapFromCoopRoom)
			{
				ChangePlace ( Place.Friend );
			}
			else
			{
				ChangePlace ( Place.Map );
			}
			break;
		case "Coop QuestInfo":
			m_CoopInfo.ShowQuestDetail ();
			break;
	
		case "Coop QuestInfo Detail":
			m_CoopInfo.ShowQuestInfo ();
			break;
		
		case "Button (btn_back) Deck":
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			// The place only changes inside the callback and only on success; a failed deck update
			// leaves the screen where it is.
			RequestDeckNoUpdate ( isSuccess => {
				if ( isSuccess )
				{
					// During the tutorial, or once IsGuildEnd is true, the Location screen is
					// skipped and Friend is shown instead.
					if ( Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial () || Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd () )
						ChangePlace ( Place.Friend );
					else
						ChangePlace ( Place.Location );
				}
			});
			break;
		
		case "Button (btn_challenge) Deck":
			// In the in-game character change tutorial only deck 0 may start the quest; any other
			// deck shows a warning talk and the break below stops the quest request.
			if ( Singleton<GlobalDataManager>.I.m_Tutorial.IsInGameCharaChangeTutorial () && m_DeckInfo.m_CurrentDeckNo != 0 )
			{
				var simpleTalk = CreateSimpleTalk ( Singleton<UIManager>.I.SystemGUIParent );
				
				var openInfo = new UI_SimpleTalk.OpenInfo ();
				var pageInfo = new UI_SimpleTalk.PageInfo ();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_AREA_CHANGE_WARN );
				pageInfo.SetCharacter ( 10400010 );
				openInfo.m_PageInfos.Add ( pageInfo );
				
				// The talk object is destroyed in its close callback, so a later warning creates a
				// fresh one.
				simpleTalk.Open ( openInfo, () => {
					DestroySimpleTalk ();
				});
				
				break;
			}
		
			// A solo start from the deck screen clears online mode before the quest is generated.
			Singleton<NetworkManager>.I.m_IsOnlineMode = false;
		
			var param = new QuestGenerateModel.RequestSendForm ();
			
			param.qt    = QuestGenerateModel.CreateQuestToken ();
			param.qid   = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
			param.did   = m_DeckInfo.m_CurrentDeckNo;
			
			// Without a helper, all three helper fields are sent as 0.
			if ( Singleton<GlobalDataManager>.I.m_HelperInfo != null )
			{	
				param.fid   = Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
				param.fcid  = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Card.cId;
				param.fwid  = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Weapon.wId;
			}
			else
			{
				param.fid   = 0;
				param.fcid  = 0;
				param.fwid  = 0;
			}
			
			// Event mode always sends hard = 0; otherwise the saved last difficulty decides, so
			// isLastDifficultHard true gives 1.
			param.hard  = Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode
							  ? 0
							  : ( Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard ? 1 : 0 );
			
			RequestQuestGenerate ( param );
			break;
		
		case "Button (btn_coop_yes)":
			m_CoopInfo.OnButton ();
			break;
		
		case "Button (btn_chat_global)":
			m_CoopInfo.OnGlobalChatButton ();
			break;
		
		case "Button (btn_change) Coop":
			m_CoopInfo.ChangeParty ();
			break;
		
		case "Button Normal Location":
			ChangeLocationDifficult ( Difficult.Normal );
			break;
		
		case "Button Hard Location":
			ChangeLocationDifficult ( Difficult.Hard );
			break;
		
		case "Button Change Location":
			// The stored index is replaced by what ChangeQuestViewMode returns for the next index,
			// not simply incremented.
			m_LocationInfo.m_ShowParamIndex = ChangeQuestViewMode ( m_LocationInfo.m_ShowParamIndex + 1 );
			break;
		
		case "DeckSelect QuestInfo":
			m_DeckInfo.ShowQuestDetail ();
			break;
		
		case "DeckSelect QuestInfo Detail":
			m_DeckInfo.ShowQuestInfo ();
			break;
		
		case "Button SearchNum":
			ChangePlace ( Place.SearchNum );
			break;

		case "Button Coop":
			// ﾏｯﾌﾟからｺｰｵﾌﾟルームに移動する際はｸｴｽﾄ進行状況を無視するようにする
			m_isBackToMapFromCoopRoom = true;
			// The callback runs after the join attempt. A joined room supplies the coop location,
			// quest and location from RoomInfo before the Coop place opens.
			m_CoopInfo.JoinNormalRoom ( ret => {
				switch ( ret )
				{
				case App.Network.Error.None:
					Singleton<CoopManager>.I.IsCoop = true;
					SetCoopLocation ( Singleton<CoopManager>.I.RoomInfo.locationInfo );
					Singleton<GlobalDataManager>.I.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
					Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
					ChangePlace ( Place.Coop );
					break;

				// When no lobby is found and the area allows coop, the player opens a room of
				// their own; otherwise the not-found message is shown.
				case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
					if ( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.IsEnableCoop )
					{
					    // Only displayed, coop-showing, non-epic quests are candidates. The first
					    // one is taken, and later ones replace it by the status and questId
					    // comparisons below.
					    QuestModel.Param prepareQuest = null;
					    foreach ( var q in Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests )
					    {
					        Debug.Log ( string.Format ( "QUEST = {0} {1} {2} {3}", q.questId, q.name, q.QuestStatus.ToString (), q.IsShowCoop ) );
					        if ( q.QuestStatus != QuestModel.Param.Status.Undisplayed &&
					             q.IsShowCoop &&
					             !q.IsEpic )
					        {
					            if ( prepareQuest == null )
					            {
					                prepareQuest = q;
					            }
					            else if ( q.QuestStatus < prepareQuest.QuestStatus )
					            {
					                prepareQuest = q;
					            }
					            else if ( q.questId > prepareQuest.questId )
					            {
					                prepareQuest = q;
					            }
					        }
					    }
					    // With no candidate quest, no room is created and the party-creation
					    // failure message is shown.
					    if ( prepareQuest != null )
					    {
				            // The chosen quest must be current before CreateRoom, which runs with
				            // it.
				            Singleton<GlobalDataManager>.I.m_CurrentQuest = prepareQuest;
				            m_CoopInfo.CreateRoom ( retCreate => {
							if ( retCreate == App.Network.Error.None )
							{
								Singleton<CoopManager>.I.IsCoop = true;
								m_isBackToMapFromCoopRoom = true;
								ChangePlace ( Place.Coop );
							}
							else
							{
				                // The place stays unchanged on a failed room creation; only the
				                // dialog appears.
				                Singleton<UIManager>.I.CommonUI.OpenDialog ( Dialog.Type.OK,
				                                                             Singleton<MessageManager>.I.GetMessage ( Message.Common_msg.PORTAL_FAILED_CREATE_PARTY ), null);
				            }
				        } );
					    }
					    else
					    {
				            Singleton<UIManager>.I.CommonUI.OpenDialog ( Dialog.Type.OK,
				                                                         Singleton<MessageManager>.I.GetMessage ( Message.Common_msg.PORTAL_FAILED_CREATE_PARTY ), null);
					    }
					}
					else
					{
			            Singleton<UIManager>.I.CommonUI.OpenDialog ( Dialog.Type.OK,
			                                                         Singleton<MessageManager>.I.GetMessage ( Message.Common_msg.ERR_COOP_SEARCH_NOT_FOUND_LOBBY ), null);
					}
					break;
				// Any other join error shows the same not-found message as an area without coop.
				default :
			        Singleton<UIManager>.I.CommonUI.OpenDialog ( Dialog.Type.OK,
			                                                        Singleton<MessageManager>.I.GetMessage ( Message.Common_msg.ERR_COOP_SEARCH_NOT_FOUND_LOBBY ), null);
					break;
				}
			});
			break;

		case "Button (btn_back) Crusade":
			CloseCrusadeTOP();
			break;
		}
    }

	/// <summary>
	/// Leaves the crusade screen and releases everything it loaded, then returns to Map.
	/// </summary>
	void CloseCrusadeTOP()
	{
		// DestroyImmediate removes each boss and reward object at once, before the lists are
		// cleared below.
		foreach ( GameObject bobj in m_CrusadeInfo.m_BossMonsters )
		{
			GameObject.DestroyImmediate ( bobj );
		}
		foreach ( GameObject rewardobj in m_CrusadeInfo.RewardObjs )
		{
			GameObject.DestroyImmediate ( rewardobj );
		}

		// The assets under m_PlaceCrusade are only unloaded when the ResourceManager singleton is
		// valid; the lists and flags below are reset either way.
		if (Singleton <ResourceManager>.IsValid ()) 
		{
			Singleton <ResourceManager>.I.Unload (m_PlaceCrusade);
			Singleton <ResourceManager>.I.CheckRemoveAllAsset (false);
			Util.GCCollect ();
		}
		m_CrusadeInfo.m_BossMonsters.Clear ();
		m_CrusadeInfo.RewardObjs.Clear ();

		if (m_CrusadeInfo.m_BackgroundObj != null) 
		{
			GameObject.DestroyImmediate (m_CrusadeInfo.m_BackgroundObj.gameObject);
			m_CrusadeInfo.m_BackgroundObj = null;
		}
		// Clearing isOpenCrusade ends both countdown coroutines at their next poll and allows
		// OnButtonCrusade to open the screen again.
		isOpenCrusade = false;
		Singleton<GlobalDataManager>.I.isCrusade = false;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.isCrusadeMode = false;
		ChangePlace (Place.Map);
	}

	// Crusadeイベント情報ｸﾘｯｸ
	public void OnButtonCrusade()
	{
		// crusadeEventId is set by RequestCrusade. The isOpenCrusade flag makes a repeated press
		// do nothing, from the request until the screen is closed.
		if (Singleton<GlobalDataManager>.I.crusadeEventId > 0 && !isOpenCrusade) 
		{
			isOpenCrusade = true;
			RequestCrusadeEvent (() => {
				ChangePlace ( Place.Crusade );
			});
		}
	}
	// クルセイドパーティー編成
	public void OnButtonCrusadeParty()
	{
		// Once isOpenCrusadeParty is set, this method does nothing until that flag is cleared, so
		// double presses send one card request.
		if (Singleton<GlobalDataManager>.I.crusadeEventId > 0 && !isOpenCrusadeParty) 
		{
			isOpenCrusadeParty = true;
			RequestCrusadeCards (() => {
				EditCrusadeParty();
			});
		}
	}
	// リセット
	public void OnButtonCrusadeReset()
	{
		if ( Singleton<GlobalDataManager>.I.crusadeEventId > 0 ) 
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog ( 
				Dialog.Type.YesNo,
				Singleton<MessageManager>.I.GetMessage ( Message.Common_msg.CRUSADE_RESET_START ),
				(Dialog.Result sel) => 
				{
					// Only Yes sends the reset; No just closes the dialog.
					if ( sel == Dialog.Result.Yes )
					{
						RequestCrusadeReset ();
					}
					
				}, false);
		}
	}

	// 報酬
	public void OnButtonCrusadeReward()
	{
		// A rankingId of 0 or less means there is no ranking to show, so nothing opens.
		if ( Singleton<GlobalDataManager>.I.m_CrusadeStatus.rankingId > 0 ) 
		{
			// At most one reward window exists; its close callback destroys it and nulls the
			// field, so the next press can open a new one.
			if (m_CrusadeReward == null) 
			{
				m_CrusadeReward = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_GuildRankingReward")) as GameObject;
				// Parenting under this object with unit scale and zero local position places the
				// window at the UI's origin.
				m_CrusadeReward.transform.parent = this.gameObject.transform;
				m_CrusadeReward.transform.localScale = Vector3.one;
				m_CrusadeReward.transform.localPosition = Vector3.zero;
			
				var script = m_CrusadeReward.GetComponent<UI_GuildRankingReward>();
				script.m_OnClose = () => {
					GameObject.Destroy(m_CrusadeReward);
					m_CrusadeReward = null;
				};
				script.Open(Singleton<GlobalDataManager>.I.m_CrusadeStatus.rankingId);
			}
		}		
	}

	// クルセイド情報
	public void OnButtonCrusadeInfo()
	{
		// Only a non-empty info message opens the scroll dialog.
		if ( Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.infoMessage != string.Empty ) 
		{
			Singleton<UIManager>.I.CommonUI.OpenScrollDialog ( "Crusade InfoMation", Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.infoMessage, null);
		}
		
	}
    
    /// <summary>
    /// Fetches the crusade state; on success only crusadeEventId is stored before onComplete runs.
    /// </summary>
    void RequestCrusade( System.Action onComplete = null )
    {
		Singleton<NetworkManager>.I.Request<CrusadeModel>( 
			CrusadeModel.URL,
			ret => {
			if ( ret.Error != Error.None ) 
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog ( 
					Dialog.Type.YesNo,
					ret.Error,
					(Dialog.Result sel) => 
				   	{
						if ( sel == Dialog.Result.Yes )
						{
							// A retry passes the same onComplete on, so the original caller still
							// continues after a later success.
							RequestCrusade( onComplete );
						}
						else
						{
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					});
			}
			else
			{
				Singleton<GlobalDataManager>.I.crusadeEventId = ret.result.eventId;
				if ( onComplete != null )
				{
					onComplete ();
				}
			}
		});
    }

	/// <summary>
	/// Loads crusade status into GlobalDataManager and sets the reset controls and countdowns from
	/// it before calling onComplete.
	/// </summary>
	void RequestCrusadeEvent( System.Action onComplete = null )
	{
		Singleton<NetworkManager>.I.Request<CrusadeEventModel> (
			CrusadeEventModel.URL,
		    ret => {
				if ( ret.Error != Error.None ) 
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog ( 
						Dialog.Type.YesNo,
						ret.Error,
						(Dialog.Result sel) => 
								{
									if ( sel == Dialog.Result.Yes )
									{
										RequestCrusadeEvent( onComplete );
									}
									else
									{
										SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
									}
								});
				}
				else
				{
					Singleton<GlobalDataManager>.I.m_CrusadeStatus = ret.result.crusadeStatus;

					// While a reset is not allowed, the label is shown, the button is disabled,
					// and updateResetTime keeps the remaining time current and enables the button
					// once CanReset turns true.
					if (!ret.result.crusadeStatus.eventInfo.CanReset) 
					{
						m_CrusadeInfo.m_ResetLabel.enabled = true;
						m_CrusadeInfo.m_ResetButton.isEnabled = false;
						StartCoroutine (updateResetTime ());
					} 
					else 
					{
						m_CrusadeInfo.m_ResetLabel.enabled = false;
						m_CrusadeInfo.m_ResetButton.isEnabled = true;
						m_CrusadeInfo.m_ResetTime.text = Singleton<MessageManager>.I.GetMessage (
							Message.Common_msg.CRUSADE_RESET_MESSAGE);
					}
					
					// 終わりの時間
					if (ret.result.crusadeStatus.eventInfo.IsOpenCrusade) {
						// The end countdown only starts while the crusade is open; otherwise the
						// end label is left as it is.
						StartCoroutine (updateEndTime ());
					}

					if (onComplete != null)
					{
						onComplete ();
					}
				}
			});
	}

	/// <summary>
	/// Polls the stored status every 0.2 seconds. It stops as soon as isOpenCrusade is false or a
	/// reset becomes possible, and then shows the reset message and enables the button.
	/// </summary>
	IEnumerator updateResetTime()
	{
		if (!isOpenCrusade) 
		{
			yield break;
		}
			
		// Without stored status there is nothing to count down, so the coroutine ends at once.
		if (Singleton<GlobalDataManager>.I.m_CrusadeStatus == null)
		{
			yield break;
		}
		
		while (true) 
		{
			if (!isOpenCrusade) 
			{
				yield break;
			}
				
			if (Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.CanReset) 
			{
				m_CrusadeInfo.m_ResetTime.text = Singleton<MessageManager>.I.GetMessage (
						Message.Common_msg.CRUSADE_RESET_MESSAGE);
				m_CrusadeInfo.m_ResetButton.isEnabled = true;
				yield break;
			}

			// RemainingResetTime is read again on each pass, so the label tracks it without
			// another request.
			var time = Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.RemainingResetTime;
			m_CrusadeInfo.m_ResetTime.text = GetRemainingTimeString (time);

			yield return new WaitForSeconds (0.2f);
		}
	}

	/// <summary>
	/// クルセイド終了時間
	/// </summary>
	/// <returns>The remaining time.</returns>
	IEnumerator updateEndTime()
	{
		// Like updateResetTime, but for the event end: it writes the remaining time until
		// IsOpenCrusade turns false, then shows a fixed end text and stops.
		if (Singleton<GlobalDataManager>.I.m_CrusadeStatus == null)
		{
			yield break;
		}

		while (true) 
		{
			if (!isOpenCrusade) 
			{
				yield break;
			}
				
			// 終了
			if (!Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.IsOpenCrusade) 
			{
				m_CrusadeInfo.m_EventEndTime.text = "Crusade End";
				yield break;
			}

			var time = Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.RemainingEndTime;
			m_CrusadeInfo.m_EventEndTime.text = GetRemainingTimeString (time);

			yield return new WaitForSeconds (0.2f);
		}
	}
	/// <summary>
	/// リセット、終了用
	/// </summary>
	/// <returns>The remaining time string.</returns>
	/// <param name="time">Time.</param>
	static public string GetRemainingTimeString (TimeSpan time)
	{
		// c counts the units already written; the string stops after two. Zero units are skipped.
		// For example, 1 day 5 hours 30 minutes gives the day and hour parts with a trailing
		// space. 1 day 0 hours 5 minutes gives days and minutes. 3 minutes 20 seconds gives
		// minutes and seconds. 45 seconds gives only seconds.
		var c = 0;
		var toString = string.Empty;
		if (time.Days > 0) 
		{
			toString += time.Days.ToString () + Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TIME_DAY) + " ";
			c++;
			
			// With c just raised to 1 this check never returns here; the day part can only be
			// followed by one more unit.
			if (c >= 2) 
			{
				return toString;
			}
		}
		
		if (time.Hours > 0) 
		{
			toString += time.Hours.ToString () + Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TIME_HOUR) + " ";
			c++;
		
			if (c >= 2) 
			{
				return toString;
			}
		}
		
		if (time.Minutes > 0) 
		{
			toString += time.Minutes.ToString () + Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TIME_MINUTE) + " ";
			c++;
			
			if (c >= 2) 
			{
				return toString;
			}
		}

		// Seconds are appended whenever fewer than two units were written, so a zero span yields
		// "0" plus the second label.
		return toString + time.Seconds.ToString("f0") + Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TIME_SECOND);
	}

	/// <summary>
	/// Stores the crusade cards, deck and weapons, then calls onComplete only when party editing is
	/// allowed and there is at least one card.
	/// </summary>
	void RequestCrusadeCards( System.Action onComplete = null )
	{
		Singleton<NetworkManager>.I.Request<CrusadeCardListModel>( 
			CrusadeCardListModel.URL,
			ret => {
			if ( ret.Error != Error.None ) 
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog ( 
					Dialog.Type.YesNo,
					ret.Error,
					(Dialog.Result sel) => 
					    {
						if ( sel == Dialog.Result.Yes )
						{
							RequestCrusadeCards( onComplete );
						}
						else
						{
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					});
			}
			else
			{
				Singleton<GlobalDataManager>.I.m_Player.crusadeCards = ret.result.crusadeCards;
				Singleton<GlobalDataManager>.I.m_Player.crusadeDeck = ret.result.deck;
				Singleton<GlobalDataManager>.I.m_Player.crusadeWeapons = ret.result.crusadeWeapons;

				// The card data is already stored at this point; any isOpenInGame value other than
				// 1 shows the message and skips onComplete.
				if ( ret.result.isOpenInGame != 1 ) 
				{
					//イングーム中に編成はできません
					Singleton<UIManager>.I.CommonUI.OpenDialog ( 
						Dialog.Type.OK,
						Singleton<MessageManager>.I.GetMessage ( 
							Message.Common_msg.CRUSADE_NOT_OPEN_INGAMEP),
						(Dialog.Result sel) =>
					    {
						});
					return;
				}

				// An empty card list also stops here with its own message, so EditCrusadeParty
				// never opens without cards.
				if (Singleton<GlobalDataManager>.I.m_Player.crusadeCards.Count <= 0) 
				{
					//カードを編成してから
					Singleton<UIManager>.I.CommonUI.OpenDialog ( 
						Dialog.Type.OK,
						Singleton<MessageManager>.I.GetMessage ( 
							Message.Common_msg.CRUSADE_NOT_GO_PARTY_EDIT),
						(Dialog.Result sel) =>
					    {
						});
					return;
				}


				if (onComplete != null)
				{
					onComplete ();
				}
			}
		} );
	}

	void RequestCrusadeReset()
	{
		// The reset is sent for the event id stored by RequestCrusade.
		var sendParam = new CrusadeResetSendModel ();
		sendParam.eventId = Singleton<GlobalDataManager>.I.crusadeEventId;

		Singleton<NetworkManager>.I.Request<CrusadeResetSendModel, CrusadeResetModel>( 
			CrusadeResetModel.URL,
			sendParam,
			ret => {
			if ( ret.Error != Error.None ) 
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog ( 
					Dialog.Type.YesNo,
					ret.Error,
					(Dialog.Result sel) => 
						{
							if ( sel == Dialog.Result.Yes )
							{
								// A retry resends the reset for the stored event id.
								RequestCrusadeReset();
							}
							else
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						});
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog ( 
					Dialog.Type.OK,
					Singleton<MessageManager>.I.GetMessage (Message.Common_msg.CRUSADE_RESET_END),
					(Dialog.Result sel) =>
				{
				});
				
				// The old bosses and rewards are destroyed before the status is fetched again, so
				// the rebuilt screen does not stack new objects on old ones.
				foreach ( GameObject bobj in m_CrusadeInfo.m_BossMonsters )
				{
					GameObject.DestroyImmediate ( bobj );
				}
				foreach ( GameObject rewardobj in m_CrusadeInfo.RewardObjs )
				{
					GameObject.DestroyImmediate ( rewardobj );
				}
				m_CrusadeInfo.m_BossMonsters.Clear ();
				m_CrusadeInfo.RewardObjs.Clear ();

				// イベント情報再取得
				RequestCrusadeEvent (() => {
					m_CrusadeInfo.SetInfo();	// 情報設定
					m_CrusadeInfo.SetReward();	// 報酬
					m_CrusadeInfo.SetProgress(); // 進捗設定

					// ボス情報設定
					StartCoroutine(LoadAsyncCrusadeTopData(() => {   // ロード完了後
						// モンスター情報を取得
						foreach ( CrusadeBosssInfo monsterInfo in Singleton<GlobalDataManager>.I.m_CrusadeStatus.bossMonster.infos )
						{
							StartCoroutine ( PlayMonsterAnimation ( monsterInfo ));
						}
					}));
				});
			}
		});
	}

	/// <summary>
	/// Loads the crusade background prefab under m_PlaceCrusade and instantiates it under
	/// m_BackgroudRoot. It keeps the instance in m_BackgroundObj so CloseCrusadeTOP can destroy it.
	/// </summary>
	void PlayBackground()
	{
		var background = "Area/Crusade/UI_CrusadeBg.prefab";
		Singleton<ResourceManager>.I.LoadAsyncRequest (background, m_PlaceCrusade, asset => {
			backgourndPrefab = asset.asset as GameObject;
			
			var monster = GameObject.Instantiate(backgourndPrefab) as GameObject;
			monster.transform.parent = this.m_CrusadeInfo.m_BackgroudRoot.transform;
			monster.transform.localScale = Vector3.one;
			monster.transform.localPosition = Vector3.zero;
			
			this.m_CrusadeInfo.m_BackgroundObj = monster;
			
		}, true, false, true);	
	}

	/// <summary>
	/// Loads everything the crusade bosses need, in a fixed order: human motions one boss at a
	/// time, then monster motions for the collected ids, then models, then monster animations.
	/// onComplete runs after all of them.
	/// </summary>
	public IEnumerator LoadAsyncCrusadeTopData( System.Action onComplete = null )
	{
		yield return new WaitForSeconds( .5f );
		List<int> monsterIds = new List<int> ();	// ロード済みのモンスターidを保持
		foreach ( CrusadeBosssInfo monsterInfo in Singleton<GlobalDataManager>.I.m_CrusadeStatus.bossMonster.infos )
		{
			// プレイヤーの場合
			if (monsterInfo.id / 10000000 % 10 == 3) 
			{
				yield return StartCoroutine( LoadMotionsEnemyHuman ( monsterInfo.modelId ) );

				continue;
			}
			
			// 破壊部位はスルー
			if (monsterInfo.id / 1000 % 10 == 9)
			{
				continue;
			}

			// Ids are collected once each, so two bosses sharing an id request their motions a
			// single time.
			if (monsterIds.IndexOf (monsterInfo.id) == -1) 
			{
				// モンスターIDの設定
				monsterIds.Add( monsterInfo.id );
			}
			
		}
		
		// モーションの取得
		yield return StartCoroutine( Singleton<GlobalDataManager>.I.LoadMonsterMotions ( monsterIds, null, false, m_PlaceCrusade ) );

		// Asset読み込み
		yield return StartCoroutine( LoadAsyncMonsters() );

		// モンスターアニメーション
		yield return StartCoroutine( LoadAsyncMonsterAnimations() );

		if (onComplete != null)
		{
			onComplete();
		}
	}
	
	/// <summary>
	/// Loads the motion clips a human-type boss needs under m_PlaceCrusade: its in-game motions, an
	/// extra sitting motion for one model, and an inn animation chosen by a digit of the model id.
	/// </summary>
	public IEnumerator LoadMotionsEnemyHuman( int modelId )
	{
		List<string> List_path = new List<string>();

		CardModel.Param card = new CardModel.Param ();
		card.cardId = modelId;
		card.comboNum = 1;
		// motionType is the model id's ten-millions digit, the same digit that marks human-type
		// bosses.
		card.motionType = card.cardId / 10000000 % 10;

		// 通常モーションのリスト
		List_path.AddRange (card.GetMotionPathInGame ());
		// イベントモーションのリスト
		if ( modelId == 20600000 )
		{
			List_path.Add ( card.GetMotionPathEventSitting ());
		}

		// 武器
		int weaponType = modelId / 100000 % 10; //モーションタイプ
		string animationName = Motion.GetAnimationNameByType( 0, 2, weaponType, CardModel.Param.JobStyleScene.Inn );
		// PlayMonsterAnimation later loads this same path synchronously to add the idle clip, so
		// the two path builds must stay in step.
		string path = "Character/Animations/Player/" + animationName + ".anim";
		List_path.Add ( path );

		// モーションアセットの読み込み
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync ( List_path, m_PlaceCrusade ) );
	}

	/// <summary>
	/// Loads the async monsters.
	/// </summary>
	/// <returns>The async monsters.</returns>
	IEnumerator LoadAsyncMonsters()
	{
		// Builds the model asset list for all bosses and loads it in one request under
		// m_PlaceCrusade.
		List<string> paths = new List<string> ();
		foreach ( CrusadeBosssInfo monsterInfo in Singleton<GlobalDataManager>.I.m_CrusadeStatus.bossMonster.infos )
		{
			// キャラクター
			if (monsterInfo.id / 10000000 % 10 == 3)
			{
				// 人型敵
				string path = CardModel.Param.GetModelPath( monsterInfo.modelId, CardModel.Param.JobStyleScene.InGame);
				// A human model's voice paths are added only with its first occurrence, so a model
				// shared by several bosses adds its voices once.
				if ( false == paths.Contains( path ) )
				{
					paths.Add( path );
					paths.AddRange( SoundManager.GetAssetVoicePaths( monsterInfo.modelId ) );
				}
				continue;
			}

			// 壊し部位はスルー
			if ( Monster.IsBreakablePart( monsterInfo.id ) )
			{
				continue;
			}

			// モンスター
			string monsterPath = AssetModel.Monster.GetAssetPath( monsterInfo.modelId );
			if ( false == paths.Contains( monsterPath ) )
			{
				paths.Add( monsterPath );
			}
			
			paths.Add( monsterPath );
		}
		// モデルアセットの読み込み
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync ( paths, m_PlaceCrusade ) );
	}

	/// <summary>
	/// Collects the animation assets for each non-human, non-part boss from the motion names in
	/// monsterMotions. An id missing there is logged and loads nothing, so its boss shows no
	/// motion.
	/// </summary>
	IEnumerator LoadAsyncMonsterAnimations()
	{
		List<string> paths = new List<string> ();
		foreach ( CrusadeBosssInfo monsterInfo in Singleton<GlobalDataManager>.I.m_CrusadeStatus.bossMonster.infos )
		{
			if ( monsterInfo.id / 10000000 % 10 == 3 )
			{
				// 人型敵
				continue;
			}
			
			if ( Monster.IsBreakablePart( monsterInfo.id ) )
			{
				// 壊し部位はスルー
				continue;
			}
			
			if ( Singleton<GlobalDataManager>.I.monsterMotions.ContainsKey( monsterInfo.id ))
			{
				foreach ( string name in Singleton<GlobalDataManager>.I.monsterMotions[monsterInfo.id] )
				{
					// Each motion name gets the "anm_" prefix, which PlayMonsterAnimation also
					// adds when it looks up the idle clip.
					string path = AssetModel.Monster.GetMotionAssetPath( monsterInfo.id, "anm_" + name );
					if ( false == paths.Contains( path ) )
					{
						paths.Add( path );
					}
				}
			}else{
				Debug.LogError("GlobalDataManager.I.monsterMotions doesn't have this key: enemy.monsterId: " + monsterInfo.id);
			}
		}
		// モーションアセットの読み込み
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync ( paths, m_PlaceCrusade ) );
	}

	/// <summary>
	/// Puts one crusade boss under m_BossMonsterRoot and plays its idle. Its assets were loaded by
	/// LoadAsyncCrusadeTopData under m_PlaceCrusade; breakable parts have none and are skipped.
	/// The object goes into m_BossMonsters, which CloseCrusadeTOP destroys.
	/// </summary>
	IEnumerator PlayMonsterAnimation( CrusadeBosssInfo monsterInfo )
	{
		// The same ten-millions digit test as the loaders; a human-type boss is never treated as a
		// part.
		bool isHuman = monsterInfo.id / 10000000 % 10 == 3;
		if ( !isHuman && Monster.IsBreakablePart( monsterInfo.id ) )
		{
			yield break;
		}
		string path = isHuman ?
			CardModel.Param.GetModelPath( monsterInfo.modelId, CardModel.Param.JobStyleScene.InGame ) :
			AssetModel.Monster.GetAssetPath( monsterInfo.modelId );
		GameObject prefab = null;
		// The asset comes through the callback; prefab stays null when the load yields nothing
		// that is a GameObject.
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( path, m_PlaceCrusade, asset => { prefab = asset.asset as GameObject; } ) );
		// The root can be gone if the crusade screen was closed while loading, so the boss is not
		// instantiated then.
		if ( prefab == null || m_CrusadeInfo.m_BossMonsterRoot == null )
		{
			yield break;
		}

		GameObject monster = Instantiate( prefab ) as GameObject;
		monster.transform.parent = m_CrusadeInfo.m_BossMonsterRoot.transform;
		monster.transform.localPosition = Vector3.zero;
		monster.transform.localScale = Vector3.one;
		monster.transform.localRotation = Quaternion.identity;
		// The boss takes the root's layer on all its children.
		GameObjectHelper.SetLayerRecursively( monster, m_CrusadeInfo.m_BossMonsterRoot.layer );
		m_CrusadeInfo.m_BossMonsters.Add( monster );

		// A boss without an Animation component stays in place unanimated, but it is still listed
		// for destruction.
		Animation anim = monster.animation;
		if ( anim == null )
		{
			yield break;
		}
		string idleName = null;
		if ( isHuman )
		{
			// The inn idle of its weapon, as LoadMotionsEnemyHuman loaded it.
			idleName = Motion.GetAnimationNameByType( 0, 2, monsterInfo.modelId / 100000 % 10, CardModel.Param.JobStyleScene.Inn );
			// The clip is loaded from the path LoadMotionsEnemyHuman built and is added under the
			// idle name, so Play below can find it.
			AnimationClip clip = Singleton<ResourceManager>.I.Load( "Character/Animations/Player/" + idleName + ".anim" ) as AnimationClip;
			if ( clip != null )
			{
				anim.AddClip( clip, idleName );
			}
		}
		else if ( Singleton<GlobalDataManager>.I.monsterMotions.ContainsKey( monsterInfo.id ) )
		{
			// Monster clips are set up by CharacterManager. The idle is then found by name among
			// the stored motion names, using the same "anm_" prefix as LoadAsyncMonsterAnimations.
			Singleton<CharacterManager>.I.SetupMonsterMotion( monster, monsterInfo.id );
			// Motion number 0 (MonsterData.MotionType.Idle) ends the clip name in "000".
			foreach ( string name in Singleton<GlobalDataManager>.I.monsterMotions[monsterInfo.id] )
			{
				if ( name.EndsWith( "000" ) )
				{
					idleName = "anm_" + name;
					break;
				}
			}
		}
		// Play runs only when an idle name was found and the clip is really on the component;
		// otherwise the boss stays in its rest pose.
		if ( idleName != null && anim.GetClip( idleName ) != null )
		{
			anim.Play( idleName );
		}
	}
}
