/// <summary>
/// Request body carrying the new profile comment.
/// </summary>
public class UserUpadateCommentSendParam
{
	public string comment = string.Empty;
}
