/*
 * Drives the options screen. Open copies the global config and player info into sliders, toggles
 * and two-choice cursors, and stores the close callback. After that, OnButton dispatches on the
 * clicked object's name, writes the chosen value into the config, and then refreshes the position
 * cursors. The slider handlers push each value into SoundManager or the config as soon as it
 * changes. Stopper changes wait on a server request with a retry-or-fatal path, and parental lock
 * changes wait on the close callback of a spawned UI_ParentalLock prefab.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Message;

public class UI_Option : MonoBehaviour
{
	////////////////////////// サウンドオプション //////////////////////////
	// サウンドオプションコンポーネント
	[SerializeField]
	private GameObject m_SubOptionSound;

	////////////////////////// カメラオプション //////////////////////////
	// カメラオプションコンポーネント
	[SerializeField]
	private GameObject m_SubOptionCamera;

	////////////////////////// 画質オプション //////////////////////////
	// 画質オプションコンポーネント
	[SerializeField]
	private GameObject m_SubOptionQuality;

	////////////////////////// 画面オプション //////////////////////////
	// 画面オプションコンポーネント
	[SerializeField]
	private GameObject m_SubOptionScreen;

	// フレンドアイコンポジション切り替えボタン
	[SerializeField]
	private UISprite m_SpriteFriendIconPosR;

	/// <summary>
	/// Each R/L or ON/OFF sprite pair is handled by SwitchButton: the cursor moves onto the current
	/// choice and that choice's collider is disabled.
	/// </summary>
	[SerializeField]
	private UISprite m_SpriteFriendIconPosL;

	// ミニマップポジション切り替えボタン
	[SerializeField]
	private UISprite m_SpriteMiniMapPosR;

	[SerializeField]
	private UISprite m_SpriteMiniMapPosL;

	// スキルボタンポジション切り替えボタン
	[SerializeField]
	private UISprite m_SpriteSkillButtonPosR;

	[SerializeField]
	private UISprite m_SpriteSkillButtonPosL;

	// ストッパー設定決定受付ボタン
	[SerializeField]
	private UISprite m_SpriteStopperON;

	[SerializeField]
	private UISprite m_SpriteStopperOFF;

	// ペアレンタルロック設定or解除タブ受付ボタン
	[SerializeField]
	private UISprite m_SpriteParentON;

	[SerializeField]
	private UISprite m_SpriteParentOFF;

	// グラフィックスモード設定決定受付ボタン
	[SerializeField]
	private UISprite m_SpriteGraphicsModePerformance;

	[SerializeField]
	private UISprite m_SpriteGraphicsModeQuality;

	// choice cursors
	#region choice cursors
	[SerializeField]
	private UISprite m_SpriteGraphicsModeCursor;

	/// <summary>
	/// These cursor sprites are never enabled or hidden here; SwitchButton only moves them onto the
	/// current button of their pair.
	/// </summary>
	[SerializeField]
	private UISprite m_SpriteFriendIconCursor;

	[SerializeField]
	private UISprite m_SpriteMiniMapCursor;

	[SerializeField]
	private UISprite m_SpriteStopperCursor;

	[SerializeField]
	private UISprite m_SpriteParentCursor;

	[SerializeField]
	private UISprite m_SpriteSkillButtonCursor;
	#endregion

	// サウンドオプション
	[SerializeField]
	private UISlider m_SliderBGM;

	[SerializeField]
	private UISlider m_SliderSE;

	// 音量チェック用ボイスリスト
	[SerializeField]
	private List<AudioClip> m_VolumeCheckVoices;

	[SerializeField]
	private UISlider m_SliderVoice;

	// カメラオプション
	[SerializeField]
	private UISlider m_SliderCameraRotate;

	[SerializeField]
	private UISlider m_SliderCameraSlide;
	
	[SerializeField]
	private UI_Toggle m_ToggleCameraShake;

	[SerializeField]
	private UI_Toggle m_ToggleCameraAttackHitZoomIn;

	[SerializeField]
	private UISlider m_SliderCameraDefaultDistance;
	
	// 画面オプション
	[SerializeField]
	private UI_Toggle m_ToggleScreenSkillCutIn;
	
	// 画質オプション
	[SerializeField]
	private UISlider m_SliderQualityFPS;

	// 音量チェック用ボイスの位置
	private int m_VolumeCheckVoiceIndex;

	// 画面設定選択肢の更新
	private void UpdateScreenCursors()
	{
		// フレンドアイコン
		if (Singleton<GlobalDataManager>.I.m_Config.friendIcon == ConfigModel.Param.FriendIconPos.Unknown)
		{
			// Unknown means no explicit friend-icon side was stored, so the cursor follows
			// handedness: right handedness highlights R, otherwise L.
			SwitchButton (Singleton<GlobalDataManager>.I.m_Config.handednessType == ConfigModel.Param.HandednessType.R,
						  m_SpriteFriendIconPosR,
						  m_SpriteFriendIconPosL,
						  m_SpriteFriendIconCursor);
		}
		else
		{
			SwitchButton (Singleton<GlobalDataManager>.I.m_Config.friendIcon == ConfigModel.Param.FriendIconPos.R,
						  m_SpriteFriendIconPosR,
						  m_SpriteFriendIconPosL,
						  m_SpriteFriendIconCursor);
		}

		// ミニマップ
		if (Singleton<GlobalDataManager>.I.m_Config.miniMap == ConfigModel.Param.MiniMapPos.Unknown)
		{
			// The minimap uses the same fallback as the friend icon: right handedness highlights R
			// when no side is stored.
			SwitchButton (Singleton<GlobalDataManager>.I.m_Config.handednessType == ConfigModel.Param.HandednessType.R,
				m_SpriteMiniMapPosR,
				m_SpriteMiniMapPosL,
				m_SpriteMiniMapCursor);
		}
		else
		{
			SwitchButton (Singleton<GlobalDataManager>.I.m_Config.miniMap == ConfigModel.Param.MiniMapPos.R,
				m_SpriteMiniMapPosR,
				m_SpriteMiniMapPosL,
				m_SpriteMiniMapCursor);
		}

		// スキルボタン
		if (Singleton<GlobalDataManager>.I.m_Config.skillButton == ConfigModel.Param.SkillButtonPos.Unknown)
		{
			// This fallback tests for left handedness, so HandednessType.L highlights the R button
			// and HandednessType.R highlights the L button, the reverse of the two groups above.
			SwitchButton (Singleton<GlobalDataManager>.I.m_Config.handednessType == ConfigModel.Param.HandednessType.L,
				m_SpriteSkillButtonPosR,
				m_SpriteSkillButtonPosL,
				m_SpriteSkillButtonCursor);
		}
		else
		{
			SwitchButton (Singleton<GlobalDataManager>.I.m_Config.skillButton == ConfigModel.Param.SkillButtonPos.R,
				m_SpriteSkillButtonPosR,
				m_SpriteSkillButtonPosL,
				m_SpriteSkillButtonCursor);
		}
	}

	/// <summary>
	/// Set by Open and invoked only by "Button Back"; if it is null, Back does nothing.
	/// </summary>
	private System.Action m_OnClose;   // 閉じた時のコールバック

	[SerializeField]
	private UISprite bg;

	[SerializeField]
	private UISprite buttonAccount;

	[SerializeField]
	private UISprite buttonCache;

	[SerializeField]
	private GameObject groupParent;

	[SerializeField]
	private GameObject groupStopper;

	[SerializeField]
	private GameObject groupFriendIcon;

	[SerializeField]
	private GameObject groupMiniMap;

	[SerializeField]
	private GameObject groupHandedness;

	/// <summary>
	/// Must run before any button is handled, because it loads every control from the config and
	/// sets the close callback.
	/// </summary>
	public void Open( bool isInGame, System.Action onClose )
	{
		this.m_OnClose = onClose;

		// サブコンポーネントを非アクティブ
		m_SubOptionSound.gameObject.SetActive( false );
		// Only the sound, camera and quality panels are hidden here; the screen panel keeps
		// whatever active state it already had.
		m_SubOptionCamera.gameObject.SetActive( false );
		m_SubOptionQuality.gameObject.SetActive( false );

		// サウンドオプション
		this.m_SliderBGM.value   = Singleton<GlobalDataManager>.I.m_Config.volumeBgm;
		this.m_SliderSE.value    = Singleton<GlobalDataManager>.I.m_Config.volumeSe;
		this.m_SliderVoice.value = Singleton<GlobalDataManager>.I.m_Config.volumeVoice;

		// カメラオプション
		this.m_SliderCameraRotate.value	= Singleton<GlobalDataManager>.I.m_Config.cameraRotate;
		this.m_SliderCameraSlide.value	= Singleton<GlobalDataManager>.I.m_Config.cameraSlide;
		// The toggle shows on for any shake type other than None, so every non-None level displays
		// the same way.
		this.m_ToggleCameraShake.SetValid( Singleton<GlobalDataManager>.I.m_Config.CameraShake != ConfigModel.Param.CameraShakeType.None );
		this.m_ToggleCameraAttackHitZoomIn.SetValid( Singleton<GlobalDataManager>.I.m_Config.cameraAttackHitZoomIn );
		this.m_SliderCameraDefaultDistance.value = Singleton<GlobalDataManager>.I.m_Config.cameraDefaultDistanceRate;

		// 画面オプション
		this.m_ToggleScreenSkillCutIn.SetValid( Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction );
		
		// 画質オプション
		this.m_SliderQualityFPS.value = Singleton<GlobalDataManager>.I.m_Config.qualityFPS;

		// グラフィックスモード
		SwitchButton(
			Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Performance,
			m_SpriteGraphicsModePerformance,
			m_SpriteGraphicsModeQuality,
			m_SpriteGraphicsModeCursor);

		// ストッパー設定
		SwitchButton(
			Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet,
			m_SpriteStopperON,
			m_SpriteStopperOFF,
			m_SpriteStopperCursor);
		
		// ペアレンタルロック
		SwitchButton(
			Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet,
			m_SpriteParentON,
			m_SpriteParentOFF,
			m_SpriteParentCursor);

		// Applies the same Unknown-to-handedness fallback that runs after every button press.
		this.UpdateScreenCursors();
		
		// In battle the background is shortened to 490 and the account, cache, parental lock and
		// stopper controls are hidden. Nothing here restores them when isInGame is false.
		if( isInGame )
		{
			// バトル画面で開いている場合
			this.bg.height = 490;

			this.buttonAccount.gameObject.SetActive( false );
			this.buttonCache.gameObject.SetActive( false );
			this.groupParent.SetActive( false );
			this.groupStopper.SetActive( false );

			if( Singleton<InGameManager>.IsValid() && !Singleton<InGameManager>.I.IsValidLayoutChange() )
			{
				// バトル中のオート味方が出ている状態ではフレンドアイコン、ミニマップ、ボタン配置の向きの変更を不可にする
				this.m_SubOptionScreen.GetComponent<UISprite>().height = 228;
				this.groupFriendIcon.SetActive( false );
				this.groupMiniMap.SetActive( false );
				this.groupHandedness.SetActive( false );
			}
		}
	}
	
	// ストッパー設定
	private void RequestSetStopper(System.Action<bool> onSuccess)
	{
		// Raised before the request. The NoError and DB-error branches lower it again; the retry
		// branch leaves it raised while the repeated request runs.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		Singleton<NetworkManager>.I.Request<UserSetStopperModel>(UserSetStopperModel.URL, (UserSetStopperModel result) =>
		{
			switch(result.Error)
			{
			// On success the message dialog is shown first, and onSuccess(true) fires only after
			// it is dismissed, so the caller updates state after the user acknowledges it.
			case App.Network.Error.NoError:
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Common_msg.OVERUSE_STOPPER_ON ),
					(Dialog.Result sel) => {
					onSuccess.Invoke(true);
				}, false);
				break;
			// Either DB error shows the error and reports false, so the caller leaves the stored
			// stopper flag and cursor unchanged.
			case App.Network.Error.ERR_USER_SETSTOPPER_DB_ERROR:
			case App.Network.Error.ERR_USER_RESETSTOPPER_DB_ERROR:
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, result.Error,
					(Dialog.Result sel) => {
					onSuccess.Invoke(false);
				});
				break;
			// For any other error, Yes re-sends the same request with the same callback, with no
			// retry limit; No switches to the Fatal out-game scene and never calls onSuccess.
			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, result.Error,
					(Dialog.Result sel) => {
					if (sel == Dialog.Result.Yes)
					{
						RequestSetStopper(onSuccess);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
			
		}, string.Empty);
	}
	
	// ストッパー解除
	private void RequestResetStopper(System.Action<bool> onSuccess)
	{
		// Follows the same flow as RequestSetStopper, against the reset URL and with the OFF
		// message.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<UserResetStopperModel>(UserResetStopperModel.URL, (UserResetStopperModel result) =>
		{
			switch(result.Error)
			{
			case App.Network.Error.NoError:
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.OVERUSE_STOPPER_OFF),
								                            (Dialog.Result sel) => {
					onSuccess.Invoke(true);
				}, false);
				break;
			case App.Network.Error.ERR_USER_SETSTOPPER_DB_ERROR:
			case App.Network.Error.ERR_USER_RESETSTOPPER_DB_ERROR:
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, result.Error,
							(Dialog.Result sel) => {
					onSuccess.Invoke(false);
				});
				break;
			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, result.Error,
							(Dialog.Result sel) => {
					if (sel == Dialog.Result.Yes)
					{
						RequestResetStopper(onSuccess);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		}, string.Empty);
	}

	/// キャッシュクリアを行う
	private void ClearCache()
	{
		// Only a Yes answer reaches ClearCache(false); any other result returns without doing
		// anything.
		Singleton<UIManager>.I.CommonUI.OpenDialog(
			Dialog.Type.YesNo,
			Singleton<MessageManager>.I.GetMessage(Common_msg.SYS_DELETE_CACHE),
			(Dialog.Result sel) => {
				if (sel != Dialog.Result.Yes)
				{
					return;
				}
				Singleton<GlobalDataManager>.I.ClearCache(false);
			}, false
		);
	}

	// ボタンスイッチ処理
	private void SwitchButton(bool isON, UISprite on, UISprite off, UISprite cursor)
	{
		// The cursor copies the chosen sprite's local position, so cursor and buttons must share a
		// parent for the positions to match. For example, isON true puts the cursor on `on`,
		// disables `on`'s collider and enables `off`'s.
		cursor.transform.localPosition = isON ? on.transform.localPosition : off.transform.localPosition;
		
		on.collider.enabled = ( isON == false );
		off.collider.enabled = ( isON == true );
	}

	// ボタン押したら
	private void OnButton(GameObject buttonObj)
	{
		// Dispatch is by GameObject name, so renaming a button in the scene silently stops its
		// case from matching. Names with no case only reach the cursor refresh after the switch.
		switch (buttonObj.name)
		{
			// ------ オプション画面

			case "Button Back":
				if( this.m_OnClose != null )
				{
					this.m_OnClose();
				}
				break;

			////////////////////////// サウンドオプション //////////////////////////

			case "Button Sound":
				m_SubOptionSound.gameObject.SetActive(true);
				break;

			case "Button Back Sound":
				m_SubOptionSound.gameObject.SetActive(false);
				break;

			////////////////////////// カメラオプション //////////////////////////
			
			case "Button Camera":
				m_SubOptionCamera.gameObject.SetActive(true);
				break;
			
			case "Button Back Camera":
				m_SubOptionCamera.gameObject.SetActive(false);
				break;

			////////////////////////// 画質オプション //////////////////////////

			case "Button Quality":
				m_SubOptionQuality.gameObject.SetActive(true);
				break;
			
			case "Button Back Quality":
				m_SubOptionQuality.gameObject.SetActive(false);
				break;

			////////////////////////// 画面オプション //////////////////////////

			case "Button Screen":
				m_SubOptionScreen.gameObject.SetActive(true);
				break;
			
			case "Button Back Screen":
				m_SubOptionScreen.gameObject.SetActive(false);
				break;

			////////////////////////// ポジション切り替え関連 //////////////////////////
			
			// フレンドアイコン位置切り替え右
			case "Button FriendIcon R":
				{
					// The position buttons only write the config; their cursors move in the
					// UpdateScreenCursors call after the switch.
					Singleton<GlobalDataManager>.I.m_Config.friendIcon = ConfigModel.Param.FriendIconPos.R;
					break;
				}

			// フレンドアイコン位置切り替え左
			case "Button FriendIcon L":
				{
					Singleton<GlobalDataManager>.I.m_Config.friendIcon = ConfigModel.Param.FriendIconPos.L;
					break;
				}
			
			// ミニマップ位置切り替え右
			case "Button MiniMap R":
				{
					Singleton<GlobalDataManager>.I.m_Config.miniMap = ConfigModel.Param.MiniMapPos.R;
					break;
				}
			
			// ミニマップ位置切り替え左
			case "Button MiniMap L":
				{
					Singleton<GlobalDataManager>.I.m_Config.miniMap = ConfigModel.Param.MiniMapPos.L;
					break;
				}
			
			// スキルボタン位置切り替え右
			case "Button SkillButton R":
				{
					Singleton<GlobalDataManager>.I.m_Config.skillButton = ConfigModel.Param.SkillButtonPos.R;
					break;
				}
			
			// スキルボタン位置切り替え左
			case "Button SkillButton L":
				{
					Singleton<GlobalDataManager>.I.m_Config.skillButton = ConfigModel.Param.SkillButtonPos.L;
					break;
				}

			// 横インターフェース右
			case "Button Handedness R":
				{
					// Handedness sets all three positions to the same side, which replaces any
					// Unknown value so the handedness fallback no longer applies to them.
					Singleton<GlobalDataManager>.I.m_Config.handednessType = ConfigModel.Param.HandednessType.R;

					Singleton<GlobalDataManager>.I.m_Config.miniMap = ConfigModel.Param.MiniMapPos.R;
					Singleton<GlobalDataManager>.I.m_Config.friendIcon = ConfigModel.Param.FriendIconPos.R;
					Singleton<GlobalDataManager>.I.m_Config.skillButton = ConfigModel.Param.SkillButtonPos.R;
					break;
				}
			
			// 横インターフェース左
			case "Button Handedness L":
				{
					Singleton<GlobalDataManager>.I.m_Config.handednessType = ConfigModel.Param.HandednessType.L;

					Singleton<GlobalDataManager>.I.m_Config.miniMap = ConfigModel.Param.MiniMapPos.L;
					Singleton<GlobalDataManager>.I.m_Config.friendIcon = ConfigModel.Param.FriendIconPos.L;
					Singleton<GlobalDataManager>.I.m_Config.skillButton = ConfigModel.Param.SkillButtonPos.L;
					break;
				}

			////////////////////////// グラフィックスモード //////////////////////////

			case "Button Graphics Mode Performance":
			{
				// self is true only when the mode actually changes. For example, switching from
				// Quality gives true, so GraphicsManager is notified once, while pressing
				// Performance again gives false.
				var self = !(Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Performance);
				Singleton<GlobalDataManager>.I.m_Config.graphicsMode = ConfigModel.Param.GraphicsModeType.Performance;
				SwitchButton(Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Performance,
									m_SpriteGraphicsModePerformance,
									m_SpriteGraphicsModeQuality,
									m_SpriteGraphicsModeCursor);
				if (self)
				{
					Singleton<GraphicsManager>.I.OnChangeGraphicsMode();
				}
				break;
			}
			
			case "Button Graphics Mode Quality":
			{
				var self = !(Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Quality);
				Singleton<GlobalDataManager>.I.m_Config.graphicsMode = ConfigModel.Param.GraphicsModeType.Quality;
				// The test is still against Performance, so after choosing Quality it is false and
				// the cursor lands on the Quality sprite.
				SwitchButton(Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Performance,
									m_SpriteGraphicsModePerformance,
									m_SpriteGraphicsModeQuality,
									m_SpriteGraphicsModeCursor);
				if (self)
				{
					Singleton<GraphicsManager>.I.OnChangeGraphicsMode();
				}
				break;
			}

			////////////////////////// ストッパー設定 //////////////////////////
			
			case "Button Stopper ON":
				// The stored flag and cursor change only if the server call succeeded; failures
				// and retries leave both as they were.
				RequestSetStopper((success) => {
					if (success)
					{
						Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet = true;
						SwitchButton(Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet, m_SpriteStopperON, m_SpriteStopperOFF, m_SpriteStopperCursor);
					}
				});
				break;
			
			case "Button Stopper OFF":
				RequestResetStopper((success) => {
					if (success)
					{
						Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet = false;
						SwitchButton(Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet, m_SpriteStopperON, m_SpriteStopperOFF, m_SpriteStopperCursor);
					}
				});
				break;

			////////////////////////// ペアレンタルロック //////////////////////////
			
			case "Button Parent ON":
			{
				// The prefab is spawned under CommonUI's object layer 5 with scale and position
				// reset. Its result arrives only through m_OnClose, which is assigned after Open.
				GameObject parentObj = Instantiate(Resources.Load ("UI/Prefabs/UI_ParentalLock")) as GameObject;
				parentObj.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[5].transform;
				parentObj.transform.localScale = Vector3.one;
				parentObj.transform.localPosition = Vector3.zero;
				
				UI_ParentalLock parentCmp = parentObj.GetComponent<UI_ParentalLock>();
				
				parentCmp.Open (UI_ParentalLock.Type.Register);
				// The returned password is not used; only success sets the flag and moves the
				// cursor.
				parentCmp.m_OnClose = (bool success, string password) => {
					if (success)
					{
						Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet = true;
						SwitchButton(
							Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet,
							m_SpriteParentON,
							m_SpriteParentOFF,
							m_SpriteParentCursor);
					}
				};
				break;
			}
			
			case "Button Parent OFF":
			{
				// Uses the same spawn as "Button Parent ON" but opens in Unregister mode, and
				// success clears the flag instead of setting it.
				GameObject parentObj = Instantiate(Resources.Load ("UI/Prefabs/UI_ParentalLock")) as GameObject;
				parentObj.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[5].transform;
				parentObj.transform.localScale = Vector3.one;
				parentObj.transform.localPosition = Vector3.zero;
				
				UI_ParentalLock parentCmp = parentObj.GetComponent<UI_ParentalLock>();
				
				parentCmp.Open (UI_ParentalLock.Type.Unregister);
				parentCmp.m_OnClose = (bool success, string password) => {
					if (success)
					{
						Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet = false;
						SwitchButton(
							Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet,
							m_SpriteParentON,
							m_SpriteParentOFF,
							m_SpriteParentCursor);
					}
				};
				break;
			}

			case "Button Account":
			{
				GameObject accountObj = Instantiate(Resources.Load ("UI/Prefabs/UI_AccountRegister")) as GameObject;
				// Unlike the parental lock, this prefab is parented to the options object itself,
				// and its world position, not its local position, is set to zero.
				accountObj.transform.parent = transform;
				accountObj.transform.localScale = Vector3.one;
				accountObj.transform.position = Vector3.zero;
				break;
			}
			
			case "Button Cache":
				ClearCache();
				break;

			case "Toggle Screen Skill CutIn":
				// Flips the stored flag and then redraws the toggle from the stored value, so the
				// toggle always matches the config.
				Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction = !Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction;
				this.m_ToggleScreenSkillCutIn.SetValid( Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction );
				break;
			case "Toggle CameraShake":
				// Writes the raw int field: 3 when shake is currently None, otherwise None's int
				// value. The toggle then reads the typed CameraShake property back.
				Singleton<GlobalDataManager>.I.m_Config.cameraShake = Singleton<GlobalDataManager>.I.m_Config.CameraShake == ConfigModel.Param.CameraShakeType.None ? 3 : (int)ConfigModel.Param.CameraShakeType.None;
				this.m_ToggleCameraShake.SetValid( Singleton<GlobalDataManager>.I.m_Config.CameraShake != ConfigModel.Param.CameraShakeType.None );
				break;
			case "Toggle CameraAttackHitZoomIn":
				Singleton<GlobalDataManager>.I.m_Config.cameraAttackHitZoomIn = !Singleton<GlobalDataManager>.I.m_Config.cameraAttackHitZoomIn;
				this.m_ToggleCameraAttackHitZoomIn.SetValid( Singleton<GlobalDataManager>.I.m_Config.cameraAttackHitZoomIn );
				break;
		}
		
		// ------ ポジション系統の選択肢表示更新部
		this.UpdateScreenCursors();
	}

	// ボタンを放した時
	public void OnButtonRelease( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
		// サウンドオプション
		case "Slider Voice Thumb":
			// Plays the next check voice and advances the index with wrap-around; with 3 clips it
			// plays 0, 1, 2, 0. With an empty list the indexer throws before the modulo is
			// reached.
			Singleton<SoundManager>.I.PlayVoice( this.m_VolumeCheckVoices[m_VolumeCheckVoiceIndex] );
			m_VolumeCheckVoiceIndex = ( m_VolumeCheckVoiceIndex + 1 ) % this.m_VolumeCheckVoices.Count;
			break;
		}
	}

	// スライダー変更通知
	public void OnChangeSliderBGM()
	{
		// The value goes straight to SoundManager on every slider change; this class does not
		// write the volume back into the config.
		Singleton<SoundManager>.I.ChangeBGMVolume( m_SliderBGM.value );
	}

	// スライダー変更通知
	public void OnChangeSliderSE()
	{
		Singleton<SoundManager>.I.ChangeSEVolume( m_SliderSE.value );
	}

	// スライダー変更通知
	public void OnChangeSliderVoice()
	{
		Singleton<SoundManager>.I.ChangeVoiceVolume( m_SliderVoice.value );
	}

	// カメラ回転のスライダー変更通知
	public void OnChangeSliderCameraRotate()
	{
		Singleton<GlobalDataManager>.I.m_Config.cameraRotate = m_SliderCameraRotate.value;
	}

	// カメラのスライドのスライダー変更通知
	public void OnChangeSliderCameraShake()
	{
		// Despite the method name, this stores the slide slider's value into cameraSlide.
		Singleton<GlobalDataManager>.I.m_Config.cameraSlide = m_SliderCameraSlide.value;
	}

	// スライダー変更通知
	public void OnChangeSliderCameraDefaultDistance()
	{
		Singleton<GlobalDataManager>.I.m_Config.cameraDefaultDistanceRate = m_SliderCameraDefaultDistance.value;
	}

	// フレームレートスライダー変更通知
	public void OnChangeSliderQualityFPS()
	{
		Singleton<GlobalDataManager>.I.m_Config.qualityFPS = m_SliderQualityFPS.value;
		// Stores the slider value, then recomputes the frame rate from the config through
		// GetTargetFrameRate and applies it at once.
		Application.targetFrameRate = Singleton<GlobalDataManager>.I.m_Config.GetTargetFrameRate();
	}
}
