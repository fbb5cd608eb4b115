/*
 * Runs the building shop as a small state machine kept in step. Open shows the category menu,
 * picking a category replaces it with a ShopBuildingList made from a prefab, and choosing an item
 * either re-places a stored building or opens the build confirmation before construction starts.
 * Close tears both menus down through Destroy and tells the callback from Open whether a building
 * was placed. UpdateDisplay rebuilds whichever menu the step shows, and OnShopListClose goes back
 * from items to categories or closes from categories.
 */
using System;
using UnityEngine;

/// <summary>
/// 建造物ショップ
/// </summary>
public class ShopMenu : MonoBehaviour
{
	/// <summary>
	/// Storage marks the view whose items are already built instances; ShopBuildingListItem and
	/// OnClickBuildingItem branch on it.
	/// </summary>
	public enum Category
	{
		House,
		Laboratory,
		Training,
		Resource,
		Decoration,
		Storage,
	};
	
	private enum Step
	{
		None = 0,
		Category,
		Item,
		Construct,
		Cancel,
		Max
	}
	
	/// <summary>
	/// Close calls Destroy, which resets this to None, so the Construct and Cancel values last only
	/// until that call.
	/// </summary>
	private Step step = Step.None;
	[SerializeField]
	private UI_ShopCategory caetgoryMenu;
	
	private ShopBuildingList shopBuildingList;
	
	/// <summary>
	/// Cleared after one call, so a repeated Close reports nothing.
	/// </summary>
	private Action<bool>	callbackComplete;
	
	private Category buildingCategory;
	/// <summary>
	/// Open
	/// </summary>
	public void Open(Action<bool> onComplete)
    {
		callbackComplete = onComplete;
		this.gameObject.SetActive(true);
		SetupCategoryMenu();
    }

	/// <summary>
	/// Close
	/// </summary>
	public void Close( bool decision = false )
    {
		// Teardown happens before the callback, so the menu is already inactive when the caller
		// learns the result.
		Destroy();
		if (callbackComplete != null) {
        	callbackComplete(decision);
		}
		callbackComplete = null;
    }
	
	public void UpdateDisplay()
	{
		// Steps other than Category and Item leave the display untouched.
		switch (step) {
		case Step.Category:
			CleanupCategoryMenu();
			SetupCategoryMenu();
			break;
		case Step.Item:
			CleanupBuildingMenu();
			SetupBuildingMenu(buildingCategory);
			break;
		}
	}
	
	/// <summary>
	/// Destroy
	/// </summary>
	public void Destroy()
    {
		CleanupBuildingMenu();
		CleanupCategoryMenu();
		this.gameObject.SetActive(false);
		step = Step.None;
    }
	
	private void SetupCategoryMenu()
	{
		// SetupBuildingMenu is the callback the category menu calls with the chosen category.
		caetgoryMenu.Open(SetupBuildingMenu);
		step = Step.Category;
	}
	
	private void CleanupCategoryMenu()
	{
		caetgoryMenu.Close();
	}
	
	private void SetupBuildingMenu(Category category)
	{
		CleanupCategoryMenu();
		buildingCategory = category;
		
		// The prefab is instantiated, parented here and given an identity local transform, so it
		// sits at this menu's origin.
		shopBuildingList = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/Town/UI_ShopList"))).GetComponent<ShopBuildingList>();
		shopBuildingList.transform.parent = this.transform;
		shopBuildingList.transform.localPosition = Vector3.zero;
		shopBuildingList.transform.localRotation = Quaternion.identity;
		shopBuildingList.transform.localScale = Vector3.one;
		
		shopBuildingList.CreateShopBuildingList(gameObject, category, OnClickBuildingItem);
		shopBuildingList.Open();
		shopBuildingList.SetTutorial(IsTutorialEnable);
		
		step = Step.Item;
	}
	
	private void CleanupBuildingMenu()
	{
		// This guard lets Destroy and UpdateDisplay run when no list exists yet.
		if(null == shopBuildingList)
		{
			return;
		}
		shopBuildingList.Close();
		shopBuildingList.DestroyShopBuildingList();
		Destroy(shopBuildingList.gameObject);
		shopBuildingList = null;
	}
	
	private void OnShopListClose()
	{
		switch (step) {
		case Step.Category:
			step = Step.Cancel;
			Close( false );
			break;
		case Step.Item:
			CleanupBuildingMenu();
			SetupCategoryMenu();
			break;
		}
	}
	
	private void OnClickCategoryItem(Category category)
	{
		CleanupCategoryMenu();
		SetupBuildingMenu(category);
	}
	
	private void OnClickBuildingItem(GameObject obj)
	{
		
		// The list is only closed, not destroyed, so a declined confirmation can reopen it.
		shopBuildingList.Close();
		
		ShopBuildingListItem item = obj.transform.GetComponent<ShopBuildingListItem>();

		if (item.Category == Category.Storage)
		{
			BuildingModel.Param buildingParam = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find( o => o.bId == item.BuiltBuilding.bId );
			
			// If no carpenter is free, or the ray from the screen centre misses the Stage layer,
			// the shop closes reporting false.
			if(Singleton<TownManager>.I.CheckCarpentersFree() == false)
			{
				Close( false );
				return;	
			}
			
			Vector3 build_pos = Vector3.zero;
			//画面中央から地面にレイを飛ばし、当たった位置に建てる
			if ( !Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(new Vector2(Screen.width / 2, Screen.height / 2),out build_pos,1<<LayerMask.NameToLayer("Stage")))
			{
				Close( false );
				return;	
			}
			// Falls back to level 1 when the item carries no built instance.
			int buildLevel = 1;
			if (item.BuiltBuilding != null) {
				buildLevel = item.BuiltBuilding.bLevel;
			}
			StartCoroutine(Singleton<TownManager>.I.Build(buildLevel, buildingParam, 0, 0, 0, (Building building)=>{
					// The stored instance data is carried onto the new Building before it enters
					// storage-move mode.
					building.Info = item.BuiltBuilding;
					building.isStartup = true;
					building.SetPosition(build_pos, false);
					Singleton<TownManager>.I.SelectBuilding(building);
					building.OnMoving(Building.MoveMode.StorageMove);
					Singleton<TownManager>.I.BuildingMenu.gameObject.SetActive(false);
					
					step = Step.Construct;
					Close( true );
				}
			));
		}
		else
		{
			// 建設物の未読確認
			string buildingItemSaveName = UI_BuildingConfirm.GetBuildingItemSaveName(item.BuildingId);
			// Marks the item as seen, so its 'new' marker is cleared the next time UpdateNew runs.
			if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(buildingItemSaveName))
			{
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTownBuilding(buildingItemSaveName);
			}
			
			Singleton<TownManager>.I.BuildingConfirmMenu.Open(item.BuildingId, 1, false, (bool result)=>{
				if ( result )
				{
					// The building is taken from the confirmation menu's BuildingId rather than
					// from the clicked item.
					BuildingModel.Param buildingParam = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find( o => o.bId == Singleton<TownManager>.I.BuildingConfirmMenu.BuildingId );
					Vector3 build_pos = Vector3.zero;
					//画面中央から地面にレイを飛ばし、当たった位置に建てる
					if ( !Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(new Vector2(Screen.width / 2, Screen.height / 2),out build_pos,1<<LayerMask.NameToLayer("Stage")))
					{
						Close( false );
						return;	
					}



					// 建造物プレハブのスケール計算用
					BuildingModel.BuildingInfo info = buildingParam.cityBuildlingLevelMasterArr.Find( o => o.bLevel == 1 );
					StartCoroutine(Singleton<TownManager>.I.Build(1, buildingParam, 0, 0, 0,
						(Building building)=>{
							// The position tutorial uses fixed coordinates instead of the ray hit.
							if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildPositionTutorial())
							{
								building.SetPosition(24, 20, false);
							}
							else
							{
								building.SetPosition(build_pos, false);
							}
							building.isStartup = true;
							Singleton<TownManager>.I.SetConstructBuilding(building);
							Singleton<TownManager>.I.SelectBuilding(building);
							// A level-1 crystal cost above zero selects the crystal construct
							// mode.
							if (0 < info.crystal) {
								building.OnMoving(Building.MoveMode.ConstructCrystalMove);
							} else {
								building.OnMoving(Building.MoveMode.ConstructMove);
							}
							Singleton<TownManager>.I.BuildingMenu.gameObject.SetActive(false);
							
							step = Step.Construct;
							Close( true );
						}
					));
				}
				else
				{
					// A declined confirmation returns to the same list.
					shopBuildingList.Open();
				}
			});
			Singleton<TownManager>.I.BuildingConfirmMenu.SetTutorial(IsTutorialEnable);
		}
	}
	
	private bool IsTutorialEnable
	{
		get;
		set;
	}
	
	public void SetTutorial(bool isTutorialEnable)
	{
		IsTutorialEnable = isTutorialEnable;
	}
}
