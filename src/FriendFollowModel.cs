/// <summary>
/// Reply to a follow request; only BaseModel's fields are read.
/// </summary>
public class FriendFollowModel : BaseModel
{
	public static string URL = "ajax/friend/follow";
}
