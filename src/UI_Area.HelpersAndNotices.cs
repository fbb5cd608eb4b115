/*
 * Builds the helper-selection list for the current quest, places location and gacha markers on the
 * area map, and runs the chain of login-time notices and area talk events. CreateHelperInfoList
 * rebuilds the list items from scratch and is also registered as the
 * OutGameManager.OnHelperInfoUpdated handler. The Show* methods all take an onComplete callback
 * and call it once their dialog or screen is finished, so callers can chain them one after
 * another. ShowDailyBobus hides the menus, event banner and difficulty button, and
 * ShowNotificationAfterDailyBonus restores them. Shared state includes m_DailyBonus,
 * m_AreaTalkEvents, m_isClearActing, m_CurrentLocationNo and the selections held in
 * GlobalDataManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/**
 *  エリア画面 UI コントローラークラス
 */
public partial class UI_Area : UIController 
{
	/// <summary>
	/// Rebuilds the helper list in four steps: destroy the old items, pick NPCs or the given
	/// helpers, optionally put a coop entry first and a "nobody" entry last, then instantiate one
	/// item per entry with its tap handler.
	/// </summary>
	void CreateHelperInfoList( List<HelperInfo> helpers )
	{
		// Removing the handler here and adding it back at the end keeps one registration however
		// often the list is rebuilt, because removing a delegate that is not registered does
		// nothing.
		Singleton<OutGameManager>.I.OnHelperInfoUpdated -= CreateHelperInfoList;
		// Clears any earlier selection, so a helper from the old list is not carried into the new
		// one.
		Singleton<GlobalDataManager>.I.m_HelperInfo = null;

		m_FriendInfo.m_HelperInfos = helpers;
		// Only children that carry UI_FriendListItem are destroyed. Their callbacks are cleared
		// first so the closures stop pointing at this controller while Unity waits to destroy them
		// at the end of the frame.
		foreach (Transform t in m_FriendInfo.m_FriendList.transform)
		{
			var t2 = t.GetComponent<UI_FriendListItem>();
			if( t2 != null )
			{
				t2.m_OnButton = null;
				t2.m_OnButtonBG = null;
				GameObject.Destroy( t.gameObject );
			}
		}
		m_FriendInfo.m_FriendListItems.Clear();

		System.GC.Collect();

		var npcInfo = Singleton<GlobalDataManager>.I.m_CurrentQuest.npc;
		// When the quest defines NPCs they fully replace the supplied helpers. For example, 3 NPCs
		// and 10 helpers give a list of 3.
		var helpers2 = ( npcInfo.Count <= 0 ) ? m_FriendInfo.m_HelperInfos : npcInfo;

		if( Singleton<GlobalDataManager>.I.m_CurrentQuest.IsShowCoop == true )
		{
			// The coop entry is added only for players in a guild (guildId above 0). It goes at
			// index 0 so it is drawn at the top, and its coopType is copied from the quest's
			// multiFlag.
			if( Singleton<GlobalDataManager>.I.m_Player.status.guildId > 0 )
			{
				var coop = Singleton<GlobalDataManager>.I.m_CurrentQuest.multiFlag;
				var newHelpers2 = new List<HelperInfo>();
				var h = new HelperInfo();
				h.coopType = coop;
				newHelpers2.Add( h );
				newHelpers2.AddRange( helpers2 );
				helpers2 = newHelpers2;
			}
		}

		// コープ以外のメンバーがいない場合、助っ人なしをリストにいれる
		var isCoop = helpers2.FindAll( (e) => !e.IsCoop );
		// isCoop actually holds the entries that are not coop. If there are none (the list is
		// empty or all coop), a nobody entry is appended so a no-helper choice is offered.
		if (isCoop.Count == 0) {
			var hi = new HelperInfo ();
			hi.nobodyState = 1;
			helpers2.Add (hi);
		}

		// Counts skipped entries so the items after a skipped one move up and leave no gap.
		int count = 0;
		foreach( var x in helpers2.Select( (v, i) => new { v, i }  ) )
		{
			FriendInfo friend = x.v;

			if( friend.IsNobody == true && Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableNoHelper == false )
			{
				count += 1;
				continue;
			}

			var item = Instantiate(Resources.Load("UI/Prefabs/UI_FriendListItemQuest")) as GameObject;
			item.transform.parent = m_FriendInfo.m_FriendList.transform;
			item.transform.localScale = Vector3.one;
			// y = 255 - 160 * (index - skipped). Index 0 sits at 255 and index 1 at 95; if entry 1
			// was skipped, entry 2 uses 2 - 1 = 1 and also sits at 95.
			item.transform.localPosition = Vector3.up *255 + Vector3.down * 160 * (x.i - count);
			
			var friendListItem = item.GetComponent<UI_FriendListItem>();

			if( x.v.IsCoop == true )
			{
				UI_FriendListItem.DispType type = UI_FriendListItem.DispType.COOP;

				// coopType 2 is drawn as disabled once the guild quest tutorial has ended, or
				// while the guild tutorial has not ended. In every case its button only shows the
				// deny dialog.
				if( x.v.coopType == 2 )
				{
					if( Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildQuestEnd() || !Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() )
					{
						type = UI_FriendListItem.DispType.DISABLE_COOP;
					}
				}

				friendListItem.CreateItem( null, type );
				
				if( x.v.coopType == 2 )
				{
					friendListItem.m_OnButton = ( ( UI_FriendListItem Item ) =>
					                             {
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CAMP_COOP_DENY_BODY ), null );
					});
				}
				else
				{
					// Other coop types store the chosen entry and create a room. On success the
					// player is flagged as coop, the room's quest is filled from the current quest
					// if the server left it empty, and the view moves to Coop. On failure an error
					// dialog is shown and the view stays where it is.
					friendListItem.m_OnButton = ( ( UI_FriendListItem item ) => {// 募集中 to フレンド
						Singleton<GlobalDataManager>.I.m_HelperInfo = item.m_FriendInfo as HelperInfo;
						m_isBackToMapFromCoopRoom = false;
						m_CoopInfo.CreateRoom( (App.Network.Error ret) =>
						                      {
							if( ret == App.Network.Error.Success )
							{
								Singleton<CoopManager>.I.IsCoop = true;
								if( Singleton<CoopManager>.I.RoomInfo.questInfo == null )
								{
									Singleton<CoopManager>.I.RoomInfo.questInfo = Singleton<GlobalDataManager>.I.m_CurrentQuest;
								}


								ChangePlace( Place.Coop );
							}
							else
							{
								Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PORTAL_FAILED_CREATE_PARTY ), null );
							}
						});
					});
				}
			}
			else if( friend.IsNobody == false )
			{
				// Every shown non-coop entry is marked as an NPC exactly when the NPC list
				// replaced the helpers.
				x.v.Unit.isNpc = ( npcInfo.Count > 0 );

				UI_FriendListItem.DispType type = UI_FriendListItem.DispType.SELECT;
				// NPC entries use SELECT_FOURSTAR when the quest allows the four-star vote and
				// SELECT_NPC otherwise. Regular helpers keep SELECT.
				if( npcInfo.Count > 0 )
				{
					if( Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableToVoteFourStarProject() )
					{//4スター計画を使用するか？
						type = UI_FriendListItem.DispType.SELECT_FOURSTAR;
					}
					else
					{
						type = UI_FriendListItem.DispType.SELECT_NPC;
					}
				}
				friendListItem.CreateItem( friend, type );

				friendListItem.m_OnButton = ( ( UI_FriendListItem item ) =>
				                             {
					// For FriendshipVoice events the helper card's voice loads asynchronously and
					// plays when ready. The selection and the change to Deck happen right away and
					// do not wait for the voice.
					int eventCode = Singleton<GlobalDataManager>.I.m_CurrentQuest.eventCode;
					if( eventCode == ( int )QuestModel.Param.EventCode.FriendshipVoice )
					{// 親密度Voice
						SoundManager.VoiceType voiceType = SoundManager.VoiceType.EventVoice;
						StartCoroutine( Singleton<SoundManager>.I.LoadAsyncVoice( friend.card.cardId, voiceType, ( (AssetModel a ) =>
						                                                                                            {
							Singleton<SoundManager>.I.PlayVoice( friend.card.cardId, voiceType );
						}) ) );
					}
					
					Singleton<GlobalDataManager>.I.m_HelperInfo = item.m_FriendInfo as HelperInfo;
					ChangePlace( Place.Deck );
				});
			}
			else if( Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableNoHelper == true )
			{
				UI_FriendListItem.DispType type = UI_FriendListItem.DispType.NOBODY;

				friendListItem.CreateItem( null, type );

				friendListItem.m_OnButton = ( ( UI_FriendListItem item ) => {// 助っ人なし
					// Choosing "no helper" is stored as a null helper, the same value that
					// starting a rebuild leaves behind.
					Singleton<GlobalDataManager>.I.m_HelperInfo = null;
					ChangePlace( Place.Deck );
				});
			}
			// A tap on the item background does the same thing as a tap on its button.
			friendListItem.m_OnButtonBG = friendListItem.m_OnButton;

			if( friendListItem.Icon != null )
			{
				// An icon tap opens the detail view and does not select the entry.
				friendListItem.Icon.m_OnClick = ( x2 ) =>
				{
					friendListItem.OnShowDetail(x2);
				};
			}

			m_FriendInfo.m_FriendListItems.Add( friendListItem );
		}

		Singleton<OutGameManager>.I.OnHelperInfoUpdated += CreateHelperInfoList;
	}

	/// <summary>
	/// A preloaded texture is used at once. Otherwise the image at texturePath, or the location's
	/// default image path, loads asynchronously. Both paths clear LocationPrefabObject so the
	/// static image is shown instead of a prefab.
	/// </summary>
	private void LoadLocationImageTexture(IHasLocationPrefabObject viewInfo, Texture preloadedEventBg, LocationModel.Param location, string texturePath = null)
	{
		// ロケーション画像取得
		string path = (texturePath == null) ? location.GetImageAssetPath() : texturePath;
		if (preloadedEventBg != null) {
			viewInfo.LocationPrefabObject = null;
			viewInfo.TextureImage.mainTexture = preloadedEventBg;
		} else {
			Singleton<ResourceManager>.I.LoadAsyncRequest (path, this, (asset) => {
				// The view may have been torn down before the asynchronous load finishes, so it is
				// checked again before it is used.
				if (viewInfo != null && viewInfo.TextureImage != null) {
					viewInfo.LocationPrefabObject = null;
					viewInfo.TextureImage.mainTexture = asset.asset as Texture2D;
				}
			});
		}
	}
	/// <summary>
	/// Instantiates the location prefab under OutGameManager and points its BGCamera at the view's
	/// RenderTexture. The view's image then shows that render texture with RenderShader, so the
	/// live 3D scene takes the place of a static picture.
	/// </summary>
	private void LoadLocationPrefab(IHasLocationPrefabObject viewInfo, LocationModel.Param location)
	{
		// ロケーションPrefab取得
		Singleton<ResourceManager>.I.LoadAsyncRequest( location.GetPrefabAssetPath(), this, (asset) => {
			if( viewInfo != null )
			{
				viewInfo.LocationPrefabObject = GameObject.Instantiate(asset.asset as GameObject) as GameObject;
				viewInfo.LocationPrefabObject.transform.parent = Singleton<OutGameManager>.I.transform;
				viewInfo.LocationPrefabObject.transform.localPosition = Vector3.zero;
				viewInfo.LocationPrefabObject.transform.localScale = Vector3.one;

				Camera camera_ = viewInfo.LocationPrefabObject.transform.FindChild("BGCamera").GetComponent<Camera>();
				if (camera_!=null)
				{
					// The rect is read before targetTexture is assigned and written back after, so
					// the viewport set on the prefab's camera is kept.
					Rect cameraViewState = camera_.rect;
					camera_.targetTexture = viewInfo.RenderTexture;
					camera_.rect = cameraViewState;
				}
				viewInfo.TextureImage.mainTexture = viewInfo.RenderTexture;
				viewInfo.TextureImage.shader = viewInfo.RenderShader;
			}
		});
	}

	private void SetOverAll( bool on )
	{
		m_OverAll.SetActive( on );
	}

	/// <summary>
	/// Creates one map marker, either the event marker (kept in m_ChapterTitleInfo.m_EventIcon and
	/// given no texture) or a normal one, under the 3D map root, and wires its tap handler. The
	/// handler opens the event quest list, explains a lock or a cooldown, or selects the location.
	/// </summary>
	private UI_AreaLocation CreateAreaLocation( Vector2 pos, int locationNo, LocationModel.Param location, QuestModel.Param.Status status, bool isCompletedAndSubMissionComplete, bool isSecret, Texture2D tex, bool isEventIcon = false, LocationGachaModel.Param gacha = null )
	{
		GameObject obj = null;

		if (isEventIcon)
		{
			obj = Instantiate(Resources.Load("UI/Prefabs/UI_AreaLocationEvent")) as GameObject;
			m_ChapterTitleInfo.m_EventIcon = obj;
		}
		else
		{
			obj = Instantiate(Resources.Load("UI/Prefabs/UI_AreaLocation")) as GameObject;
		}

		obj.transform.parent = m_MapInfo.m_3DRoot.transform;
		obj.transform.localPosition = pos;
		obj.transform.localScale = Vector3.one;
		// Adds the location number to the instantiated name, for example
		// "UI_AreaLocation(Clone)3", so markers can be told apart in the hierarchy.
		obj.name = obj.name + locationNo;

		UI_AreaLocation item = obj.GetComponent<UI_AreaLocation>();
		item.Open( location, status, isCompletedAndSubMissionComplete, isSecret, (!isEventIcon) ? tex : null, m_MapInfo.m_3DCamera, ( item_) =>
		{
			if (isEventIcon)
			{
				RequestEventQuestList();
			}
			// クエストリスト表示
			else
			{
				if (item_.m_Location != null)
				{
					if (item_.isLock)
					{
						// The lock message is filled with lockBpName. Answering Yes jumps to the
						// Portal scene.
						string msg = string.Format (Singleton<MessageManager> .I.GetMessage (Message.Common_msg.AREA_LOCATION_LOCK), item_.m_Location.lockBpName);

						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, ( Dialog.Result r ) => 
							{
								switch (r)
								{
									case Dialog.Result.Yes:
									{
										Singleton<OutGameManager> .I.ChangeScene(OutGameManager.Scene.Portal, true);
										break;
									}
									case Dialog.Result.No:
									{
										break;
									}
								}
							}, false);
						// Returning here and in the cooldown case skips the marker animation
						// switch at the end, so a locked or waiting location never becomes the
						// current one.
						return;
					}
					else if (!item_.isAvailable)
					{
						// The wait is shown as hours, minutes and seconds. For example, a
						// remaining time of 1:05:30 fills the message with 1, 5 and 30.
						System.TimeSpan diff = item_.m_Location.RemainingTime;

						string msg = string.Format (Singleton<MessageManager> .I.GetMessage (Message.Common_msg.LOCATION_CHALLENGE_INTERVAL_DIALOG),
							item_.m_Location.name, diff.Hours, diff.Minutes, diff.Seconds);
						
						Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, msg, ( Dialog.Result r ) => { }, false);
						return;
					}
					else
					{
						Singleton<GlobalDataManager>.I.m_CurrentLocation = item_.m_Location;

						bool hasGacha = (gacha != null);
						System.Action nextProc = () => {
							// While the gacha-character tutorial runs and "goto_gacha_chara" has
							// not been read yet, the quest list is not opened.
							if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial () && !Singleton<GlobalDataManager> .I.m_CommonSaveData.read.IsTutorial("goto_gacha_chara")) {
								// クエスト一覧を表示しない.
							} else {
								Singleton<GlobalDataManager> .I.m_CommonSaveData.isEventMode = false;//イベントモードでないことをセットしておく
								m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests;
								ChangePlace (Place.Location);
							}
						};

						// For a location with a gacha, Yes sets the auto-pull flags and gacha id
						// and switches to the Gacha scene. No goes on to the quest list.
						if (hasGacha) {
							string msg2 = Singleton<MessageManager>.I.GetMessage (
								gacha.isCharacter() ? Message.Common_msg.GACHA_LOCATION_LOCK_DIALOG_CHARACTER : Message.Common_msg.GACHA_LOCATION_LOCK_DIALOG_WEAPON 
								);
							Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, msg2, (Dialog.Result r) => {
								switch(r){
									case Dialog.Result.Yes:{
										Singleton<GlobalDataManager>.I.m_Environment.autoPullMapGacha = gacha.isCharacter();
										Singleton<GlobalDataManager>.I.m_Environment.autoPullMapWeaponGacha = gacha.isWeapon();
										Singleton<GlobalDataManager>.I.m_Environment.autoPullMapGachaNum = gacha.id;
										SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
										break;
									}
									case Dialog.Result.No:{
										nextProc();
										break;
									}
								}
							}, false);
						} else {
							nextProc();
						}

						// エピックステージ以外は、足跡を表示する
						if( item_.m_Location.IsEpic() == false )
						{
							WalkCharacter(m_CurrentLocationNo, locationNo);
						}
					}
				}
			}
		
			// Runs for the event marker and for an available location. The old marker stops
			// animating, the tapped one becomes current and starts. Both numbers must be valid
			// indexes into m_AreaLocations.
			m_AreaLocations[m_CurrentLocationNo].StopAnimation();
			m_CurrentLocationNo = locationNo;
			m_AreaLocations[m_CurrentLocationNo].PlayAnimation();
		});
		// Marker taps are enabled only when the tutorial state allows quests to be generated.
		item.SetButtonEnable(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuestGenerate());

		return item;
	}

	/// <summary>
	/// An unlocked gacha marker gets its collider disabled and is returned without Open, so it has
	/// no tap handler. A locked one opens and shows a dialog naming the location that unlocks it.
	/// </summary>
	private UI_AreaGachaLocation CreateAreaGachaLocation(LocationGachaModel.Param gachaParam, int locationNo, bool isUnlocked) 
	{
		GameObject obj = null;

		obj = Instantiate(Resources.Load("UI/Prefabs/UI_AreaGachaLocation")) as GameObject;
		
		obj.transform.parent = m_MapInfo.m_3DRoot.transform;
		obj.transform.localPosition = new Vector3( gachaParam.posX, gachaParam.posY );
		obj.transform.localScale = Vector3.one;
		obj.name = obj.name + locationNo;

		UI_AreaGachaLocation item = obj.GetComponent<UI_AreaGachaLocation>();
		var locatorObj = obj.transform.Find ("GachaLocator");
		var collider_ = locatorObj.GetComponent<Collider> ();
		if (isUnlocked) {
			// アンロック済みのガチャはロケーターも無効にしとく
			collider_.enabled = false;
			return item;
		}
		collider_.enabled = true;
		item.Open( gachaParam, ( item_) => {
			string msg = string.Format(Singleton<MessageManager>.I.GetMessage(
					(gachaParam.isCharacter() ? Message.Common_msg.GACHA_LOCATION_OK_DIALOG_CHARACTER : Message.Common_msg.GACHA_LOCATION_OK_DIALOG_WEAPON)
				), gachaParam.locationName);
			Singleton<UIManager> .I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null, false);
		});

		return item;
	}
	
	/// <summary>
	/// Coroutine that fetches the daily bonus. During the tutorial, or when the login-bonus clock
	/// check is false, it does no request and hands back a Param whose loginBonus is null, which
	/// ShowDailyBobus treats as nothing to show.
	/// </summary>
	private IEnumerator RequestDailyBonus( Action<DailyBonusModel.Param> onComplete )
	{
		// チュートリアル中は処理しない
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() ||
			Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckLoginBonusClock() == false )
		{
			var noBonus = new DailyBonusModel.Param();
			noBonus.loginBonus= null;
			onComplete( noBonus );
			yield break;
		}

		// ゲーム開始するまではタイムスタンプを更新しない
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsNameInputEnd())
		{
			// The clock is advanced only after name input, so a player still in setup is checked
			// again later.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.UpdateCheckLoginBonusClock();
		}

		DailyBonusModel model = null;

		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<DailyBonusModel>(DailyBonusModel.URL, (ret) => { model = ret; } ));

		App.Network.Error ret2 = model.Error;
		if( ret2 == App.Network.Error.Success )
		{

		}
		else
		{
			// On a network error, Yes restarts the whole coroutine with the same callback and No
			// goes to the Fatal scene. onComplete is not called until a later attempt succeeds.
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, model.Error, (sel) =>
			                                           {
				if( sel == Dialog.Result.Yes )
				{
					StartCoroutine( RequestDailyBonus( onComplete ) );
				}
				else
				{
					SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
				}
			});
			
			yield break;
		}
		
		if (onComplete != null)
		{
			onComplete( model.result );
		}
	}

	/// <summary>
	/// Does nothing but call onComplete when there is no bonus data, no loginBonus or no bonus UI.
	/// Because the UI is destroyed and set to null once shown, a second call always skips.
	/// </summary>
	private void ShowDailyBobus( Action onComplete )
	{
		if (m_DailyBonus == null || ( m_DailyBonus != null && m_DailyBonus.loginBonus == null) || null == m_DailyBonusUI)
		{
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
	
		// A duration of 0.0 moves the menus off screen at once. ShowNotificationAfterDailyBonus
		// brings them back.
		Singleton<OutGameManager> .I.Menu.ScreenOutTopMenu(0.0f);
		Singleton<OutGameManager> .I.Menu.ScreenOutBottomMenu(0.0f);

		// イベントバナーの開放確認がある場合、デイリーログインボーナスの後にする
		if (null != m_MapInfo.m_EventBanner)
		{
			m_MapInfo.m_EventBanner.SetEnable(false);
		}

		// Set tap limmit of HardEnabled Button
		difficultButton.gameObject.SetActive(false);
		
		m_DailyBonusUI.gameObject.SetActive( true );
		m_DailyBonusUI.Open( m_DailyBonus, () =>
		                    {
			ShowNotificationAfterDailyBonus( () =>
			                                {
				// The bonus UI is destroyed only after the notification chain has finished, and
				// then the present count from the bonus response is applied.
				GameObject.Destroy( m_DailyBonusUI.gameObject );
				m_DailyBonusUI = null;
				Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_DailyBonus.presentNum;
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

				if (onComplete != null)
				{
					onComplete();
				}
			});
		});
	}
	
	private void ShowLoginStamp( Action onComplete )
	{
		// Skips straight to onComplete when there is no stamp data or the stamp UI is already
		// gone.
		if (m_DailyBonus == null || ( m_DailyBonus != null && m_DailyBonus.loginStamp == null) || null == m_LoginStampUI)
		{
			onComplete();
			return;
		}
		m_LoginStampUI.gameObject.SetActive( true );
		m_LoginStampUI.Open( m_DailyBonus.loginStamp, UI_LoginStamp.Type.Login, () =>
		                    {
			// キャンペーンボーナスがもらえた場合は、もう一度ダイアログを表示する
			if( m_DailyBonus.campaignBonus != null )
			{//報酬メッセージ
				string msgBonus = string.Empty;
				m_DailyBonus.campaignBonus.getCampaignBonus.ForEach( ( bonus ) =>
				                                                    {
					msgBonus += string.Format( "{0}\n", bonus.name );
				});
				
				// Message layout: the campaign comment, a blank line, then one bonus name per
				// line. For example, the comment with bonuses A and B gives "comment\n\nA\nB\n".
				string msg = string.Format( "{0}\n\n{1}", m_DailyBonus.campaignBonus.campaignComment, msgBonus );

				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, ( Dialog.Result r ) =>
				                                           {
					// The item-get jingle plays when the campaign dialog is closed, just before
					// the stamp UI is torn down.
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget);
					CloseLoginStamp( onComplete );
				});
			}
			else
			{
				CloseLoginStamp( onComplete );
			}
		});
	}
	
	/// <summary>
	/// Destroys the stamp UI and clears the field, so any later ShowLoginStamp call skips. It also
	/// copies the present count from the bonus data into the player status and redraws the top
	/// menu.
	/// </summary>
	private void CloseLoginStamp( Action onComplete )
	{
		GameObject.Destroy( m_LoginStampUI.gameObject );
		m_LoginStampUI = null;
		
		if (m_DailyBonus != null)
		{
			Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_DailyBonus.presentNum;
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
		}


		if (onComplete != null)
		{
			onComplete();
		}
		return;
	}

	// エリートランカー報酬获得
	private void GetEliteRewards( Action onComplete )
	{

		// After the request completes, the present count changes only when m_EliteRankingRewards
		// reports receiveReward. onComplete runs either way.
		RequestEliteRewards(	Singleton<GlobalDataManager>.I.m_Player.info.id, () => {

			// プレゼント所持数を更新する
			if( m_EliteRankingRewards != null && m_EliteRankingRewards.receiveReward)
			{
				// エリートランカー報酬获得
				Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_EliteRankingRewards.presentNum;
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
			}

			if( onComplete != null )
			{
				onComplete();
			}
		});

	}

	/// <summary>
	/// True only when the player is out of the tutorial, has entered a name, and m_NewsId differs
	/// from the last news id the player saw.
	/// </summary>
	private bool IsShowNotification()
	{
		// チュートリアル中であれば、表示しない.
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() )
		{
			return false;
		}
		
		// 名前を入力していない場合も表示しない
		if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsNameInputEnd())
		{
			return false;
		}
		
		// 前回確認済のお知らせIDと同一であればダイアログ表示しない
		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastNewsId == m_NewsId)
		{
			return false;
		}
		
		return true;
	}
	
	private void ShowNotification( Action onComplete )
	{
		Action nextProc = () => 
		{
			if (onComplete != null)
			{
				onComplete();
			}
		};
		
		// 表示するお知らせがなければスキップ.
		if( false == IsShowNotification() )
		{
			// 名前を入力していない場合は入力させる
			if( false == Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() &&
				false == Singleton<GlobalDataManager>.I.IsNameRegistered() )
			{
				// The name prompt is opened, but the chain goes on without waiting for it to
				// close.
				this.popInputUserName();
			}
			nextProc();
		}
		else
		{ 
			Singleton<NotificationManager>.I.Open( GlobalDataManager.NotificationUrl_News, (msg) =>
			                                      {
				// The id is saved when the news closes, so the same news is not shown again.
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastNewsId = m_NewsId;
				nextProc();
			});
		}
	}
	
	/// <summary>
	/// Runs the news step and then undoes what ShowDailyBobus hid: the menus slide back in over 1.0
	/// if they are off screen, the banner is enabled again, and the difficulty button is shown only
	/// for a cleared area.
	/// </summary>
	private void ShowNotificationAfterDailyBonus( Action onComplete )
	{
		ShowNotification( () =>
		{
			if( Singleton<OutGameManager>.I.Menu.isInScreenTopMenu == false )
			{
				Singleton<OutGameManager>.I.Menu.ScreenInTopMenu( 1.0f );
				Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu( 1.0f );
			}
			// イベントバナーの開放確認がある場合、デイリーログインボーナスの後にする
			if (null != m_MapInfo.m_EventBanner)
			{
				m_MapInfo.m_EventBanner.SetEnable(true);
			}

			// Activate tap limmit of HardEnabled Button
			if (Singleton<GlobalDataManager>.I.m_CurrentArea.AreaStatus == AreaModel.Param.Status.Cleared) {
				difficultButton.gameObject.SetActive (true);
			}
			
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	/// <summary>
	/// True only outside the tutorial, when a recommended version name is set and differs both from
	/// the installed native version and from the last version the player was prompted about.
	/// </summary>
	private bool IsShowRecommendUpdateVersion()
	{
		// チュートリアル中であれば、表示しない.
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() )
		{
			return false;
		}

		if (string.IsNullOrEmpty(m_RecommendUpdateVersionName))
		{
			return false;
		}

		// ネイティブのバージョンと一致していれば表示しない
		if (m_RecommendUpdateVersionName == NetworkNative.getNativeVersionName())
		{
			return false;
		}

		// ユーザーが確認済のバージョンであれば表示しない
		if (m_RecommendUpdateVersionName == Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastRecommendUpdateVersionName)
		{
			return false;
		}

		return true;
	}
	
	private void ShowRecommendUpdateVersion( Action onComplete )
	{
		Action nextProc = () => 
		{
			if (onComplete != null)
			{
				onComplete();
			}
		};

		// 表示する内容がなければスキップ.
		if (!IsShowRecommendUpdateVersion())
		{
			nextProc();
		}
		else
		{ 
			// アップデート確認ダイアログ
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_RECOMEND_VERSION_UP), (sel) =>
			{
				if (sel == Dialog.Result.Yes)
				{
					Native.launchMyselfMarket();
				}

				//最後に表示したバージョン名を保存しておく
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastRecommendUpdateVersionName = m_RecommendUpdateVersionName;

				nextProc();
			});
		}
	}

	private void ShowRecommendAdvancedRegister(Action onComplete )
	{
		// Shows nothing and only passes control to the next step.
		if( onComplete != null )
		{
			onComplete();
		}
	}

	private void ShowAreaTalkEvent( Action onComplete )
	{
		// The flag is reset before the list is walked. It becomes true only if the area-clear talk
		// is actually opened.
		m_isClearActing = false;
		// Clearing the first area while the town unlocks leaves for the Town scene, and onComplete
		// is never called.
		if( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null && Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName == "talk_area_01_clear" && Singleton<GlobalDataManager>.I.m_Tutorial.IsTownAppear() )
		{
			// タウンチュートリアル表示に飛ぶ
			SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
			return;
		}
		// Uses the first quest flagged as the area's last. With no such quest the chain continues
		// at once.
		QuestModel.Param endQuest = m_LocationInfo.m_Quests.Find((QuestModel.Param q) =>
		                                                         {
			return q.AreaEndFlag;
		});

		if( endQuest == null )
		{
			onComplete();
			return;
		}

		// The area-clear talk is queued only after that last quest is complete and a talk name is
		// set.
		if( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null && endQuest.IsComplete && !string.IsNullOrEmpty( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName ) )
		{
			m_AreaTalkEvents.Add(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName);
		}
		ShowAreaTalkEvent( 0, onComplete );
	}

	/// <summary>
	/// Walks m_AreaTalkEvents from index no, opening each unread talk and moving on from that
	/// talk's close callback; read talks are passed over straight away. Example: ["a", clear] with
	/// "a" already read skips index 0, opens the clear talk at 1, and at index 2 runs the
	/// end-of-list step.
	/// </summary>
	private void ShowAreaTalkEvent( int no, Action onComplete )
	{
		if( 0 >= m_AreaTalkEvents.Count )
		{
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
		
		if( no < m_AreaTalkEvents.Count )
		{
			string talkEventName = m_AreaTalkEvents[no];
			
			// 読んだらスキップ
			if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk( talkEventName ) == false )
			{
				if( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null && string.Compare( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName, talkEventName ) == 0 )
				{
					m_isClearActing = true;
				}
				
				Singleton<UIManager>.I.CommonUI.OpenTalk( talkEventName, this.gameObject, () =>
				  {
					ShowAreaTalkEvent( ++no, onComplete );
				});
			}
			else
			{
				ShowAreaTalkEvent( ++no, onComplete );
			}
		}
		else if( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null )
		{
			// At the end of the list, if the clear talk was shown and the area gives a card, the
			// clear screen takes the place of onComplete and leads to the World scene.
			if( m_isClearActing )
			{
				if( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.card != null )
				{
					// The reward is shown as a unit that holds only the card, with no weapon.
					var unit = new UnitModel.Param();
					unit.Card = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.card;
					unit.Weapon = null;

					var obj = Instantiate(Resources.Load("UI/Prefabs/UI_AreaClear")) as GameObject;
					obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
					obj.transform.localPosition = Vector3.zero;
					obj.transform.localScale = Vector3.one;
					obj.transform.localRotation = Quaternion.identity;

					var clear = obj.GetComponent<UI_AreaClear>();
					clear.Open( unit, () => {
						Destroy(obj);
						Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World, true);
					} );

				}
				else if (onComplete != null)
				{
					onComplete();
				}
		
			}
			else
			{
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}
		else
		{
			if (onComplete != null)
			{
				onComplete();
			}
		}
	}

}
