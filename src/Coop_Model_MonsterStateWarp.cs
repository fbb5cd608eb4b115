/*
 * Copies the seven warp parameters of a MonsterStateWarp field by field into a packet and back,
 * and addresses the monster by its stage object id. ToPacket and ToState copy the same fields, so
 * a field added to the state reaches the receiver only if it is added to this class and to both
 * copy blocks.
 */
using UnityEngine;

/// <summary>
/// モンスターのワープ状態。
/// </summary>
[StatePacketAttribute(typeof(MonsterStateWarp), typeof(Coop_Model_MonsterStateWarp.Converter))]
public class Coop_Model_MonsterStateWarp : Coop_Model_StatePacket
{
	public string	    startAnimationName;
	public string	    endAnimationName;
	public float 		warpDistance;
	public float		moveSpeed;
	public Vector3		moveDirection;
	public float 		moveTime;
	public bool			stepMove;
	
	public Coop_Model_MonsterStateWarp()
	{
		packet_type = PACKET_TYPE.MONSTER_WARP;
	}
	
	/// <summary>
	/// コンバーター.
	/// </summary>
	public class Converter: IStatePacketConverter
	{
		public Converter(){}
        /// <summary>
        /// モンスターワープState へ変換する.
        /// @param packet 通信パケット.
        /// @return モンスターワープState. 
        /// </summary>
		public IState ToState(Coop_Model_StatePacket packet){
			Coop_Model_MonsterStateWarp			p 			= (Coop_Model_MonsterStateWarp)packet;
			Monster						obj 	= (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			MonsterStateWarp			s 		= new MonsterStateWarp(obj);
			
			// No Setup call is made. The state's public fields are assigned directly, so nothing
			// here checks warpDistance, moveSpeed or moveTime.
			s.startAnimationName 	= p.startAnimationName;
			s.endAnimationName 		= p.endAnimationName;
			s.warpDistance 			= p.warpDistance;
			s.moveSpeed 			= p.moveSpeed;
			s.moveDirection			= p.moveDirection;
			s.moveTime 				= p.moveTime;
			s.stepMove				= p.stepMove;
			
			return s;
		}
		
        /// <summary>
        /// モンスターワープStateを通信パケットへ変換する.
        /// @param state モンスターワープState.
        /// @return モンスターワープ通信パケット.
        /// </summary>
		public Coop_Model_StatePacket ToPacket(IState state){
			MonsterStateWarp		s = (MonsterStateWarp)state;
			Coop_Model_MonsterStateWarp			p = new Coop_Model_MonsterStateWarp();
			
			p.startAnimationName = s.startAnimationName;
			p.endAnimationName = s.endAnimationName;
			p.warpDistance	= s.warpDistance;
			p.moveSpeed		= s.moveSpeed;
			p.moveDirection = s.moveDirection;
			p.moveTime		= s.moveTime;
			p.stepMove		= s.stepMove;
			
			// The owner is turned back into an id, so the receiver can look the monster up with
			// GetStageObject.
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return p;
		}
	}
}
