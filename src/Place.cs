/// <summary>
/// The pages of the area screen (UI_Area): the map, the event select list, a location's quests,
/// the helper list, the deck, co-op, the room number search and the crusade.
/// </summary>
public enum Place
{
	Map,
	EventSelect,
	Location,
	Friend,
	Deck,
	Coop,
	SearchNum,
	Crusade,
}
