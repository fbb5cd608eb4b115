/// <summary>
/// Request body for a board post: room id, room type and message text.
/// </summary>
public class BoardPostSendParam
{
	public int roomId = 0;					// ルーム番号.コープのときはロビーIDが入る。常に0リテラルらしい(ゲストは1固定)
	public int roomType = 1;					// ゲストalways 0
	public string message = string.Empty;				// 投稿内容
}
