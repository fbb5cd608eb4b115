/// <summary>
/// Request body for the party board list, with a message string and a guild id.
/// </summary>
public class BoardPartyListSendParam
{
	public string message = null;				// 呟き内容
	public int guildId = 0;					// ギルドID
}
