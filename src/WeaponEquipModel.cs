using System.Collections.Generic;

/// <summary>
/// Reply to a weapon change of a unit: the player's decks as they now are.
/// </summary>
public class WeaponEquipModel : BaseModel
{
	public class Param
	{
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
	}

	public Param result = new Param();

	public static string URL = "ajax/weapon/equip";
}
