/// <summary>
/// Holds the page number for a present list request.
/// </summary>
public class PresentListSendParam
{
	public int page;
}
