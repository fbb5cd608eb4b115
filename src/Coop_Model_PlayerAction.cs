/*
 * Sends a player's action state. It builds on Coop_Model_CharacterAction, whose static helpers
 * copy the fields shared by character actions. The converter adds three player-only values: a
 * normal up rate, a charge up rate and a charge mode. ToState and ToPacket apply the shared helper
 * first and then the three player values. ToPacket also stores the owner's stage object id.
 */
using UnityEngine;

/// <summary>
/// プレイヤーのアクション状態の通信モデル.
/// </summary>
[StatePacketAttribute(typeof(PlayerStateAction), typeof(Coop_Model_PlayerAction.PlayerActionConverter))]
public class Coop_Model_PlayerAction : Coop_Model_CharacterAction
{
    /// <summary>
    /// aur, caur and acm back ActionUpRate, ChargeActionUpRate and ActionChargeMode. acm starts at
    /// -1 and keeps that value only if nothing sets ActionChargeMode.
    /// </summary>
    public float aur;
    public float caur;
    public int acm = -1;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Coop_Model_PlayerAction()
    {
        packet_type = PACKET_TYPE.PLAYER_ACTION;
    }

    /// <summary>
    /// 通常モード攻撃アップレート　プロパティ
    /// 移動速度,ダメージ,SP獲得率
    /// </summary>
    public float ActionUpRate
    {
        get	{ return aur; }
        set	{ aur = value; }
    }

    /// <summary>
    /// チャージモード時のアップ率プロパティ
    /// 移動速度　ダメージ　SP獲得量
    /// </summary>
    public float ChargeActionUpRate
    {
        get	{ return caur; }
        set	{ caur = value; }
    }

    /// <summary>
    /// アクションチャージモード
    /// プレイヤーがチャージモードをオンにしてるかどうかを識別します
    /// </summary>
    public int ActionChargeMode
    {
        get	{ return acm; }
        set	{ acm = value; }
    }

    /// <summary>
    /// パケットとプレイヤーアクションの状態を変更するためのコンバーター
    /// </summary>
    public class PlayerActionConverter: IStatePacketConverter
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PlayerActionConverter(){}

        /// <summary>
        /// ToState
        ///
        /// パケットから現在のプレイヤーの状態を変更するための処理
        /// </summary>
        /// <returns>返り値 プレイヤーの状態</returns>
        /// <param name="packet">パケット</param>
        public IState ToState(Coop_Model_StatePacket packet){
            Coop_Model_PlayerAction	p = (Coop_Model_PlayerAction)packet;
            // The cast throws InvalidCastException if the id resolves to a stage object that is
            // not a Player.
            Player					obj = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            PlayerStateAction		s = new PlayerStateAction(obj);

            // 共通のアクション情報を設定
            Coop_Model_CharacterAction.SetPacketParamsToState(s, p);
            // The shared character fields have already been applied. The three player-only values
            // are set on top of them.
            s.ActionUpRate = p.ActionUpRate;
            s.ChargeActionUpRate = p.ChargeActionUpRate;
            s.ActionChargeMode = p.ActionChargeMode;

            return s;
        }

        /// <summary>
        /// ToPacket
        ///
        /// プレイヤーの状態からパケットにデータを書き込む処理
        /// </summary>
        /// <returns>パケットの返却</returns>
        /// <param name="state">プレイヤーの状態</param>
        public Coop_Model_StatePacket ToPacket(IState state){
            PlayerStateAction		s = (PlayerStateAction)state;
            Coop_Model_PlayerAction	p = new Coop_Model_PlayerAction();

            // Fills the fields shared with other character actions. The player-only values follow.
            Coop_Model_CharacterAction.SetStateParamsToPacket(p, s);
            p.ActionUpRate = s.ActionUpRate;
            p.ChargeActionUpRate = s.ChargeActionUpRate;
            p.ActionChargeMode = s.ActionChargeMode;
            // The owner is resolved to a stage object id so the receiver can find the same Player.
            p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);

            return p;
        }
    }
}
