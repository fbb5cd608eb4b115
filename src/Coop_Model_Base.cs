/// <summary>
/// 協力プレイの通信モデルの基底. The fields of a model are what travels: CoopManager sends the
/// class name with the model's fields as JSON, and the receiver rebuilds the same class.
/// </summary>
public class Coop_Model_Base
{
	/// <summary>パケット種別</summary>
	public PACKET_TYPE packet_type = PACKET_TYPE.NONE;
	/// <summary>
	/// 宛先のステージオブジェクトID (StageManager.GetStageObjectId); 1001 is the StageManager
	/// itself and 1000 the quest.
	/// </summary>
	public int dest_object_id = -1;
}
