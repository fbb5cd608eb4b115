/// <summary>
/// What a present and a town mission reward have in common. TownMissionModel.Param names it;
/// nothing calls through it.
/// </summary>
public interface IPresentItemInfo
{
}
