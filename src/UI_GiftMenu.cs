/*
 * Opens a gift dialog listing the items a character needs. Open fills a fixed pool of item slots
 * from the cost list and compares each needed count with the player's stock. Short items get a
 * fade overlay and a flashing red count. Used slots are laid out left to right in order of object
 * name, and the row is centred. OK and Cancel hide the dialog and report true or false to the
 * callback given to Open.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_GiftMenu : MonoBehaviour
{
    /// <summary>
    /// Horizontal spacing between item slots, in UI units.
    /// </summary>
    static readonly float itemWidth = 125;

    [System.Serializable]
    public class ItemInfo
    {
        public GameObject itemObject;

        public UISprite invalidFade;

        public UITexture itemTexture;

        public UILabel needCount;

        public UILabel posessionLabel;

        public UILabel posessionCount;
	}

    [SerializeField]
    private GameObject itemsBase;

    [SerializeField]
	private UILabel titleLabel;

    [SerializeField]
    private UILabel commentLabel;

    [SerializeField]
    private List<ItemInfo> itemInfos;

    System.Action<bool /*isConsume*/> callbackComplete;

    public void Open(string charaName, List<TownModel.EvoluCosts> items, System.Action<bool> onComplete)
    {
        callbackComplete = onComplete;

        gameObject.SetActive(true);

        titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_GIFT_TITLE);
        commentLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_GIFT_DESCRIPTION), charaName);

        float width = 0f;

        List<Transform> sortList = new List<Transform>();

        for (int i = 0; i < itemInfos.Count; i++)
        {
            // Slots beyond the length of the cost list are hidden; costs beyond the number of
            // slots are never shown.
            if (items.Count <= i)
            {
                itemInfos[i].itemObject.SetActive(false);
                continue;
            }

            ItemModel.Param item = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == items[i].iId);

            itemInfos[i].itemObject.SetActive(true);
            itemInfos[i].posessionLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_POCESSION);

            // 持ってる数のフラッシュ処理を解除しておく
            TweenColor TC = itemInfos[i].posessionCount.GetComponent<TweenColor>();
            if(TC != null)
            {
                Destroy(TC);
            }
            TC = itemInfos[i].posessionLabel.GetComponent<TweenColor>();
            if(TC != null)
            {
                Destroy(TC);
            }

            // An item missing from the stock list counts as zero owned.
            int numPoccessed = 0;
            if (item != null)
            {
                numPoccessed = item.num;
            }
            itemInfos[i].posessionCount.text = numPoccessed.ToString();

            // A cost counts as met only when the need is above zero and the stock covers it.
            // Needing 3 and owning 5 gives the plain brown colour; owning 2 shows the fade and a
            // one-second ping-pong flash to red. A need of 0 is treated as unmet.
            if ((items[i].num > 0) && (items[i].num <= numPoccessed))
            {
                itemInfos[i].invalidFade.gameObject.SetActive(false);
                itemInfos[i].posessionCount.color = new Color(0.47f, 0.32f, 0.22f);
                itemInfos[i].posessionLabel.color = new Color(0.47f, 0.32f, 0.22f);
            }
            else
            {
                itemInfos[i].invalidFade.gameObject.SetActive(true);
                TC = itemInfos[i].posessionCount.gameObject.AddComponent<TweenColor>();
                TC.from = new Color(74.0f / 255.0f, 55.0f / 255.0f, 0.0f / 255.0f, 255.0f / 255.0f);
                TC.to = Color.red;
                TC.duration = 1.0f;
                TC.style = UITweener.Style.PingPong;
                TC = itemInfos[i].posessionLabel.gameObject.AddComponent<TweenColor>();
                TC.from = new Color(74.0f / 255.0f, 55.0f / 255.0f, 0.0f / 255.0f, 255.0f / 255.0f);
                TC.to = Color.red;
                TC.duration = 1.0f;
                TC.style = UITweener.Style.PingPong;
            }

            itemInfos[i].needCount.text = "x " + items[i].num;

            LoadItemTexture(itemInfos[i].itemTexture, items[i].iId);

            sortList.Add(itemInfos[i].itemObject.transform);

            width += itemWidth;
        }

        // Centres the row. With three slots the width is 375, so the base shifts left by 187.5 and
        // slots at 0, 125 and 250 end up at -187.5, -62.5 and 62.5.
        itemsBase.gameObject.transform.localPosition = new Vector3(-width * 0.5f, 0f);

        // Slots are ordered by GameObject name, not by the order of the cost list.
        sortList.Sort(SortByName);
        for (int i = 0; i < sortList.Count; i++)
        {
            sortList[i].transform.localPosition = new Vector3(i * itemWidth, 0f);
        }
    }

    static int SortByName(Transform a, Transform b)
    {
        return string.Compare(a.name, b.name);
    }

    void LoadItemTexture(UITexture texture, int itemId)
    {
        // The texture is hidden until its image arrives and stays hidden if the load returns null.
        texture.enabled = false;
        
        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(ItemModel.GetImagePath(itemId), this, (asset) =>
        {
            if (asset == null)
            {
                return;
            }

            // Skips the assignment if the widget was destroyed during the load.
            if (texture != null)
            {
                texture.mainTexture = asset.asset as Texture2D;
                texture.enabled = true;
            }
        }));
    }

    void OnButtonCancel()
    {
        gameObject.SetActive(false);
        if (callbackComplete != null)
        {
            // false tells the caller that nothing is consumed.
            callbackComplete(false);
        }
    }

    void OnButtonOK()
    {
        gameObject.SetActive(false);
        if (callbackComplete != null)
        {
            // true tells the caller to consume the items.
            callbackComplete(true);
        }
    }
}
