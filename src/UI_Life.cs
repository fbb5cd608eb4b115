/*
 * Draws the floating health gauge for one stage object, with an optional marker icon and level
 * label. DispOn shows the gauge for a set time and DispOff hides it. Each Update counts that time
 * down and moves the bar to follow the parent on screen. Boss bars are neither moved nor timed out
 * here. SetupIcon and SetupLevel set up the icon and label. The gauge's width and colour are set
 * through fillAmount and color.
 */
using UnityEngine;

public class UI_Life : MonoBehaviour {
    #region enums

    #endregion

    #region variables

    private UISprite gauge;

    [SerializeField]
    private GameObject exGaugeRoot;

    [SerializeField]
    private exSprite exGauge;

    [SerializeField]
    private exSprite exIcon;

    [SerializeField]
    private UILabel LabelLevelLv;

    public StageObject parent;
    protected Vector3 labelOffset = Vector3.up * 1f;

    /// <summary>
    /// Seconds the gauge has left to show. DispOn sets it and Update lowers it by the UI delta time
    /// each frame.
    /// </summary>
    protected float displayTime;

    protected bool isDisplayGuage;

    protected bool isDisplayIcon;

    /// <summary>
    /// When true, Update neither moves the bar nor counts displayTime down. The bar then stays
    /// until DispOff is called or the parent becomes inactive.
    /// </summary>
    public bool isBoss = false;

    /// <summary>
    /// Fallback panel size used for clamping. Start overwrites both values with the HP-bar panel
    /// size from UIManager.
    /// </summary>
    private float panelWidth = 600;
    private float panelHeight = 800;
    #endregion

    #region properties

    public UISprite Gauge { get { return gauge; } }

    #endregion

    #region StaticmMethods

    #endregion

    #region MonoBehaviour methods
    void Start()
    {
        panelWidth = Singleton<UIManager>.I.HPBarsPanelWidth;
        panelHeight = Singleton<UIManager>.I.HPBarsPanelHeight;
    }

    public void DispOn(float time)
    {
        isDisplayGuage = true;
        exGaugeRoot.SetActive(true);
        displayTime = time;
    }

    public void DispOff()
    {
        isDisplayGuage = false;
        exGaugeRoot.SetActive(false);
    }

    void Update()
    {
       
        if (isDisplayGuage || isDisplayIcon)
        {
            // A bar whose parent is inactive in the hierarchy is hidden at once, so it does not
            // hang over a vanished object.
            if (parent != null && parent.gameObject.activeInHierarchy == false)
            {
                DispOff();
                return;
            }

            if (isBoss == false)
            {
                UpdatePosition();

                // With DispOn(2f) the bar counts down for about two seconds of UI time, then
                // switches itself off on the first frame where the value is zero or below.
                if (displayTime <= 0)
                {
                    DispOff();
                }
                else
                {
                    displayTime -= Singleton<TimeManager>.I.DeltaTimeUI;
                }
            }
        }
        // The icon sits 53 units to the left while the gauge is visible and is centred when only
        // the icon is shown.
        if (isDisplayIcon)
        {
            if (isDisplayGuage)
            {
                exIcon.offset = new Vector2(-53, exIcon.offset.y);
            }
            else
            {
                exIcon.offset = new Vector2(0, exIcon.offset.y);
            }
        }
    }

    public void UpdatePosition()
    {
        // Needs both the camera manager and a parent. Without either, the bar keeps its last
        // position and scale.
        if (!Singleton<CameraManager>.IsValid()) { return; }
        if (null == parent) { return; }

        // labelOffset is one unit up, so the anchor sits the parent's Height above its transform
        // position.
        Vector3 pos3 = parent.myTransform.position + labelOffset * parent.Height;

        Vector3 pos2 = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(pos3);

        // A negative z means the point is behind the 3D camera. Negating x and y mirrors the
        // viewport point.
        if (pos2.z < 0)
        {
            pos2.x = pos2.x * (-1.0f);
            pos2.y = pos2.y * (-1.0f);
        }

        if (Singleton<CameraManager>.I.root2D != null)
        {
            pos2 = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(pos2);
            pos2.z = 0f;
            transform.position = pos2;

            // Clamping works in local space, relative to the HP-bar panel, after the world
            // position has been applied.
            float posX = transform.localPosition.x;
            float posY = transform.localPosition.y;

            // With the default 600x800 panel the limits are 360 at the top, -150 at the bottom,
            // 260 on the right and -220 on the left.
            float upperLimit = panelHeight * 0.5f - 40.0f;
            float lowerLimit = -panelHeight * 0.5f + 250.0f;
            float rightLimit = panelWidth * 0.5f - 40.0f;
            float leftLimit = -panelWidth * 0.5f + 80.0f;

            if (posY > upperLimit)
            {
                posY = upperLimit;
            }
            else
            {
                if (posY < lowerLimit)
                {
                    posY = lowerLimit;
                }
            }

            if (posX > rightLimit)
            {
                posX = rightLimit;
            }
            else
            {
                if (posX < leftLimit)
                {
                    posX = leftLimit;
                }
            }

            // z is fixed at 3 whatever the projected depth was.
            transform.localPosition = new Vector3(posX, posY, 3f);
        }

        if (Singleton<StageManager>.IsValid()) {
            transform.localScale = new Vector3(Singleton<StageManager>.I.HpBarScale, Singleton<StageManager>.I.HpBarScale, 1.0f);
        }
    }
    #endregion

    #region public methods
    public void SetGaugeColor(Color col)
    {
        exGauge.color = col;
    }

    public enum IconType
    {
        Boss = 0,      
        Warning,       
        DeffenceObject,
        DestroyObject,
        Max,
        None = -1
    }

    /// <summary>
    /// Values outside Boss..DestroyObject, including None (-1) and Max (4), hide the icon. Valid
    /// values index MarkSprites in enum order, so the array must match the enum.
    /// </summary>
    public void SetupIcon(IconType iconType)
    {
        if (iconType <= IconType.None || iconType >= IconType.Max)
        {
            exIcon.gameObject.SetActive(false);
            isDisplayIcon = false;
        }
        else
        {
            exIcon.gameObject.SetActive(true);
            isDisplayIcon = true;
            string[] MarkSprites = { "icn_boss", "icn_danger", "icn_defense", "icn_destruct" };
            int spriteNo = exIcon.atlas.GetIndexByName(MarkSprites[(int)iconType]);
            exIcon.SetSprite(exIcon.atlas, spriteNo, false);
        }
    }

    public void SetupLevel(bool isVisible,int level)
    {
        if (isVisible)
        {
            LabelLevelLv.gameObject.SetActive(true);
            // For level 12 the label reads the localised CMN_LV text, then a space, then "12".
            LabelLevelLv.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + " " + level.ToString();
        }
        else
        {
            LabelLevelLv.gameObject.SetActive(false);
        }
    }
    #endregion

    #region private methods
    #endregion

    #region Debug function & variable.
    #endregion

    #region -- Obsoleted function ----

    /// <summary>
    /// Read and written as the gauge's horizontal scale. For example, 0.5 draws the bar at half
    /// width and leaves y and z as they are.
    /// </summary>
    public float fillAmount
    {
        get
        {
            return exGauge.scale.x;
        }

        set
        {
            var scale = exGauge.scale;
            scale.x = value;
            exGauge.scale = scale;
        }
    }

    public Color color
    {
        get
        {
            return exGauge.color;
        }

        set
        {
            SetGaugeColor(value);
        }
    }
    #endregion
}
