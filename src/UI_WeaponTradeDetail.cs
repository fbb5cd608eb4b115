/*
 * Shows a rotating 3D model of a prize weapon next to labelled icons for a list of cost weapons.
 * Open slides the info panel and the model parent in with iTween, stores the prize through the
 * m_Weapon setter, which also writes the name label, and starts an asynchronous model load. It
 * then copies the cost weapons into the material slots by index. The loaded model lives in
 * m_WeaponObject and is destroyed on disable, on destroy and before each replacement. m_LastPath
 * skips the reload when the model path has not changed. Button presses reach m_OnButton as true
 * for the OK buttons and false for Back.
 */
using Gameplay;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ValraLix;
using MessageData;
using Master;

public class UI_WeaponTradeDetail : MonoBehaviour
{
    public enum Type
    {
        Enhance,
        Evolve,
        Trade,
    }

    /// <summary>
    /// One cost slot set up in the inspector. LoadMaterials fills slot i from cost weapon i.
    /// </summary>
    [Serializable]
    class TradeMaterialInfo
    {
        [SerializeField]
        public UILabel m_LabelName = null;
        [SerializeField]
        public GameObject m_IconRoot = null;
        [SerializeField]
        public UI_WeaponEditListItem m_Icon;
    }

    [SerializeField]
    List<TradeMaterialInfo> m_TradeMaterialInfos = null;

    [SerializeField]
    GameObject m_WeaponObjectParent = null;
    [SerializeField]
    GameObject m_WeaponEvolveObjectParent = null;
    [SerializeField]
    GameObject m_PlaceInfo = null;
    [SerializeField]
    UIButton m_ButtonOK = null;
    [SerializeField]
    UIButton m_ButtonOKDisable = null;
    [SerializeField]
    UIButton m_ButtonBack = null;

    [SerializeField]
    UILabel m_LabelName = null;

    private WeaponModel.Param _m_Weapon;
    /// <summary>
    /// The setter writes the name label straight away, so m_LabelName must be assigned before a
    /// weapon is set.
    /// </summary>
    public WeaponModel.Param m_Weapon
    {
        get
        {
            return _m_Weapon;
        }
        set
        {
            _m_Weapon = value;
            m_LabelName.text = _m_Weapon.name;
        }
    }

    /// <summary>
    /// Receives this component plus true for either OK button, or false for Back.
    /// </summary>
    public Action<UI_WeaponTradeDetail, bool> m_OnButton;

    public Type m_Type = Type.Trade;

    GameObject m_WeaponObject;
    /// <summary>
    /// Owned copy of the cost weapons. Its order decides which slot each weapon fills.
    /// </summary>
    List<WeaponModel.Param> m_WeaponsCost = new List<WeaponModel.Param>();

    //武器カテゴリごとの見栄えの良い武器の配置・回転方向・大きさ
    private static Vector3[] WeaponPositionTable
        = new Vector3[]
        {
            
            new Vector3(-80, -40, 0), //1.片手剣 寝かせるために変更4/23
            new Vector3(0, 120, 0), //3.大剣 寝かせるために変更4/23
            new Vector3(-30, 20, 0), //4.槍 寝かせるために変更4/23
            new Vector3(-110, -20, 0), //5.斧 寝かせるために変更4/23
            new Vector3(0, 0, 0), //5.杖
            new Vector3(0, 0, 0) //5.楽器
        };

    /// <summary>
    /// The position, scale and rotation tables each hold six rows indexed by WeaponType minus 1.
    /// WeaponType must be 1 to 6, and WeaponType 1 uses the first row of each.
    /// </summary>
    private static Vector3[] WeaponScaleTable
        = new Vector3[]
        {
            new Vector3(400, 400, 400), //1.片手剣　 //調整済み
            new Vector3(800, 800, 800), //3.大剣　　 //調整済み
            new Vector3(250, 250, 250), //4.槍　　　 //調整済み
            new Vector3(250, 250, 250), //5.斧　　　 //調整済み
            new Vector3(440, 440, 440), //5.杖       //調整済み
            new Vector3(400, 400, 400) //5.楽器   	//調整済み
        };

    /// <summary>
    /// Each row combines a 90-degree turn about X with a turn about Y. For example, WeaponType 2
    /// uses -90 about X and -50 about Y, with position (0, 120, 0) and scale 800.
    /// </summary>
    private static Quaternion[] WeaponRotationTable
        = new Quaternion[]
        {
            //寝かせた場合（今回これにする)　　
            Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(60f, Vector3.up),     //片手剣
            Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(-50f, Vector3.up),    //大剣
            Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis( 60f, Vector3.up),    //槍
            Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis( 50f, Vector3.up),    //斧
            Quaternion.AngleAxis( 90f, Vector3.right) * Quaternion.AngleAxis( 120f, Vector3.up),    //杖
            Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis( 40f, Vector3.up)     //楽器
        };

    /// <summary>
    /// Set when a load starts, not when it finishes, so a second call with the same path while the
    /// first is still loading starts nothing new.
    /// </summary>
    private string m_LastPath = string.Empty;

    /// <summary>
    /// The model is destroyed when the screen is hidden. m_LastPath is reset, so reopening with
    /// the same weapon loads it again.
    /// </summary>
    private void OnDisable()
    {
        if (m_WeaponObject != null)
        {
            GameObject.Destroy(m_WeaponObject);
            m_WeaponObject = null;
        }
        m_LastPath = string.Empty;
    }

    /// <summary>
    /// Same model cleanup as OnDisable. The path is not reset because the component itself is going
    /// away.
    /// </summary>
    private void OnDestroy()
    {
        if (m_WeaponObject != null)
        {
            GameObject.Destroy(m_WeaponObject);
            m_WeaponObject = null;
        }
    }

    private void LoadWeaponObject()
    {
        if (m_Weapon == null)
        {
            return;
        }
        // A null path returns before anything changes, so the current model and m_LastPath stay as
        // they are.
        string path = WeaponModel.GetModelPath(m_Weapon.weaponId, false);
        if (path == null)
        {
            return;
        }
        // When the path matches the last request, the current model is kept and no load starts.
        if (m_LastPath != path)
        {
            m_LastPath = path;

            if (m_WeaponObject != null)
            {
                GameObject.Destroy(m_WeaponObject);
                m_WeaponObject = null;
            }
            // The old model is destroyed as soon as a new path is requested, so nothing shows
            // until the callback instantiates the new one.
            StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, asset =>
            {
                if (asset == null)
                {
                    return;
                }
                UnityEngine.Object obj = asset.asset;
                if (obj == null)
                {
                    return;
                }
                // Destroys again here because a model may have been created after this load
                // started, for example by an earlier request that finished later.
                if (m_WeaponObject != null)
                {
                    GameObject.Destroy(m_WeaponObject);
                    m_WeaponObject = null;
                }
                if (m_WeaponObjectParent == null)
                {
                    return;
                }
                m_WeaponObject = Instantiate(obj) as GameObject;
                m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;

                Util.SetLayerInChildren(m_WeaponObject.transform, "SystemGUI");

                // For example, WeaponType 4 reads row 3: position (-110, -20, 0), scale 250, and
                // -90 about X then 50 about Y.
                m_WeaponObject.transform.localPosition = WeaponPositionTable[(int)m_Weapon.WeaponType - 1];
                m_WeaponObject.transform.localScale = WeaponScaleTable[(int)m_Weapon.WeaponType - 1];
                m_WeaponObject.transform.localRotation = WeaponRotationTable[(int)m_Weapon.WeaponType - 1];
            }, true, false, true
            ));
        }
    }

    private void LoadMaterials()
    {
        // Slots are filled only when the number of cost weapons equals the number of slots. With
        // two cost weapons and three slots, every slot keeps what it showed before.
        if (m_WeaponsCost.Count == m_TradeMaterialInfos.Count)
        {
            // Select pairs each slot with its index so the cost weapon at the same position can be
            // read.
            foreach (var item in m_TradeMaterialInfos.Select((v, i) => new { v, i }))
            {
                WeaponModel.Param weapon = m_WeaponsCost[item.i];
                item.v.m_LabelName.text = weapon.name;

                UI_WeaponEditListItem icon = item.v.m_Icon;
                if (icon != null)
                {
                    // The icon is opened for the weapon, marked as not equipped, and asked to load
                    // its own model.
                    icon.Open(weapon, true);
                    icon.SetEquiped(false, null);
                    icon.LoadWeaponObject();
                }
            }
        }
    }

    /// <summary>
    /// iTween.MoveFrom places each object at an offset and tweens it back to its current local
    /// position over 0.5 seconds with no delay.
    /// </summary>
    public void Open(WeaponModel.Param weaponPrize, List<WeaponModel.Param> weaponsCost)
    {
        {
            float time = 0.5f;
            float delay = 0.0f;
            // The info panel rises from 420 units below its resting position.
            iTween.MoveFrom(m_PlaceInfo.gameObject, iTween.Hash("position", m_PlaceInfo.transform.localPosition + Vector3.down * 420.0f, "time", time, "delay", delay, "islocal", true));
        }
        {
            float delay = 0.0f;

            // The model parent slides in from 640 units to the right.
            iTween.MoveFrom(m_WeaponObjectParent.gameObject, iTween.Hash("position", m_WeaponObjectParent.transform.localPosition + Vector3.right * 640.0f, "time", 0.5f, "delay", delay, "islocal", true));
        }

        // Setting the prize updates the name label, and its model load starts before the slots are
        // refilled.
        m_Weapon = weaponPrize;
        LoadWeaponObject();

        // The list is cleared and refilled rather than replaced, so the slots show exactly the
        // weapons passed in this call.
        if (m_WeaponsCost == null)
        {
            m_WeaponsCost = new List<WeaponModel.Param>();
        }
        m_WeaponsCost.Clear();
        m_WeaponsCost.AddRange(weaponsCost);
        LoadMaterials();
    }

    /// <summary>
    /// Each frame, spins the model parent about Y by 40 times TimeManager's DeltaTime3D degrees,
    /// but only while a prize is set and its model exists.
    /// </summary>
    private void Update()
    {
        if (m_Weapon == null || m_WeaponObject == null)
        {
            return;
        }
        m_WeaponObjectParent.transform.Rotate(0, 40 * Singleton<TimeManager>.I.DeltaTime3D, 0);
    }

    /// <summary>
    /// "Button OK" and "Button OK Disable" both report true, and "Button Back" reports false.
    /// Nothing is reported when m_OnButton is unset, and other names are ignored.
    /// </summary>
    private void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button OK Disable":
                Debug.LogWarning("button ok");
                if (m_OnButton != null)
                {
                    m_OnButton(this, true);
                }
                break;
            case "Button OK":
                Debug.LogWarning("button ok");
                if (m_OnButton != null)
                {
                    m_OnButton(this, true);
                }
                break;

            case "Button Back":
                Debug.LogWarning("button back");
                if (m_OnButton != null)
                {
                    m_OnButton(this, false);
                }
                break;
        }
    }
}
