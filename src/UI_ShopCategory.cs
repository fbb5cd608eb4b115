/*
 * Shop category menu. Open compares the master building list with saved flags to set "new" marks
 * on the house, training and decoration categories. It greys out the decoration button when no
 * decoration is sold. It also counts built decorations not yet recorded, for a badge on the
 * storage button. It then slides the buttons in with staggered tweens and shows the tutorial
 * finger if the build-position tutorial is active. Each button handler passes its category to the
 * callback given to Open. Close hides the menu and removes the finger and the talk bubble.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_ShopCategory : UIController
{
	[SerializeField]
	private GameObject frameObject = null;

    [SerializeField]
    private GameObject houseObject = null;

    [SerializeField]
    private GameObject houseNewObject = null;

    [SerializeField]
    private GameObject trainingObject = null;

    [SerializeField]
    private GameObject trainingNewObject = null;

    [SerializeField]
    private GameObject decoObject = null;

    [SerializeField]
    private UISprite decoImgSprite;

    [SerializeField]
    private GameObject decoNewObject = null;

    [SerializeField]
	private UILabel decoComingSoonObject = null;

	[SerializeField]
    private GameObject storageObject = null;

    [SerializeField]
    private GameObject storageBatchObject = null;
    
    [SerializeField]
    private UILabel storageBatchNumLabel = null;

    /// <summary>
    /// Set by Open; until then the button handlers do nothing.
    /// </summary>
    System.Action<ShopMenu.Category> onCallbackDelegater;

    private UI_SimpleTalk m_SimpleTalk = null;

    public void Open(System.Action<ShopMenu.Category> onCallback)
    {
        onCallbackDelegater = onCallback;

        gameObject.SetActive(true);

		#region 追加
        // 新規建物があるかチェック
        bool IsNew = false;
        // Only master entries with a nonzero shop value count as sold in the shop.
        List<BuildingModel.Param> kindList = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.FindAll(o => (o.category == BuildingModel.kCategoryHouse) && (0 != o.shop));
        foreach (BuildingModel.Param build in kindList)
        {
            // 新規の家か確かめる
            string name = UI_BuildingConfirm.GetBuildingItemSaveName(build.bId);
            // Buildings without a save name are skipped and never count as new.
            if (string.IsNullOrEmpty(name) == true)
            {
                continue;
            }

            // A house counts as new if its save name has not been recorded, and the first such
            // house ends the search.
            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(name) == false)
            {
                IsNew = true;
                break;
            }
        }
        houseNewObject.SetActive(IsNew);

        // 新規の訓練施設があるかチェック
        IsNew = false;
        List<BuildingModel.Param> kindList2 = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.FindAll(o => (o.category == BuildingModel.kCategoryTraining) && (0 != o.shop));
        foreach (BuildingModel.Param build2 in kindList2)
        {
            // 新規の訓練施設か確かめる
            string name = UI_BuildingConfirm.GetBuildingItemSaveName(build2.bId);
            if (string.IsNullOrEmpty(name) == true)
            {
                continue;
            }

            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(name) == false)
            {
                IsNew = true;
                break;
            }
        }
        trainingNewObject.SetActive(IsNew);

        #region 装飾
        // 新規の装飾があるかチェック
        List<BuildingModel.Param> kindList3 = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.FindAll(o => (o.category == BuildingModel.kCategoryDecoration) && (0 != o.shop));
        // With no decoration on sale, the category gets grey sprites, its button and collider are
        // disabled, the coming-soon label is shown and the new mark is hidden.
        if (kindList3.Count <= 0)
        {
            UISprite categorySprite = decoObject.GetComponent<UISprite>();
            categorySprite.spriteName = "pl_town_category_g";
            decoImgSprite.spriteName = "icn_decoration_g";
            UIButton training = decoObject.GetComponent<UIButton>();
            training.collider.enabled = training.enabled = false;

            decoComingSoonObject.gameObject.SetActive(true);
            decoNewObject.SetActive(false);
        }
        else
        {
            decoComingSoonObject.gameObject.SetActive(false);
            UISprite categorySprite = decoObject.GetComponent<UISprite>();
            categorySprite.spriteName = "pl_town_category";
            decoImgSprite.spriteName = "icn_decoration";
            UIButton training = decoObject.GetComponent<UIButton>();
            // The button is re-enabled explicitly because the same objects keep the disabled state
            // from any earlier Open.
            training.collider.enabled = training.enabled = true;

            IsNew = false;
            foreach (BuildingModel.Param build3 in kindList3)
            {
                // 新規の装飾か確かめる
                string name = UI_BuildingConfirm.GetBuildingItemSaveName(build3.bId);
                if (string.IsNullOrEmpty(name) == true)
                {
                    continue;
                }

                if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(name) == false)
                {
                    IsNew = true;
                    break;
                }
            }
            decoNewObject.SetActive(IsNew);
        }
        #endregion

        #region 倉庫バッチ

        // The badge counts built buildings in Normal status whose master category is decoration
        // and whose ubId is not yet recorded. Buildings without a master entry are skipped. Two
        // such buildings show "2"; zero hides the badge.
        List<TownModel.BuiltBuildingInfo> storageAryList = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindAll(o => o.status == (int)BuildingModel.Status.Normal);
		int newDecoCount = 0;
        foreach( TownModel.BuiltBuildingInfo storage in storageAryList )
        {
            BuildingModel.Param paramObj =  Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find( o => o.bId == storage.bId );
            if( paramObj == null )
            {
				continue;
            }
			if( paramObj.category != BuildingModel.kCategoryDecoration )
			{
				continue;
			}
            if( !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownDecoration( storage.ubId ))
			{
				newDecoCount++;
			}
        }
		if( 0 >= newDecoCount )
		{
			storageBatchObject.SetActive(false);
		}
		else
		{
			storageBatchObject.SetActive(true);
			storageBatchNumLabel.text = newDecoCount.ToString();
		}
        #endregion
        #endregion
        // Running "open" tweens are stopped first, so a repeated Open does not leave two tweens
        // driving the same object.
        iTween.StopByName(frameObject.gameObject, "open");
		iTween.StopByName(houseObject, "open");
        iTween.StopByName(trainingObject, "open");
        iTween.StopByName(decoObject, "open");
		iTween.StopByName(storageObject, "open");

		// The frame starts flat in y, and each button is pushed 960 units to the right of where it
		// stands. The tweens below always end at x = 0, so the final layout is the same even after
		// an interrupted opening.
		frameObject.transform.localScale = new Vector3(1f, 0f);
        houseObject.transform.localPosition += Vector3.right * 960;
		trainingObject.transform.localPosition += Vector3.right * 960f;
		decoObject.transform.localPosition += Vector3.right * 960f;
		storageObject.transform.localPosition += Vector3.right * 960f;

		// The frame grows over 0.2 s. The buttons follow with 0.2, 0.3, 0.4 and 0.5 s delays, each
		// taking 0.2 s, so the last one lands at 0.7 s.
		iTween.ScaleTo(frameObject.gameObject, iTween.Hash("name", "open", "y", 1f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear));
        iTween.MoveTo(houseObject, iTween.Hash("name", "open", "x", 0f, "islocal", true, "time", 0.2f, "delay", 0.2f, "easetype", iTween.EaseType.linear));
        iTween.MoveTo(trainingObject, iTween.Hash("name", "open", "x", 0f, "islocal", true, "time", 0.2f, "delay", 0.3f, "easetype", iTween.EaseType.linear));
        iTween.MoveTo(decoObject, iTween.Hash("name", "open", "x", 0f, "islocal", true, "time", 0.2f, "delay", 0.4f, "easetype", iTween.EaseType.linear));
		iTween.MoveTo(storageObject, iTween.Hash("name", "open", "x", 0f, "islocal", true, "time", 0.2f, "delay", 0.5f, "easetype", iTween.EaseType.linear));
        
        TutorialProc();
    }

    public void Close()
    {
        gameObject.SetActive(false);

        DestroyFinger(true);
        DestroySimpleTalk();
    }

    void OnButtonHouse()
    {
        if (onCallbackDelegater != null)
        {
            onCallbackDelegater(ShopMenu.Category.House);
        }
    }

    void OnButtonDeco()
    {
        if (onCallbackDelegater != null)
        {
            onCallbackDelegater(ShopMenu.Category.Decoration); 
        }
    }

    void OnButtonResource()
    {
        if (onCallbackDelegater != null)
        {
            onCallbackDelegater(ShopMenu.Category.Resource);
        }
    }

    void OnButtonStorage()
    {
        if (onCallbackDelegater != null)
        {
            onCallbackDelegater(ShopMenu.Category.Storage);
        }
    }

	void OnButtonTraining()
	{
		if (onCallbackDelegater != null)
		{
			onCallbackDelegater(ShopMenu.Category.Training);
		}
	}

    private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        // Replaces any existing bubble, so at most one is held in m_SimpleTalk for
        // DestroySimpleTalk to remove.
        DestroySimpleTalk();

        GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        go.transform.parent = parent.transform;
        go.transform.localScale = Vector3.one;

        m_SimpleTalk = go.GetComponent<UI_SimpleTalk>();

        return m_SimpleTalk;
    }

    private void DestroySimpleTalk()
    {
        if (m_SimpleTalk != null)
        {
            Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    private void TutorialProc()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildPositionTutorial())
        {
            // During the build-position tutorial, the finger points at the house button; otherwise
            // any finger is removed.
            CreateFinger(houseObject, true, true, false, 0f, 0f, string.Empty);
        }
        else
        {
            DestroyFinger(true);
        }
    }
}
