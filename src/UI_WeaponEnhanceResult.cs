/*
 * Shows a weapon's stats before and after enhancement side by side. Assigning m_WeaponBefore or
 * m_WeaponAfter redraws through ViewParam.UpdateView, and the after panel is compared against the
 * before weapon so that increased values take the improve colour. Both setters redraw the after
 * panel, so the final view is the same in either assignment order. Assigning the after weapon also
 * checks the tutorial state, and any button press calls m_OnButton with false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_WeaponEnhanceResult : UIController
{
    public WeaponModel.Param m_WeaponBefore
    {
        get => _m_WeaponBefore;
        set
        {
            _m_WeaponBefore = value;
            // The before panel is drawn without a comparison, so all of its values use the default
            // colour.
            m_ViewParamBefore.UpdateView(_m_WeaponBefore);
            m_ViewParamAfter.UpdateView(_m_WeaponAfter, _m_WeaponBefore);
        }
    }

    public WeaponModel.Param m_WeaponAfter
    {
        get => _m_WeaponAfter;
        set
        {
            _m_WeaponAfter = value;
            m_ViewParamAfter.UpdateView(_m_WeaponAfter, _m_WeaponBefore);

            // The tutorial check runs on each assignment of the after weapon.
            SetupTutorial();
        }
    }

    // =============================================
    // variables
    // =============================================
    
    [SerializeField]    private ViewParam m_ViewParamBefore;
    [SerializeField]    private ViewParam m_ViewParamAfter;
    [SerializeField] private GameObject m_ObjBackButton;      
                     private UI_Finger m_Finger;

    /// <summary>
    /// OnButton always passes false.
    /// </summary>
    public Action<bool/*forceBack*/> m_OnButton;

    private WeaponModel.Param _m_WeaponBefore;
    private WeaponModel.Param _m_WeaponAfter;
    
    // =============================================
    // serialize variables
    // =============================================
    
    [SerializeField]
    private UILabel m_LabelGoldValue;

    // =============================================
    // Serializable classes
    // =============================================
    
    [Serializable]
    public class ViewParam
    {
        public UILabel m_LabelName;
        public UILabel m_LabelLevel;
        public UILabel m_LabelAtk;
        public UILabel m_LabelDef;
        public UILabel m_LabelHit;
        public UILabel m_LabelAgi;
        public UILabel m_LabelElm;
        public UISprite m_SpriteElm;
        public UILabel m_LabelElmName;
        public UISprite m_SpriteElmArrow;
        
        public UISprite m_SpriteBad;
        public UILabel m_LabelBadName;
        public UISprite m_SpriteBadArrow;

        public UILabel m_LabelBad;

        public List<UISprite> m_SpritesRarity;

        [SerializeField]    private Color m_ColorDefault;
        [SerializeField]    private Color m_ColorImprove;

        /// <summary>
        /// Fills one panel; a null weapon leaves it unchanged. With no compare weapon all colours
        /// stay default and missing element or status shows the "none" text; with one, missing
        /// values show as empty.
        /// </summary>
        public void UpdateView( WeaponModel.Param weapon, WeaponModel.Param compare = null)
        {
            if (weapon == null)
            {
                return;
            }
            
            // ネームプレイト反映
            m_LabelName.text = weapon.name;
            m_LabelLevel.text = weapon.level.ToString();
            
            // 武器ステータス反映
            m_LabelAtk.text = weapon.atk.ToString();
            m_LabelDef.text = weapon.def.ToString();
            m_LabelHit.text = weapon.hit.ToString();
            m_LabelAgi.text = weapon.agi.ToString();
            m_LabelElm.text = weapon.elemAtk.ToString();
            m_LabelBad.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), weapon.statLv);

            // Improve colour only when a compare weapon is given and the value is strictly
            // greater, e.g. atk 120 against 100 is improved, 100 against 100 is not.
            m_LabelLevel.color = compare != null ? weapon.level > compare.level ? m_ColorImprove: m_ColorDefault : m_ColorDefault;
            m_LabelAtk.color = compare != null ? weapon.atk > compare.atk ? m_ColorImprove : m_ColorDefault : m_ColorDefault;
            m_LabelDef.color = compare != null ? weapon.def > compare.def ? m_ColorImprove : m_ColorDefault : m_ColorDefault;
            m_LabelHit.color = compare != null ? weapon.hit > compare.hit ? m_ColorImprove : m_ColorDefault : m_ColorDefault;
            m_LabelAgi.color = compare != null ? weapon.agi > compare.agi ? m_ColorImprove : m_ColorDefault : m_ColorDefault;
            m_LabelElm.color = compare != null ? weapon.elemAtk > compare.elemAtk ? m_ColorImprove : m_ColorDefault : m_ColorDefault;
            m_LabelBad.color = compare != null ? weapon.statLv > compare.statLv ? m_ColorImprove: m_ColorDefault : m_ColorDefault; 

            if (weapon.HasElementDamage())
            {
                m_LabelElm.text = weapon.elemAtk.ToString();
                m_LabelElmName.text = weapon.GetElementName();
                m_SpriteElm.gameObject.SetActive(true);
            }
            else
            {
                // Blanked rather than "none" on the compared panel; the arrow, name and icon are
                // hidden either way.
                m_LabelElm.text = compare != null ? string.Empty : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
                m_SpriteElmArrow.gameObject.SetActive(false);
                m_LabelElmName.gameObject.SetActive(false);
                m_SpriteElm.gameObject.SetActive(false);
            }

            if (weapon.HasBadStatus())
            {
                m_LabelBad.text        = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), weapon.statLv); 
                m_LabelBadName.text    = weapon.GetBadStatusName();
                m_SpriteBad.gameObject.SetActive(true);
            }
            else
            {
                // As with the element, the compared panel shows nothing here instead of the status
                // name.
                m_LabelBad.text     = compare != null ? string.Empty : weapon.GetBadStatusName();
                m_SpriteBadArrow.gameObject.SetActive(false);
                m_LabelBadName.gameObject.SetActive(false);
                m_SpriteBad.gameObject.SetActive(false);
            }

            // レアリティ反映
            for (int i = 0; i < m_SpritesRarity.Count; i++)
            {
                m_SpritesRarity[i].spriteName = weapon.GetRarityStarSpriteName();
                m_SpritesRarity[i].gameObject.SetActive(i < weapon.rarity);
            }
        }
    }
    
    // =============================================
    // builtin methods
    // =============================================
    
    private void OnButton( GameObject buttonObj)
    {
        // No case changes anything, so every button falls through to the same call.
        switch( buttonObj.name ){
        case "BG Collider": break;
        default: break;
        }

        m_OnButton?.Invoke(false);
    }
    
    // =============================================
    // privates
    // =============================================    
    private void SetupTutorial()
    {
        // The finger points at the back button once the enhance tutorial has reached its end and
        // the saved "weapon_enhance_end" flag has not yet been read.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorialEnd()
            && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("weapon_enhance_end"))
        {
            this.CreateFinger(m_ObjBackButton, true, true, false, 0, 0, string.Empty);
        }
    }

}
