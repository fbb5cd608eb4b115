/*
 * Drives the weapon enhance detail screen, where the player picks how many levels to add and sees
 * the projected stats and gold cost. Assigning m_Weapon starts an asynchronous load of the
 * weapon's 3D model, which is parented, posed by weapon type and spun each frame by Update. Open
 * resets the level-up count and calls UpdateWeaponParam, which fills the current stats, the
 * projected stats for the target level from mNextLevelDataList, and the gold cost summed over the
 * levels crossed. The +/- buttons change m_LevelUpCount and redraw, while OK and Back report to
 * m_OnButton with true or false. m_Weapon and mNextLevelDataList must be set before Open, because
 * UpdateWeaponParam reads both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

// 強化（ガッチャン）詳細画面
public class UI_WeaponEnhanceDetail : UIController
{
    /// <summary>
    /// Returns the flag cached by the last UpdateWeaponParam call, so it does not reflect gold
    /// changes until the next redraw.
    /// </summary>
    public bool mEnoughGold
    {
        get
        {
            return _m_EnoughGold;
        }
    }
    
    /// <summary>
    /// True while the weapon can still gain at least one level; reads _m_Weapon directly, so a
    /// weapon must be assigned.
    /// </summary>
    public bool mEnoughLevel
    {
        get 
        {
            return _m_Weapon.level < _m_Weapon.levelMax;
        }
    }

    /// <summary>
    /// Combines the cached gold check with the level room check.
    /// </summary>
    public bool mEnoughCost
    {
        get{ return _m_EnoughGold && mEnoughLevel; }
    }

    /// <summary>
    /// Number of levels to add in one enhancement.
    /// </summary>
    private int _m_LevelUpCount = 1;
    public int m_LevelUpCount
    {
        get
        {
            return _m_LevelUpCount;
        }
        set
        {
            int level = m_Weapon == null ? 1 : m_Weapon.level;
            int levelMax = m_Weapon == null ? 1 : m_Weapon.levelMax;
            // Lower bound is 1 while the weapon can still level and 0 at max level; upper bound is
            // the remaining room. Example: level 3, max 10 gives a range of 1..7, so setting 9
            // stores 7 and setting 0 stores 1; at max level both bounds are 0.
            _m_LevelUpCount = Mathf.Clamp(value, mEnoughLevel ? 1 : 0, levelMax - level);
        }
    }
    
    /// <summary>
    /// Level after the enhancement, e.g. level 3 with a count of 2 gives 5.
    /// </summary>
    public int m_TargetLevel
    {
        get 
        {
            int level = m_Weapon == null ? 1 : m_Weapon.level;
            return level + m_LevelUpCount;
        }
    }

    /// <summary>
    /// Entry of mNextLevelDataList whose level equals the target level, or null when the list has
    /// no such entry.
    /// </summary>
    public DeckGetCompoWeaponDataModel.NextLevelParam mTargetLevelData 
    {
        get 
        {
            // Computed once, outside the lambda, so the target is not recalculated for every
            // element.
            int targetLevel = m_TargetLevel;
            return mNextLevelDataList.Find(levelData => 
            {
                return levelData.level == targetLevel;
            });
        }
    }
    
    
    // =============================================
    // variables
    // =============================================


    [SerializeField]    private GameObject m_WeaponObjectParent;
    [SerializeField]    private GameObject m_PlaceInfo;
    [SerializeField]    private GameObject m_PlaceMaterial;
    [SerializeField]    private GameObject m_PlaceCompoCounter;
    
    [SerializeField]    private UIButton m_ButtonOK;
    [SerializeField]    private UIButton m_ButtonOKDisable;
    [SerializeField]    private UIButton m_ButtonBack;
    [SerializeField]    private UIButton m_ButtonBackArrow;
    
    [SerializeField]    private UILabel  m_LabelQuestion;

    // さいしょに表示
    [SerializeField]    private UILabel m_LabelName;
    [SerializeField]    private UILabel m_LabelLevel;
    [SerializeField]    private UILabel m_LabelLevelAfter;
    [SerializeField]    private UILabel m_LabelAtk;
    [SerializeField]    private UILabel m_LabelDef;
    [SerializeField]    private UILabel m_LabelHit;
    [SerializeField]    private UILabel m_LabelAgi;
    [SerializeField]    private UILabel m_LabelElmName;
    [SerializeField]    private UILabel m_LabelElm;
    [SerializeField]    private UILabel m_LabelBad;
    [SerializeField]    private UILabel m_LabelAtkAfter;
    [SerializeField]    private UILabel m_LabelDefAfter;
    [SerializeField]    private UILabel m_LabelHitAfter;
    [SerializeField]    private UILabel m_LabelAgiAfter;
    [SerializeField]    private UILabel m_LabelElmAfter;
    [SerializeField]    private UILabel m_LabelBadAfter;

    [SerializeField]    private UISprite m_SpriteElm;
    [SerializeField]    private UISprite m_SpriteBad;

    [SerializeField]    private UISprite m_SpriteElmName;
    [SerializeField]    private UISprite m_SpriteBadName;
    [SerializeField]    private UILabel m_LabelBadName;
    
    [SerializeField]    private UILabel m_LabelCostGold;
    [SerializeField]    private UILabel m_LabelOwnsGold;

    [SerializeField]    private UILabel m_LabelCostItemNothing;

    [SerializeField]    private Color m_ColorDefault;
    [SerializeField]    private Color m_ColorImprove;

    [SerializeField]    private TweenColor      m_TweenWarnCost;
    [SerializeField]    private TweenColor      m_TweenWarnLevel;

    [SerializeField]    private List<UISprite>  m_SpriteRarity;

    [SerializeField]    private UIButton m_ButtonLevelP;
    [SerializeField]    private UIButton m_ButtonLevelM;
    [SerializeField]    private UILabel m_LabelTargetLevel;

    [SerializeField]    private UILabel m_LabelCompoDisable;

    /// <summary>
    /// Called with this screen and true for either OK button, false for either back button.
    /// </summary>
    public Action<UI_WeaponEnhanceDetail, bool> m_OnButton;


    private bool                                                        _m_EnoughGold;
    /// <summary>
    /// Per-level parameters matched by their level field: the entry at the target level supplies
    /// projected stats, and entries from the current level up to one below the target supply the
    /// cost.
    /// </summary>
    public  List<DeckGetCompoWeaponDataModel.NextLevelParam>            mNextLevelDataList = new List<DeckGetCompoWeaponDataModel.NextLevelParam>();

    private WeaponModel.Param   _m_Weapon;
    public WeaponModel.Param    m_Weapon
    {
        get => _m_Weapon;
        // Every assignment goes through LoadWeaponObject, which returns early if the model path
        // has not changed.
        set
        {
            _m_Weapon = value;
            LoadWeaponObject();   
        }
    }

    private GameObject m_WeaponObject;
    
    /// <summary>
    /// Path of the model currently shown or loading, used to skip a reload of the same model.
    /// </summary>
    private string m_LastPath = string.Empty;

    // =============================================
    // Unity methods
    // =============================================

    void OnDisable()
    {
        // Cleared together with the destroyed model so that the next weapon assignment loads it
        // again.
        m_LastPath = string.Empty;
        if (m_WeaponObject != null)
        {
            Destroy(m_WeaponObject);
            m_WeaponObject = null;
        }
    }

    void OnDestroy()
    {
        if (m_WeaponObject != null)
        {
            Destroy(m_WeaponObject);
            m_WeaponObject = null;
        }
    }
    
    /// <summary>
    /// Loads the weapon's model asynchronously and replaces the one on display; returns early on no
    /// weapon, no model path or the same path as before.
    /// </summary>
    private void LoadWeaponObject()
    {
        if (m_Weapon == null)
        {
            return;
        }

        var modelPath = WeaponModel.GetModelPath(m_Weapon.weaponId, false);
        if (modelPath == null)
        {
            return;
        }
        
        if (m_LastPath == modelPath)
        {
            return;
        }
        
        m_LastPath = modelPath;
        
        // The old model is removed immediately so it does not stay visible while the new one
        // loads.
        if (m_WeaponObject != null)
        {
            Destroy(m_WeaponObject);
            m_WeaponObject = null;
        }
        
        // The callback destroys any model again before instantiating, since another load may have
        // finished in between.
        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(modelPath, this, asset => 
        {
            if (asset == null)
            {
                return;
            }
            UnityEngine.Object res = asset.asset;
            if(res == null)
            {
                return;
            }
            if (m_WeaponObject != null)
            {
                Destroy(m_WeaponObject);
                m_WeaponObject = null;
            }
            // Without a parent there is nowhere to place the model, so nothing is instantiated.
            if (this.m_WeaponObjectParent == null)
            {
                return;
            }
            m_WeaponObject = Instantiate(res) as GameObject;
            m_WeaponObject.transform.parent = this.m_WeaponObjectParent.transform;
            Util.SetLayerInChildren(m_WeaponObject.transform, "SystemGUI");
            // The tables are indexed by WeaponType minus one, so type 1 uses the first row.
            // Example: type 2 uses index 1, placing the model at the origin with scale 800.
            m_WeaponObject.transform.localPosition = WeaponPositionTable[(int)m_Weapon.WeaponType - 1];
            m_WeaponObject.transform.localScale    = WeaponScaleTable[(int)m_Weapon.WeaponType - 1];
            m_WeaponObject.transform.localRotation = WeaponRotationTable[(int)m_Weapon.WeaponType - 1];
        }, true, false, true));
    }
    

    /// <summary>
    /// Six rows each, one per weapon type value 1..6; the three tables must keep the same length
    /// and order.
    /// </summary>
    static Vector3[] WeaponPositionTable = new Vector3[]
    {
        new Vector3(-80f ,-40f, 0f  ),
        new Vector3(0f   ,0f  , 0f  ),
        new Vector3(-30f ,20f , 0f  ),
        new Vector3(-110f,-20f, 0f  ),
        new Vector3(0f, 0f, 0f  ),
        new Vector3(0f, 0f, 0f  ),
    };

    static Vector3[] WeaponScaleTable = new Vector3[]
    {
        new Vector3(400, 400, 400),
        new Vector3(800, 800, 800),
        new Vector3(250, 250, 250),
        new Vector3(250, 250, 250),
        new Vector3(440, 440, 440),
        new Vector3(400, 400, 400),
    };
    
    /// <summary>
    /// Each row combines a turn about X with a turn about Y; with Unity's quaternion product the
    /// right-hand Y turn is applied first.
    /// </summary>
    static Quaternion[] WeaponRotationTable = new Quaternion[]
    {
        Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
        Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(-90f,Vector3.up),
        Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
        Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
        Quaternion.AngleAxis(90, Vector3.right) * Quaternion.AngleAxis(120,Vector3.up),
        Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
    };
    
    // =============================================
    // MonoBehaviour methods
    // =============================================

    public void Open()
    {
        // Resets the count on every open so a previous selection is not carried over; 0 when the
        // weapon is already at max level.
        this.m_LevelUpCount = this.mEnoughLevel ? 1 : 0;
        UpdateWeaponParam();

        // チュートリアル判定
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
        {
            // During the enhance tutorial a pointing finger is placed on the OK button.
            CreateFinger(m_ButtonOK.gameObject, true, true, false, 0, 0, string.Empty);
        }
    }

    // =============================================
    // privates
    // =============================================

    private void UpdateWeaponParam()
    {
        // ネームプレイト反映
        m_LabelName.text = _m_Weapon.name;
        // Level text is the localized level abbreviation, a space, and the current level.
        m_LabelLevel.text = string.Format("{0} {1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.level);

        // Enables the level warning tween when the weapon is at max level.
        if (! mEnoughLevel)
        {
            m_TweenWarnLevel.enabled = true;
        }

        // レアリティ反映
        m_SpriteRarity
            .Select((v, i) => new { v, i })
            .ToList()
            .ForEach(v =>
            {
                // Every star gets the same sprite and only the first rarity-count stars are shown,
                // e.g. rarity 3 shows indices 0, 1 and 2.
                v.v.spriteName = _m_Weapon.GetRarityStarSpriteName();
                v.v.gameObject.SetActive(v.i < _m_Weapon.rarity);
            });

        // Leading spaces used to pad the "none" texts for element and status.
        var preSpace = "        ";

        // Defaults to the current level, overwritten below when target level data exists.
        m_LabelLevelAfter.text = _m_Weapon.level.ToString();
        m_LabelLevelAfter.color = m_ColorDefault;
        
        // 武器ステータス反映（強化前）
        var l_AtkAfter = m_LabelAtkAfter;
        var l_DefAfter = m_LabelDefAfter;
        var l_HitAfter = m_LabelHitAfter;
        var l_AgiAfter = m_LabelAgiAfter;
        var l_ElmAfter = m_LabelElmAfter;
        var l_BadAfter = m_LabelBadAfter;

        // "#,0" groups thousands, e.g. 12345 becomes "12,345".
        var atkStr = _m_Weapon.atk.ToString("#,0");
        var defStr = _m_Weapon.def.ToString("#,0");
        var hitStr = _m_Weapon.hit.ToString("#,0");
        var agiStr = _m_Weapon.agi.ToString("#,0");
        var elemStr = _m_Weapon.elemAtk.ToString("#,0");
        var badStr = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.statLv);

        m_LabelAtk.text = atkStr;
        m_LabelDef.text = defStr;
        m_LabelHit.text = hitStr;
        m_LabelAgi.text = agiStr;
        m_LabelElm.text = elemStr;
        m_LabelBad.text = badStr;
        
        // The after labels start as copies of the current values so they still read correctly when
        // no target data is found.
        l_AtkAfter.text = atkStr;
        l_DefAfter.text = defStr;
        l_HitAfter.text = hitStr;
        l_AgiAfter.text = agiStr;
        l_ElmAfter.text = elemStr;
        l_BadAfter.text = badStr;

        // 武器ステータス反映（予定パラメータ反映）
        if (mTargetLevelData != null)
        {
            m_LabelLevelAfter.text = mTargetLevelData.level.ToString();
            
            m_LabelAtkAfter.text = mTargetLevelData.atk.ToString("#,0");
            // Uses the improve colour only when the target value is strictly higher; equal or
            // lower keeps the default.
            m_LabelAtkAfter.color = this._m_Weapon.atk >= mTargetLevelData.atk ? m_ColorDefault : m_ColorImprove;

            m_LabelDefAfter.text = mTargetLevelData.def.ToString("#,0");
            m_LabelDefAfter.color = this._m_Weapon.def >= mTargetLevelData.def ? m_ColorDefault : m_ColorImprove;

            m_LabelHitAfter.text = mTargetLevelData.hit.ToString("#,0");
            m_LabelHitAfter.color = this._m_Weapon.hit >= mTargetLevelData.hit ? m_ColorDefault : m_ColorImprove;

            m_LabelAgiAfter.text = mTargetLevelData.agi.ToString("#,0");
            m_LabelAgiAfter.color = this._m_Weapon.agi >= mTargetLevelData.agi ? m_ColorDefault : m_ColorImprove;

            // Element and status after-values are copied from the current labels, so they never
            // show as improved.
            m_LabelElmAfter.text = m_LabelElm.text;
            m_LabelElmAfter.color = m_ColorDefault;

            m_LabelBadAfter.text = m_LabelBad.text;
            m_LabelBadAfter.color = m_ColorDefault;
        }
        else
        {
            // 消しておく
            m_LabelAtkAfter.color = m_ColorDefault;
            m_LabelDefAfter.color = m_ColorDefault;
            m_LabelHitAfter.color = m_ColorDefault;
            m_LabelAgiAfter.color = m_ColorDefault;
            m_LabelElmAfter.color = m_ColorDefault;
            m_LabelBadAfter.color = m_ColorDefault;
        } 

        // Without element damage, the current label shows the padded "none" message and the after
        // label and icon are hidden.
        if (m_Weapon.HasElementDamage())
        {
            m_LabelElm.text     = _m_Weapon.elemAtk.ToString("#,0");           
            m_LabelElmName.text = _m_Weapon.GetElementName();
            m_LabelElmAfter.gameObject.SetActive(true);
            m_SpriteElm.gameObject.SetActive(true);
        }
        else
        {
            m_LabelElm.text = preSpace + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
            m_LabelElmAfter.gameObject.SetActive(false);
            m_SpriteElm.gameObject.SetActive(false);
        }

        // Without a status effect, the current label shows the padded status name and the after
        // label and icon are hidden.
        if (m_Weapon.HasBadStatus())
        {
            m_LabelBad.text        = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.statLv); 
            m_LabelBadName.text    = _m_Weapon.GetBadStatusName();
            m_LabelBadAfter.gameObject.SetActive(true);
            m_SpriteBad.gameObject.SetActive(true);
        }
        else
        {
            m_LabelBad.text     = preSpace + _m_Weapon.GetBadStatusName();
            m_LabelBadAfter.gameObject.SetActive(false);
            m_SpriteBad.gameObject.SetActive(false);
        }
        
        // ゴールドコスト反映
        int ownGold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
        
        // Sums cMoney for entries with level in [current, target). Example: level 3 and target 5
        // adds the entries for levels 3 and 4.
        var taLg = mNextLevelDataList.Where(levelData => _m_Weapon.level <= levelData.level && levelData.level < m_TargetLevel);
        int price = taLg.Sum(levelData =>
        {
            return levelData.cMoney;
        });

        // チュートリアル中はお金かからない
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
        {
            // The tutorial enhancement is free, so the gold check below always passes.
            price = 0;
        }

        bool enoughGold = ownGold >= price;
        if (!mEnoughLevel)
        {
            // At max level no cost applies, so "-" is shown instead of a price.
            m_LabelCostGold.text = string.Format("-");
            m_LabelOwnsGold.text = string.Format("{0:#,0}", ownGold);        
        }
        else 
        {
            m_LabelCostGold.text = string.Format("{0:#,0}", price);
            m_LabelOwnsGold.text = string.Format("{0:#,0}", ownGold);
           

            if( enoughGold )
            {
                m_LabelCostGold.color = m_ColorImprove;
                m_TweenWarnCost.enabled = false;
            }
            else
            {
                m_TweenWarnCost.enabled = true;
            }
        }
        // Cached for mEnoughGold and mEnoughCost.
        _m_EnoughGold = enoughGold;

        m_LabelQuestion.gameObject.SetActive(mEnoughLevel);
        // While the weapon can still level, exactly one of the two OK buttons is visible; at max
        // level neither is.
        m_ButtonOK.gameObject.SetActive(mEnoughLevel && enoughGold);
        m_ButtonOKDisable.gameObject.SetActive(mEnoughLevel && !enoughGold);
        // The arrow back button replaces the normal one only at max level.
        m_ButtonBackArrow.gameObject.SetActive(!mEnoughLevel);
        m_ButtonBack.gameObject.SetActive(mEnoughLevel);

        // 強化するものが選択されて無い場合は、使用レアリティ選択と強化個数を出さない
        m_PlaceMaterial.SetActive(mEnoughLevel);
        m_PlaceCompoCounter.SetActive(mEnoughLevel);
        m_LabelCompoDisable.gameObject.SetActive(!mEnoughLevel);
        
        if (mEnoughLevel)
        {
            this.m_LabelTargetLevel.text = this.m_TargetLevel.ToString();
            // Both the collider and isEnabled are set so the button neither receives clicks nor
            // looks active. + stays on while the target is below max, and - stays on while the
            // count is above 1.
            this.m_ButtonLevelP.collider.enabled = m_ButtonLevelP.isEnabled = this.m_TargetLevel < this.m_Weapon.levelMax;
            this.m_ButtonLevelM.collider.enabled = m_ButtonLevelM.isEnabled = this.m_LevelUpCount > 1;
        }

        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
        {
            // The level counter is locked during the tutorial.
            m_ButtonLevelP.collider.enabled = m_ButtonLevelP.isEnabled = false;
            m_ButtonLevelM.collider.enabled = m_ButtonLevelM.isEnabled = false;
        }
    }

    // =============================================
    // callbacks
    // =============================================

    void Update()
    {
        // Spinning starts only once a model has been loaded.
        if ( m_Weapon == null || m_WeaponObject == null )
        {
            return;
        }

        // 武器の回転処理        
        m_WeaponObjectParent.transform.Rotate( 0, 40f * Singleton<TimeManager>.I.DeltaTime3D, 0 );
    }
    
    /// <summary>
    /// Routes clicks by the button GameObject's name, so renaming a button in the scene stops its
    /// case from matching.
    /// </summary>
    private void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            // OKボタン
            case "Button OK Disable":
            // The disabled OK button also reports true, so the receiver has to check mEnoughCost
            // itself.
            case "Button OK":           m_OnButton?.Invoke(this, true); break;
                
            // +
            case "Button Count +":
                // The setter clamps, so pressing past a limit leaves the count unchanged; the
                // redraw updates cost, labels and buttons.
                ++m_LevelUpCount;
                UpdateWeaponParam();
                break;

            // --
            case "Button Count -":
                --m_LevelUpCount;
                UpdateWeaponParam();
                break;

            // ボタン:戻る
            case "Button Back":         
            case "Button Back Arrow":   m_OnButton?.Invoke(this, false); break;
        }
    }
}
