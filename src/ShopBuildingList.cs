/*
 * Shop list of buildings for one category. CreateShopBuildingList clears the old items and fills
 * the grid from either the player's stored buildings or the building master. Open plays a
 * frame-scale animation followed by a staggered slide-in of the items. The close button reports
 * back to the object given at creation. itemList and buildingItems are filled and cleared
 * together, and SetTutorial passes its flag to the items that exist at that moment.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopBuildingList : MonoBehaviour
{	
	[SerializeField] protected GameObject	frameObject = null;			// フレーム
	[SerializeField] protected GameObject	listItemPrefab = null;
	[SerializeField] protected int			listItemWidth = 0;
	[SerializeField] protected int			listItemHeight = 0;
	[SerializeField] protected UILabel		labelInfo = null;
	[SerializeField] protected UIGrid		grid = null;
	
	[SerializeField] protected UILabel		titleLabel = null;			

	protected GameObject					callbackObject = null;
	protected List<ShopBuildingListItem>	itemList = new List<ShopBuildingListItem>();

	/// <summary>
	/// Holds the same items as itemList in the same order; OpenImp animates the items from this
	/// list.
	/// </summary>
	private List<ShopBuildingListItem>		buildingItems = new List<ShopBuildingListItem>();

	// リストアイテム取得
	public List<ShopBuildingListItem> ItemList
	{
		get {
			return itemList;
		}
	}

	// ショップリスト作成
	public void CreateShopBuildingList( GameObject obj, ShopMenu.Category category, System.Action<GameObject> onNotify )
	{
		grid.cellWidth = listItemWidth;
		grid.cellHeight = listItemHeight;

		// Old items are destroyed before new ones are made, so repeated calls do not stack
		// entries.
		DestroyShopBuildingList();

		// 倉庫だったら今所有しているアイテム
		switch(category)
		{
		case ShopMenu.Category.Storage:
			titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_CATEGORY_STORAGE);
			// Only built-building entries whose status is 2 are listed in storage.
			foreach(TownModel.BuiltBuildingInfo building in Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindAll( (o) => { return (o.status == 2); } ))
			{
				// An entry joins an existing item with the same bId only if that item is a
				// decoration with a built building; otherwise the entry gets its own item.
				ShopBuildingListItem existItem = itemList.Find( (o) => ( o.BuildingId == building.bId && o.BuildingCategory == Refer.BuildingCategory.Decoration && null !=  o.BuiltBuilding) );
				if (null != existItem)
				{
					existItem.Add(building);
				}
				else
				{
					GameObject itemObj = (GameObject) Object.Instantiate(listItemPrefab, transform.position, transform.rotation);
					ShopBuildingListItem item = itemObj.GetComponent<ShopBuildingListItem>();
					
					item.transform.localPosition = Vector3.zero;
					// The local position is set again after reparenting, because assigning
					// transform.parent keeps the world position taken from the spawn point.
					item.transform.parent = grid.transform;
					item.transform.localScale = Vector3.one;
					item.transform.localPosition = Vector2.zero;
					item.name = building.ubId.ToString();
								
					item.Setup( building, category, onNotify);
					
					itemList.Add(item);
					buildingItems.Add (item);
				}
			}
			
			if (0 >= buildingItems.Count)
			{
				labelInfo.gameObject.SetActive (true);
				labelInfo.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHOP_STORAGE_EMPTY);
			}
			else
			{
				labelInfo.gameObject.SetActive (false);
			}
			break;
		
		// 倉庫以外はマスタから
		default:			
			labelInfo.gameObject.SetActive (false);
			// Laboratory and Resource set no title here, so the label keeps its previous text.
			switch(category)
			{
			case ShopMenu.Category.House:
				titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_CATEGORY_FACILITY);
				break;
			case ShopMenu.Category.Training:
				titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_CATEGORY_TRAINING);
				break;
			case ShopMenu.Category.Decoration:
				titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_CATEGORY_DECO);
				break;
			}

			// Master buildings are filtered by the mapped category and then dropped if shop is 0
			// or if their bId is missing from the buildable master.
			List<BuildingModel.Param> buildingList = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.FindAll( (o) => (o.category == (int)GetBuildingCategory(category)));
			foreach(BuildingModel.Param param in buildingList)
			{
				if (0 == param.shop)
				{
					continue;
				}
				
				// 購入不可能な建物は表示しない
				if (Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindIndex( (o) => (o.bId == param.bId) ) == -1)
				{
					continue;
				}
				
				GameObject itemObj = (GameObject) Object.Instantiate(listItemPrefab, transform.position, transform.rotation);
				ShopBuildingListItem item = itemObj.GetComponent<ShopBuildingListItem>();
				
				item.transform.localPosition = Vector3.zero;
				item.transform.parent = grid.transform;
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = Vector2.zero;
				item.name = param.bId.ToString();
				
				item.Setup( param.bId, category, onNotify);
				
				itemList.Add(item);
				buildingItems.Add (item);
			}
			break;
		}

		// Lays out the new children in grid cells of the size set at the start.
		grid.Reposition();
		
		callbackObject = obj;
	}

	// ショップリスト破棄
	public void DestroyShopBuildingList()
	{
		foreach (ShopBuildingListItem item in itemList)
		{
			Destroy (item.gameObject);
		}
		
		itemList.Clear();
		buildingItems.Clear();
	}
	
	public void Open()
	{		
		frameObject.transform.localScale = new Vector3(1.0f, 0.0f);
		gameObject.SetActive(true);
		
		StartCoroutine(OpenImp());
	}
	
	IEnumerator OpenImp()
	{
		yield return new WaitForEndOfFrame();
		
		// Stopping the tweens named "open" lets a reopen restart the animation from the beginning.
		iTween.StopByName (frameObject, "open");
		frameObject.transform.localScale = new Vector3(1.0f, 0.0f);
		
		for (int i=0; i<buildingItems.Count; i++)
		{
			iTween.StopByName (buildingItems[i].gameObject, "open");
			// Each item is pushed 960 units to the right here and slid back to local x 0 by
			// MoveToInItem.
			buildingItems[i].transform.localPosition += Vector3.right * 960.0f;
		}
		
		iTween.ScaleTo(frameObject, iTween.Hash("name", "open", "y", 1.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear, "oncomplete", (System.Action) (() =>
		{
			foreach (UIPanel panel in frameObject.GetComponentsInChildren<UIPanel>())
			{
				panel.Refresh();
			}
		})));
		
		for (int i=0; i<buildingItems.Count; i++)
		{
			MoveToInItem (buildingItems[i].gameObject, i);
		}
	}
	
	void MoveToInItem(GameObject obj, int i)
	{
		// A delay of 0.2 + 0.1*i staggers the items after the 0.2-second frame scale, so item 0
		// starts at 0.2 seconds and item 3 at 0.5 seconds.
		iTween.MoveTo(obj, iTween.Hash("name", "open", "x", 0.0f , "islocal", true, "time", 0.2f, "delay", 0.2f + 0.1f*i, "easetype", iTween.EaseType.linear, "oncomplete", (System.Action) (() =>
		{
			foreach (UIPanel panel in obj.gameObject.GetComponentsInChildren<UIPanel>())
			{
				panel.Refresh();
			}
		}))); 
		
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
	
	Refer.BuildingCategory GetBuildingCategory(ShopMenu.Category category)
	{
		// Categories not listed below, such as Storage, fall back to Decoration.
		Refer.BuildingCategory form = Refer.BuildingCategory.Decoration;
		switch (category)
		{
		case ShopMenu.Category.Decoration:		form = Refer.BuildingCategory.Decoration;		break;
		case ShopMenu.Category.House:			form = Refer.BuildingCategory.House;			break;
		case ShopMenu.Category.Laboratory:		form = Refer.BuildingCategory.Laboratory;		break;
		case ShopMenu.Category.Resource:		form = Refer.BuildingCategory.Resource;			break;
		case ShopMenu.Category.Training:		form = Refer.BuildingCategory.TrainingField;	break;
		}
		
		return form;
	}

	// チュートリアルかどうか
	bool IsTutorialEnable {get; set;}

	// チュートリアルのフラグをセット
	public void SetTutorial(bool isTutorialEnable)
	{
		IsTutorialEnable = isTutorialEnable;

		// リストボタンにもチュートリアルフラグセット
		foreach (ShopBuildingListItem item in itemList)
		{
			item.SetTutorialEnable(IsTutorialEnable);
		}
	}

	void OnClickClose( GameObject button )
	{
		// Nothing is sent if no callback object was given at creation.
		if (null != callbackObject)
		{
			callbackObject.SendMessage("OnShopListClose");
		}
	}
}
