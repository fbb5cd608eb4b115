/// <summary>
/// ステートとパケットの変換. Each state packet has one (named by its StatePacketAttribute).
/// </summary>
public interface IStatePacketConverter
{
	// 受信したパケットから、宛先のオブジェクトのステートを作る
	IState ToState(Coop_Model_StatePacket packet);

	// 送るステートからパケットを作る (dest_object_id も設定する)
	Coop_Model_StatePacket ToPacket(IState state);
}
