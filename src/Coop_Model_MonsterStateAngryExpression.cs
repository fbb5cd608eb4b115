using UnityEngine;

/// <summary>
/// Monster angry expression state.
/// </summary>
[StatePacketAttribute(typeof(MonsterStateAngryExpression), typeof(Coop_Model_MonsterStateAngryExpression.Converter))]
public class Coop_Model_MonsterStateAngryExpression : Coop_Model_StatePacket
{
	/// <summary>
	/// Seconds of the angry expression, copied unchanged into the state's Setup on the receiving
	/// side.
	/// </summary>
	public float	angryTime;
	/// <summary>
	/// Action to play during the expression; sent as is, so null or empty reaches Setup unchanged.
	/// </summary>
	public string	actionName;

	public Coop_Model_MonsterStateAngryExpression()
	{
		packet_type = PACKET_TYPE.MONSTER_ANGRYEXPRESSION;
	}

	/// <summary>
	/// Converter.
	/// </summary>
	public class Converter: IStatePacketConverter
	{
		public Converter(){}
	    /// <summary>
	    /// Convert the specified packet to State.
	    /// モンスターの怒り表現ステートへ変換する.
	    /// @param packet 通信パケット.
	    /// @return モンスターの怒り表現ステート.		
	    /// </summary>
		public IState ToState(Coop_Model_StatePacket packet){
			// The cast throws if the packet type does not match the registered converter, so the
			// attribute pairing must stay in sync.
			Coop_Model_MonsterStateAngryExpression	p = (Coop_Model_MonsterStateAngryExpression)packet;
			// Resolves the target by the sender's stage object id; both clients must hold the same
			// id for the same monster.
			Monster						obj = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			MonsterStateAngryExpression	s = new MonsterStateAngryExpression(obj);
			
			// Both fields go through Setup rather than being assigned one by one.
			s.Setup(p.angryTime, p.actionName);
			
			return s;
		}
		
	    /// <summary>
	    /// Converts a packet. From state.
	    /// モンスターの怒り表現ステートを通信パケットの内容へ変換して返す. 
	    /// @param state モンスターの怒り表現ステート.
	    /// @return モンスターの怒り表現通信パケット. 
	    /// </summary>
		public Coop_Model_StatePacket ToPacket(IState state){
			MonsterStateAngryExpression	s = (MonsterStateAngryExpression)state;
			Coop_Model_MonsterStateAngryExpression	p = new Coop_Model_MonsterStateAngryExpression();
	        
			p.angryTime = s.AngryTime;
			p.actionName = s.ActionName;
			// The id of the owning monster is what lets the receiver find the same object again.
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return p;
		}
	}
}
