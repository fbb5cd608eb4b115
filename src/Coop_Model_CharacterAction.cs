/// <summary>
/// キャラクターのアクション状態の通信モデル (共通部分). The packets of the action states of the
/// kinds of characters (Coop_Model_PlayerAction) derive from it and copy these fields with the
/// two helpers.
/// </summary>
public class Coop_Model_CharacterAction : Coop_Model_StatePacket
{
	public int si = -1;				//!< スキルID
	public int st;					//!< スキル種別 (CharacterStateAction.SKILL_TYPE)
	public bool ind;				//!< アクション中ダメージを受けない
	public bool ir;					//!< 回避アクション
	public bool itv = true;			//!< アクション中も思考する
	public bool ilt = true;			//!< ターゲットの方を向く

	/// <summary>
	/// 共通のアクション情報をステートへ. The skill is set up first, then the flags.
	/// </summary>
	public static void SetPacketParamsToState(CharacterStateAction s, Coop_Model_CharacterAction p)
	{
		s.Setup(p.si);
		s.SkillType = (CharacterStateAction.SKILL_TYPE)p.st;
		s.IsNoDamage = p.ind;
		s.IsRolling = p.ir;
		s.isThinkingValid = p.itv;
		s.isLookTarget = p.ilt;
	}

	/// <summary>共通のアクション情報をパケットへ</summary>
	public static void SetStateParamsToPacket(Coop_Model_CharacterAction p, CharacterStateAction s)
	{
		p.si = s.SkillId;
		p.st = (int)s.SkillType;
		p.ind = s.IsNoDamage;
		p.ir = s.IsRolling;
		p.itv = s.isThinkingValid;
		p.ilt = s.isLookTarget;
	}
}
