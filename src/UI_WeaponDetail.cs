/*
 * Drives a weapon detail screen that previews either an enhancement or an evolution. Assigning
 * m_Weapon does almost all the work: it fills the labels, compares current stats with
 * mNextLevelData, decides whether level, gold and materials suffice, switches between the live and
 * disabled OK buttons, and starts async loads of the 3D models. The setter reads m_Type and
 * mNextLevelData, so both must be set before m_Weapon. Open plays the slide-in tweens, Update
 * spins the loaded models, and OnButton reports the player's choice through m_OnButton.
 * ViewCostItem draws each required material row and tells the setter whether the owned count
 * covers the cost.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Message;

public class UI_WeaponDetail : UIController
{
    /// <summary>
    /// Picks which branch the m_Weapon setter takes for labels, costs and models.
    /// </summary>
    public enum Type {
        Enhance,	// 強化.
        Evolve,		// 進化.
    }
    /// <summary>
    /// Must be assigned before m_Weapon, because the setter reads it at the moment the weapon is
    /// set.
    /// </summary>
    public Type m_Type { get; set; }

    /// <summary>
    /// The three transform tables are indexed by the weapon's WeaponType minus one, and each has
    /// six entries. For example, WeaponType 2 gives index 1: origin position, scale 800 and a -90
    /// degree y turn.
    /// </summary>
    private static Vector3[] WeaponPositionTable = new Vector3[] {
        new Vector3( -80.0f, -40.0f, 0.0f ),
        new Vector3( 0.0f, 0.0f, 0.0f ),
        new Vector3( -30.0f, 20.0f, 0.0f ),
        new Vector3( -110.0f, -20.0f, 0.0f ),
        new Vector3( 0.0f, 0.0f, 0.0f ),
        new Vector3( 0.0f, 0.0f, 0.0f ),
    };
    private static Vector3[] WeaponScaleTable = new Vector3[] {
        new Vector3( 400.0f, 400.0f, 400.0f ),
        new Vector3( 800.0f, 800.0f, 800.0f ),
        new Vector3( 250.0f, 250.0f, 250.0f ),
        new Vector3( 250.0f, 250.0f, 250.0f ),
        new Vector3( 440.0f, 440.0f, 440.0f ),
        new Vector3( 400.0f, 400.0f, 400.0f ),
    };

    /// <summary>
    /// Each entry is the product of a rotation about the x axis and a rotation about the y axis.
    /// </summary>
    private static Quaternion[] WeaponRotationTable = new Quaternion[] {
        Quaternion.AngleAxis( -90.0f, Vector3.right ) * Quaternion.AngleAxis( 60.0f, Vector3.up ),
        Quaternion.AngleAxis( -90.0f, Vector3.right ) * Quaternion.AngleAxis( -90.0f, Vector3.up ),
        Quaternion.AngleAxis( -90.0f, Vector3.right ) * Quaternion.AngleAxis( 60.0f, Vector3.up ),
        Quaternion.AngleAxis( -90.0f, Vector3.right ) * Quaternion.AngleAxis( 50.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f, Vector3.right ) * Quaternion.AngleAxis( 120.0f, Vector3.up ),
        Quaternion.AngleAxis( -90.0f, Vector3.right ) * Quaternion.AngleAxis( 40.0f, Vector3.up ),
    };
        
	/// <summary>
	/// Loaded model instances are parented under these objects. Update and Open move and rotate the
	/// parents, not the models.
	/// </summary>
	[SerializeField]
	private GameObject m_WeaponObjectParent;
	[SerializeField]
	private GameObject m_WeaponEvolveObjectParent;

    
	[SerializeField]
	private GameObject m_PlaceInfo;

	[SerializeField]
	private UIButton m_ButtonOK;
	/// <summary>
	/// Shown instead of m_ButtonOK when a condition fails. OnButton still answers true for its
	/// name.
	/// </summary>
	[SerializeField]
	private UIButton m_ButtonOKDisable;
	[SerializeField]
	private UIButton m_ButtonBack;

	//武器情報.
	[SerializeField]
	private UILabel m_LabelName;
    [SerializeField]
    private UILabel m_LabelLevel;
    [SerializeField]
    private UILabel m_LabelLevelAfter;

	[SerializeField]
	private UILabel m_LabelEvolutionName;
    [SerializeField]
    private UILabel m_LabelEVolutionLevel;

	[SerializeField]
	private UILabel m_LabelAtk;
	[SerializeField]
	private UILabel m_LabelDef;
	[SerializeField]
	private UILabel m_LabelHit;
	[SerializeField]
	private UILabel m_LabelAgi;
	[SerializeField]
	private UILabel m_LabelElm;
	[SerializeField]
	private UILabel m_LabelBad;

    /// <summary>
    /// The After labels show the values after enhancement. They start as copies of the current
    /// values and are overwritten only when mNextLevelData is present.
    /// </summary>
    [SerializeField]
    private UILabel m_LabelAtkAfter;
    [SerializeField]
    private UILabel m_LabelDefAfter;
    [SerializeField]
    private UILabel m_LabelHitAfter;
    [SerializeField]
    private UILabel m_LabelAgiAfter;
    [SerializeField]
    private UILabel m_LabelElmAfter;
    [SerializeField]
    private UILabel m_LabelBadAfter;
    
	[SerializeField]
	private UISprite m_SpriteElm;
	[SerializeField]
	private UISprite m_SpriteBad;
	[SerializeField]
	private UISprite m_SpriteElmName;
	[SerializeField]
	private UISprite m_SpriteBadName;
	
	//コスト.
	[SerializeField]
	private UILabel m_LabelCostGold;

	[SerializeField]
	private UILabel m_LabelOwnsGold;
    [SerializeField]
    private UILabel m_LabelCostItemNothing;
    /// <summary>
    /// m_ColorImprove marks a stat that will rise and a gold cost that can be paid. m_ColorDefault
    /// marks everything else.
    /// </summary>
    [SerializeField]
    private Color m_ColorDefault;
    [SerializeField]
    private Color m_ColorImprove;

    
    /// <summary>
    /// The setter enables these tweens to make the cost or level blink as a warning.
    /// </summary>
    [SerializeField]
	private TweenColor m_TweenWarnCost;
    [SerializeField]
	private TweenColor m_TweenWarnLevel;

	[SerializeField]
	private List<UISprite> m_SpriteRarity;
	[SerializeField]
	private List<UISprite> m_SpriteRarityEvolution;
    /// <summary> 進化に必要なアイテムやモンスター、武器のリスト </summary>
	[SerializeField]
	private List<ViewCostItem> m_ViewCostItems;

    /// <summary> OKかCancelかの結果用 </summary>
	public Action<UI_WeaponDetail, bool> m_OnButton;


	/// <summary>
	/// The setter recalculates these flags each time m_Weapon is assigned.
	/// </summary>
	bool _m_EnoughLevel = false;
	public bool mEnoughLevel { get{ return _m_EnoughLevel; } }

	bool _m_EnoughMaterial = false;
	public bool mEnoughMaterial { get{ return _m_EnoughMaterial; } }

	bool _m_EnoughGold = false;
	public bool mEnoughGold { get{ return _m_EnoughGold; } }

	bool _m_HasEvolution = false;
	public bool mHasEvolution { get{ return _m_HasEvolution; } }


	/// <summary>
	/// True only when the level, gold and material checks all passed on the last weapon assignment.
	/// </summary>
	public bool mEnoughCost { get{ return _m_EnoughGold && _m_EnoughLevel && _m_EnoughMaterial; } }

    
	/// <summary>
	/// Holds the stats after one level up. When it is null, the After labels keep the current
	/// values in default color.
	/// </summary>
	public DeckGetCompoWeaponDataModel.NextLevelParam mNextLevelData = null;
    private WeaponModel.Param _m_Weapon;
	public WeaponModel.Param m_Weapon
    {
        get
        {
            return _m_Weapon;
        }
        set
        {
	        _m_Weapon = value;            
			
			// 現在のところ.
			bool enoughState = true;
			// For enhancing, level 9 of max 10 gives 10 <= 10, which is true, while level 10 gives
			// false. For evolving, the weapon must already be at max level, so level 10 of max 10
			// is true.
			bool enoughLevel = m_Type == Type.Enhance ?				// 強化が目的
					(_m_Weapon.level + 1) <= _m_Weapon.levelMax :	// レベルはまだまだ上げられる
					_m_Weapon.level >= _m_Weapon.levelMax;			// 武器を限界突破できるか

			m_LabelName.text = _m_Weapon.name;

			// str stays empty. It is only prepended to several texts.
			string str = string.Empty;
			if (!enoughLevel)
			{
				// だめな項目は点滅させます.
				m_TweenWarnLevel.enabled = true;
			}

			// レベルMAXか否か.
			if (m_Type == Type.Enhance)
			{
	            // Enhancing shows just the current level. Evolving also shows the maximum, as
	            // level/levelMax.
	            m_LabelLevel.text = string.Format( "{0} {1}", Singleton<MessageManager>.I.GetMessage( Common_msg.CMN_LV ), _m_Weapon.level );
	        } else
	        {
	        	 m_LabelLevel.text = str + string.Format( "{0} {1}/{2}", Singleton<MessageManager>.I.GetMessage( Common_msg.CMN_LV ), _m_Weapon.level, _m_Weapon.levelMax );
	        }



			// レアリティ(★).
			foreach(var it in m_SpriteRarity.Select((v, i) => new { v, i })) {
				it.v.spriteName = _m_Weapon.GetRarityStarSpriteName( false );
				it.v.gameObject.SetActive( it.i < _m_Weapon.rarity );
			}
			
            // 強化か進化かで表示を切り替える.
			if( m_Type == Type.Evolve )
			{
				// A positive evolve value is treated as the id of an evolution target. The same id
				// is later used to find the evolved model.
				_m_HasEvolution = m_Weapon.evolve > 0;
				if( _m_HasEvolution )
				{
					// 進化した武器.
					m_LabelEvolutionName.text = _m_Weapon.evolveName;
                    // The evolved weapon's level is always shown as a fixed "1/??" text.
                    m_LabelEVolutionLevel.text = str + string.Format( "{0} 1/??", Singleton<MessageManager>.I.GetMessage( Common_msg.CMN_LV ) );
				} else
				{
					// With no target, a red warning replaces the evolved name and evolution is
					// blocked.
					m_LabelEvolutionName.text = Singleton<MessageManager>.I.GetMessage( Common_msg.WEAPON_EVOL_WARN_LIMIT );
					m_LabelEvolutionName.color = Color.red;
                    m_LabelEVolutionLevel.text = "-";
                    m_LabelEvolutionName.color = Color.red;
					enoughState = false;
				}
			}

			if( !enoughLevel )		// レベル条件を満たしていない
				enoughState = false;
			_m_EnoughLevel = enoughLevel;
			
			if (m_Type == Type.Enhance)
			{
				// ステータスなど.
				m_LabelLevelAfter.text = _m_Weapon.level.ToString();
			    m_LabelLevelAfter.color = m_ColorDefault;
                // Fills each current label and its After twin with the same formatted value in one
                // chained assignment.
                var val = m_LabelAtkAfter.text = m_LabelAtk.text = _m_Weapon.atk.ToString( "#,0" ); ;
                val = m_LabelDefAfter.text = m_LabelDef.text = _m_Weapon.def.ToString( "#,0" );
                val = m_LabelHitAfter.text = m_LabelHit.text = _m_Weapon.hit.ToString( "#,0" );
                val = m_LabelAgiAfter.text = m_LabelAgi.text = _m_Weapon.agi.ToString( "#,0" );
                val = m_LabelElmAfter.text = m_LabelElm.text = _m_Weapon.elemAtk.ToString( "#,0" );
                val = m_LabelBadAfter.text = m_LabelBad.text = string.Format( "{0}{1}", Singleton<MessageManager>.I.GetMessage( Common_msg.CMN_LV ), _m_Weapon.statLv );
                // Each After stat switches to the improve color only when the next value is
                // strictly greater. For example, atk 100 to 120 is highlighted, while 100 to 100
                // stays default.
                if (mNextLevelData != null)
                {
                    // レベルアップ後のステータス
                    m_LabelLevelAfter.text = mNextLevelData.level.ToString();
    				m_LabelAtkAfter.text = mNextLevelData.atk.ToString( "#,0" );
                    m_LabelAtkAfter.color = _m_Weapon.atk >= mNextLevelData.atk ? m_ColorDefault : m_ColorImprove;
    				m_LabelDefAfter.text = mNextLevelData.def.ToString( "#,0" );
                    m_LabelDefAfter.color = _m_Weapon.def >= mNextLevelData.def ? m_ColorDefault : m_ColorImprove;
    				m_LabelHitAfter.text = mNextLevelData.hit.ToString( "#,0" );
                    m_LabelHitAfter.color = _m_Weapon.hit >= mNextLevelData.hit ? m_ColorDefault : m_ColorImprove;
    				m_LabelAgiAfter.text = mNextLevelData.agi.ToString( "#,0" );
                    m_LabelAgiAfter.color = _m_Weapon.agi >= mNextLevelData.agi ? m_ColorDefault : m_ColorImprove;
    				// attack_elementだけレベルアップ効果がないので変化なし
                    m_LabelElmAfter.text = m_LabelElm.text;
                    m_LabelElmAfter.color = m_ColorDefault;
    				// status_levelも現在のレベルと同じ
                    m_LabelBadAfter.text = m_LabelBad.text;
                    m_LabelBadAfter.color = m_ColorDefault;
                } else
                {
                    m_LabelAtkAfter.color = m_ColorDefault;
                    m_LabelDefAfter.color = m_ColorDefault;
                    m_LabelHitAfter.color = m_ColorDefault;
                    m_LabelAgiAfter.color = m_ColorDefault;
                    m_LabelElmAfter.color = m_ColorDefault;
                    m_LabelBadAfter.color = m_ColorDefault;
                }

                //////////////////
                // 属性攻撃.
                //////////////////
                if (m_Weapon.HasElementDamage())
				{
					m_LabelElm.text = str + _m_Weapon.elemAtk.ToString( "#,0" );										// 属性値.
					m_SpriteElmName.spriteName = _m_Weapon.GetSpriteElementName();		// 属性画像.
					m_SpriteElm.gameObject.SetActive( true );						// 属性画像表示.
					m_LabelElmAfter.gameObject.SetActive(true);
				} else
				{
				    m_LabelElm.text = "        " + Singleton<MessageManager>.I.GetMessage( Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE );	// 属性効果なし.
				    m_LabelElmAfter.gameObject.SetActive(false);   // 属性効果なしの場合は色が変わらない
                    m_SpriteElm.gameObject.SetActive( false );						// 画像非表示.
				}
				
                //////////////////
                // 状態異常.
                //////////////////
                if (m_Weapon.HasBadStatus())
				{
                    m_LabelBad.text = string.Format(
                        "{0}{1}",
                        Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_LV),
                        _m_Weapon.statLv);

                    // 状態異常のアイコン画像.
                    m_SpriteBadName.spriteName = _m_Weapon.GetSpriteBadStatusName();
					m_SpriteBad.gameObject.SetActive( true );
					m_LabelBadAfter.gameObject.SetActive(true);
                }
				else
				{
				    m_LabelBad.text = "        " + _m_Weapon.GetBadStatusName();	// 状態異常.
				    m_LabelBadAfter.gameObject.SetActive(false);  // 状態異常の場合は色が変わらない
                    m_SpriteBad.gameObject.SetActive( false );
				}		

			}

			// WeaponObject設定
			LoadWeaponObject();


			// コストなど.
			int ownGold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
			// Enhancing uses cMoney and evolving uses eMoney. During the enhance tutorial the cost
			// is forced to 0, so any non-negative balance counts as enough.
			int costGold = m_Type == Type.Enhance ? _m_Weapon.cMoney : _m_Weapon.eMoney;
	        if (m_Type == Type.Enhance && Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
	        {
	            costGold = 0;
	        }
			bool enoughGold = ownGold >= costGold;
	        // When the action is not possible, the cost shows "-" but the gold balance is still
	        // written. The last branch handles any other m_Type value and prefixes the cost with a
	        // bracketed hex color tag: yellow when gold is short, white otherwise.
	        if (m_Type == Type.Enhance)
			{
				if( !enoughLevel )
				{
					m_LabelCostGold.text = string.Format( "-" );	// レベルを満たしていない場合は強化不可能なので-で表示.
					m_LabelOwnsGold.text = string.Format( "{0:#,0}", ownGold );
				} else
				{
					m_LabelCostGold.text = string.Format( "{0:#,0}", costGold );
					m_LabelOwnsGold.text = string.Format( "{0:#,0}", ownGold );

		            if (enoughGold)
		            {
		                m_LabelCostGold.color = m_ColorImprove;  // 足りていたら使う額の方をハイライト.
		            } else
		            {
		                m_TweenWarnCost.enabled = true;			// 足りなかったら点滅.
		            }
				}
				
			} else if ( m_Type == Type.Evolve )
			{
				if ( mHasEvolution )
				{
					m_LabelCostGold.text = string.Format( "{0:#,0}", costGold );
					m_LabelOwnsGold.text = string.Format( "{0:#,0}", ownGold );

		            if (enoughGold)
		            {
		                m_LabelCostGold.color = m_ColorImprove;  // 足りていたら使う額の方をハイライト.
		            } else
		            {
		                m_TweenWarnCost.enabled = true;			// 足りなかったら点滅.
		            }
				} else
				{
					m_LabelCostGold.text = string.Format( "-" );	// 進化できない場合は進化不可能なので-で表示.
					m_LabelOwnsGold.text = string.Format( "{0:#,0}", ownGold );
				}
			} else
			{
				m_LabelCostGold.text = string.Format( "{0}{1:#,0}", !enoughGold ? "[FFF600]" : "[FFFFFF]", costGold );	// 足りていたら白の表示に変更.
				m_LabelOwnsGold.text = string.Format( " / {0:#,0}", ownGold );
			}
			
			// ゴールドが足りない.
			if( !enoughGold )
				enoughState = false;

			_m_EnoughGold = enoughGold;
			


			// 素材.
	        var itemCost = m_Type == Type.Enhance ? new List<WeaponModel.EvolveItemParam>( 0 ) : _m_Weapon.itemCost;
			_m_EnoughMaterial = true;
	        foreach(var it in m_ViewCostItems.Select((v, i) => new { v, i })) {
				if (it.i < itemCost.Count)
				{
					it.v.m_TextureImage.gameObject.SetActive( true );
					var cost = itemCost[it.i];
					// Any single shortfall clears both _m_EnoughMaterial and enoughState. A later
					// row that is satisfied does not set them back.
					var enoughMaterials = it.v.UpdateView( cost, this );
					if( !enoughMaterials ) {
						// 素材不足したら点滅表示.
						enoughState = false;
						_m_EnoughMaterial = enoughMaterials;
					}
				} else
				{
					it.v.m_TextureImage.gameObject.SetActive( false );
				}
			}
			
			
			// 必須素材が無い商品は表記しない.
			if (m_Type == Type.Evolve)
			{
		        // For evolving, the "nothing needed" label appears only when the cost list is
		        // empty. In that case every row root is hidden, and with any cost every root is
		        // shown.
		        m_LabelCostItemNothing.gameObject.SetActive(itemCost.Count <= 0);
		        foreach( var it in this.m_ViewCostItems.Select((v, i) => new { v, i }) )
		        {
		            var root = it.v.m_ObjRoot;
		            if (root != null)
		                root.SetActive(itemCost.Count > 0);
		        }
			}
	
			// OKボタン.
            m_ButtonOK.gameObject.SetActive(enoughState);          
            m_ButtonOKDisable.gameObject.SetActive(!enoughState);

			// 進化先の武器がありません.
			if (m_Type == Type.Evolve && !mHasEvolution)
			{
	            m_ButtonOK.gameObject.SetActive(false);
	            m_ButtonOKDisable.gameObject.SetActive(true);
			}
			
            // The tutorial finger is attached to the live OK button, even if that button was just
            // hidden.
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() && m_Type == Type.Enhance)
            {
                CreateFinger(m_ButtonOK.gameObject);    // 指追加
            }
        }
    }
    
	/// <summary>
	/// The last requested model paths let LoadWeaponObject skip reloading a model that is already
	/// requested or shown.
	/// </summary>
	GameObject m_WeaponObject = null;
	GameObject m_WeaponEvolveObject = null;
	string m_LastPath = string.Empty;
	string m_LastEvolvePath = string.Empty;
	/// <summary>
	/// Destroys only the main model and clears its cached path, so the next assignment reloads it.
	/// The evolved model and its path are left untouched.
	/// </summary>
	void OnDisable()
	{
		if ( m_WeaponObject )
		{
			Destroy( m_WeaponObject );
			m_WeaponObject = null;
		}
		m_LastPath = string.Empty;
	}
	/// <summary>
	/// Destroys both model instances when the screen itself is destroyed.
	/// </summary>
	void OnDestroy()
	{
		if ( m_WeaponObject )
		{
			Destroy( m_WeaponObject );
			m_WeaponObject = null;
		}
		if ( m_WeaponEvolveObject )
		{
			Destroy( m_WeaponEvolveObject );
			m_WeaponEvolveObject = null;
		}
	}
	/// <summary>
	/// Starts a load only when the model path differs from the last requested one. Otherwise the
	/// existing instance stays, so setting the same weapon again just refreshes the labels.
	/// </summary>
	private void LoadWeaponObject()
	{
		if ( m_Weapon == null )
		{
			return;
		}
		
		string path = WeaponModel.GetModelPath( m_Weapon.weaponId );
		if ( path == null )
		{
			return;
		}
		if ( m_LastPath != path )
		{
			m_LastPath = path;
			if ( m_WeaponObject )
			{
				Destroy( m_WeaponObject );
				m_WeaponObject = null;
			}
			StartCoroutine( Singleton<ResourceManager>.I.LoadAsync(
				path,
				this,
				( AssetModel asset ) => {
					if ( asset == null )
					{
						return;
					}
					UnityEngine.Object obj = asset.asset;
					if ( obj == null )
					{
						return;
					}
					
					// A load can finish after a newer one has started. Destroying whatever
					// instance exists here keeps at most one model under the parent.
					if ( m_WeaponObject )
					{
						Destroy( m_WeaponObject );
						m_WeaponObject = null;
					}
					
					if ( m_WeaponObjectParent == null )
					{
						return;
					}
					
					m_WeaponObject = Instantiate( obj ) as GameObject;
					m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;
					Util.SetLayerInChildren( m_WeaponObject.transform, "SystemGUI" );
					// Places the model with the table entries for its weapon type, using
					// WeaponType minus one as the index.
					m_WeaponObject.transform.localPosition = WeaponPositionTable[(int)m_Weapon.WeaponType - 1];
					m_WeaponObject.transform.localScale 	= WeaponScaleTable[(int)m_Weapon.WeaponType - 1];
					m_WeaponObject.transform.localRotation 	= WeaponRotationTable[(int)m_Weapon.WeaponType - 1];
				},
				true,	// ロード完了したら即リソースを確保しちゃう
				false
			) );
		}
		
		// The evolved model is loaded only in evolve mode with a target. Its transform uses the
		// current weapon's type, not a type looked up from the evolved id.
		if ( m_Type == Type.Evolve )
		{
			if ( _m_HasEvolution )
			{
				// 進化後の武器のリソース読込.
				string evolvePath = WeaponModel.GetModelPath( m_Weapon.evolve );
				if ( m_LastEvolvePath != evolvePath )
				{
					m_LastEvolvePath = evolvePath;
					if ( m_WeaponEvolveObject )
					{
						Destroy( m_WeaponEvolveObject );
						m_WeaponEvolveObject = null;
					}
					StartCoroutine( Singleton<ResourceManager>.I.LoadAsync(
						evolvePath,
						this,
						( AssetModel asset ) => {
							if ( asset == null )
							{
								return;
							}
							UnityEngine.Object obj = asset.asset;
							if ( obj == null )
							{
								return;
							}
							
							if ( m_WeaponEvolveObject )
							{
								Destroy( m_WeaponEvolveObject );
								m_WeaponEvolveObject = null;
							}
							
							if ( m_WeaponEvolveObjectParent == null )
							{
								return;
							}
							
							m_WeaponEvolveObject = Instantiate( obj ) as GameObject;
							if ( m_WeaponEvolveObject == null )
							{
								return;
							}
							m_WeaponEvolveObject.transform.parent = m_WeaponEvolveObjectParent.transform;
							Util.SetLayerInChildren( m_WeaponEvolveObject.transform, "SystemGUI" );
							m_WeaponEvolveObject.transform.localPosition = WeaponPositionTable[(int)m_Weapon.WeaponType - 1];
							m_WeaponEvolveObject.transform.localScale 	= WeaponScaleTable[(int)m_Weapon.WeaponType - 1];
							m_WeaponEvolveObject.transform.localRotation 	= WeaponRotationTable[(int)m_Weapon.WeaponType - 1];
						},
						true,	// ロード完了したら即リソースを確保しちゃう
						false
					) );
				}
			}
		}
	}

    /// <summary>
    /// iTween.MoveFrom animates each object from an offset back to its current local position over
    /// 0.5 seconds. The info panel rises from 420 units below, and the model parents slide in from
    /// 640 units to the right.
    /// </summary>
    public void Open()
    {
        float time = 0.5f;
        float delay = 0.0f;
        // パラメータ、コスト部分.
        Vector3 pl = m_PlaceInfo.transform.localPosition + Vector3.down * 420.0f;
        iTween.MoveFrom(m_PlaceInfo.gameObject, iTween.Hash("position", pl, "time", time, "delay", delay, "islocal", true));

        // 武器3D.
        delay = 0.0f;
        Vector3 wp = m_WeaponObjectParent.transform.localPosition + Vector3.right * 640.0f;
        iTween.MoveFrom(m_WeaponObjectParent.gameObject, iTween.Hash("position", wp, "time", time, "delay", delay, "islocal", true));
        if (m_Type == Type.Evolve)
        {
            Vector3 we = m_WeaponEvolveObjectParent.transform.localPosition + Vector3.right * 640.0f;
            iTween.MoveFrom(m_WeaponEvolveObjectParent.gameObject, iTween.Hash("position", we, "time", time, "delay", delay, "islocal", true));
        }
    }

    /// <summary>
    /// Spins the model parents about their local y axis at 40 units per unit of TimeManager's
    /// DeltaTime3D. The evolved model turns only while the main model also exists.
    /// </summary>
    void Update()
    {
		if ( m_Weapon != null )
		{
			if ( m_WeaponObject != null )
			{
				m_WeaponObjectParent.transform.Rotate(0.0f, 40.0f * Singleton<TimeManager>.I.DeltaTime3D, 0.0f);
				
				if ( m_WeaponEvolveObject != null )
				{
					if ( m_Type == Type.Evolve )
					{
						m_WeaponEvolveObjectParent.transform.Rotate(0.0f, 40.0f * Singleton<TimeManager>.I.DeltaTime3D, 0.0f);
					}
				}
			}
		}
    }


    /// <summary>
    /// Dispatches by the clicked GameObject's name. Both OK button names report true, so the
    /// disabled button still invokes the callback with true.
    /// </summary>
    private void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
		case "Button OK Disable":		// 正規.
		case "Button OK":
			Debug.LogWarning( "button ok" );
			if( m_OnButton != null )
            	m_OnButton( this, true );
		break;

		case "Button Back":
			Debug.LogWarning( "button back" );
			if( m_OnButton != null )
            	m_OnButton( this, false );
		break;
        }
    }

	/// <summary>
	/// A serialized row in the material cost list. The m_Weapon setter shows, hides and updates it
	/// through UpdateView.
	/// </summary>
	[Serializable]
    public class ViewCostItem
	{
		public GameObject m_ObjRoot;
		public UITexture m_TextureImage;
        public UILabel m_LabelNum;
        public UISprite m_spriteOverlay;
        public UILabel m_LabelNumOwn;
		public TweenColor m_TweenColorTitle;
		public TweenColor m_TweenColorNum;
		
		/// <summary>
		/// Shows one cost entry and returns whether the owned count covers it. The image loads
		/// asynchronously while the counts are set at once. For example, a cost of 3 with 2 owned
		/// returns false, enables both blink tweens and shows the overlay.
		/// </summary>
		public bool UpdateView( WeaponModel.EvolveItemParam cost, UnityEngine.Object owner )
		{
			// モンスター、アイテム画像の読み込み.
			Action action = () =>
			{
				// The image stays cleared and hidden until the load callback supplies the new
				// texture.
				m_TextureImage.mainTexture = null;
				m_TextureImage.gameObject.SetActive( false );
				Singleton<ResourceManager>.I.LoadAsyncRequest( cost.GetImagePath(), owner, ( asset ) =>
				{
					// Unity's null check here skips the update if the texture widget was destroyed
					// before the load finished.
					if ( m_TextureImage != null )
					{
						m_TextureImage.mainTexture = asset.asset as Texture2D;
						m_TextureImage.gameObject.SetActive( true );
					}
				}, true, false );
			};
			action();
		
			// 報酬情報.
			int own_num = 0;							// 所有数.

			if ( cost.Type_ == WeaponModel.EvolveItemParam.ItemType.Item )
			{
	            // Items are counted from the player's stock by item id, and a missing entry counts
	            // as 0.
	            ItemModel.Param data = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find( i => i.iId == cost.iId );
	            own_num = data == null ? 0 : data.num;	// 所有アイテムがなければ0.
			} else
			{
				// Monster and weapon materials are counted through WeaponModel. This cast requires
				// owner to be a UI_WeaponDetail.
				own_num = WeaponModel.GetEvolveMaterialsNum( ((UI_WeaponDetail)owner).m_Weapon, cost );	// モンスター、武器.
			}

			m_LabelNum.text = string.Format( "{0:#,0}", cost.num );						// コスト消費数.
	        m_LabelNumOwn.text = string.Format( "{0:#,0}", own_num );					// 所持数.
			
			bool enough = own_num >= cost.num;											// アイテムが足りているか.
			m_TweenColorNum.enabled = !enough;
			m_TweenColorTitle.enabled = !enough;
			m_spriteOverlay.gameObject.SetActive( !enough );
			return enough;
        }
    }
}
