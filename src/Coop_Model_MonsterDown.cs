using UnityEngine;

/// <summary>
/// モンスターのダウン状態とダウン時間を通信するモデル
/// </summary>
[StatePacketAttribute(typeof(MonsterStateDown), typeof(Coop_Model_MonsterDown.Converter))]
public class Coop_Model_MonsterDown : Coop_Model_StatePacket
{
	/// <summary>
	/// Down time in seconds; the short field name is part of the packet, and DownTime only wraps
	/// it.
	/// </summary>
	public float dt;
	
    /// <summary>
    /// パケットタイプを設定する.
    /// </summary>
	public Coop_Model_MonsterDown()
	{
		packet_type = PACKET_TYPE.MONSTER_DOWN;
	}

    /// <summary>
    /// ダウン時間の取得と設定を行う.  
    /// </summary>
    public float DownTime
	{
		get	{ return dt; }
		set	{ dt = value; }
	}

    /// <summary>
    /// パケットからステートに変換を行, またステートから同期を行うクラス.
    /// </summary>
	public class Converter: IStatePacketConverter
	{
		public Converter(){}

	    /// <summary>
	    /// パケットからステートに変換を行う.
	    /// </summary>
	    /// <returns>モンスターSTATE ダウン 情報.</returns>
	    /// <param name="packet">通信モデルのポインタ.</param>
		public IState ToState(Coop_Model_StatePacket packet){
			// The cast requires that this converter only receives MONSTER_DOWN packets.
			Coop_Model_MonsterDown		p = (Coop_Model_MonsterDown)packet;
			Monster						obj = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			// Down time is passed to the constructor, so the state is complete without a later
			// Setup.
			MonsterStateDown 					s = new MonsterStateDown(obj, p.DownTime);
			return s;
		}
		
	    /// <summary>
	    /// ステートからパケットに変換を行う.
	    /// </summary>
	    /// <returns>通信モデルのポインタ.</returns>
	    /// <param name="state">モンスター ダウン パケット 情報.</param>
		public Coop_Model_StatePacket ToPacket(IState state){
			MonsterStateDown			s = (MonsterStateDown)state;
			Coop_Model_MonsterDown		p = new Coop_Model_MonsterDown();
			p.DownTime = s.DownTime;
			// The owner id identifies which monster on each receiving client goes down.
			p.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(s.owner);
			return p;
		}
	}
}
