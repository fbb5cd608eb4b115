/*
 * A pushable block. While an eligible player touches one side it shows an arrow effect, and when
 * that player hits it with a qualifying attack while facing it, it slides moveDist along the axis
 * away from them. Position and the moved flag live in the shared MoveObjectData, so CurrentPos
 * holds the destination while iTween is still animating the transform. Each nested state does its
 * work on entering: Wait runs PositionCheck, Move starts the tween and Reset snaps the block back.
 * MoveEnd returns to Idle and refreshes the DynamicGridObstacle components. In co-op a non-owner's
 * hit enters Wait, and only the room owner moves, when the sent position matches its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoveObject : PlacementObject {
    private bool isCoop;

    private float moveDist;

    private EffectController ableMoveEffect;
    public Vector3 moveDir = Vector3.zero;
    private List<DynamicGridObstacle> dgos = new List<DynamicGridObstacle>();

    /// <summary>
    /// Tracks the local state for the guards in ChangeState. Only local changes and MOVEOBJECT_IDLE
    /// packets update it.
    /// </summary>
    private StateID currentStateId = StateID.Idle;

    /// <summary>
    /// The ids start at 3: Idle = 3, Wait = 4, Moving = 5, Reset = 6 and Max = 7.
    /// </summary>
    public enum StateID : int {
        Idle = 3,
        Wait,
        Moving,
        Reset,

        Max
    }

    public class MoveObjectStateIdle : PlacementObjectStateIdle {
        public MoveObjectStateIdle(MoveObject mo) : base(mo) {
        }

        public override int GetID() { return (int)StateID.Idle; }

    }
    public class MoveObjectStateWait : PlacementObjectStateIdle {
        /// <summary>
        /// A snapshot of the sender's CurrentPos and moveDir, taken when ChangeState builds the
        /// Wait state.
        /// </summary>
        public Vector3 CurrentPos;
        public Vector3 MoveDir;

        public MoveObjectStateWait(MoveObject mo) : base(mo) {
        }

        public override int GetID() { return (int)StateID.Wait; }

        public override void OnEnter(IState prev_state) {
            base.OnEnter(prev_state);

            MoveObject mo = this.owner as MoveObject;
            mo.moveDir = MoveDir;
            // Applies the snapshot's direction first, so a move that PositionCheck starts uses the
            // sender's direction.
            mo.PositionCheck(CurrentPos);
        }
    }
    public class MoveObjectStateMove : PlacementObjectStateIdle {
        public Vector3 MoveDir;

        public MoveObjectStateMove(MoveObject mo) : base(mo) {
        }

        public override int GetID() { return (int)StateID.Moving; }

        public override void OnEnter(IState prev_state) {
            base.OnEnter(prev_state);

            MoveObject mo = this.owner as MoveObject;
            mo.moveDir = MoveDir;
            // The direction is copied from the state before Move runs, so a received Move state
            // pushes the way the sender chose.
            mo.Move();
        }
    }
    public class MoveObjectStateReset : PlacementObjectStateIdle {
        public MoveObjectStateReset(MoveObject mo) : base(mo) {
        }

        public override int GetID() { return (int)StateID.Reset; }

        public override void OnEnter(IState prev_state) {
            base.OnEnter(prev_state);

            MoveObject mo = this.owner as MoveObject;
            mo.ResetPosition();
        }
    }

    static Action<DynamicGridObstacle> bkp;

    /// <summary>
    /// Wait is accepted only from Idle, and Moving is ignored while already Moving. Idle and Reset
    /// are always applied.
    /// </summary>
    private void ChangeState(StateID nextStateId) {
        switch (nextStateId) {
            case StateID.Idle:
                MoveObjectStateIdle idle_s = new MoveObjectStateIdle(this);
                this.StateContext.SetState(idle_s);
                currentStateId = nextStateId;
                break;

            case StateID.Wait:
                if(currentStateId != StateID.Idle)
                {
                    return;
                }
                MoveObjectStateWait wait_s = new MoveObjectStateWait(this);
                wait_s.CurrentPos = this.CurrentPos;
                wait_s.MoveDir = moveDir;
                this.StateContext.SetState(wait_s);
                currentStateId = nextStateId;
                break;

            case StateID.Moving:
                if(currentStateId == StateID.Moving)
                {
                    return;
                }
                MoveObjectStateMove move_s = new MoveObjectStateMove(this);
                move_s.MoveDir = moveDir;
                this.StateContext.SetState(move_s);
                currentStateId = nextStateId;
                break;

            case StateID.Reset:
                MoveObjectStateReset reset_s = new MoveObjectStateReset(this);
                this.StateContext.SetState(reset_s);
                currentStateId = nextStateId;
                break;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        this.StateContext = new MoveObjectStateContext();
        // The block starts neither attackable nor targetable. It becomes both only while the arrow
        // effect exists.
        SetAttackable(false);
    }


    #region Property

    private InGameManager.MoveObjectData moveObjectData
    {
        get
        {
            return this.baseData as InGameManager.MoveObjectData;
        }
    }

    /// <summary>
    /// The spawn position from the map data, which Reset returns to.
    /// </summary>
    public Vector3 DefaultPos
    {
        get
        {
            InGameManager.MoveObjectData data = this.moveObjectData;
            return data.mapData.position;
        }
    }


    /// <summary>
    /// Read from and written to the shared data rather than the transform. Move updates it before
    /// the tween finishes.
    /// </summary>
    public Vector3 CurrentPos
    {
        get
        {
            InGameManager.MoveObjectData data = this.moveObjectData;
            return data.currentPosition;
        }
        set
        {
            InGameManager.MoveObjectData data = this.moveObjectData;
            data.currentPosition = value;
        }
    }
    #endregion

    /// <summary>
    /// クエストデータのセットアップ
    /// </summary>
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        // Hp is set to int.MaxValue so that hits never use it up.
        Hp = MaxHp = int.MaxValue;

        // With no generateData a push covers 1 unit. Otherwise it covers atk units: atk 2 means 2
        // units, and atk 0 means no distance.
        if (moveObjectData.generateData == null) {
            moveDist = 1f;
        } else {
            moveDist = moveObjectData.generateData.atk;
        }

        // A block that has already moved is placed at its saved position. Otherwise the saved
        // position is reset to the map position.
        if (moveObjectData.isMove) {
            gameObject.transform.position = CurrentPos;
        } else {
            CurrentPos = DefaultPos;
        }
    }

    /// <summary>
    /// Adds a DynamicGridObstacle to each non-trigger child collider that lacks one. Start collects
    /// only the components present when it runs.
    /// </summary>
    public void SetupDynamicGridObstacle() {
        Collider[] cols = GetComponentsInChildren<Collider>();
        foreach (Collider col in cols) {
            if (col.isTrigger) {
                continue;
            }

            DynamicGridObstacle dgo = col.gameObject.GetComponent<DynamicGridObstacle>();
            if (dgo == null) {
                col.gameObject.AddComponent<DynamicGridObstacle>();
            }
        }
    }

    protected override void Start() {
        base.Start();

        Collider[] cols = GetComponentsInChildren<Collider>();
        foreach (Collider col in cols) {
            DynamicGridObstacle dgo = col.gameObject.GetComponent<DynamicGridObstacle>();
            if (dgo == null)
            {
                continue;
            }

            // Sets each found obstacle's updateError to 0.01 and keeps it for
            // DoUpdateDynamicGridObstacle.
            dgo.updateError = 0.01f;
            dgos.Add(dgo);
        }

        // Co-op mode is read once here and not checked again later.
        isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
    }

    /// <summary>
    /// ヒット時のリアクション
    /// </summary>
    /// <param name="col">衝突したコライダー情報</param>
    protected override void HitReaction(Collider collider) {
        // Moveできるかどうかのチェック
        if (MoveCheck(collider)) {
            // The owner ignores hits while a Wait is pending and otherwise moves. A non-owner only
            // enters Wait. Outside co-op the block moves directly.
            if (isCoop) {
                if (Singleton<CoopManager>.I.IsRoomOwner()) {
                    if(currentStateId == StateID.Wait) {
                        return;
                    }

                    ChangeState(StateID.Moving);
                } else {
                    ChangeState(StateID.Wait);
                }
            } else {
                ChangeState(StateID.Moving);
            }

            // Runs in every case that does not return early, so the arrow is removed as soon as a
            // push is accepted.
            DestroyAbleMoveEffect();
        }
    }

    new protected void OnTriggerStay(Collider collider) {
        // Runs on each physics step while a collider stays inside the trigger, so the arrow is
        // created again after a facing check removed it.
        CreateAbleMoveEffect(collider);
    }

    new protected void OnTriggerExit(Collider collider) {
        DestroyAbleMoveEffect(collider);
    }

    public void DoUpdateDynamicGridObstacle()
    {
        // Skipped when the A* pathfinding is not valid.
        if (!Singleton<PathFindingManager>.I.IsAstarValid)
            return;

        dgos.ForEach(delegate (DynamicGridObstacle dgo) { dgo.DoUpdateGraphs(); });
    }

    void CreateAbleMoveEffect(Collider collider) {
        // No arrow appears while the block is sliding.
        if (currentStateId == StateID.Moving) {
            return;
        }

        // コライダーのレイヤーがPlayer以外なら終了
        if (collider.gameObject.layer != LayerMask.NameToLayer("CharacterPusher")) {
            return;
        }

        // ぶつかった物体の取得
        Player player = GetPlayer(collider);
        if (player == null) {
            return;
        }

        Vector3 effectPos = CurrentPos;

        // エフェクト生成
        if (ableMoveEffect == null) {
            // The push direction is chosen only when the arrow is created. It stays fixed until
            // the arrow is destroyed and made again.
            moveDir = GetMoveDir( player.gameObject.transform.position );

            // x, zから角度を割り出し、矢印を自然な角度に表示
            Quaternion quat;
            // The arrow is turned toward moveDir and set half the block's scale out on that side.
            // For example, (0,0,1) gives 0 degrees and an offset of +scale.z/2.
            if (moveDir.z == 1) {
                quat = Quaternion.Euler(0, 0, 0);
                effectPos.z += (gameObject.transform.lossyScale.z / 2);
            }
            else if (moveDir.x == 1) {
                quat = Quaternion.Euler(0, 90, 0);
                effectPos.x += (gameObject.transform.lossyScale.x / 2);
            }
            else if (moveDir.z == -1) {
                quat = Quaternion.Euler(0, 180, 0);
                effectPos.z += -(gameObject.transform.lossyScale.z / 2);
            }
            else if (moveDir.x == -1) {
                quat = Quaternion.Euler(0, 270, 0);
                effectPos.x += -(gameObject.transform.lossyScale.x / 2);
            }
            else {
                return;
            }

            ableMoveEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.RockOn, effectPos, quat);
            SetAttackable(true);
        }

        // プレイヤーが正しい方向を向いているのかチェック
        if (!CheckPlayerDir(player)) {
            // A player who touches the block but faces the wrong way loses the arrow at once. The
            // next stay builds it again with a fresh direction.
            DestroyAbleMoveEffect(collider);
        }
    }

    /// <summary>
    /// With no collider the arrow is removed unconditionally, as after a push or on destroy. With a
    /// collider, only an eligible player leaving removes it.
    /// </summary>
    void DestroyAbleMoveEffect(Collider collider = null) {
        // コライダーのレイヤーがPlayer以外なら終了
        if (collider != null) {
            if (collider.gameObject.layer != LayerMask.NameToLayer("CharacterPusher")) {
                return;
            }
            // ぶつかった物体の取得
            Player player = GetPlayer(collider);
            if (player == null) {
                return;
            }
        }

        // エフェクトの削除
        if (ableMoveEffect != null) {
            Singleton<EffectManager>.I.Destroy(ableMoveEffect);
            ableMoveEffect = null;
            // Removing the arrow also turns attackable and targetable off again.
            SetAttackable(false);
        }
    }

    /// <summary>
    /// プレイヤーの取得
    /// </summary>
    /// <param name="collider">プレイヤーのコライダー</param>
    /// <returns>ぶつけた物体</returns>
    Player GetPlayer(Collider collider) {
        // Playerのレイヤー取得
        CharacterPushListener listener = collider.gameObject.GetComponent<CharacterPushListener>();
        // The character comes from the collider's CharacterPushListener. Enemies, dead, returning,
        // appearing, puppet and helper players are all rejected below.
        Character player = listener.parentChara;
        Player p = player as Player;
        if (p == null) {
            return null;
        }

        if (p.IsEnemy()) {
            return null;
        }

        if (p.IsDead()) {
            return null;
        }

        if (p.IsReturning || p.IsAppearing) {
            return null;
        }

        if (p.IsPuppet) {
            return null;
        }

        // helperは除外
        if(Singleton<CharacterManager>.I.IsHelper(player)) {
            return null;
        }

        return p;
    }

    /// <summary>
    /// Accepts a Y euler angle within a 90-degree sector: +x needs 45 to 135, -z needs 135 to 225,
    /// -x needs 225 to 315 and +z needs 315 to 360 or 0 to 45. For example, angle 100 with moveDir
    /// (1,0,0) returns true. A zero moveDir returns false.
    /// </summary>
    bool CheckPlayerDir(Player player) {
        // プレイヤーの向き情報を取得
        float angle = player.gameObject.transform.localEulerAngles.y;

        // 動かす方向に合わせて、プレイヤーの向き制限
        if (moveDir.x == 1f) {
            if (angle >= 45f && angle <= 135f) {
                return true;
            }
        } else if (moveDir.z == -1f) {
            if (angle >= 135f && angle <= 225f) {
                return true;
            }
        } else if (moveDir.x == -1f) {
            if (angle >= 225f && angle <= 315f) {
                return true;
            }
        } else if (moveDir.z == 1f) {
            if ((angle >= 315f && angle <= 360f) || (angle >= 0f && angle <= 45f)) {
                return true;
            }
        }
        return false;
    }

    bool MoveCheck(Collider collider) {
        // エフェクトがない場合はプレイヤーに向いていない
        if (ableMoveEffect == null) {
            // A push needs the arrow, which also means moveDir has been set.
            return false;
        }

        GameObject go = collider.gameObject;

        // コライダーのレイヤー確認
        if (go.layer != LayerMask.NameToLayer("PlayerAction")) {
            return false;
        }

        AttackCollision ac = go.GetComponent<AttackCollision>();
        if (ac == null) {
            return false;
        }

        // ぶつかった物体の取得
        StageObject stageObject = ac.Attacker;

        Player player = stageObject as Player;
        if (player == null) {
            return false;
        }

        // プレイヤーが正しい方向を向いているのかチェック
        if (!CheckPlayerDir(player)) {
            return false;
        }

        // 壁殴り、重攻撃、大連撃以外は移動不可
        if (player.IsActionSkill(ac.skillId)) {
            return false;
        }

        float halfDist;
        // 動かす位置から距離を計算
        if (moveDir.x == 0f) {
            halfDist = gameObject.transform.lossyScale.z / 2;
        } else {
            halfDist = gameObject.transform.lossyScale.x / 2;
        }

        // レイの出す位置を変えるy軸移動させる
        Vector3 castPos = CurrentPos;
        // y is set to half the block's height as an absolute value, not as an offset from
        // CurrentPos.y.
        castPos.y = gameObject.transform.lossyScale.y / 2;

        // 全方位チェック
        var hits = Physics.SphereCastAll(castPos, halfDist - 0.01f, moveDir, moveDist);
        foreach (var col in hits) {
            PressSwitch pressSwitch = col.collider.gameObject.GetComponent<PressSwitch>();
            // switches ではなく他のオブジェクトに当たったらNGとする
            if (pressSwitch == null) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 押す方向の取得
    /// </summary>
    /// <param name="colPos">衝突した物の位置</param>
    private Vector3 GetMoveDir(Vector3 colPos) {
        // 対象物のxz座標と自分のxz座標の差をだす
        float x = colPos.x - CurrentPos.x;
        float z = colPos.z - CurrentPos.z;

        // √2/2の計算
        float sqrt2_2 = Mathf.Sqrt(2) / 2;
        // 左右左右成分を抽出
        float lr = x * sqrt2_2 - z * sqrt2_2;
        float ud = x * sqrt2_2 + z * sqrt2_2;

        // 左右左右から押す向きを確認
        Vector3 vec = new Vector3(0, 0, 0);
        if (lr >= 0 && ud >= 0) {
            // 右
            vec.x -= 1;
        } else if (lr < 0 && ud > 0) {
            // 上
            vec.z -= 1;
        } else if (lr < 0 && ud < 0) {
            // 左
            vec.x += 1;
        } else {
            // 下
            vec.z += 1;
        }

        return vec;
    }

    /// <summary>
    /// 移動処理
    /// </summary>
    private void Move() {
        // Marks the block as moved so that SetupQuestData restores the saved position later.
        if (!moveObjectData.isMove) {
            moveObjectData.isMove = true;
        }

        // The target is stored at once, before the transform arrives, so later checks already see
        // the destination.
        Vector3 pos = CurrentPos + moveDir * moveDist;
        CurrentPos = pos;

        // Tweens only x and z at iTween speed 1.0 and calls MoveEnd on this GameObject when the
        // tween completes.
        iTween.MoveTo(gameObject, iTween.Hash(
            "x", pos.x,
            "z", pos.z,
            "speed", 1.0f,
            "oncomplete", "MoveEnd",
            "oncompletetarget", gameObject
        ));
    }

    private void MoveEnd() {
        // 待機状態に戻る
        ChangeState(StateID.Idle);
        // Obstacles are refreshed after the block has stopped, so the grid sees the final
        // position.
        DoUpdateDynamicGridObstacle();
    }

    private void SetAttackable(bool canAttack)
    {
        IsAttackable = canAttack;
        IsTargetable = canAttack;
    }

    public void Reset() {
        // Goes through the Reset state, so ResetPosition runs when that state is entered.
        ChangeState(StateID.Reset);
    }

    private void ResetPosition() {
        CurrentPos = DefaultPos;
        gameObject.transform.position = CurrentPos;
        moveObjectData.isMove = false;
        // Calls MoveEnd directly because no tween runs, which returns to Idle and refreshes the
        // obstacles.
        MoveEnd();
    }

    public void PositionCheck(Vector3 pos) {
        // Only the room owner acts. If the sent position matches its own, it moves and drops the
        // arrow. Otherwise it returns to Idle.
        if (Singleton<CoopManager>.I.IsRoomOwner()) {
            if (pos == CurrentPos) {
                ChangeState(StateID.Moving);
                DestroyAbleMoveEffect();
            } else {
                ChangeState(StateID.Idle);
            }
        }
    }

    void OnDestroy() {
        // Removes the arrow effect when the block is destroyed.
        DestroyAbleMoveEffect();
    }
    /// <summary>
    /// Each packet sets its state without sync. Only MOVEOBJECT_IDLE also updates currentStateId.
    /// Other packet types go to the base class.
    /// </summary>
    public override bool HandleCoopEvent(Coop_Model_Base model) {
        switch (model.packet_type) {
            case PACKET_TYPE.MOVEOBJECT_IDLE: {
                    var moveObjectIdle = model as Coop_Model_MoveObjectIdle;
                    var state = moveObjectIdle.ToState();
                    StateContext.SetState(state, false);
                    currentStateId = StateID.Idle;
                }
                break;

            case PACKET_TYPE.MOVEOBJECT_WAIT: {
                    var moveObjectIdle = model as Coop_Model_MoveObjectWait;
                    var state = moveObjectIdle.ToState();
                    StateContext.SetState(state, false);
                }
                break;

            case PACKET_TYPE.MOVEOBJECT_MOVE: {
                    var moveObjectMove = model as Coop_Model_MoveObjectMove;
                    var state = moveObjectMove.ToState();
                    StateContext.SetState(state, false);
                }
                break;

            case PACKET_TYPE.MOVEOBJECT_RESET: {
                    var moveObjectReset = model as Coop_Model_MoveObjectReset;
                    var state = moveObjectReset.ToState();
                    StateContext.SetState(state, false);
                }
                break;

            default:
                return base.HandleCoopEvent(model);
        }

        return true;
    }
}
