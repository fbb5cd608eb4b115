/*
 * Renders one row of a weapon's skill list from a UI_WeaponSkillDetail.Skill. Setup turns the
 * skill's numeric Type, whether it has a description and the forceNoDetail flag into a DisplayType
 * and stores it alongside the skill. SetupUI then switches the three root objects and fills the
 * labels for that layout. ItemHeight reads the same stored DisplayType, so it gives the right
 * height only after Setup has run. A null skill, or a Type with no layout of its own, falls back
 * to the auto-skill row.
 */
using UnityEngine;
using ValraLix;
using ValraLix.Net.API;
using WeaponDetail;
using SkillDetail;
using MessageData;

public class UI_WeaponSkillDetailItem : MonoBehaviour
{
    /// <summary>
    /// Row layout. None shares the auto-skill branch in SetupUI and the 48 height in ItemHeight.
    /// </summary>
    enum DisplayType
    {
        None = 0,
        ActionSkill,
        ActionSkillDetail,
        AutoSKill,
    }

    [SerializeField]
    private GameObject actionSkillRoot;
    [SerializeField]
    private GameObject actionSkillDetailRoot;
    [SerializeField]
    private UILabel actionSkillName;
    [SerializeField]
    private UILabel actionSKillDesc;
    [SerializeField]
    private UILabel actionSkillCost;
    [SerializeField]
    private UISprite actionSkillDescIcon;
    [SerializeField]
    private GameObject autoSkillRoot;
    [SerializeField]
    private UILabel autoSkillName;
    [SerializeField]
    private UISprite spriteLineBottom;
    [SerializeField]
    private UISprite spriteLineMiddle;

    /// <summary>
    /// Setup assigns this together with m_DisplayType. SetupUI and its helpers read both, and they
    /// never reload the skill.
    /// </summary>
    private UI_WeaponSkillDetail.Skill m_Skill;
    private DisplayType m_DisplayType;

    /// <summary>
    /// Cost label colors. The reduction color is used when the skill's IsSpReduction is true, and
    /// the normal one otherwise.
    /// </summary>
    private Color colorSkillSPNormal = new Color(120f / 255f, 82f / 255f, 58f / 255f);
    private Color colorSkillSPReduction = new Color(0f / 255f, 46f / 255f, 255f / 255f);

    #region ### プロパティ ###
    /// <summary>
    /// Height for the parent list's layout. An action skill with its description row gets 100, and
    /// every other layout gets 48. Before Setup, m_DisplayType still holds its default None, so the
    /// height is 48.
    /// </summary>
    public int ItemHeight
    {
        get
        {
            int height = 0;
            switch (m_DisplayType)
            {
                case DisplayType.ActionSkillDetail:
                    height = 100;
                    break;
                case DisplayType.ActionSkill:
                case DisplayType.AutoSKill:
                case DisplayType.None:
                default:
                    height = 48;
                    break;
            }
            return height;
        }
    }
    #endregion

    public void Setup(UI_WeaponSkillDetail.Skill skill, bool forceNoDetail = false)
    {
        m_Skill = skill;

        // Reset first, so a null skill, and any Type value not listed below, both end as None.
        m_DisplayType = DisplayType.None;

        if (m_Skill != null)
        {
            switch (m_Skill.Type)
            {
                case 1:
                    // An action skill gets the detail layout only when it has a description and
                    // the caller did not force the plain row. For example, a non-empty Desc with
                    // forceNoDetail true gives ActionSkill at height 48.
                    if (!string.IsNullOrEmpty(m_Skill.Desc) && !forceNoDetail)
                    {
                        m_DisplayType = DisplayType.ActionSkillDetail;
                    }
                    else
                    {
                        m_DisplayType = DisplayType.ActionSkill;
                    }
                    break;
                case 2:
                    m_DisplayType = DisplayType.AutoSKill;
                    break;
                case 3:
                    m_DisplayType = DisplayType.None;
                    break;
                case 4:
                    m_DisplayType = DisplayType.None;
                    break;
                case 0:
                    m_DisplayType = DisplayType.None;
                    break;
            }
        }

        // Runs even for a null skill. The None path it takes never reads m_Skill without a null
        // check.
        SetupUI();
    }

    /// <summary>
    /// Deactivates both the middle and bottom separator sprites when they are assigned. SetupUI
    /// calls it last, so every Setup leaves both hidden.
    /// </summary>
    public void SetBottomLine(bool isVisible)
    {
        // (こちらが担当する)不要なグラフィック要素は、見えなくして見かけ上消す。

        if (spriteLineMiddle != null)
        {
            spriteLineMiddle.gameObject.SetActive(false);
        }

        if (spriteLineBottom != null)
        {
            spriteLineBottom.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each case sets all three roots explicitly, so an item reused for a different skill keeps no
    /// root visible from its previous layout.
    /// </summary>
    private void SetupUI()
    {
        switch (m_DisplayType)
        {
            case DisplayType.ActionSkill:
                {
                    if (actionSkillDetailRoot != null)
                    {
                        actionSkillDetailRoot.SetActive(false);
                    }

                    if (actionSkillRoot != null)
                    {
                        actionSkillRoot.SetActive(true);
                    }

                    if (autoSkillRoot != null)
                    {
                        autoSkillRoot.SetActive(false);
                    }

                    SetupActionSkillUI();
                }
                break;

            // The detail layout keeps the plain action root active and adds the detail root as
            // well.
            case DisplayType.ActionSkillDetail:
                {
                    if (actionSkillDetailRoot != null)
                    {
                        actionSkillDetailRoot.SetActive(true);
                    }

                    if (actionSkillRoot != null)
                    {
                        actionSkillRoot.SetActive(true);
                    }

                    if (autoSkillRoot != null)
                    {
                        autoSkillRoot.SetActive(false);
                    }

                    SetupActionSkillUI();
                }
                break;

            case DisplayType.AutoSKill:
                {
                    if (actionSkillDetailRoot != null)
                    {
                        actionSkillDetailRoot.SetActive(false);
                    }

                    if (actionSkillRoot != null)
                    {
                        actionSkillRoot.SetActive(false);
                    }

                    if (autoSkillRoot != null)
                    {
                        autoSkillRoot.SetActive(true);
                    }

                    SetupAutoSkillUI();
                }
                break;

            // None lands here. The auto-skill root is shown, and SetupAutoSkillUI fills it with
            // the skill name or the no-skill message.
            default:
                {
                    if (actionSkillDetailRoot != null)
                    {
                        actionSkillDetailRoot.SetActive(false);
                    }

                    if (actionSkillRoot != null)
                    {
                        actionSkillRoot.SetActive(false);
                    }

                    if (autoSkillRoot != null)
                    {
                        autoSkillRoot.SetActive(true);
                    }

                    SetupAutoSkillUI();
                }
                break;
        }

        SetBottomLine(false);
    }

    /// <summary>
    /// The name is written for both action layouts. The description, icon and SP cost are written
    /// only for the detail layout. In the plain layout, the hidden detail labels keep whatever text
    /// they last held.
    /// </summary>
    private void SetupActionSkillUI()
    {
        if (m_DisplayType == DisplayType.ActionSkill
            || m_DisplayType == DisplayType.ActionSkillDetail)
        {
            if (actionSkillName != null)
            {
                actionSkillName.text = m_Skill.Name;
            }
        }

        if (m_DisplayType == DisplayType.ActionSkillDetail)
        {
            if (actionSKillDesc != null)
            {
                actionSKillDesc.text = m_Skill.Desc;
            }

            if (actionSkillDescIcon != null)
            {
                actionSkillDescIcon.gameObject.SetActive(true);
            }

            if (actionSkillCost != null)
            {
                // For example, Sp 12 with IsSpReduction true shows "12" in the reduction color.
                actionSkillCost.text = m_Skill.Sp.ToString();
                actionSkillCost.color = m_Skill.IsSpReduction ? colorSkillSPReduction : colorSkillSPNormal;
            }
        }
    }

    private void SetupAutoSkillUI()
    {
        // 0 is DisplayType.None, so m_Skill can be null on this path.
        if (m_DisplayType == 0 || m_DisplayType == DisplayType.AutoSKill)
        {
            string noSkillStr = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);
            if (autoSkillName != null)
            {
                // Falls back to the shared no-skill message when the skill is null or its Name is
                // empty. For example, a Type 3 skill with a name maps to None but still shows that
                // name.
                autoSkillName.text = (m_Skill != null && !string.IsNullOrEmpty(m_Skill.Name)) ? m_Skill.Name : noSkillStr;
            }
        }
    }
}
