/// <summary>
/// What a present and a town mission reward have in common: the kind of item, which one, how many
/// and its rarity and level.
/// </summary>
public interface IPresentItemInfo
{
	ulong Id { get; }
	PresentModel.Param.TypeIndex PresentType { get; }
	int Num { get; }
	int Rarity { get; }
	int cId { get; }
	int wId { get; }
	int iId { get; }
	string buildingModelId { get; }
	int Level { get; }
}
