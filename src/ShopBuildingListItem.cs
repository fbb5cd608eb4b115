/*
 * Drives one row of the building shop list, filled from the town master data by one of two Setup
 * overloads. One overload describes a building type that can be newly built and checks the current
 * count and the player's level against the active limits. The other describes an already built
 * instance for the storage view. Both load the row image asynchronously and decide whether the
 * build button is usable. Add folds further instances of the same type into the row, UpdateNew
 * decides when the 'new' marker shows, and the button handlers either pass this row's GameObject
 * to the Setup callback or open a warning dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShopBuildingListItem : MonoBehaviour
{
	/// <summary>
	/// Master id used to find this row's entry in cityBuildingMasterArr and its save name for the
	/// 'new' marker.
	/// </summary>
	private int buildingId;
	public int BuildingId{get{return buildingId;}}
	[SerializeField]
	private GameObject disableSprite;
	[SerializeField]
	private UIButton buildButton;
	[SerializeField]
	private GameObject newObject;
	[SerializeField]
	private UITexture imageTexture;
	[SerializeField]
	private UILabel itemTitle;
	[SerializeField]
	private UILabel itemDetail;
	[SerializeField]
	private UILabel buildLabel;
	[SerializeField]
	private UILabel buildNum;
	[SerializeField]
	private GameObject levelInfoObject;
	[SerializeField]
	private UILabel levelLabel;
	[SerializeField]
	private UILabel lavelValueLabel;
	/// <summary>
	/// Set only by the built-instance Setup; after the other overload it stays null, and ShopMenu
	/// reads it for storage items.
	/// </summary>
	public TownModel.BuiltBuildingInfo	BuiltBuilding	{get; private set;}
	
	public ShopMenu.Category Category {get; private set;}
	public Refer.BuildingCategory BuildingCategory {get; private set;}
	
	private Action<GameObject>		onNotifyClick;
	/// <summary>
	/// Written only by the first Setup; OnButtonWarning uses it to tell a level block from a
	/// count-limit block.
	/// </summary>
	private bool isValidLevel;
	private bool isTutorial = false;
	
	/// <summary>
	/// Every built instance shown by this row; its count is the displayed stock, and UpdateNew
	/// walks it to find unseen decorations.
	/// </summary>
	private List<TownModel.BuiltBuildingInfo> builtBuildings = new List<TownModel.BuiltBuildingInfo>();
	
	public void Setup(int id, ShopMenu.Category category, Action<GameObject> onNotify)
	{
		buildingId		= id;
		Category = category;
    	onNotifyClick	= onNotify;

		// パラメータの取得
		// 建設物情報を取得
		BuildingModel.Param buildingParam = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find( o => o.bId == buildingId );
		// １件分のデータを取得
		BuildingModel.BuildingInfo buildInfo = buildingParam.cityBuildlingLevelMasterArr.Find( o => o.bLevel == 1 );
		// nextLimit.bNum is the allowed number of this building, and nextLevel.level is the player
		// level the row displays as required.
		TownMasterModel.Buildable  nextLimit = Singleton<TownManager>.I.GetActiveBuildableInfo(id);
		TownMasterModel.Buildable  nextLevel = Singleton<TownManager>.I.GetLowerBuildableInfo(id);
	
		BuildingCategory = (Refer.BuildingCategory)buildingParam.category;
	
		int currentBuilding = Singleton<TownManager>.I.GetBuildingCount(buildingId);
		// Runs after buildingId, Category and BuildingCategory are assigned, because UpdateNew
		// branches on all three.
		UpdateNew();
		// 建設物の名前を取得
    	itemTitle.text  = buildingParam.name;
		itemDetail.text = buildingParam.description;
    	
    	buildLabel.gameObject.SetActive(true);
		buildNum.gameObject.SetActive(true);
		buildLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILD_COUNT);
		// For example, 2 built with a limit of 3 shows "2/3".
		buildNum.text   = currentBuilding.ToString() + "/" + nextLimit.bNum;
    	
		// 建設物イメージを取得し、Textureにセット
		imageTexture.gameObject.SetActive(false);
		imageTexture.mainTexture = null;

		if ( buildInfo != null )
		{
			StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( buildInfo.GetImagePath(), this, ( asset ) =>
			{
				if ( asset == null ) return;
				Texture2D _texture = asset.asset as Texture2D;
				if( imageTexture != null )
				{
					imageTexture.mainTexture = _texture;
					imageTexture.gameObject.SetActive( true );
				}
			}, true ) );
		}
		
		// ボタン操作状態
		// 建設可能数以下はTRUE、以上はFALSE
		bool isBuildable = true;
		// With a limit of 3 and 3 built, 3 <= 3 turns the count red and blocks building.
		if ( nextLimit.bNum <= currentBuilding ) {
			buildNum.color = Color.red;
			isBuildable = false;
		}
		
		levelInfoObject.SetActive(true);
		levelLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NEED_LEVEL);
		lavelValueLabel.text = nextLevel.level.ToString();
		
		if ( nextLevel.level > Singleton<GlobalDataManager>.I.m_Player.status.level )
		{
			isBuildable = false;
			isValidLevel = false;
			levelLabel.color = Color.red;
			lavelValueLabel.color = Color.red;
			// When the level is too low, the shown limit is one less. A bNum of 1 gives 0 and
			// shows "---", while a bNum of 4 with 2 built shows "2/3".
			int displayBuildNum = nextLimit.bNum - 1;
			if ( displayBuildNum <= 0 ) {
				buildNum.text = "---";
			} else {
				buildNum.text   = currentBuilding.ToString() + "/" + displayBuildNum.ToString();
			}
		}
		else
		{
			isValidLevel = true;
			levelLabel.color = Color.white;
			lavelValueLabel.color = Color.white;
		}
		
		// The disabled overlay, the collider and the UIButton are switched together, so a blocked
		// row cannot be clicked.
		if ( isBuildable )
		{
			disableSprite.gameObject.SetActive(false);
			buildButton.collider.enabled = true;
			buildButton.enabled = true;
		}
		else
		{
			disableSprite.gameObject.SetActive(true);
			buildButton.collider.enabled = false;
			buildButton.enabled = false;
		}

		
	}
	
	/// <summary>
	/// Builds a row for an existing instance, looking up the image by that instance's bLevel
	/// instead of level 1.
	/// </summary>
	public void Setup(TownModel.BuiltBuildingInfo built, ShopMenu.Category category, Action<GameObject> onNotify)
	{
		buildingId	= built.bId;
		BuiltBuilding	= built;
		Category = category;
    	onNotifyClick	= onNotify;
    	
    	builtBuildings.Add(built);

		// パラメータの取得
    	// 建設物情報を取得
		BuildingModel.Param buildingParam = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find( o => o.bId == built.bId );
		// １件分のデータを取得
		BuildingModel.BuildingInfo buildInfo = buildingParam.cityBuildlingLevelMasterArr.Find( o => o.bLevel == built.bLevel );
		
		BuildingCategory = (Refer.BuildingCategory)buildingParam.category;
		
		UpdateNew();
		// 建設物の名前を取得
    	itemTitle.text  = buildingParam.name;
		itemDetail.text = buildingParam.description;
    	
		// 建設物イメージを取得し、Textureにセット
		imageTexture.gameObject.SetActive(false);
		imageTexture.mainTexture = null;
		StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( buildInfo.GetImagePath(), this, ( asset ) =>
		{
			if ( asset == null ) return;
			Texture2D _texture = asset.asset as Texture2D;
			if( imageTexture != null )
			{
				imageTexture.mainTexture = _texture;
				imageTexture.gameObject.SetActive( true );
			}
		}, true ) );
		
		// Decorations show a stock count of the instances gathered in this row, while other
		// categories show this instance's level and hide the count.
		if (BuildingCategory == Refer.BuildingCategory.Decoration) {
			
			levelInfoObject.SetActive(false);
			
			buildLabel.gameObject.SetActive(true);
			buildNum.gameObject.SetActive(true);
			buildLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILD_STOCK);
			buildNum.text   = builtBuildings.Count.ToString();
		} else {
			
			levelInfoObject.SetActive(true);
			
			buildLabel.gameObject.SetActive(false);
			buildNum.gameObject.SetActive(false);
			
			levelLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV);
			lavelValueLabel.text = built.bLevel.ToString();
			lavelValueLabel.color = Color.white;
		}
		
		
		// ボタン操作状態
		disableSprite.gameObject.SetActive(false);
		buildButton.collider.enabled = true;
		buildButton.enabled = true;
		
	}
	
	/// <summary>
	/// Called for each further instance of the same type. It refreshes the marker and the stock
	/// text, showing for example "3" after two calls following Setup.
	/// </summary>
	public void Add(TownModel.BuiltBuildingInfo built)
	{
		builtBuildings.Add(built);
		UpdateNew();
		
		
		buildLabel.gameObject.SetActive(true);
		buildNum.gameObject.SetActive(true);
		buildLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILD_STOCK);
		buildNum.text   = builtBuildings.Count.ToString();
	}

	/// <summary>
	/// Outside storage, the marker shows only when a save name exists and IsTownBuilding has not
	/// yet recorded it. In storage, only decorations can show it: each instance not yet recorded by
	/// IsTownDecoration is recorded at once, and the marker shows if at least one was new in this
	/// call. After Add, instances already recorded are skipped, so only the newly added one can
	/// light it.
	/// </summary>
	public void UpdateNew()
	{
		// ストレージ画面では共通処理を行わない
		if (Category != ShopMenu.Category.Storage)
		{
			string buildingItemSaveName = UI_BuildingConfirm.GetBuildingItemSaveName(buildingId);
			if (string.IsNullOrEmpty(buildingItemSaveName))
			{
				newObject.SetActive(false);
			}
			else if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(buildingItemSaveName))
			{
    			newObject.SetActive(true);
			}
			else
			{
    			newObject.SetActive(false);
			}
			return;
		}
		if (BuildingCategory == Refer.BuildingCategory.Decoration){
			bool isFirstBuild = false;
    		foreach( var building in builtBuildings )
    		{
    			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownDecoration(building.ubId)) continue;
    			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTownDecoration(building.ubId);
				isFirstBuild = true;
    		}
    		newObject.SetActive(isFirstBuild);
		}else{
    		newObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Wraps the MonoBehaviour's enabled flag.
	/// </summary>
	public bool isEnabled
	{
        get { return this.enabled; }
        set { this.enabled = value; }
    }
    
	//********************************//
	//ボタン関係イベント処理
    //********************************//
	private void OnButtonBuild()
    {
		// The receiver gets the GameObject and reads BuildingId, Category and BuiltBuilding from
		// this component, as ShopMenu.OnClickBuildingItem does.
		if (null != onNotifyClick) {
        	onNotifyClick(gameObject);
		}
    }
	
	private void OnButtonWarning()
    {
		// The tutorial is checked first. Otherwise a valid level means the block came from the
		// count limit, and an invalid one means it came from the level.
		if(isTutorial)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK, 
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED));
		}
		else if ( isValidLevel == true )
		{
			// 建設上限数確認用ダイアログ
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK, 
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_BUILD_NUM_NOT_KEEP));
		}
		else
		{
			// 建設レベル確認用ダイアログ
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK, 
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_BUILD_LEVEL));
		}
	}
	
	/// <summary>
	/// When enabled, the row whose buildingId is 18 gets a pointing finger, and every other row
	/// hides its marker and is disabled. When disabled, only the finger is removed.
	/// </summary>
	public void SetTutorialEnable(bool bEnable)
	{
		isTutorial = bEnable;
		if(bEnable)
		{
			if(buildingId == 18)
			{
				Singleton<OutGameManager>.I.Menu.UIFingerCreateFinger(buildButton.gameObject, true, true);
			}
			else
			{
				newObject.SetActive(false);
				disableSprite.gameObject.SetActive(true);
				buildButton.collider.enabled = false;
				buildButton.enabled = false;
			}
		}
		else
		{
			Singleton<OutGameManager>.I.Menu.UIFingerDestroyFinger();
		}
	}
}
