/*
 * Hittable switch that cycles its symbol from Alpha to Beta to Gamma and back each time it is
 * struck. The symbol lives in the placement quest data, and each symbol is a state object whose
 * OnEnter writes the symbol, drives the animator and calls OnLogicChange. On the room owner, or
 * outside coop, a hit calls LogicChange with the next symbol, which subclasses override. On a
 * mirror, the hit is forwarded to the host as a HIT packet, and the mirror applies the SWITCHBASE
 * packets it receives in HandleCoopEvent.
 */
using System;
using UnityEngine;

//仕様  三色スイッチ
//    通常のスイッチ
//      何かを叩くと、ギミックが動く。
//    三色スイッチ
//      パットのアイコンを叩くことで、変化する状態とその状態を
//      オブジェクトのQuestへ書き込むことで、ギミックを制御。
//
public class PuzzleSwitchBase : SwitchBase
{
    public enum StateID
    {
        /// <summary>
        /// The three state classes return these numbers from GetID.
        /// </summary>
        ALPHA = 3,
        BETA,
        GAMMA,
        Max
    }
    
    //三色スイッチのシンボル
    public enum SymbolType
    {
        Alpha = 0,
        Beta,
        Gamma,
        COUNT
    }

    public SymbolType Symbol
    {
        get
        {
            // Without PuzzleSwitch data the getter reports Alpha and the setter drops the value,
            // so no symbol is remembered.
            InGameManager.PuzzleSwitch quest = baseData as InGameManager.PuzzleSwitch;

            //データがないなら、問答無用。
            if (null == quest)
            {
                return SymbolType.Alpha;
            }

            return quest.symbolType;
        }

        set
        {
            InGameManager.PuzzleSwitch quest = baseData as InGameManager.PuzzleSwitch;

            //データがないなら、問答無用。
            if (null == quest)
            {
                return;
            }

            quest.symbolType = value;
        }
    }

    private Animator animator;

    [Serializable]
    public new class QuestData : StageObject.QuestData
    {
        //パットのアイコンデータ
        public SymbolType symbolType = SymbolType.Gamma;
    }

    protected override void Awake()
    {
        base.Awake();

        // Created in Awake so it exists before Start applies the first state.
        StateContext = new PuzzleSwitchStateContext();

        animator = GetComponent<Animator>();
    }

    protected override void Start()
    {
        base.Start();

        // Targetable and attackable so that hits reach HitReaction and cycle the symbol.
        IsTargetable = true;
        IsAttackable = true;

        //アイコンデータに応じて、スイッチ変化。
        switch (Symbol)
        {
            case SymbolType.Alpha:
                ChangeToAlpha();
                break;
            case SymbolType.Beta:
                ChangeToBeta();
                break;
            case SymbolType.Gamma:
                ChangeToGamma();
                break;
            default:
                // Any value outside the three symbols, such as COUNT, falls back to Alpha.
                ChangeToAlpha();
                break;
        }

        // The coop role is decided after the initial state has been applied. The room owner keeps
        // the original logic, and every other member becomes a mirror.
        bool isCoopNow = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (isCoopNow)
        {
            if (Singleton<CoopManager>.I.IsRoomOwner())
            {
                CoopMode = CoopModeType.ORIGINAL;
            }
            else
            {
                CoopMode = CoopModeType.MIRROR;
            }
        }
    }

    protected override void HitReaction(Collider collider)
    {
        base.HitReaction(collider);

        SwitchReaction();
    }

    protected override void HitReaction(AttackCollision ac)
    {
        base.HitReaction(ac);

        SwitchReaction();
    }

    private void SwitchReaction()
    {
        if (CoopMode == StageObject.CoopModeType.MIRROR)
        {
            Coop_Model_Hit packet = new Coop_Model_Hit();
            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
            Singleton<CoopManager>.I.SendInGameEventPacketToHost(packet);
        }
        else
        {
            // The next symbol wraps modulo 3: Alpha (0) goes to Beta (1), Beta goes to Gamma (2),
            // and Gamma goes to 3 % 3 = 0, which is Alpha.
            LogicChange((SymbolType)(((int)Symbol + 1) % 3));
        }
    }

    /// <summary>
    /// Empty here; subclasses decide what the requested symbol does.
    /// </summary>
    protected virtual void LogicChange(SymbolType type)
    {
    }

    protected virtual void OnLogicChange()
    {
        // each process
    }

    protected virtual void ChangeToAlpha()
    {
        // A mirror never sets its own state here. It takes its state from the SWITCHBASE packets
        // handled in HandleCoopEvent.
        if (CoopMode == CoopModeType.MIRROR)
            return;

        PuzzleSwitchBaseStateAlpha state = new PuzzleSwitchBaseStateAlpha(this);
        StateContext.SetState(state, true);
    }
    
    protected virtual void ChangeToBeta()
    {
        if (CoopMode == CoopModeType.MIRROR)
            return;

        PuzzleSwitchBaseStateBeta state = new PuzzleSwitchBaseStateBeta(this);
        StateContext.SetState(state, true);
    }
    
    protected virtual void ChangeToGamma()
    {
        if (CoopMode == CoopModeType.MIRROR)
            return;

        PuzzleSwitchBaseStateGamma state = new PuzzleSwitchBaseStateGamma(this);
        StateContext.SetState(state, true);
    }

    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        switch (model.packet_type)
        {
            case PACKET_TYPE.SWITCHBASE_ALPHA:
                {
                    Coop_Model_PuzzleSwitchBaseAlpha packet = (Coop_Model_PuzzleSwitchBaseAlpha)model;
                    IState state = packet.ToState();
                    // The received state is set with false, whereas local changes pass true.
                    // LogicChange is then called with the matching symbol.
                    StateContext.SetState(state, false);
                    LogicChange(SymbolType.Alpha);
                }
                break;
            case PACKET_TYPE.SWITCHBASE_BETA:
                {
                    Coop_Model_PuzzleSwitchBaseBeta packet = (Coop_Model_PuzzleSwitchBaseBeta)model;
                    IState state = packet.ToState();
                    StateContext.SetState(state, false);
                    LogicChange(SymbolType.Beta);
                }
                break;
            case PACKET_TYPE.SWITCHBASE_GAMMA:
                {
                    Coop_Model_PuzzleSwitchBaseGamma packet = (Coop_Model_PuzzleSwitchBaseGamma)model;
                    IState state = packet.ToState();
                    StateContext.SetState(state, false);
                    LogicChange(SymbolType.Gamma);
                }
                break;
            // A forwarded HIT is handled the same way as a local hit, on the copy that runs the
            // logic; a mirror that has become host would only forward it to itself again.
            case PACKET_TYPE.HIT:
                if (CoopMode != StageObject.CoopModeType.MIRROR)
                {
                    SwitchReaction();
                }
                break;
            default:
                return base.HandleCoopEvent(model);
        }
        return true;
    }

    public class PuzzleSwitchBaseStateAlpha : PlacementObjectStateIdle
    {
        public PuzzleSwitchBaseStateAlpha(PuzzleSwitchBase p)
            : base(p)
        {

        }

        public override int GetID()
        {
            return (int)StateID.ALPHA;
        }

        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
            // Returns early if the owner is not a PuzzleSwitchBase, which skips the symbol,
            // animator and logic updates.
            PuzzleSwitchBase owner = this.owner as PuzzleSwitchBase;
            if (null == owner)
            {
                return;
            }
            
            owner.Symbol = SymbolType.Alpha;
            // The animator integer uses the SymbolType value: 0 for Alpha, 1 for Beta, 2 for
            // Gamma.
            owner.animator.SetInteger("symbol", 0);

            // OnLogicChange runs only when the symbol actually changes. Entering Alpha again from
            // Alpha updates the data and animator but not the logic.
            if (!(prev_state is PuzzleSwitchBaseStateAlpha))
            {
                owner.OnLogicChange();
            }
        }
    }

    public class PuzzleSwitchBaseStateBeta : PlacementObjectStateIdle
    {
        public PuzzleSwitchBaseStateBeta(PuzzleSwitchBase p)
            : base(p)
        {

        }

        public override int GetID()
        {
            return (int)StateID.BETA;
        }

        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
            PuzzleSwitchBase owner = this.owner as PuzzleSwitchBase;
            if (null == owner)
            {
                return;
            }

            owner.Symbol = SymbolType.Beta;
            // 1 matches SymbolType.Beta.
            owner.animator.SetInteger("symbol", 1);

            if (!(prev_state is PuzzleSwitchBaseStateBeta))
            {
                owner.OnLogicChange();
            }
        }
    }

    public class PuzzleSwitchBaseStateGamma : PlacementObjectStateIdle
    {
        public PuzzleSwitchBaseStateGamma(PuzzleSwitchBase p)
            : base(p)
        {

        }

        public override int GetID()
        {
            return (int)StateID.GAMMA;
        }

        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
            PuzzleSwitchBase owner = this.owner as PuzzleSwitchBase;
            if (null == owner)
            {
                return;
            }

            owner.Symbol = SymbolType.Gamma;
            // 2 matches SymbolType.Gamma.
            owner.animator.SetInteger("symbol", 2);

            if (!(prev_state is PuzzleSwitchBaseStateGamma))
            {
                owner.OnLogicChange();
            }
        }
    }
};
