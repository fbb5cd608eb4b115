/*
 * Holds the runtime state and behaviour of one stage actor, as part of a larger partial class
 * built on StageObject: movement values, a hate list, buff and status maths, outline rendering,
 * hit flashes and bullet firing. Awake builds the character controller and a trigger child that
 * detects other characters, Start gathers the toon renderers that get outlines, Update runs
 * controller thinking, the just-touch countdown, status ailments and position updates, and
 * LateUpdate resizes outlines by camera distance. Stat helpers read statuses through GetStatus,
 * and hit.type picks rate or flat maths. The object[] shooting entry points all funnel into the
 * typed Shoot, which can also fire from shadow clones.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Character : StageObject
{
    /* constant field */
    private static readonly Refer.Status[] badStatuses = new Refer.Status[]
    {
        Refer.Status.Poison,
        Refer.Status.SpPoison,
        Refer.Status.Freeze,
        Refer.Status.Shock,
        Refer.Status.Sleep,
        Refer.Status.SpeedDown,
        Refer.Status.Conversion,
        Refer.Status.Burning,
        Refer.Status.SkillBan,
        Refer.Status.Darkness,
        Refer.Status.Stickiness,
    };

    /// <summary>
    /// Fixed status groupings shared by every character; they are static and readonly, so no
    /// instance changes them.
    /// </summary>
    private static readonly Refer.Status[] debuffStatuses = new Refer.Status[]
    {
        Refer.Status.AtkDown,
        Refer.Status.DefDown,
    };

    private static readonly Refer.Status[] buffBoostableStatuses = new Refer.Status[]
    {
        Refer.Status.SpeedUp,
        Refer.Status.AtkUp,
        Refer.Status.DefUp,
        Refer.Status.HitUp,
        Refer.Status.ElementDamageUp,
        Refer.Status.AttackDrain,
        Refer.Status.Smart,
        Refer.Status.DamageCut,
        Refer.Status.DamageDown,
        Refer.Status.DamageReflection,
        Refer.Status.ElementUp,
        Refer.Status.AttackSpeedUp,
        Refer.Status.HealUp,
        Refer.Status.AtkUpTimes,
        Refer.Status.RaceKillerAdd,
        Refer.Status.SkillAtkUpTimes,
        Refer.Status.OrchestraBuff,
        Refer.Status.OrchestraAtkBuff,
        Refer.Status.OrchestraDefBuff,
        Refer.Status.OrchestraSpeedBuff,
        Refer.Status.OrchestraAtkSpeedBuff,
        Refer.Status.OrchestraDamageCutBuff,
    };

    private static readonly Refer.Status[] relatedSpeedStatuses = new Refer.Status[]
    {
        Refer.Status.SpeedUp,
        Refer.Status.SpeedDown,
        Refer.Status.DebuffSpeedDown,
    };

    /// <summary>
    /// Flash tint colours with zero alpha; attackFlashColor is protected so derived classes can
    /// reuse it.
    /// </summary>
    private static UnityEngine.Color attackUpFlashColor = new UnityEngine.Color(0.75f, 0.75f, 0f, 0f);
    protected static UnityEngine.Color attackFlashColor = new UnityEngine.Color(0.75f, 0f, 0f, 0f);
    // 必中状態攻撃のmulColor
    protected static UnityEngine.Color alwaysHitAttackFlashMulColor = new UnityEngine.Color(1f, 0.5f, 0.5f);
    // ラベルの高さ
    protected const float LabelHeight = 1f;
    // Groupに付けた番号　敵キャラ1にはEnemyGroup＿E1を付けたりする
    protected int groupID = 0;
    // Groupに付けた番号　敵キャラ1にはEnemyGroup＿E1を付けたりする
    public int GroupID
    {
        get { return groupID; }
        set { this.groupID = value; }
    }

    /// <summary> 影部分のオブジェクト </summary>
    public UnityEngine.GameObject ShadowRoot { get; set; }
    // キャラが視界に入ったかの判定
    public AngleArea SensorArea { get; set; }

    /// <summary> 捕捉している目標地点 </summary>
    public UnityEngine.Vector3 TargetPosition { get; set; }

    /// <summary> 捕捉している目標地点を向く用の回転量 </summary>
    public UnityEngine.Quaternion TargetRotate { get; set; }

    /// <summary>
    /// WeaponData
    /// </summary>
    public Weapon EquipWeapon { get; set; }

    /// <summary>
    /// IsActingAction reports true for every mode except ActingActionMode.None.
    /// </summary>
    public Character.ActingActionMode ActingAction { get; set; }
    public bool IsActingAction()
    {
        return ActingActionMode.None != ActingAction;
    }

    public bool IsSkillPlaying { get; set; }                    // スキルが使われてる時にtrue

    protected CharacterManager characterManager;

    /// <summary>
    /// CharacterController
    /// </summary>
    public UnityEngine.CharacterController characterController;

    /// <summary>
    /// Controller
    /// </summary>
    public ControllerBase controller;

    /// <summary>
    /// Shadow objects are filled in through the inspector, because these lists are serialized and
    /// no shown code adds to them.
    /// </summary>
    [UnityEngine.SerializeField]
    protected List<UnityEngine.GameObject> shadows = new List<UnityEngine.GameObject>();

    [UnityEngine.SerializeField]
    protected List<UnityEngine.GameObject> rootShadows = new List<UnityEngine.GameObject>();

    public MoveStateType MoveState { get; set; }

    /// <summary>
    /// Callback taking the character and a flag; the shown code never invokes it, so whoever
    /// assigns it decides when it fires.
    /// </summary>
    public Action<Character, bool> DepopCharacter { get; set; }

    protected Transform rootTransform;

    private Vector3 _moveDirection = Vector3.zero;

    /// <summary>
    /// 移動方向
    /// 入力値が入った際に、正規化を行なっている。このため、降下時のRayCast取得方向等、正規化を避けたい場合に IsInvalidDirection を使用する
    /// </summary>
    public Vector3 MoveDirection
    {
        // The getter returns the stored vector exactly as it was last assigned; no normalisation
        // happens here.
        get
        {
            return this._moveDirection;
        }
        set
        {
            // Every assignment marks the direction valid again, so code that wants it treated as
            // invalid must set IsInvalidDirection to true after assigning MoveDirection, not
            // before.
            this._moveDirection = value;
            this.IsInvalidDirection = false;
        }
    }

    /// <summary>
    /// Cleared to false by every MoveDirection assignment; it stays true only until the next
    /// direction is set.
    /// </summary>
    public bool IsInvalidDirection { get; set; }

    /// <summary>
    /// 移動速度
    /// </summary>
    public float MoveSpeed { get; set; }

    /// <summary>
    /// Default turn rate, used until RotateSpeed is assigned.
    /// </summary>
    private float rotateSpeed = 10.0f;

    /// <summary>
    /// 回転速度
    /// </summary>
    public float RotateSpeed
    {
        get { return this.rotateSpeed; }
        set { this.rotateSpeed = value; }
    }

    private bool isGravity = true;

    public bool IsGravity
    {
        get { return isGravity; }
        set
        {
            isGravity = value;
        }
    }

    /// <summary>
    /// Additive bonuses folded into MoveSpeedCoefficient; both default to zero.
    /// </summary>
    protected float AddSpeedRate;
    protected float AddHpEnoughSpeedRate;
    protected float m_MoveSpeedCoefficient;
    public float MoveSpeedCoefficient
    {
        get
        {
            // The bonuses add before multiplying: stored 1.0 with AddSpeedRate 0.2 and
            // AddHpEnoughSpeedRate 0.1 reads as 1.0 × 1.3 = 1.3. Reading the property back after
            // setting it therefore gives the scaled value, not the raw one.
            return m_MoveSpeedCoefficient * (1.0f + AddSpeedRate + AddHpEnoughSpeedRate);
        }
        set
        {
            // Only the raw coefficient is stored; the bonuses are applied on each read.
            m_MoveSpeedCoefficient = value;
        }
    }

    public float WalkSpeed { get; set; }

    public float RunSpeed { get; set; }

    public int DamageNum { get; set; }

    public bool IsMoveEnd { get; set; }

    #region Test
    /* animation field */
    public List<string> animationNames = new List<string>();

    /* life cycle */

    [NonSerialized]
    public InGameManager.Enemy stageEnemyData;

    /// <summary>
    /// Shoot reads hitDatas from this by hitId, and Shoot returns null while it is unset.
    /// </summary>
    [NonSerialized]
    public AttackTable.Data currentAttack;

    public string currentAnimationName;

    [UnityEngine.HideInInspector]
    public UnityEngine.Transform statusTransform;
    [UnityEngine.HideInInspector]
    public float baseScale = 1.0f;

    /// <summary> ダメージを受けて怯んでいる場合に true を返す。　発生トリガーは将来変わる可能性が高い </summary>
    [UnityEngine.HideInInspector]
    public bool isDamage = false;

    protected bool isLookDamage = true;

    #endregion // Test

    /* public method */

    #region Agroo

    #region Wrapper

    private List<HateWrapper> hates = new List<HateWrapper>(40);

    /// <summary>
    /// Returns the live list itself, so callers that add or remove entries change this character's
    /// hate state directly.
    /// </summary>
    public List<HateWrapper> HateMap
    {
        get
        {
            return this.hates;
        }
    }

    /// <summary>
    /// Keyを変更する予定はないので特にsetは定義していない
    /// </summary>
    public bool ContainsHateMap(StageObject key)
    {
        // Linear scan comparing each wrapper's Key with the given object; true if any entry
        // matches.
        return this.hates.Find(x => x.Key == key) != null;
    }

    public void RemoveFromHateMap(StageObject key)
    {
        // Removes only the first entry whose Key matches; does nothing when there is no match.
        int deleteTarget = this.hates.FindIndex(x => x.Key == key);
        if (deleteTarget < 0) return;
        this.hates.RemoveAt(deleteTarget);
    }
    #endregion // Wrapper

    #endregion // Agroo

    private Vector3 prevVelocity = Vector3.zero;

    protected bool isSlipping = false;

    /// <summary> 押し出し速度 </summary>
    public Vector3 PushVelocity { get; set; }

    /// <summary>
    /// Get a buff time.
    /// </summary>
    /// <param name="time">States to apply rate.</param>
    /// <return>Calculated time.</return>
    public float GetBuffTime(float time)
    {
        // The rate scales the base time, then the flat value is added: 10 s with rate 0.5 and
        // value 2 gives 10 × 1.5 + 2 = 17 s.
        return (time * (1.0f + BuffTimeUpRate)) + BuffTimeUpValue;
    }

    public virtual float GetHealUpRate()
    {
        var healUpByStatus = 0.0f;
        // The HealUp status adds to the rate only when it is rate-typed (hit.type 1 or 5); the
        // flat kind is handled by GetHealUpValue instead.
        if (IsStatusUpRate(Refer.Status.HealUp))
        {
            healUpByStatus += this.GetStatusUpRate(Refer.Status.HealUp);
        }
        return this.HealUpRate + healUpByStatus;
    }

    public int GetHealUpValue()
    {
        var healUpValueByStatus = 0;
        // Complement of GetHealUpRate: a HealUp status that is not rate-typed (or absent) goes
        // through GetStatusUpValue. That gives 0 when the status is absent, Num0 for hit.type 0,
        // and 0 for any other type.
        if (!IsStatusUpRate(Refer.Status.HealUp))
        {
            healUpValueByStatus += this.GetStatusUpValue(this.AttackValue, Refer.Status.HealUp);
        }
        return this.HealUpValue + healUpValueByStatus;
    }

    /// <summary>
    /// 悪性異常殺し。
    /// </summary>
    public override bool HasBadStatusKiller
    {
        // Backed by m_HasBadStatusKiller, which InitBadStatusKiller resets to false.
        get { return this.m_HasBadStatusKiller; }
        set { this.m_HasBadStatusKiller = value; }
    }

    /// <summary> アタック値 </summary>
    protected XorInt baseAttackValue;

    /// <summary> ディフェンス値 </summary>
    protected XorInt baseDefenseValue;

    /// <summary> ヒット値 </summary>
    protected XorInt baseHit;

    /// <summary> アジリティ値 </summary>
    protected XorInt baseAgi;

    /// <summary>
    /// Stays null until SetupParameterFromEnemyData creates it, which is why Update checks it
    /// before use.
    /// </summary>
    protected StatusAilments statusAilments = null;

    /// <summary> モンスターデータ </summary>
    protected MonsterTable.Data monsterData;

    private List<StageObject> deleteList = new List<StageObject>();

    /// <summary> 総攻撃回数 </summary>
    private static int totalAttackCount = 0;

    /// <summary> FieldCameraへの参照 </summary>
    public FieldCamera MainCamera { get; set; }

    /// <summary> 無敵判定中 </summary>
    public bool IsNoDamage { get; set; }

    /// <summary> 無敵判定の残り時間 </summary>
    public float NoDamageTimer { get; set; }

    /// <summary>
    /// Set to 0 in Awake and overwritten from monster data in SetupParameterFromEnemyData.
    /// </summary>
    public int Race { get; private set; }
    public int Race2 { get; private set; }
    public int Race3 { get; private set; }

    /// <summary>目玉100%のときは1.0、これが2倍なら目玉200%</summary>
    public float AddHateRatio { get; protected set; }

    /// <summary>
    /// Awake starts this at 0 and AddHateRatio at 1.0.
    /// </summary>
    public float AddHatePlus { get; protected set; }

    protected static UnityEngine.Color defaultOutlineColor = new UnityEngine.Color(0.2509804f, 0.13333334f, 0.06666667f);

    /// <summary>
    /// Captured in Awake from localScale, before later code can rescale the transform.
    /// </summary>
    public UnityEngine.Vector3 InitialTransformScale { get; private set; }

    /// <summary>
    /// Counted down in Update by DeltaTime3D while positive, so it can end slightly below zero; it
    /// is zeroed whenever the controller is disabled.
    /// </summary>
    public float JustTouchAttackTime { get; set; }
    /// <summary>
    /// Filled in Start from the player's per-weapon limit table when a weapon is equipped.
    /// </summary>
    private float justTouchAttackLimit;

    protected JustDodgeCollider m_JustDodgeCollider = null;

    private Dictionary<UnityEngine.Material, UnityEngine.Shader> materialShaderMap = new Dictionary<UnityEngine.Material, UnityEngine.Shader>();
    public UnityEngine.Color StealthMainColor = new UnityEngine.Color(0.0f, 0.0f, 0.0f, 0.0f); // 通常ステルスの色
    public float StealthMainColorAlpha = 0.4f; // 通常ステルスの色
    public float StealthOutlineAlpha = 0.5f; // 通常ステルスのアウトライン色

    public bool IsActiveStealthShader = false; // 現在ステルスシェーダに変換状態か

    /// <summary>
    /// Read by GetBuffTime as a multiplier bonus and a flat addition on buff durations.
    /// </summary>
    public float BuffTimeUpRate;
    public float BuffTimeUpValue;

    /// <summary>
    /// BuffBoostRate is added to rates (or to the multiplier of flat values) in GetStatusUpRate and
    /// GetStatusUpValue for boostable statuses.
    /// </summary>
    public float BuffBoostRate;
    public float OrchestraBuffBoostRate;

    /// <summary> アクションに対するセンサー倍率変動値 </summary>
    protected float sensorUpValueForAction = 0.0f;

    /// <summary>
    /// Base heal bonuses that GetHealUpRate and GetHealUpValue add status contributions to.
    /// </summary>
    public float HealUpRate;
    public int HealUpValue;

    /// <summary>
    /// 悪性異常殺しの割合。
    /// </summary>
    protected float[] BadStatusKiller = new float[74];

    /// <summary>
    /// Backing field for HasBadStatusKiller; the per-status amounts live in BadStatusKiller, 74
    /// entries indexed by status id.
    /// </summary>
    protected bool m_HasBadStatusKiller;

    /// <summary>
    /// Always true here; it is virtual so derived characters can turn it off.
    /// </summary>
    public virtual bool IsAttractEnabled
    {
        get { return true; }
    }

    /// <summary>
    /// Static, so one counter is shared by every character; SetHitFlash uses it to give each tween
    /// a distinct id.
    /// </summary>
    protected static int hitTotalCount = 0;
    protected static UnityEngine.Color hitFlashColor = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 0.0f);

    private List<Character> cacheCharaList = new List<Character>(20);

    private List<PlacementObject> cachePlacementObjectList = new List<PlacementObject>(50);

    /// <summary>
    /// Serialized so the remaining think delay can be seen in the inspector;
    /// UpdateThinkDelayCounter is called every Update.
    /// </summary>
    [SerializeField]
    private float m_ThinkDelayTimeRemain = 0.0f;
    private float m_ThinkDelayTimeMax = 0.0f;

    private float _sensorRadius = float.NegativeInfinity;

    // Magnet(磁石半径)によって作られる球状判定
    private float _radius = float.NegativeInfinity;

    private List<AttenuatorData> m_AttenuatorMap = new List<AttenuatorData>();

    protected Player m_LastAttackPlayer = null;

    private List<EffectController> playingEffects = new List<EffectController>(10);

    /// <summary>
    /// Sized 74, the same count as BadStatusKiller and the loop in InitBadStatusKiller.
    /// </summary>
    private CharacterStatus[] statusList = new CharacterStatus[74];

    #region Unity Method

    protected AngleArea effectArea = null;

    protected override void Awake()
    {
        // Base initialisation runs first; the code below reads inherited members such as
        // myTransform and defence.
        base.Awake();

        this.InitialTransformScale = this.myTransform.localScale;

        this.isUpdateOutline = true;

        // 移動スピード計算
        this.MoveSpeedCoefficient = 1.0f;
        // This reads the coefficient through the getter, so with both add rates still at their
        // default of zero both speeds come out as 1.5. They are snapshots and are not recomputed
        // here when the coefficient later changes.
        WalkSpeed = 1.5f * MoveSpeedCoefficient;
        RunSpeed = 1.5f * MoveSpeedCoefficient;

        this.TargetRotate = UnityEngine.Quaternion.identity;
        this.MoveState = MoveStateType.Stop;

        characterManager = Singleton<CharacterManager>.I;

        // Reuses an existing CharacterController or adds one; derived classes may override this to
        // supply their own.
        characterController = SetupCharacterController();

        // キャラクター周囲 -> 他キャラへの判定
        UnityEngine.GameObject allcharacterCollision = new UnityEngine.GameObject("HitForOtherChara");
        // Parented at local origin with unit scale, so the trigger moves with the character and
        // matches its size.
        allcharacterCollision.transform.parent = base.myTransform;
        allcharacterCollision.transform.localPosition = UnityEngine.Vector3.zero;
        allcharacterCollision.transform.localScale = UnityEngine.Vector3.one;

        // Built only when a controller exists. The trigger capsule is 0.1 taller and 20% wider
        // than the controller with the same centre (height 2, radius 0.5 gives 2.1 and 0.6), and
        // sits on the CharacterPusher layer so the listener can push this character.
        if (null != this.characterController)
        {
            UnityEngine.CapsuleCollider capsuleCollider = allcharacterCollision.AddComponent<UnityEngine.CapsuleCollider>();
            capsuleCollider.isTrigger = true;
            capsuleCollider.height = this.characterController.height + 0.1f;
            capsuleCollider.radius = this.characterController.radius * 1.2f;
            capsuleCollider.center = this.characterController.center;
            allcharacterCollision.gameObject.layer = UnityEngine.LayerMask.NameToLayer("CharacterPusher");

            CharacterPushListener characterPushListener = allcharacterCollision.AddComponent<CharacterPushListener>();
            characterPushListener.parentChara = this;
        }

        // Unity reports trigger contacts only when one side has a Rigidbody; gravity is off so the
        // child does not fall away from the character.
        UnityEngine.Rigidbody rigidBody = allcharacterCollision.AddComponent<UnityEngine.Rigidbody>();
        rigidBody.useGravity = false;

        IsSkillPlaying = false;

        this.currentAnimationName = string.Empty;

        // GetWeakPointTransform returns this transform for every attacker.
        this.rootTransform = SearchTransform("Root");

        // Links the defence data back to its owner.
        this.defence.defencer = this;

        // Update applies StatusColor through SetMulColor every frame, so white means no tint until
        // a status changes it.
        this.StatusColor = UnityEngine.Color.white;

        Race = 0;
        Race2 = 0;
        Race3 = 0;

        InitAttenuatorMap();

        // 1.0 stands for 100% hate gain.
        this.AddHateRatio = 1.0f;
        this.AddHatePlus = 0.0f;

        this.InitAttenuatorMap();

        // Starts every bad-status killer amount at zero with the flag off.
        this.InitBadStatusKiller();
    }

    /// <summary>
    /// Initialize of CharacterController.
    /// </summary>
    /// <return>CharacterController.</return>
    protected virtual UnityEngine.CharacterController SetupCharacterController()
    {
        // Returns the controller already on the object when there is one; otherwise one is added.
        var CC = base.GetComponent<UnityEngine.CharacterController>();
        if (null == CC)
        {
            CC = base.gameObject.AddComponent<UnityEngine.CharacterController>();
        }
        return CC;
    }

    protected override void Start()
    {
        // Collects toon-material renderers of both mesh kinds before base.Start runs; only
        // renderers whose shared material GraphicsManager accepts get outlines.
        foreach (UnityEngine.MeshRenderer renderer in this.gameObject.GetComponentsInChildren<UnityEngine.MeshRenderer>())
        {
            if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(renderer.sharedMaterial))
            {
                toonRenderers.Add(renderer);
            }
        }
        foreach (UnityEngine.SkinnedMeshRenderer renderer in this.gameObject.GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>())
        {
            if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(renderer.sharedMaterial))
            {
                toonRenderers.Add(renderer);
            }
        }

        base.Start();

        // アウトラインをかけない対象をtoonRendererから削除する
        if (null != this.SensorArea)
        {
            // Renderers under the sensor area are dropped so the sensor's own visuals never
            // receive the outline width set in LateUpdate.
            foreach (UnityEngine.Renderer child in SensorArea.gameObject.GetComponentsInChildren<UnityEngine.Renderer>())
            {
                toonRenderers.Remove(child);
            }
        }

        if (this.EquipWeapon != null)
        {
            // Weapon types start at 1 while the limit table starts at 0, so type 1 reads entry 0
            // and a type of 0 would give index -1.
            var weaponIdx = (int)this.EquipWeapon.type - 1;
            this.justTouchAttackLimit = Singleton<GlobalDataManager>.I.m_Player.info.justTouchLimit[weaponIdx];
        }
    }

    protected override void Update()
    {
        // 思考の更新
        if (controller != null)
        {
            // Thinking runs when either a stage or a town manager exists; the else-if means it is
            // called at most once per frame.
            if (Singleton<StageManager>.IsValid())
            {
                controller.Thinking();
            }
            else if (Singleton<TownManager>.IsValid())
            {
                controller.Thinking();
            }

            // This check runs after Thinking, so a controller that is disabled here still leaves
            // no just-touch attack window behind.
            if ( !controller.enabled )
            {
                // ジャスト回避攻撃の発生もゼロにしておく
                this.JustTouchAttackTime = 0.0f;
                this.SetJustTouchTime(false);
            }
        }

        base.Update();

        // Decremented only while positive, so the timer stops at its first non-positive value.
        if (this.JustTouchAttackTime > 0)
        {
            this.JustTouchAttackTime -= Singleton<TimeManager>.I.DeltaTime3D;
        }

        // ステートマシンが動いていないなら何もしない
        if (StateContext == null || StateContext.CurrentState == null) return;

        // Only reached while the state machine has a current state; ailments also need an in-game
        // manager and the data made by SetupParameterFromEnemyData.
        if ((this.statusAilments != null) && Singleton<InGameManager>.IsValid())
        {
            this.statusAilments.Update();
        }


        // Position is updated before the think delay counter, and both come before the status
        // colour is pushed to the materials.
        UpdatePosition();
        UpdateThinkDelayCounter();

        this.SetMulColor(this.StatusColor);
    }

    protected override void LateUpdate()
    {
        // Skips edit mode, missing camera manager, characters with no toon renderers, and frames
        // where outline updates are off.
        if (false == UnityEngine.Application.isPlaying) return;

        if (false == Singleton<CameraManager>.IsValid()) return;
        var mgrCamera = Singleton<CameraManager>.I;

        if (this.toonRenderers.Count <= 0) { return; }

        //今は常に更新が必要。
        if (false == isUpdateOutline) return;

        // Prefers this object's display camera and falls back to the manager's 3D root camera.
        UnityEngine.Camera cam = this.dispCamera;
        if (null == cam)
        {
            cam = mgrCamera.root3D;
        }

        if (null != cam)
        {
            // Distance past the near plane is normalised over the clip range and fed to
            // Mathf.Lerp, which clamps to 0..1. Example: 10 units away, near 0.3, far 100.3 gives
            // 9.7 / 100 = 0.097; with sizes 0.002 to 0.01 that is 0.002776, halved by a 30° field
            // of view to 0.001388.
            var dist = (cam.transform.position - this.myTransform.position).magnitude;
            dist -= cam.nearClipPlane;

            float camDiff = cam.farClipPlane - cam.nearClipPlane;

            float l = dist / camDiff;

            outLineSize = UnityEngine.Mathf.Lerp(mgrCamera.outlineMinDistanceSize, mgrCamera.outlineMaxDistanceSize, l);
            outLineSize *= cam.fieldOfView / 60.0f;
        }
        else
        {
            // Fixed outline width when no camera can be found.
            outLineSize = 0.003f;
        }

        foreach (var renderer in this.toonRenderers)
        {
            if (renderer == null)
            {
                continue;
            }
            //描く
            renderer.material.SetFloat("_Outline", outLineSize);
        }

    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Clearing the push velocity keeps a re-enabled character from resuming an old push.
        this.PushVelocity = UnityEngine.Vector3.zero;
    }

#endregion

    //透明化/半透明化でこのメッシュに設定されるマテリアルかどうか調べる
    protected bool isToonRenderesMaterial(Material material)
    {
        // Any material whose name contains "_chef" is treated as not a toon material; every other
        // name returns true.
        if (material.name.Contains("_chef"))
        {
            return false;
        }
        return true;
    }

    protected override void SetHitFlash()
    {
        // Every toon renderer is first set to the flash colour so the flash shows from the first
        // frame.
        foreach (var renderer in this.toonRenderers)
        {
            if (renderer != null)
            {
                //一旦白で
                renderer.material.SetColor("_AddColor", hitFlashColor);
            }
        }
        // Finishing any running HitFlash tween first lets a new hit restart the fade instead of
        // two tweens fighting over _AddColor.
        iTween.StopAndCompleteByName(gameObject, "HitFlash");
        System.Action<float> action = (float value) =>
        {
            foreach (var renderer in this.toonRenderers)
            {
                if (renderer != null)
                {
                    //白のままじわじわ消していくと被弾した！って感じでかっこいいよね
                    renderer.material.SetColor("_AddColor", Color.Lerp(hitFlashColor, Color.black, value));
                }
            }
        };
        // Fades from the flash colour to black over 0.5 s with ease-in; the id gets the shared
        // counter so each tween is distinct.
        iTween.ValueTo(gameObject, iTween.Hash("id", "hit" + hitTotalCount.ToString(), "name", "HitFlash", "from", 0.0f, "to", 1.0f, "time", 0.5f, "easetype", iTween.EaseType.easeInQuad, "onupdate", action));
        hitTotalCount++;
        // The counter goes back to 0 as soon as it reaches int.MaxValue, so the next increment
        // never overflows.
        if (hitTotalCount >= int.MaxValue)
        {
            hitTotalCount = 0;
        }
    }

    protected virtual void UpdateParameter()
    {

    }

    public bool IsHitRaycastTarget()
    {
        // Without a target there is nothing to test, so the answer is false.
        if (TargetObject == null) return false;

        var dir = TargetObject.GetCenterPosition() - GetCenterPosition();
        // The ray is flattened and starts at this character's centre height, reaching exactly the
        // horizontal distance to the target centre. True means stage or stage-object geometry lies
        // in between; << binds tighter than |, so both layers are in the mask.
        dir.y = 0.0f;
        return UnityEngine.Physics.Raycast(GetCenterPosition(), dir, dir.magnitude, 1 << UnityEngine.LayerMask.NameToLayer("Stage") | 1 << UnityEngine.LayerMask.NameToLayer("StageObject"));
    }

#region StatusManager
    public float GetStatusUpRate(Refer.Status status)
    {
        var statusData = GetStatus(status);
        // An absent status contributes nothing; a boostable one gets BuffBoostRate added, so rate
        // 0.2 with boost 0.1 gives 0.3.
        if (statusData == null)
        {
            return 0.0f;
        }
        else if (IsBuffBoostableStatus(status))
        {
            return statusData.GetRate() + this.BuffBoostRate;
        }
        else
        {
            return statusData.GetRate();
        }
    }

    public bool IsStatusUpRate(Refer.Status status)
    {
        var statusData = GetStatus(status);
        if (statusData != null)
        {
            // hit.type 1 and 5 mark rate-based statuses; every other type, and an absent status,
            // count as not rate-based.
            if (statusData.hit.type == 1 || statusData.hit.type == 5)
            {
                return true;
            }
        }
        return false;
    }

    public int GetStatusUpValue(int baseValue, Refer.Status status)
    {
        var statusData = GetStatus(status);
        if (statusData == null)
        {
            return 0;
        }

        // Type 0 is a flat amount whose boost multiplies: Num0 50 with BuffBoostRate 0.2 gives 60.
        if (statusData.hit.type == 0)
        {
            if (IsBuffBoostableStatus(status))
            {
                return Util.Ftoi(statusData.hit.Num0 * (1 + this.BuffBoostRate));
            }
            else
            {
                return Util.Ftoi(statusData.hit.Num0);
            }
        }
        else if (statusData.hit.type == 1 || statusData.hit.type == 5)
        {
            if (IsBuffBoostableStatus(status))
            {
                return Util.Ftoi(baseValue * (statusData.GetRate() + this.BuffBoostRate));
            }
            else
            {
                return Util.Ftoi(baseValue * statusData.GetRate());
            }
        }
        return 0;
    }
#endregion

    /// <summary> アニメーション入れ忘れ防止用の一括アニメーション登録 </summary>
    /// <param name="clip"> Animation Clip </param>
    public void AddAnimationClip(UnityEngine.AnimationClip clip)
    {
        // A null clip logs an error and adds nothing; a clip whose name is already registered is
        // skipped, so this overload never lists a name twice.
        if (null == clip)
        {
            Debug.LogError("AnimationClip " + clip + " is null: ");
            return;
        }

        if (null != base.animation.GetClip(clip.name))
        {
            Debug.Log("Already Exist Clip : " + clip.name);
            return;
        }

        base.animation.AddClip(clip, clip.name);
        animationNames.Add(clip.name);
    }

    /// <summary> アニメーション入れ忘れ防止用の一括アニメーション登録 </summary>
    /// <param name="clip"> Animation Clip </param>
    /// <param name="animationClipName"> アニメーションクリップ名 </param>
    public void AddAnimationClip(UnityEngine.AnimationClip clip, string animationClipName)
    {
        // Unlike the other overload, there is no existing-clip check, so calling this again with
        // the same name appends it to animationNames again.
        if (null == clip)
        {
            Debug.LogError("AnimationClip " + clip + " is null: ");
            return;
        }

        base.animation.AddClip(clip, animationClipName);
        animationNames.Add(animationClipName);
    }

    /// <summary>Initialize item drop sources.</summary>
    /// <param name="param">Posiiton data of enemy corresponding to the item drop in the field.</param>
    /// <param name="src">Initialization data for item sources.</param>
    public void SetupItems(QuestGenerateModel.Stage.EnemyParam param, QuestGenerateModel.Stage.Enemy src)
    {
        // Dropが無い場合はそもそも登録処理をしない方針になったので、Treasureの呼出しと登録処理を変更
        SetupItems((int)param.gold, (int)param.exp, (Refer.ItemType)src.dropId, src.dropNum,
            src.cardId, src.cardNum, src.weaponId, src.ornamentId, src.itemId);
    }

    // EnemyDataをもとにAttackとDefenceを算出
    public virtual void SetupParameterFromEnemyData(InGameManager.Enemy enemy)
    {
        // Monster data is looked up by monsterId; the XorInt base values are kept alongside the
        // plain int copies that combat code reads.
        monsterData = MonsterTable.Datas[(int)enemy.param.monsterId];

        baseAttackValue = enemy.param.atk;
        AttackValue = (int)baseAttackValue;
        baseDefenseValue = enemy.param.def;
        defence.DefenseValue = (int)baseDefenseValue;
        baseHit = enemy.param.hit;
        Hit = (int)baseHit;
        baseAgi = enemy.param.agi;
        Agi = (int)baseAgi;

        // 耐性反映
        defence.AttributeBlock.FireBlock = monsterData.fireBlock;
        defence.AttributeBlock.WaterBlock = monsterData.waterBlock;
        defence.AttributeBlock.ThunderBlock = monsterData.thunderBlock;
        defence.AttributeBlock.DarkBlock = monsterData.darkBlock;
        defence.AttributeBlock.LightBlock = monsterData.lightBlock;
        defence.WeaponAttributeBlock.SlashBlock = monsterData.slashBlock;
        defence.WeaponAttributeBlock.BeatBlock = monsterData.beatBlock;
        defence.WeaponAttributeBlock.StabBlock = monsterData.stabBlock;
        defence.WeaponAttributeBlock.MagicBlock = monsterData.magicBlock;

        // 状態異常耐性反映
        defence.StatusAilmentsBlock.knockBack[0] = monsterData.knockBack1;
        // The three knockBack slots and the other ailment blocks must be filled before
        // StatusAilments is constructed from this block below.
        defence.StatusAilmentsBlock.knockBack[1] = monsterData.knockBack2;
        defence.StatusAilmentsBlock.knockBack[2] = monsterData.knockBack3;
        defence.StatusAilmentsBlock.faint = monsterData.faint;
        defence.StatusAilmentsBlock.flame = monsterData.flame;
        defence.StatusAilmentsBlock.slow = monsterData.slow;
        defence.StatusAilmentsBlock.shock = monsterData.shock;
        defence.StatusAilmentsBlock.poison = monsterData.poison;
        defence.StatusAilmentsBlock.dark = monsterData.dark;
        defence.StatusAilmentsBlock.freeze = monsterData.freeze;
        defence.StatusAilmentsBlock.sleep = monsterData.sleep;

        // SKILL BAN
        defence.skillBlock = monsterData.skillBlock;

        // 状態異常に反映
        statusAilments = new StatusAilments(defence.StatusAilmentsBlock);

        // 高さ
        Height = monsterData.height;

        // 種別
        Race = monsterData.race;
        // All three race slots are copied, replacing the zeros set in Awake.
        Race2 = monsterData.race2;
        Race3 = monsterData.race3;
    }

    /// <summary>
    /// Returns an empty string unless a derived class overrides it.
    /// </summary>
    public virtual string GetAnimePath()
    {
        return string.Empty;
    }

    protected BulletController Shoot(object[] args)
    {
        // Positional arguments: hitId, type, speed, rotateY, name, offset, and an optional chase
        // flag at index 6. Wrong element types fail at the cast, and fewer than six elements fail
        // at the index.
        var hitId = (int)args[0];
        var type = (int)args[1];
        var speed = (float)args[2];
        var rotateY = (float)args[3];
        var name = (string)args[4];
        var offset = (UnityEngine.Vector3)args[5];
        bool chaseFlag = false;
        if (6 < args.Length)
        {
            chaseFlag = (bool)args[6];
        }
        return this.Shoot(hitId, type, speed, rotateY, name, offset, chaseFlag);
    }

    // 発射（分身時の対応により、引数を(予め計算済みの)ダメージ値にしています）
    public BulletController Shoot(int hitId, int type, float speed, float rotateY, string name, UnityEngine.Vector3 offset, bool chaseFlag = false)
    {
        // 分身時のスキルID変更
        if (currentAttack == null) return null;
        // With no current state action, the skill id stays -1 and the type stays NONE, and bullets
        // are tagged with those.
        int skillId = -1;
        CharacterStateAction.SKILL_TYPE skillType = CharacterStateAction.SKILL_TYPE.NONE;
        if (StateContext != null && StateContext.CurrentState != null)
        {
            var stateAction = StateContext.CurrentState as CharacterStateAction;
            if (stateAction != null)
            {
                skillId = stateAction.SkillId;
                skillType = stateAction.SkillType;
            }
        }

        // 弾本体の発射
        int attackVal = GetAttackValue(currentAttack.hitDatas[hitId]);
        // The main bullet gets the damage already computed by GetAttackValue and the current Hit.
        var rtn = Shoot(currentAttack.hitDatas[hitId], type, speed, rotateY, name, offset, attackVal, Hit, chaseFlag);
        if (rtn.attackCollision != null)
        {
            rtn.attackCollision.skillId = skillId;
        }

        // 対応するスキルを使った場合は、分身生成物が弾を発射
        var player = Singleton<GlobalDataManager>.I.m_Player;
        // A ShadowClone status makes each non-null clone fire the same hit from its own shoot
        // transform, but only for skill types the status accepts.
        CharacterStatus status = GetStatus(Refer.Status.ShadowClone);
        if (status != null)
        {
            CharacterStatusShadowClone clone_status = (CharacterStatusShadowClone)status;
            if (clone_status != null
                && clone_status.IsCloneableSkillType(skillType))
            {
                foreach (var value in clone_status.ShadowClones)
                {
                    if (value == null) continue;
                    // Clone damage is the main damage times AttackScale: 200 × 0.5 = 100. Clone
                    // bullets never chase.
                    float cloneAttackVal = attackVal * clone_status.AttackScale;
                    int attackVal2 = Util.Ftoi(cloneAttackVal);
                    var cloneRtn = Shoot(currentAttack.hitDatas[hitId], type, speed, value.shootTransform.position, rotateY, attackVal2, Hit, value.shootTransform, false);
                    if (cloneRtn.attackCollision != null)
                    {
                        cloneRtn.attackCollision.skillId = skillId;
                        // When the player's info disallows SP from shadow clones, clone bullets
                        // are flagged so their hits add no SP.
                        if (!player.info.IsShadowCloneGainSP)
                        {
                            cloneRtn.attackCollision.isForcedCutSpAdd = true;
                        }
                    }
                }
            }
        }

        // The value returned is always the main bullet, even when clones fire.
        return rtn;
    }

    protected BulletController ShootParabolaBullet(object[] args)
    {
        // Eleven positional arguments; indices 6–10 add parabola speed, a distance range, a height
        // offset and a pursuit flag.
        var hitId = (int)args[0];
        var type = (int)args[1];
        var speed = (float)args[2];
        var rotateY = (float)args[3];
        var name = (string)args[4];
        var offset = (UnityEngine.Vector3)args[5];
        var parabolaSpeed = (float)args[6];
        var distanceMin = (float)args[7];
        var distanceMax = (float)args[8];
        var heightOffset = (float)args[9];
        var pursuitFlag = (bool)args[10];
        var rtn = this.Shoot(hitId, type, speed, rotateY, name, offset);
        var parabolaBullet = rtn as BulletParabolaController;
        // A bullet that is not parabolic is returned without any trajectory setup.
        if (parabolaBullet == null) return rtn;
        if (pursuitFlag && TargetObject != null)
        {
            // With pursuit and a target, the landing point is the target's current position.
            parabolaBullet.SetEndPosition(TargetObject.myTransform.position);
        }
        else
        {
            var direction = UnityEngine.Quaternion.Euler(0.0f, rotateY, 0.0f) * myTransform.forward;
            parabolaBullet.SetDirection(direction);
            // Without pursuit, the bullet heads along forward turned by rotateY and lands at a
            // random distance between distanceMin and distanceMax.
            var randamDistance = UnityEngine.Random.Range(distanceMin, distanceMax);
            parabolaBullet.SetDistance(randamDistance);
            parabolaBullet.SetHeightOffset(heightOffset);
        }
        // Setup runs after the endpoint or direction is set.
        parabolaBullet.Setup(speed, parabolaSpeed);
        return rtn;
    }

    protected BulletController ShootCannonShellBulletTidemark(object[] args)
    {
        var hitId = (int)args[0];
        var type = (int)args[1];
        var name = (string)args[2];
        var offset = (UnityEngine.Vector3)args[3];
        var pursuitFlag = (bool)args[4];
        var endPosition = (UnityEngine.Vector3)args[5];
        var distanceMin = (float)args[6];
        // Speed and rotation are passed as zero; the trajectory comes from the tidemark setup
        // below.
        var rtn = this.Shoot(hitId, type, 0.0f, 0.0f, name, offset);
        var cannonShellBullet = rtn as BulletCannonShellController;
        if (cannonShellBullet == null) return rtn;
        if (pursuitFlag && TargetObject != null)
        {
            endPosition = TargetObject.myTransform.position;
        }
        else
        {
            // Without pursuit, args[5] is an offset from the bullet's spawn point: spawn (10,0,5)
            // plus (0,0,8) lands at (10,0,13).
            endPosition += cannonShellBullet.transform.position;
        }
        cannonShellBullet.SetupTidemark(distanceMin, endPosition);
        return rtn;
    }
    protected BulletController ShootCannonShellBulletTidemarkLimitYAngle(object[] args)
    {
        var hitId = (int)args[0];
        var type = (int)args[1];
        var name = (string)args[2];
        var offset = (UnityEngine.Vector3)args[3];
        var pursuitFlag = (bool)args[4];
        var endPosition = (UnityEngine.Vector3)args[5];
        var distanceMin = (float)args[6];
        var limitAngleMin = (float)args[7];
        var limitAngleMax = (float)args[8];
        // Same as the plain tidemark shot, with one extra step: the endpoint passes through
        // SetEndPositionYAngleLimit with the angle range from args 7 and 8 before SetupTidemark.
        var rtn = this.Shoot(hitId, type, 0.0f, 0.0f, name, offset);
        var cannonShellBullet = rtn as BulletCannonShellController;
        if (cannonShellBullet == null) return rtn;
        if (pursuitFlag && TargetObject != null)
        {
            endPosition = TargetObject.myTransform.position;
        }
        else
        {
            endPosition += cannonShellBullet.transform.position;
        }
        endPosition = cannonShellBullet.SetEndPositionYAngleLimit(limitAngleMin, limitAngleMax, endPosition);
        cannonShellBullet.SetupTidemark(distanceMin, endPosition);
        return rtn;
    }

    public void CallAttackData(int hit_id)
    {

    }

    public override UnityEngine.Transform GetWeakPointTransform(StageObject attacker)
    {
        // Every attacker gets the Root transform found in Awake.
        return this.rootTransform;
    }

    public virtual List<Character.ExtWeakPointInfo> GetExtWeakPointsTransform(StageObject attacker)
    {
        // The base version reports no extra weak points as null, so callers must handle a null
        // list.
        return null;
    }


    public UnityEngine.Quaternion GetTargetObjectLookQuaternion()
    {
        // Yaw-only rotation toward the target's weak point, or the current facing when there is no
        // target.
        var forVec = this.myTransform.forward;
        if (this.TargetObject != null)
        {
            forVec = this.TargetObject.GetWeakPointTransform(null).position - this.myTransform.position;
        }
        forVec.y = 0.0f;
        return Util.LookRotation(forVec);
    }

    public virtual float GetMoveToActionRotationSpeed()
    {
        // Default turn speed toward an action; derived classes may override it.
        return 30.0f;
    }

    #region Shader

    #region StatusManager
    /// <summary>
    /// Serialized colour that starts white.
    /// </summary>
    [UnityEngine.SerializeField]
    private UnityEngine.Color _statusColor = UnityEngine.Color.white;
    #endregion

    #endregion

    // 悪性異常殺しの初期化。
    protected virtual void InitBadStatusKiller()
    {
        // Turns the flag off and zeroes all 74 slots; Awake calls this, so derived overrides also
        // run during Awake.
        this.HasBadStatusKiller = false;
        for (int i = 0; i < 74; i++)
        {
            this.BadStatusKiller[i] = 0.0f;
        }
    }

    /// <summary>
    /// 悪性異常殺しの割合を返す。
    /// 効果が無い場合は0.0fを返す。
    /// </summary>
    /// <param name="statudId">Statusの悪性異常か判定。</param>
    /// <returns>悪性異常殺し割合。</returns>
    public override float GetBadStatusKillerAmp(int statudId)
    {
        // Only the upper bound is checked, so callers must pass a non-negative id; ids of 74 and
        // above yield 0.
        if (this.BadStatusKiller == null)
        {
            return 0.0f;
        }

        if (statudId < 74)
        {
            return this.BadStatusKiller[statudId];
        }
        return 0.0f;
    }
}
