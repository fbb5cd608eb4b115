/// <summary>
/// Unread messages of the guild and party boards, for the badge on the menu.
/// </summary>
[System.Serializable]
public class ChatUnreadCount
{
	public int guildUnreadCount;
	public int partyUnreadCount;

	public int getAllCount()
	{
		return guildUnreadCount + partyUnreadCount;
	}
}
