/// <summary>
/// Reply to a weapon evolution: the player's gold and the whole weapon stock after it (the evolved
/// weapon keeps its uwId; the materials are gone).
/// </summary>
public class WeaponEvolutionModel : WeaponEnhanceModel
{
	public static new string URL = "ajax/weapon/evolution";
}
