public class BoardListSendParam
{
	public int roomId = 0;					// ルーム番号
	/// <summary>
	/// An int like BoardListModel's timestamp, not a string like the message timestamps.
	/// </summary>
	public int fromTime = 0;					// 取得する新着時刻
	public int roomType = 1;					// ゲストalways 0
}
