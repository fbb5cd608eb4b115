/*
 * Watches a fan-shaped area and, once the local player is caught in it, stops watching and spawns
 * a configured range of enemies. The current state id is kept in the shared
 * MonitoringCameraObjectData, and Update picks its per-frame work from that id. ChangeState and
 * HandleCoopEvent both install a McoStateMonitoring or McoStateStop. Their OnEnter calls
 * StartMonitoring, which builds the ScalableAngleArea, or StopMonitoring, which removes the area,
 * plays an alarm, sets IsTouchTrigger a frame later, spawns the enemies and plays the spawn
 * animation. Subclasses turn the object through the UpdateAngleArea hook, which runs before
 * detection on each monitoring frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class MonitoringCameraObjectBase : PlacementObject
{
    /// <summary>
    /// The ids start at 3, so MONITORING = 3, STOP_MONITORING = 4 and Max = 5. They are stored as
    /// ints in the object data and returned by the state classes' GetID.
    /// </summary>
    public enum StateID
    {
        MONITORING = 3,
        STOP_MONITORING,
        Max,
    }

    [UnityEngine.SerializeField]
    int minSpawnId;    // SpawnDataのspawnId
    [UnityEngine.SerializeField]
    int maxSpawnId;
    [UnityEngine.SerializeField]
    protected ScalableAngleArea angleArea;   // 索敵範囲
    [UnityEngine.SerializeField]
    float degree = 60f;     // サーチ角度
    [UnityEngine.SerializeField]
    float radius = 5.0f;    // サーチ半径
    [UnityEngine.SerializeField]
    protected float speed = 3.5f; // 回転速度
    [UnityEngine.SerializeField]
    float debugRotate;

    const string ANIMATOR_PARAM_SPAWN = "Spawn";
    /// <summary>
    /// Number of seconds PlaySpawnAnim keeps the Spawn bool true before clearing it.
    /// </summary>
    const float ANIMATOR_LENGTH_SPAWN = 2.083f;

    UnityEngine.Animator animator;

    /// <summary>
    /// Captured in Start after the first ChangeState. Subclasses rotate relative to it and may
    /// overwrite it after calling base.Start.
    /// </summary>
    protected UnityEngine.Quaternion startRotation;

    [UnityEngine.SerializeField]
    private float _timer;
    protected float timer { get { return _timer; } }

    protected void ResetTimer()
    {
        _timer = 0f;
    }

    public MonitoringCameraObjectBase()
    {
    }

    /// <summary>
    /// Reads fall back to MONITORING when baseData is not MonitoringCameraObjectData, and writes
    /// are then dropped. Without that data Update always runs the monitoring branch.
    /// </summary>
    private StateID CurrentStateId
    {
        get
        {
            InGameManager.MonitoringCameraObjectData data = this.monitoringCameraObjectData;
            if (data == null)
            {
                return StateID.MONITORING;
            }
            return (StateID)data.stateId;
        }
        set
        {
            InGameManager.MonitoringCameraObjectData data = this.monitoringCameraObjectData;
            if (data == null)
            {
                return;
            }
            data.stateId = (int)value;
        }
    }

    private InGameManager.MonitoringCameraObjectData monitoringCameraObjectData
    {
        get
        {
            // The as-cast yields null both when baseData is null and when it is another
            // PlacementObject type.
            return this.baseData as InGameManager.MonitoringCameraObjectData;
        }
    }


    protected override void Awake()
    {
        base.Awake();
        // The camera state context is installed here, before Start calls ChangeState on it.
        this.StateContext = new MonitoringCameraObjectStateContext();
        animator = GetComponentInChildren<UnityEngine.Animator>();
    }

    /// <summary>
    /// クエストデータのセットアップ
    /// </summary>
    public override void SetupQuestData( InGameManager.PlacementObject data )
    {
        base.SetupQuestData( data );

        InGameManager.PlacementObject placementData = this.baseData as InGameManager.PlacementObject;
        if ( placementData == null )
            return;

        // When generateData is missing, an error is logged and the serialized defaults stay: spawn
        // range, speed 3.5, radius 5 and degree 60.
        if ( placementData.generateData == null ) {
            UnityEngine.Debug.LogError( "サーチライトのspawnIdが設定されていません id=" + this.objectId );
            return;
        }

        //パラータ Spawn ID は ATK=開始　DEF=終了
        minSpawnId = placementData.generateData.atk;
        maxSpawnId = placementData.generateData.def;
        // Only positive values override the defaults. For example, hp = 0 keeps speed at 3.5,
        // while di = 8 makes the radius 8.
        if ( placementData.generateData.hp > 0 )
            speed = placementData.generateData.hp;
        if ( placementData.generateData.di > 0 )
            radius = placementData.generateData.di;
        if ( placementData.generateData.lv > 0 )
            degree = placementData.generateData.lv;
    }

    protected override void Start()
    {
        base.Start();
        // Passes false for isRequiredSync here, whereas a detection in UpdateStateMonitoring
        // passes true.
        ChangeState( StateID.MONITORING, false );
        startRotation = myTransform.rotation;
    }

    protected override void Update()
    {
        // The timer advances before base.Update and before the state dispatch, so subclass code in
        // either one sees this frame's value.
        _timer += Singleton<TimeManager>.I.DeltaTime3D;
        base.Update();

        // The STOP_MONITORING branch does nothing. Any other stored id falls through without work.
        switch ( this.CurrentStateId ) {
        case StateID.MONITORING:
            this.UpdateStateMonitoring();
            break;
        case StateID.STOP_MONITORING:
            this.UpdateStateStopMonitoring();
            break;
        }
    }

    private void UpdateStateMonitoring()
    {
        // 索敵エリア（扇形の範囲）の更新
        UpdateAngleArea();

        // The hook above runs before this null check, so a subclass keeps turning the object even
        // when no area exists.
        if ( angleArea == null )
            return;

        List<Character> characters = angleArea.GetCharactersInside( angleArea.FilterOtherTeamId );
        foreach ( Character chara in characters ) {
            Player player = chara as Player;
            if ( player == null )
                continue;

            // Only the character held in CharacterManager.myChara can trigger detection, so each
            // client tests only its own player.
            if ( player != Singleton<CharacterManager>.I.myChara )
                continue;

            if ( !player.IsTargetable )
                continue;

            if (player.IsReturning || player.IsAppearing)
                continue;

            // The rolling exemption applies only when the player's current state is a
            // CharacterStateAction.
            CharacterStateAction playerAction = chara.StateContext.CurrentState as CharacterStateAction;
            if ( playerAction != null && playerAction.IsRolling )
                continue;

            // The first player who passes every check adds one to the result counter and switches
            // to STOP_MONITORING. The break, and the state change itself, make this happen at most
            // once.
            ++Singleton<InGameManager>.I.result.TotalDamageNumFromPlacementObject;
            ChangeState( StateID.STOP_MONITORING, true );
            break;
        }
    }

    /// <summary>
    /// Empty in this class. Subclasses override it to move the object before each detection pass.
    /// </summary>
    protected virtual void UpdateAngleArea()
    { }

    // 停止中
    private void UpdateStateStopMonitoring()
    {

    }

    /// <summary>
    /// Builds a fresh state object, hands it to the StateContext, then records the id in the shared
    /// data. Ids other than the two listed are ignored.
    /// </summary>
    private void ChangeState( StateID stateId, bool isRequiredSync = true )
    {
        switch ( stateId ) {
        case StateID.MONITORING: {
                var state = new McoStateMonitoring( this );
                this.StateContext.SetState( state, isRequiredSync );
                this.CurrentStateId = stateId;
            }
            break;

        case StateID.STOP_MONITORING: {
                var state = new McoStateStop( this );
                this.StateContext.SetState( state, isRequiredSync );
                this.CurrentStateId = stateId;
            }
            break;
        }
    }



    /// <summary>
    /// 監視開始
    /// </summary>
    public void StartMonitoring()
    {
        // A time of 1.0 with the default degree of 60 takes the degree < 360 branch of
        // SetAngleArea, so the fan appears at full size. Only a degree of 360 or more, for example
        // from generateData.lv, gets the growing tween.
        SetAngleArea(degree, radius, 1.0f, UnityEngine.Color.red);
    }

    /// <summary>
    /// 監視停止
    /// </summary>
    public void StopMonitoring()
    {
        if (angleArea != null)
        {
            // Destroying the area's GameObject removes the visible fan. Nulling the field stops
            // later detection.
            UnityEngine.GameObject.Destroy(angleArea.gameObject);
            angleArea = null;
        }

        // 警報音を鳴らす
        Singleton<SoundManager>.I.PlaySE(((SoundManager.SE.MonitoringCameraSpawn).ToString()));

        // ChangeTrigger and PlaySpawnAnim are started by name as strings, so renaming either
        // method silently stops it from running.
        StartCoroutine( "ChangeTrigger" );

        SpawnEnemy();

        StartCoroutine("PlaySpawnAnim");
    }

    IEnumerator PlaySpawnAnim()
    {
        animator.SetBool(ANIMATOR_PARAM_SPAWN, true);
        // The Spawn bool stays true for ANIMATOR_LENGTH_SPAWN seconds before PlaySpawnAnim clears
        // it.
        yield return new UnityEngine.WaitForSeconds(ANIMATOR_LENGTH_SPAWN);
        animator.SetBool(ANIMATOR_PARAM_SPAWN, false);
    }

IEnumerator ChangeTrigger()
    {
        // Waits until the end of the current frame before IsTouchTrigger is set.
        yield return new UnityEngine.WaitForEndOfFrame();

        IsTouchTrigger = true;
    }

    // 対象エネミーすべてスポーン
    private void SpawnEnemy()
    {
        // Groups the matching enemies by spawnId so that each group is spawned with one
        // SpawnEnemies call.
        Dictionary<int, List<InGameManager.Enemy>> enemydata = new Dictionary<int, List<InGameManager.Enemy>>();

        //Spawn ID が範囲以内のエネミー
        InGameManager.Enemy[] enemies = Singleton<StageManager>.I.CurrentStage.enemies
            .Where(p => minSpawnId <= p.data.spawnId && p.data.spawnId <= maxSpawnId && p.data.appear == 7).ToArray();

        foreach (InGameManager.Enemy enemy in enemies)
        {
            // Each selected enemy's hp is restored to maxHp before it spawns.
            enemy.questData.hp = enemy.questData.maxHp;
            if (!enemydata.ContainsKey(enemy.data.spawnId))
                enemydata.Add(enemy.data.spawnId, new List<InGameManager.Enemy>());
            enemydata[enemy.data.spawnId].Add(enemy);
        }

        // Calls SpawnEnemies once for each spawnId group, in the dictionary's enumeration order.
        foreach (KeyValuePair<int, List<InGameManager.Enemy>> kvp in enemydata)
            Singleton<StageManager>.I.SpawnEnemies(kvp, false);
    }

    /// <summary>
    /// 索敵エリアの設定
    /// </summary>
    private void SetAngleArea(float degree, float radius, float time, UnityEngine.Color color)
    {
        // Loads and instantiates the ScalableAngleArea prefab from Resources on every call.
        angleArea = ((UnityEngine.GameObject)(UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Common/Prefabs/ScalableAngleArea")))).GetComponent<ScalableAngleArea>();
        angleArea.owner = this;
        angleArea.color = color;
        angleArea.renderer.enabled = true;
        // Parented with zero local position and rotation, so the fan follows the object's position
        // and rotation.
        angleArea.transform.parent = myTransform;
        angleArea.transform.localPosition = UnityEngine.Vector3.zero;
        angleArea.transform.localRotation = UnityEngine.Quaternion.identity;

        // time <= 0 sets the size directly. Under 360 degrees the size is also set directly and
        // endValue holds the degree. At 360 or more the radius starts at 0, endValue holds the
        // target radius and a tween drives it.
        if (time <= 0f)
        {
            angleArea.radius = radius;
            angleArea.degree = degree;
        }
        else if (degree < 360f)
        {
            angleArea.radius = radius;
            angleArea.degree = degree;
            angleArea.endValue = degree;
        }
        else
        {
            angleArea.radius = 0f;
            angleArea.degree = 360f;
            angleArea.endValue = radius;
            // ValueTo goes from 0 to 1 over time seconds with easeOutQuad, calling
            // OnUpdateCreateRadius on the area's GameObject at each update.
            iTween.ValueTo(angleArea.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", time, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnUpdateCreateRadius"));
        }

        // Scale is twice the radius: radius 5 gives a scale of 10 on every axis. In the 360-degree
        // branch the radius is 0 at this point, so the scale starts at zero.
        angleArea.transform.localScale = UnityEngine.Vector3.one * angleArea.radius * 2f;
        angleArea.renderer.material.color = color;
        angleArea.renderer.material.shader = UnityEngine.Shader.Find("Custom/Stage/SearchLight/AreaFan");
        // The fan angle is passed to the AreaFan shader through _Angle.
        angleArea.renderer.material.SetFloat("_Angle", angleArea.degree);
    }

    /// <summary>
    /// For the two camera packets, the state built from the model is set without sync and its GetID
    /// becomes the stored id. Returns true for those packets and delegates every other packet to
    /// the base class.
    /// </summary>
    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        switch (model.packet_type)
        {
            case PACKET_TYPE.MONITORING_CAMERA_OBJECT_MONITORING:
                {
                    var mcoMonitoring = model as Coop_Model_MonitoringCameraObjectMonitoring;
                    var state = mcoMonitoring.ToState();
                    StateContext.SetState(state, false);
                    this.CurrentStateId = (StateID)state.GetID();
                }
                break;

            case PACKET_TYPE.MONITORING_CAMERA_OBJECT_STOP:
                {
                    var mcoStop = model as Coop_Model_MonitoringCameraObjectStop;
                    var state = mcoStop.ToState();
                    StateContext.SetState(state, false);
                    this.CurrentStateId = (StateID)state.GetID();
                }
                break;

            default:
                return base.HandleCoopEvent(model);
        }

        return true;
    }

    /// <summary>
    /// Empty override, so the base Death handling is not run for this object.
    /// </summary>
    public override void Death()
    { }

    // 監視状態
    public class McoStateMonitoring : PlacementObjectStateIdle
    {
        public McoStateMonitoring( MonitoringCameraObjectBase m ) : base( m ) { }

        /// <summary>
        /// Returns 3. HandleCoopEvent casts this value into CurrentStateId.
        /// </summary>
        public override int GetID() { return (int)StateID.MONITORING; }

        public override void OnEnter( IState prev_state )
        {
            base.OnEnter( prev_state );

            MonitoringCameraObjectBase mco = this.owner as MonitoringCameraObjectBase;
            // Whenever the state context enters this state, StartMonitoring builds the fan from
            // the current degree and radius.
            mco.StartMonitoring();
        }

        public override IState Update()
        {
            IState new_state = base.Update();

            return new_state;
        }
    }

    // 停止状態
    public class McoStateStop : PlacementObjectStateIdle
    {
        public McoStateStop( MonitoringCameraObjectBase m ) : base( m ) { }

        public override int GetID() { return (int)StateID.STOP_MONITORING; }

        public override void OnEnter( IState prev_state )
        {
            base.OnEnter( prev_state );

            MonitoringCameraObjectBase mco = this.owner as MonitoringCameraObjectBase;
            // Whenever the state context enters this state, whether through ChangeState or a coop
            // packet, StopMonitoring removes the area and spawns the enemies.
            mco.StopMonitoring();
        }
        public override IState Update()
        {
            IState new_state = base.Update();
            return new_state;
        }
    }
}
