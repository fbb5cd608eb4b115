/// <summary>
/// The user to follow.
/// </summary>
public class FriendFollowSendParam
{
	public int friendUserId;
}
