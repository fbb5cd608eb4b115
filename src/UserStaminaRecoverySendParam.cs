/// <summary>
/// Request body carrying the client's current crystal count.
/// </summary>
public class UserStaminaRecoverySendParam
{
	public int nowCrystal;
}
