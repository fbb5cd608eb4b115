/// <summary>
/// The crusade event to reset.
/// </summary>
public class CrusadeResetSendModel
{
	public int eventId;
}
