/// <summary>
/// Holds one message: sender id, name, level, text and a creation time kept as a string.
/// </summary>
public class MessageInfo
{
	public int userId;

	public string name;

	public int level;

	public string message;

	public string createdAt;
}
