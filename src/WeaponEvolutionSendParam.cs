/// <summary>
/// The weapon (uwId) to evolve.
/// </summary>
public class WeaponEvolutionSendParam
{
	public string uwId;
}
