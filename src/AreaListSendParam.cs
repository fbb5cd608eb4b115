/// <summary>
/// The world whose areas are asked for.
/// </summary>
public class AreaListSendParam
{
	public int wid;
}
