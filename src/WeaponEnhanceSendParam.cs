/// <summary>
/// The weapon (uwId) to enhance and by how many levels.
/// </summary>
public class WeaponEnhanceSendParam
{
	public string uwId;
	public int num;
}
