/*
 * Drives a weapon sort and filter panel whose buttons carry their meaning in their GameObject
 * names. Open copies the starting sort type, order and filter list into fields and styles the
 * buttons from them. OnButton then edits those fields as buttons are pressed, moving the two
 * cursor sprites and toggling filter entries. A type present in the filter list gets a grey button
 * with its "Label OFF" child shown. Button OK checks two count limits and, if both pass, hands the
 * current state to the callback given to Open. Button Back only deactivates the panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using MessageData;

public class UI_WeaponSortList : MonoBehaviour
{
    [SerializeField]
    private UISprite m_SpriteCursorType;
    [SerializeField]
    private UISprite m_SpriteCursorOrder;
    [SerializeField]
    private UIButton m_ButtonOrderAsc;
    [SerializeField]
    private UIButton m_ButtonOrderDesc;
    [SerializeField]
    private UIWidget m_ContainerTypeFilterButtons;

    /// <summary>
    /// Current choices. Open seeds them, OnButton edits them, and they are passed to m_OnClose on
    /// OK.
    /// </summary>
    ConfigModel.Param.SortTypeWeapon m_SortType;
    ConfigModel.Param.SortOrder m_SortOrder;
    /// <summary>
    /// Filter types whose buttons show the OFF state. OK passes this same list object to the
    /// callback.
    /// </summary>
    List<ConfigModel.Param.FilterTypeWeapon> m_FilterTypes;
    Action<ConfigModel.Param.SortTypeWeapon, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeWeapon>> m_OnClose;

    public void Open(ConfigModel.Param.SortTypeWeapon defaultSortType, ConfigModel.Param.SortOrder defaultSortOrder, List<ConfigModel.Param.FilterTypeWeapon> defaultFilterTypes, Action<ConfigModel.Param.SortTypeWeapon, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeWeapon>> onClose, bool enableWeaponTypeFilter = true)
    {
        m_SortType = defaultSortType;
        m_SortOrder = defaultSortOrder;
        // Copied, so toggling in the panel does not change the list the caller passed in.
        m_FilterTypes = new List<ConfigModel.Param.FilterTypeWeapon>(defaultFilterTypes);
        m_OnClose = onClose;

        // includeInactive is true so that filter buttons hidden by an earlier Open, with the type
        // filter disabled, are found and shown again.
        var buttons = new List<UIButtonMessage>(gameObject.GetComponentsInChildren<UIButtonMessage>(true));
        foreach (var button in buttons)
        {
            // The cursor moves to the button named "Button Sort " followed by the sort type's enum
            // name.
            if (button.name == "Button Sort " + m_SortType)
            {
                m_SpriteCursorType.transform.localPosition = button.transform.localPosition;
            }
            if (button.name.Contains("Button Filter "))
            {
                string filterTypeName = button.name.Replace("Button Filter ", string.Empty);
                // Enum.Parse throws if the text after the prefix is not a FilterTypeWeapon name,
                // so filter button names must match enum members exactly.
                ConfigModel.Param.FilterTypeWeapon target = (ConfigModel.Param.FilterTypeWeapon)Enum.Parse(typeof(ConfigModel.Param.FilterTypeWeapon), filterTypeName);
                // flag is true, giving a white button with "Label OFF" hidden, when the type is
                // absent from the list.
                SetFilterButton(button.gameObject, !m_FilterTypes.Contains(target));

                button.gameObject.SetActive(true);

                // Only buttons that IsWeaponFilter_Of_FilterTypeWeapon marks as weapon filters are
                // hidden when the type filter is disabled; the other filter buttons stay visible.
                // The container height that follows becomes 0 in that case, and 180 otherwise.
                if (!enableWeaponTypeFilter && ConfigModel.Param.IsWeaponFilter_Of_FilterTypeWeapon(target))
                {
                    button.gameObject.SetActive(false);
                }
            }
        }

        // 指定しろ、とのこと。
        m_ContainerTypeFilterButtons.height = enableWeaponTypeFilter ? 180 : 0;

        // Any order other than Desc places the order cursor on the ascending button.
        switch (m_SortOrder)
        {
            case ConfigModel.Param.SortOrder.Asc:
            default:
                m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
                break;
            case ConfigModel.Param.SortOrder.Desc:
                m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
                break;
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Dispatches on the pressed object's name. After the switch, names containing the sort or
    /// filter prefix are handled separately, so those buttons need no case of their own.
    /// </summary>
    public void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button OK":
                // 禁止事項[6]を満たさない場合は警告→抜ける。
                if (CountWeaponTypeFilter() == 6)
                {
                    // Reached when six weapon-type entries are in the list. The dialog's callback
                    // does nothing, and the break skips m_OnClose, so the panel keeps its current
                    // state.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL), (ret) =>
                    {
                        ;
                    });

                    break;
                }

                // 禁止事項[7]を満たさない場合は警告→抜ける。
                if (CountRarityFilter() == 5)
                {
                    // The same check for rarity entries at a count of five. The weapon-type check
                    // runs first, so when both limits are hit only its dialog appears.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_RARITY), (ret) =>
                    {
                        ;
                    });

                    break;
                }

                // OK does not deactivate the panel itself; only the callback is invoked.
                if (m_OnClose != null)
                {
                    m_OnClose(m_SortType, m_SortOrder, m_FilterTypes);
                }
                break;

            case "Button Back":
                Close();
                break;

            case "Button Order Asc":
                m_SortOrder = ConfigModel.Param.SortOrder.Asc;
                m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
                break;

            case "Button Order Desc":
                m_SortOrder = ConfigModel.Param.SortOrder.Desc;
                m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
                break;

            case "Button Reset Filter":
                m_FilterTypes.Clear();
                // Without includeInactive, only active filter buttons are restyled, even though
                // the list is cleared for every type.
                var buttons = new List<UIButtonMessage>(gameObject.GetComponentsInChildren<UIButtonMessage>());
                foreach (var button in buttons)
                {
                    if (button.name.Contains("Button Filter "))
                    {
                        SetFilterButton(button.gameObject, true);
                    }
                }
                break;
        }

        // Parses the suffix as the sort type, and Enum.Parse throws on an unknown name. The cursor
        // then moves onto the pressed button.
        if (buttonObj.name.Contains("Button Sort "))
        {
            string sortTypeName = buttonObj.name.Replace("Button Sort ", string.Empty);
            m_SortType = (ConfigModel.Param.SortTypeWeapon)Enum.Parse(typeof(ConfigModel.Param.SortTypeWeapon), sortTypeName);
            m_SpriteCursorType.transform.localPosition = buttonObj.transform.localPosition;
        }

        if (buttonObj.name.Contains("Button Filter "))
        {
            string filterTypeName = buttonObj.name.Replace("Button Filter ", string.Empty);
            ConfigModel.Param.FilterTypeWeapon filterType = (ConfigModel.Param.FilterTypeWeapon)Enum.Parse(typeof(ConfigModel.Param.FilterTypeWeapon), filterTypeName);
            // Toggles membership. A listed type is removed and its button turns white; an unlisted
            // type is added and greyed. Pressing the same button twice restores its starting
            // state.
            if (m_FilterTypes.Contains(filterType))
            {
                m_FilterTypes.Remove(filterType);

                SetFilterButton(buttonObj, true);
            }
            else
            {
                m_FilterTypes.Add(filterType);
                SetFilterButton(buttonObj, false);
            }
        }
    }

    /// <summary>
    /// With flag true, the button and its direct child sprites turn white and a child named "Label
    /// OFF" is hidden; with false, they turn grey and that label shows. Only direct children are
    /// visited, and the button itself must carry a UISprite.
    /// </summary>
    private void SetFilterButton(GameObject buttonObj, bool flag)
    {
        Color color = flag ? Color.white : Color.gray;
        UISprite sprite = buttonObj.GetComponent<UISprite>();
        sprite.color = color;
        foreach (Transform child in buttonObj.transform)
        {
            UISprite childSprite = child.GetComponent<UISprite>();
            if (childSprite != null)
            {
                childSprite.color = color;
            }
            if (child.name == "Label OFF")
            {
                child.gameObject.SetActive(!flag);
            }
        }
    }

    /// <summary>
    /// 武器タイプフィルターの数を数える。
    /// </summary>
    private int CountWeaponTypeFilter()
    {
        // Counts the list entries that IsWeaponFilter_Of_FilterTypeWeapon accepts. OK compares
        // this count against 6.
        return m_FilterTypes.Where(w => ConfigModel.Param.IsWeaponFilter_Of_FilterTypeWeapon(w)).Count();
    }

    /// <summary>
    /// レアリティフィルターの数を数える。
    /// </summary>
    private int CountRarityFilter()
    {
        // Counts the list entries that IsRarityFilter_Of_FilterTypeWeapon accepts. OK compares
        // this count against 5.
        return m_FilterTypes.Where(w => ConfigModel.Param.IsRarityFilter_Of_FilterTypeWeapon(w)).Count();
    }
}
