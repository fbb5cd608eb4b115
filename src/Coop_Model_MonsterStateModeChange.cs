/*
 * Carries a monster mode change across the network as a mode id, an action name, a rotation and a
 * skill id. ToPacket copies these from a MonsterStateModeChange and adds the owner's stage object
 * id. ToState finds the Monster by that id, builds a new state and calls one of two Setup
 * overloads. The skill id picks the overload, and -1 means no skill is referenced.
 */
using UnityEngine;

/// <summary>
/// 更新してモンスターモード変更
/// </summary>
[StatePacketAttribute(typeof(MonsterStateModeChange), typeof(Coop_Model_MonsterStateModeChange.Converter))]
public class Coop_Model_MonsterStateModeChange : Coop_Model_StatePacket
{
	/// <summary>
	/// The properties below read and write these public fields directly, so either name reaches the
	/// same value.
	/// </summary>
	public 	int modeId;
	public 	string actionName;
	public 	float rotation;
	
    /// <summary>
    /// スキルID
    /// </summary>
    /// <remarks>-1はスキルの参照なし</remarks>
	public	int skillId = -1;

	/// <summary>
	/// 更新しモードを変更する
	/// </summary>
	public Coop_Model_MonsterStateModeChange()
	{
		// Every instance is tagged MONSTER_MODECHANGE here, including the one ToPacket creates.
		packet_type = PACKET_TYPE.MONSTER_MODECHANGE;
	}

    /// <summary>
    /// モード変更の実施
    /// </summary>
    /// <remarks>インデックスによりモード変更</remarks>
    public int ModeId
	{
		get	{ return modeId; }
		set	{ modeId = value; }
	}
	
    /// <summary>
    /// モード変更するキー
    /// </summary>
    /// <remarks>スキル参照してない場合にキーネーム名</remarks>
    public string ActionName
	{
		get	{ return actionName; }
		set	{ actionName = value; }
	}

    /// <summary>
    /// モンスターの回転角度の取得と設定を行う
    /// </summary>
    /// <returns>回転角度</returns>
    public float Rotation
	{
		get	{ return rotation; }
		set	{ rotation = value; }
	}
	
    /// <summary>
    /// スキルID 取得と設定を行う関数
    /// </summary>
    /// <remarks>-1はスキルの参照なし</remarks>
    public int SkillId
	{
		get	{ return skillId; }
		set	{ skillId = value; }
	}

	/// <summary>
	/// 通信を管理するクラス
	/// </summary>
	public class Converter: IStatePacketConverter
	{
		public Converter(){}
		
	    /// <summary>
	    /// パケットをステート変更
	    /// </summary>
	    /// <returns>モンスターステート</returns>
	    /// <param name="packet">通信管理データ</param>
		public IState ToState(Coop_Model_StatePacket packet){
			Coop_Model_MonsterStateModeChange			p = (Coop_Model_MonsterStateModeChange)packet;
			// The cast throws InvalidCastException if the id resolves to a stage object that is
			// not a Monster.
			Monster						obj = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			MonsterStateModeChange		s = new MonsterStateModeChange(obj);
			
			// スキル参照するかどうか
			if( p.SkillId != -1 ){
				// Any SkillId other than -1 (for example 12) takes the skill overload, and
				// ActionName is not passed at all. A packet left at the default -1 falls through
				// to the action-name overload.
				s.Setup(p.ModeId, p.SkillId, p.Rotation);
			}else{
				s.Setup(p.ModeId, p.ActionName, p.Rotation);
			}
			
			return s;
		}
		
	    /// <summary>
	    /// ステートを通信パケット変更
	    /// </summary>
	    /// <returns>通信管理データ</returns>
	    /// <param name="state">モンスターステート</param>
		public Coop_Model_StatePacket ToPacket(IState state){
			MonsterStateModeChange		s = (MonsterStateModeChange)state;
			Coop_Model_MonsterStateModeChange			p = new Coop_Model_MonsterStateModeChange();
			// Both SkillId and ActionName are always copied. Which of them matters is decided only
			// on the receiving side, by the -1 check in ToState.
			p.ModeId = s.ModeId();
			p.ActionName = s.ActionName();
			p.Rotation = s.RotationAngle();
			p.SkillId = s.SkillId;
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return p;
		}
	}
}
