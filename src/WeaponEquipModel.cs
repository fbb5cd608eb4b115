/// <summary>
/// Reply to a weapon change of a unit: the player's cards and decks as they now are.
/// </summary>
public class WeaponEquipModel : App.Network.DeckUpdateDeck
{
	public static new string URL = "ajax/weapon/equip";
}
