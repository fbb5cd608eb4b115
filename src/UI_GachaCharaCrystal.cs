/*
 * A gacha banner panel that either previews featured characters as turning 3D models or collapses
 * into a compact layout with no model. Setup picks the mode from the master data, and Update
 * drives a step machine: Load requests the current character's assets, Loading waits for the
 * callback, Start builds the model and prefetches the next character, Open resets the timer, and
 * Idle turns the model until it hands over to ChangeCharacter. ChangeCharacter plays an exit
 * action whose completion moves the index, wraps it, destroys the model and returns to Load, so
 * the cycle repeats. Setup must run before the first Update, since Update reads the master without
 * a null check.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// ガチャキャラ名晶.
/// </summary>
public class UI_GachaCharaCrystal : UIController {
	#region Fields.
	/// <summary>
	/// Starts at Load so the first Update requests the first featured character's assets.
	/// </summary>
	private Step step = Step.Load;
	[SerializeField] private UISprite m_SpriteBG = null;
	/// <summary>
	/// Background height for the compact layout; SetupSimple shrinks the background to it and moves
	/// the buttons by the difference.
	/// </summary>
	[SerializeField] private int m_SimpleBgHeight = 0;
	[SerializeField] private UISprite m_SpriteCost = null;
	[SerializeField] private UIButton m_ButtonExec = null;
	[SerializeField] private UISprite m_ButtonExecIconSprite = null;
	[SerializeField] private UISprite m_ButtonExecBaseSprite = null;
	[SerializeField] private UISprite m_ButtonExecTextSprite = null;
	[SerializeField] private UI_GachaCharaInformation information = null;
	[SerializeField] private GameObject modelRoot = null;
	[SerializeField] private GameObject buttonRoot = null;
	[SerializeField] private UISprite m_SpriteRenzokuEleven = null;
	[SerializeField] private Camera modelCamera = null;
	[SerializeField] private UITexture m_TextureButtonOverlay = null;
	[SerializeField] private GameObject m_objTapCollider = null;
	[SerializeField] private UISprite m_SpriteTop = null;
	[SerializeField] private UISprite m_SpriteBottom = null;
	[SerializeField] private UILabel m_LabelDescription = null;
	[SerializeField] private UILabel m_JewelNumText = null;
	[SerializeField] private UI_GachaWeaponResultMulti.NumSprite m_NumJewel = null;
	public Action<UI_GachaCharaCrystal> m_OnButton = null;

	private Player player;
	/// <summary>
	/// Created on the first SetupChara and reused afterwards: the model camera renders into it and
	/// the information panel shows it.
	/// </summary>
	private RenderTexture m_RenderTextureChara;
	/// <summary>
	/// Seconds spent in Idle on the current character; once it exceeds 10, Idle switches to the
	/// next one.
	/// </summary>
	private float timer = 0f;
	/// <summary>
	/// Index into the master's cardAds of the character on show; ChangeCharacter wraps it in both
	/// directions.
	/// </summary>
	private int dispCharaInfoId = 0;
	private bool isSimple = false;
	public bool IsPlayVoice;

	private bool m_IsSeparated;
	#endregion // Fields.



	#region Properties.
	/// <summary>Gets or sets the m_ GachaMaster.</summary>
	public GachaMaster m_GachaMaster{ get; set; }
	#endregion // Properties.

	#region Unity methods.

	/// <summary>Setups the particular gacha master of Gacha Chara.</summary>
	public void Setup( GachaMaster gm ){
		this.m_GachaMaster = gm;
		this.dispCharaInfoId = 0;

		// Only a single-draw master with at least one featured card gets the model preview; for
		// example num 1 with two cardAds shows models, while num 11 is always compact whatever
		// cardAds holds.
		if (m_GachaMaster.num == 1) {
			if (m_GachaMaster.cardAds.Count > 0) {
				isSimple = false;
			} else {
				isSimple = true;
			}
		}
		else {
			isSimple = true;
		}
	}


	public void SetupButtonTexture( AssetModel asset )
	{
		if( null != this.m_TextureButtonOverlay )
		{
			// The overlay is hidden first and shown again only when an asset is given, so passing
			// null clears an earlier overlay.
			this.m_TextureButtonOverlay.gameObject.SetActive( false );
			if( null != asset )
			{
				this.m_TextureButtonOverlay.gameObject.SetActive( true );
				this.m_TextureButtonOverlay.mainTexture = asset.asset as Texture2D;
			}
		}
	}

	public void SetupSpriteBottom( bool isDisplay ) {
		this.m_IsSeparated = isDisplay;

		if( null != this.m_SpriteBottom ) {
			this.m_SpriteBottom.gameObject.SetActive( this.m_IsSeparated );
		}
	}

	/// <summary>Setups the chara.</summary>
	private void SetupChara(){
		if (m_GachaMaster == null)
			return;

		if( m_RenderTextureChara == null )
		{
			// A 512x512 target with a 24-bit depth buffer, wired to the camera and the panel only
			// once.
			m_RenderTextureChara = new RenderTexture( 512, 512, 24, RenderTextureFormat.ARGB32 );
			modelCamera.targetTexture = m_RenderTextureChara;
			this.information.modelView.mainTexture = m_RenderTextureChara;
		}

		// A model left over from an earlier character is destroyed before a new one is popped.
		if (player != null) {
			GameObject.Destroy (player.gameObject);
			player = null;
		}

		if (isSimple) {
			SetupSimple();
		} else {
			SetupCharaInfo(dispCharaInfoId);
		}

		// Runs in both modes to set the multi-draw badge and the crystal count.
		SetupInfoSprite();
	}

	/// <summary>Setups the chara info.</summary>
	/// <param name="id">DispCharaInfoId.</param>
	private void SetupCharaInfo(int id){
		// An index past the list falls back to the information panel's compact look, with no
		// model.
		if (id >= m_GachaMaster.cardAds.Count) {
			information.SetupSimple();
			return;
		}
		GachaMaster.CardAd card = m_GachaMaster.cardAds [ id ];
		player = Singleton<CharacterManager>.I.PopGachaPreviewPlayer (card.cId, card.motionType);

		if (player != null) {
			player.gameObject.AddComponent<MaterialDisposer> ();
			player.dispCamera = modelCamera;
			player.transform.parent = modelRoot.transform;
			// The model is scaled up by 100 to fit UI units under modelRoot and faces 135 degrees,
			// the angle Idle starts turning from.
			player.transform.localScale = Vector3.one * 100.0f;
			player.transform.localPosition = Vector3.forward;
			player.transform.localRotation = player.TargetRotate = Quaternion.Euler (0.0f, 135.0f, 0.0f);
			player.HideWeapon();

			CharacterStateAction action = player.PlayActionPath( "act_00000009", Character.ActingActionMode.Normal, false );
			// When the entry action ends, the appear voice plays only if IsPlayVoice is set, and
			// the shadow is hidden; the null check covers a model destroyed in the meantime.
			action.onCompleteAction = delegate(){
				if (this.player != null) {
					if (this.IsPlayVoice) {
						this.player.PlayVoice (card.cId, SoundManager.VoiceType.Appear);
					}
					this.player.SetShadowRootVisible (false);
				}
			};
			action.ApplyFirstMotion ();
		}


		information.Setup (card);

		var posY1 = this.m_SpriteBottom.transform.localPosition;
		// Places the bottom sprite one background height below the information panel.
		posY1.y =  this.information.transform.localPosition.y - this.m_SpriteBG.height;
		this.m_SpriteBottom.transform.localPosition = posY1;


		if( m_LabelDescription != null )
		{
			m_LabelDescription.text = m_GachaMaster.description;
		}

		if( m_JewelNumText != null )
		{
			m_JewelNumText.text = m_GachaMaster.crystalNum.ToString(); 
		}

	}

	/// <summary>Setups the simple.</summary>
	private void SetupSimple(){
		// Compact mode hides the model, information, top sprite and tap collider, then goes
		// straight to Idle, where Update does nothing more in this mode.
		player = null;
		this.step = Step.Idle;
		modelRoot.gameObject.SetActive( false );
		information.gameObject.SetActive( false );
		m_SpriteTop.gameObject.SetActive( false );
		m_objTapCollider.SetActive( false );
		
		// Raises the buttons and the bottom sprite by the height taken off the background; for
		// example a 600 background with m_SimpleBgHeight 200 moves both by 400.
		var heightDiff = this.m_SpriteBG.height - this.m_SimpleBgHeight;
		this.buttonRoot.transform.localPosition += new Vector3( 0.0f, heightDiff, 0.0f );
		this.m_SpriteBottom.transform.localPosition += new Vector3( 0.0f, heightDiff, 0.0f );
		m_SpriteBG.height = m_SimpleBgHeight;
	}

	/// <summary>Setups the last text of infomation.</summary>
	private void SetupInfoSprite(){
		if (m_GachaMaster == null)
			return;

		if (m_SpriteRenzokuEleven != null) {
			m_SpriteRenzokuEleven.gameObject.SetActive (true);
			// Only 1 and 11 draws are recognised: 1 hides the badge, 11 shows it, and any other
			// count logs an error and hides it.
			switch (m_GachaMaster.num) {
			case 1:
				m_SpriteRenzokuEleven.gameObject.SetActive (false);
				break;
			case 11:
				break;
			default:
				Debug.LogError ("Error : GachaChara GachaMaster.num(" + m_GachaMaster.num + ") is Not Supported.");
				m_SpriteRenzokuEleven.gameObject.SetActive (false);
				break;
			}
		}

		if (m_NumJewel != null) {
			m_NumJewel.Num = m_GachaMaster.crystalNum;
		}
	}

	/// <summary>Closes the character info.</summary>
	/// <param name="onComplete">On complete.</param>
	private void CloseCharaInfo(Action onComplete){
		// Passes onComplete through to the information panel and skips it when null.
		information.Close (() => {
			if(onComplete != null)
				onComplete();
		});
	}

	// Update is called once per frame
	private void Update () {
		switch (step) {
		case Step.Load:
			information.Hide ();
			// With no featured card at this index (for example an empty cardAds list), loading is
			// skipped and Start sets up whichever mode applies.
			if (dispCharaInfoId >= m_GachaMaster.cardAds.Count) {
				step = Step.Start;
				break;
			}
			step = Step.Loading;

			// The step moves to Start only when this callback fires; until then Loading just
			// waits.
			Singleton<CharacterManager>.I.RequestLoadGachaChara(
				m_GachaMaster.cardAds [ dispCharaInfoId ].cId,
				(assets) => {
					step = Step.Start;
				}
			);
			break;
		case Step.Loading:
			break;
		case Step.Start:
			SetupChara ();

			// Prefetches the next character's assets while the current one is shown, except on the
			// last entry; the empty callback means nothing waits for it.
			if (dispCharaInfoId < m_GachaMaster.cardAds.Count - 1) {
				Singleton<CharacterManager>.I.RequestLoadGachaChara(
					m_GachaMaster.cardAds [dispCharaInfoId + 1].cId,
					(assets) => {
					}
				);
			}

			step = Step.Open;
			break;
		case Step.Open:
			step = Step.Idle;
			timer = 0.0f;
			break;
		case Step.Idle:
			// Compact mode stays idle, with no turning and no automatic switching.
			if (isSimple) {
				break;
			}

			// Over 10 seconds the model turns from 135 to 225 degrees; at timer 5 the target is
			// 135 + 5/10*90 = 180, and past 10 the next character is requested.
			if (timer > 10.0f) {
				ChangeCharacter (true);
			} else if (player != null) {
				player.TargetRotate = Quaternion.Euler (0.0f, 135.0f + timer / 10.0f * 90.0f, 0.0f);
			}
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			break;
		case Step.Close:
			break;
		}
	}

	/// <summary>Changes the character.</summary>
	/// <param name="isNext">If set to <c>true</c> is next.</param>
	private void ChangeCharacter(bool isNext = false){
		// Ignored unless idle, so repeated taps or the timer cannot start a second switch while
		// one is closing.
		if (step == Step.Idle) {
			step = Step.Close;
			if (null != player) {
				CharacterStateAction action = player.PlayActionPath( "act_00000010", Character.ActingActionMode.Normal, false );
				// When the exit action ends, the index moves one way and wraps: with 3 cards, 2+1
				// becomes 0 and 0-1 becomes 2; then the model is destroyed and Load starts the
				// cycle again.
				action.onCompleteAction = delegate(){
					step = Step.Load;

					if (isNext) {
						dispCharaInfoId++;
					} else {
						dispCharaInfoId--;
					}

					if (dispCharaInfoId >= m_GachaMaster.cardAds.Count) {
						dispCharaInfoId = 0;
					} else if (dispCharaInfoId < 0) {
						dispCharaInfoId = m_GachaMaster.cardAds.Count - 1;
					}

					if (player != null) {
						GameObject.Destroy (player.gameObject);
						player = null;
					}
				};

				// The information panel fades while the exit action plays.
				CloseCharaInfo (
					() => {
					}
				);
			}
		}
	}

	/// <summary>Close this instance.</summary>
	public void Close(){
		if (player != null) {
			GameObject.Destroy (player.gameObject);
			player = null;
		}
	}

	/// <summary>On click crystal.</summary>
	private void OnButton(GameObject buttonObj)
	{
		// If the tutorial still blocks gacha, an OK dialog with the locked-menu message is shown
		// and m_OnButton is not called.
		if( false == Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara() )
		{
			// ガチャを引きに行くことが出来ませんので、先に進めてください
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.MENU_WARN_LOCKED ), null );
			return;
		}

		if( m_OnButton != null ) {
			m_OnButton( this );
		}
	}

	/// <summary>Called when [click mode change].</summary>
	/// <param name="buttonObj">Button object.</param>
	private void OnClickModeChange(GameObject buttonObj){
		if (information != null) {
			information.ChangeDispMode ();
		}
	}

	/// <summary>フリーガチャか否かを設定</summary>
	public void SetFreeGacha(bool isFree) {
		// A free gacha hides the cost sprite.
		m_SpriteCost.gameObject.SetActive(!isFree);
	}

	public void CreateFinger() {
		CreateFinger( m_ButtonExec.gameObject, true, true, true, 0.0f, 0.0f );
	}
	
	#endregion // Unity methods.

	#region EventHandler
	#endregion // EventHandler

	public void SetButton( bool state ) { m_ButtonExec.isEnabled = state; }
	/// <summary>
	/// Gives the compact background height in compact mode, otherwise the current background
	/// height.
	/// </summary>
	public float Height { get { return isSimple ? this.m_SimpleBgHeight : this.m_SpriteBG.height; } }


	/// <summary>
	/// Both handlers go through ChangeCharacter, so they only act while idle.
	/// </summary>
	private void OnButtonPrev() { this.ChangeCharacter( isNext: false ); }
	private void OnButtonNext() { this.ChangeCharacter( isNext: true ); }
	
	#region Enums.
	//=================
	// enum定義.
	//=================
	/// <summary>The step.</summary>
	private enum Step{
		/// <summary>Request loading of the character.</summary>
		Load,
		/// <summary>Waiting for the character to load.</summary>
		Loading,
		/// <summary>Set up the character.</summary>
		Start,
		/// <summary>Opening.</summary>
		Open,
		/// <summary>Displaying the character.</summary>
		Idle,
		/// <summary>Closing the character.</summary>
		Close,
	}
	#endregion // Enums.
}
