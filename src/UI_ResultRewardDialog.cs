/*
 * Collects the rewards of a finished quest into a flat list of ListItemData and shows them a page
 * at a time, at most m_ListItemMax rows per page. Open starts IE_OpenImpl, which walks each reward
 * source in a fixed order and appends entries through the addListItemData overloads. It waits on
 * each one, because building entries must first load town master data. OpenAnimation then builds
 * rows for the next unshown entries, slides the previous rows out and slides the new rows in. Each
 * OK press shows the next page until m_CurrentListItemIndex reaches the end of the list, after
 * which Close runs the close callback.
 */
using System.Collections;
using System.Collections.Generic;
using Enemy;
using UnityEngine;
using Message;
using Neko;
using Neko.Color;
using Neko.Extension;
using Neko.Type;
using Neko.UI;
using ParameterType;
using Parameter;
using static Player;

public class UI_ResultRewardDialog : MonoBehaviour
{
	public class ListItemData
	{
		public int	num;
		public UI_PresentIcon.IconInfo	iconInfo = new UI_PresentIcon.IconInfo();
		public string	message = string.Empty;
	}
	/// <summary>
	/// Rows per page. OpenAnimation stops building rows at this count, and the layout in
	/// SlideInItems spaces four rows around the centre.
	/// </summary>
	int m_ListItemMax = 4;
	/// <summary>
	/// Index of the next entry in m_ListItemDataList still to be shown. It is reset to zero on each
	/// open and advanced by OpenAnimation.
	/// </summary>
	int m_CurrentListItemIndex;

    [SerializeField]
    protected UISprite m_SpriteBG;

    [SerializeField]
    protected UIButton m_ButtonOK;

    public UIButton ButtonOK { get { return m_ButtonOK; } }

	[SerializeField]
	protected GameObject m_ButtonObject;

    /// <summary>
    /// Close callback given to Open. OnCloseComplete clears it before invoking it, so a repeated
    /// OnCloseComplete call does nothing.
    /// </summary>
    public System.Action	m_CloseHandle;

	/// <summary>
	/// Rows currently on screen. This list is replaced by a new one whenever a page is built or the
	/// dialog closes.
	/// </summary>
	List<UI_ResultRewardListItem>	m_RewardListItemList = new List<UI_ResultRewardListItem>();
	/// <summary>
	/// All entries gathered for this open, in display order.
	/// </summary>
	List<ListItemData>				m_ListItemDataList = new List<ListItemData>();

    void Awake()
    {
        
    }

    public void Open( QuestCompleteModel.ResultReward rewards, System.Action onOpenStart, System.Action onClose )
    {
        // The object is activated first because a coroutine cannot be started on an inactive
        // GameObject.
        gameObject.SetActive( true );
        StartCoroutine( IE_OpenImpl( rewards, onOpenStart, onClose ) );
    }

	IEnumerator IE_OpenImpl( QuestCompleteModel.ResultReward rewards, System.Action onOpenStart, System.Action onClose )
    {
        m_CloseHandle = onClose;

        // Both lists are cleared so entries from an earlier open are not shown again.
        m_ListItemDataList.Clear();
		m_RewardListItemList.Clear();

        m_CurrentListItemIndex = 0;

        // The OK button stays hidden until the first page has slid in.
        m_ButtonObject.SetActive(false);

        if( rewards.subMissionRewards.IsValid && rewards.subMissionRewards.IsSubMissionClear )
        {
            // The first three clear slots hold per-mission rewards. idx4 is handled separately
            // below, for completing every sub mission.
            QuestCompleteModel.SubMissionReward.ClearIds.Info[] orgRewardInfos = new QuestCompleteModel.SubMissionReward.ClearIds.Info[] {
                rewards.subMissionRewards.clearIds.idx1,
                rewards.subMissionRewards.clearIds.idx2,
                rewards.subMissionRewards.clearIds.idx3
            };

            Dictionary<string, List<QuestCompleteModel.SubMissionReward.ClearIds.Info>> rewardDictionary = new Dictionary<string, List<QuestCompleteModel.SubMissionReward.ClearIds.Info>>();
            foreach( var rewardInfo in orgRewardInfos )
            {
                if( !rewardInfo.IsValid )
                {
                    continue;
                }
                
				// Slots whose beforeStatus is 3 are skipped and add nothing to the list.
				if( rewardInfo.beforeStatus == 3 )
				{
				    continue;
				}

                // 重複しているとき
                string key = rewardInfo.rewardType + "_" + rewardInfo.rewardId;
                if( !rewardDictionary.ContainsKey( key ) )
                {
                    List<QuestCompleteModel.SubMissionReward.ClearIds.Info> addRewardInfos = new List<QuestCompleteModel.SubMissionReward.ClearIds.Info>();
                    addRewardInfos.Add( rewardInfo );
                    rewardDictionary.Add( key, addRewardInfos );
                }
                else
                {
                    List<QuestCompleteModel.SubMissionReward.ClearIds.Info> addRewardInfos = rewardDictionary[ key ];
                    addRewardInfos.Add( rewardInfo );
                }
            }

            foreach( var rewardInfos in rewardDictionary.Values )
            {
                string message = "";
                // The group size picks the message. Only sizes 1 to 3 have one, and any other size
                // adds no entry.
                switch( rewardInfos.Count )
                {
                    case 1:
                        message = MessageManager.I.GetMessage( Common_msg.REWARD_MISSION );
                        break;
                    case 2:
                        message = MessageManager.I.GetMessage( Common_msg.REWARD_MISSION_2 );
                        break;
                    case 3:
                        message = MessageManager.I.GetMessage( Common_msg.REWARD_MISSION_3 );
                        break;
                    default:
                        continue;
                }

                int rewardNum = 0;
                foreach( QuestCompleteModel.SubMissionReward.ClearIds.Info rewardInfo in rewardInfos )
                {
                    rewardNum += rewardInfo.rewardNum;
                }

                // The first slot of the group stands for the whole group and carries the summed
                // rewardNum.
                QuestCompleteModel.SubMissionReward.ClearIds.Info fixedRewardInfo = rewardInfos[0];
                fixedRewardInfo.rewardNum = rewardNum;

                // Waiting on each add keeps the entries in this order, even when a building entry
                // has to load data first.
                yield return StartCoroutine( addListItemData( fixedRewardInfo, message ) );
            }
        }

        // 全てのサブミッションクリア
        if( rewards.subMissionRewards.IsValid && rewards.subMissionRewards.IsSubMissionComplete )
        {
            string message = MessageManager.I.GetMessage( Common_msg.REWARD_ALL_MISSION );
            // idx4 is added as the reward for completing every sub mission, after the per-mission
            // rewards.
            yield return StartCoroutine( addListItemData( rewards.subMissionRewards.clearIds.idx4, message ) );
        }

        // 初回報酬クエスト
		if( rewards.questRewards.IsValid )
		{
			string message = MessageManager.I.GetMessage( Common_msg.REWARD_FIRST_QUEST );

			yield return StartCoroutine( addListItemData( rewards.questRewards, message ) );
		}

        // マルチ初回報酬
		if( rewards.multiplayRewards.IsValid )
		{
			string message = MessageManager.I.GetMessage( Common_msg.REWARD_2PCOOP_QUEST );

			yield return StartCoroutine( addListItemData( rewards.multiplayRewards, message ) );
		}

        // エリア攻略完了報酬
		if( rewards.areaRewards.IsValid )
		{
			string message = MessageManager.I.GetMessage( Common_msg.REWARD_AREA );

			yield return StartCoroutine( addListItemData( rewards.areaRewards, message ) );
		}

        // バトル初勝利報酬
		if( rewards.firstMatchingRewards.IsValid )
		{
			string message = MessageManager.I.GetMessage( Common_msg.REWARD_FIRST_MATCHING );

			yield return StartCoroutine( addListItemData( rewards.firstMatchingRewards, message ) );
		}

        // エリートポイント獲得文言
		if( rewards.eliteRankingRewards.afterPoint > rewards.eliteRankingRewards.beforePoint )
		{
		    string message = MessageManager.I.GetMessage( Common_msg.REWARD_ELITE_POINTS );
		    yield return StartCoroutine( addListItemData( rewards.eliteRankingRewards, message ) );
		}

        // 討伐戦
		if( InGameManager.IsValid() && InGameManager.I.IsCrusade )
		{
            // point報酬
            if( rewards.crusadeRewards.pointRewards.Count > 0 )
			{
                foreach( var r in rewards.crusadeRewards.pointRewards )
                {
                    if( r.IsValid )
                    {
                        string message = MessageManager.I.GetMessage( Common_msg.CRUSADE_REWARD_SCORE );
			            yield return StartCoroutine( addListItemData( r, message ) );
                    }
                }
            }
            // floor報酬
            if( rewards.crusadeRewards.floorRewards.Count > 0 )
			{
                foreach( var r in rewards.crusadeRewards.floorRewards )
                {
                    if( r.IsValid )
                    {
                        string message = MessageManager.I.GetMessage( Common_msg.CRUSADE_REWARD_FLOOR );
			            yield return StartCoroutine( addListItemData( r, message ) );
                    }
                }
			}
		}

	    // With nothing to show, the close callback runs at once, and neither onOpenStart nor the
	    // animation is reached.
	    if(m_ListItemDataList.Count == 0)
		{
            if( m_CloseHandle != null )
            {
			    m_CloseHandle();
            }
		    yield break;
		}

		if( onOpenStart != null )
		{
			onOpenStart();
		}

		// Started without waiting, so IE_OpenImpl ends here while the first page animates.
		StartCoroutine(OpenAnimation());
	}

	/// <summary>
	/// Building rewards become an ornament entry looked up by rewardId. Any other type becomes one
	/// entry with rewardNum as its count.
	/// </summary>
	IEnumerator addListItemData( QuestCompleteModel.SubMissionReward.ClearIds.Info rewardInfo, string message )
	{
		if( rewardInfo.RewardType == QuestCompleteModel.RewardTypeIndex.Building )
		{
		    // 城素材仕様
		    yield return StartCoroutine( addOrnamentListItemData( rewardInfo.rewardId, message ) );
		}
		else
		{
            ListItemData data = new ListItemData();

            data.iconInfo = UI_PresentIcon.ToIconInfo(rewardInfo);
            data.message = message;
            data.num = rewardInfo.rewardNum;

            m_ListItemDataList.Add(data);
		}
	}

	/// <summary>
	/// Expands one reward bundle into entries in a fixed order: cards, weapons, items, buildings,
	/// then gold, crystal, aether and elite points. Cards, weapons and buildings leave num at its
	/// default of zero. Items use their own num, and each currency appears only when its amount is
	/// above zero.
	/// </summary>
	IEnumerator addListItemData( QuestCompleteModel.RewardInfo rewardInfo, string message )
	{
        foreach(CardModel.Param getCard in rewardInfo.getCards)
		{
            ListItemData data = new ListItemData();

            data.iconInfo = UI_PresentIcon.ToIconInfo(getCard);
            data.message = message;

            m_ListItemDataList.Add(data);
		}

        foreach(WeaponModel.Param getWeapon in rewardInfo.getWeapons)
		{
            ListItemData data = new ListItemData();

            data.iconInfo = UI_PresentIcon.ToIconInfo(getWeapon);
            data.message = message;

            m_ListItemDataList.Add(data);
		}

        foreach(ItemModel.Param getItem in rewardInfo.getItems)
		{
            ListItemData data = new ListItemData();

            data.iconInfo = UI_PresentIcon.ToIconInfo(getItem);
            data.message = message;
            data.num = getItem.num;

            m_ListItemDataList.Add(data);
		}

        foreach( BuildingModel.Param getOrnament in rewardInfo.getOrnaments )
		{
		    // Each building waits for its lookup, so the entries keep this order.
		    yield return StartCoroutine( addOrnamentListItemData( getOrnament.bId, message ) );
		}

        if( rewardInfo.getMoney > 0 )
		{
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.CreateGoldIconInfo();
            data.message = message;
            data.num = rewardInfo.getMoney;

            m_ListItemDataList.Add(data);
		}

        if( rewardInfo.getCrystal > 0 )
		{
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.CreateCrystalIconInfo();
            data.message = message;
            data.num = rewardInfo.getCrystal;

            m_ListItemDataList.Add(data);
		}

		if (rewardInfo.getAether > 0)
		{
			ListItemData data = new ListItemData();
			data.iconInfo = UI_PresentIcon.CreateSoulIconInfo();
			data.message = message;
		    data.num = rewardInfo.getAether;
		
		    m_ListItemDataList.Add(data);
		}

		if (rewardInfo.getElite > 0)
		{
			ListItemData data = new ListItemData();
			data.iconInfo = UI_PresentIcon.CreateEliteIconInfo();
			data.message = message;
		    data.num = rewardInfo.getElite;
		
		    m_ListItemDataList.Add(data);
		}

        yield break;
	}

    IEnumerator addListItemData( QuestCompleteModel.EliteRankingReward rewardInfo, string message )
    {
        // Gain in points; for example, 120 after and 100 before gives 20. The only caller adds
        // this entry when the gain is positive.
        int totalPoint = rewardInfo.afterPoint - rewardInfo.beforePoint;

        ListItemData data = new ListItemData();
        data.iconInfo = UI_PresentIcon.CreateEliteIconInfo();
        data.message = message;
        data.num = totalPoint;

        m_ListItemDataList.Add(data);
        yield break;
    }

    /// <summary>
    /// Waits for the town master data to load, then finds the building whose bId matches and takes
    /// its level 1 entry. That entry's modelId becomes the icon's idString, and num stays zero.
    /// </summary>
    IEnumerator addOrnamentListItemData( int bId, string message )
    {
        yield return StartCoroutine( TownManager.LoadTownMasterImpl( this ) );

        // 城マスタから、城造物リストを表示
		BuildingModel.Param buildingMaster = GlobalDataManager.I.townMaster.cityBuildingMasterArr.Find( o => o.bId == bId);

		// 城造物データが作成されていない場合、LV1で作成
		BuildingModel.BuildingInfo buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find( o => o.bLevel == 1 );

        UI_PresentIcon.IconInfo iconInfo = UI_PresentIcon.CreateBuildingIconInfo();
		iconInfo.idString = buildingInfo.modelId;

		ListItemData data = new ListItemData();
		data.iconInfo = iconInfo;
		data.message = message;

		m_ListItemDataList.Add(data);
    }

	/// <summary>
	/// Builds rows for the next page starting at m_CurrentListItemIndex, at most m_ListItemMax of
	/// them. For example, six entries give rows for indexes 0 to 3 on the first call and 4 to 5 on
	/// the next.
	/// </summary>
	IEnumerator OpenAnimation()
	{
        int count = 0;
		// The rows on screen are kept as oldItemList so they can slide out while the new list
		// takes their place.
		var oldItemList = m_RewardListItemList;
		m_RewardListItemList = new List<UI_ResultRewardListItem>();

        while(m_CurrentListItemIndex < m_ListItemDataList.Count
            && count < m_ListItemMax)
		{
			ListItemData listItemData = m_ListItemDataList[m_CurrentListItemIndex];

			GameObject itemObject = Instantiate(Resources.Load("UI/Prefabs/UI_ResultRewardListItem")) as GameObject;
			itemObject.transform.parent = this.transform;
			// New rows start off to the right, and SlideInItems sets their final position.
			itemObject.transform.localPosition = Vector3.right * 860f;
			itemObject.transform.localScale = Vector3.one;

			var item = itemObject.GetComponent<UI_ResultRewardListItem>();
			item.SetItem(listItemData);
			m_RewardListItemList.Add(item);

		    m_CurrentListItemIndex += 1;
		    count += 1;
		}

		// Old rows slide out without the button animation. When old rows existed, the new ones
		// wait half a second; the button scales in only on the first page, when there are no old
		// rows.
		StartCoroutine(SlideOutItems(oldItemList, false));
		yield return new WaitForSeconds(oldItemList.Count <= 0 ? 0f : 0.5f);
		yield return StartCoroutine(SlideInItems(m_RewardListItemList, oldItemList.Count == 0));
	}

	/// <summary>
	/// Disables the OK button, places each row at its slot and tweens it in from 860 units to the
	/// right, each row 0.125 seconds after the one before. count tracks unfinished tweens: it rises
	/// once per row and each tween's oncomplete lowers it. The loop below therefore waits until
	/// every row has arrived before enabling the button, playing the jingle and calling onComplete.
	/// </summary>
	IEnumerator SlideInItems(List<UI_ResultRewardListItem> items, bool buttonAnim = true, System.Action onComplete = null)
	{
		m_ButtonOK.GetComponent<Collider>().enabled = m_ButtonOK.isEnabled = false;

		var listItemYMargin = Vector3.up * 190f;
		// Rows are 190 apart starting 285 above centre, so four rows sit at 285, 95, -95 and -285.
		var listItemYTop = listItemYMargin * 3f * 0.5f;
		
		float moveTime = 0.25f;
		float delayTime = 0.125f;
		int i = 0;
		int count = 0;

		foreach(var item in items)
		{
			item.transform.localPosition = listItemYTop - (listItemYMargin * i);

			var pos = item.transform.localPosition + Vector3.right * 860f;

			iTween.MoveFrom
			(
				item.gameObject, iTween.Hash
				(
					"position", pos,
					"time", moveTime,
					"delay", delayTime * i,
					"islocal", true,
					"easetype", iTween.EaseType.easeInBack,
					"oncomplete", (System.Action)delegate { count -= 1; }
				)
			);

			i += 1;
			count += 1;
		}

		if (buttonAnim)
		{
			m_ButtonObject.SetActive(true);
	        // The button grows from zero scale after the last row's delay; with four rows that is
	        // 0.5 seconds after the start.
	        iTween.ScaleFrom
			(
				m_ButtonObject.gameObject, iTween.Hash
				(
					"scale", Vector3.zero,
					"time", 0.25f,
					"delay", delayTime * i,
					"islocal", true,
					"easetype", iTween.EaseType.easeInSine
				)
			);
		}

		// With an empty list, count is zero and this loop is skipped.
		while(count > 0)
			yield return new WaitForEndOfFrame();

		m_ButtonOK.GetComponent<Collider>().enabled = m_ButtonOK.isEnabled = true;
        Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Result_itemget, false );

        if( onComplete != null )
		{
		    onComplete();
		}
	}

	/// <summary>
	/// Moves each row 860 units left of where it stands, staggered as in SlideInItems. With
	/// buttonAnim it also shrinks the button to zero scale. It waits for every row tween to finish
	/// before calling onComplete.
	/// </summary>
	IEnumerator SlideOutItems(List<UI_ResultRewardListItem> items, bool buttonAnim = true, System.Action onComplete = null)
	{
		int i = 0;
		int count = 0;
		float moveTime = 0.25f;
		float delayTime = 0.125f;

		foreach(var item in items)
		{
			var pos = item.transform.localPosition + Vector3.left * 860f;

			iTween.MoveTo
			(
				item.gameObject, iTween.Hash
				(
					"position", pos,
					"time", moveTime,
					"delay", delayTime * i,
					"islocal", true,
					"easetype", iTween.EaseType.easeInBack,
					"oncomplete", (System.Action)delegate { count -= 1; }
				)
			);

			i += 1;
			count += 1;
		}

		if (buttonAnim)
		{
			m_ButtonObject.SetActive(true);
	        iTween.ScaleTo
			(
				m_ButtonObject.gameObject, iTween.Hash
				(
					"scale", Vector3.zero,
					"time", 0.25f,
					"delay", delayTime * i,
					"islocal", true,
					"easetype", iTween.EaseType.easeInSine
				)
			);
		}

		while(count > 0)
			yield return new WaitForEndOfFrame();

        if( onComplete != null )
		{
		    onComplete();
		}
	}

    /// <summary>
    /// Slides the visible rows and the button out, and runs the close callback right away without
    /// waiting for the slide to end. The row list is replaced, so these rows are no longer tracked.
    /// </summary>
    public void Close()
    {
		m_ButtonOK.GetComponent<Collider>().enabled = m_ButtonOK.isEnabled = false;
		StartCoroutine(SlideOutItems(m_RewardListItemList));
		m_RewardListItemList = new List<UI_ResultRewardListItem>();

        OnCloseComplete();
    }

    /// <summary>
    /// The handle is cleared before it is called, so a second call does nothing. A call to Open
    /// from inside the callback also keeps its new handle.
    /// </summary>
    public void OnCloseComplete()
    {
        if( m_CloseHandle != null )
        {
            var closeHandle = m_CloseHandle;
            m_CloseHandle = null;
            closeHandle();
        }
    }

    // ボタンおされたよ
    public void OnButton( GameObject buttonObj )
    {
        // Only the button named Button OK is handled. It shows the next page while unshown entries
        // remain, and otherwise closes the dialog.
        switch( buttonObj.name )
        {
            case "Button OK" :
				if (m_CurrentListItemIndex < m_ListItemDataList.Count)
				{
				    StartCoroutine(OpenAnimation());
				}
				else
				{
					Close();
				}
                break;
        }
    }

}
