/*
 * Fills one reward row by setting the message text and creating a present icon under
 * m_PlacePresentIcon. The icon is placed on the WCAT_UI layer at 1.7 times scale and shows the
 * entry's icon and count.
 */
using UnityEngine;
using static Player;
using Message;

public class UI_ResultRewardListItem : MonoBehaviour {

    [SerializeField]
    protected UILabel m_LabelMessage;

    [SerializeField]
    protected GameObject m_PlacePresentIcon;

    protected UI_PresentIcon m_PresentIcon;

    public void SetItem( UI_ResultRewardDialog.ListItemData data )
    {
        m_LabelMessage.text = data.message;

        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon")) as GameObject;
        Util.SetLayerInChildren(obj.transform, "WCAT_UI");
        obj.transform.parent = m_PlacePresentIcon.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one * 1.7f;

        m_PresentIcon = obj.GetComponent<UI_PresentIcon>();
        // num is zero for entries that carry no count, such as cards, weapons and buildings.
        m_PresentIcon.SetPresent( data.iconInfo, data.num );

    }
}
