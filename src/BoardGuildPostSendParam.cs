/// <summary>
/// Request body for a guild board post, holding the message text, which is empty by default.
/// </summary>
public class BoardGuildPostSendParam
{
	public string message = string.Empty;				// 投稿内容
}
