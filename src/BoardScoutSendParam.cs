/// <summary>
/// Request body for scouting a user: the message, the target user's id and the guild id.
/// </summary>
public class BoardScoutSendParam
{
	public string message = null;				// メッセージ
	public int targetUser = 0;				// ターゲットユーザーID
	public int guildId = 0;					// ギルドID
}
