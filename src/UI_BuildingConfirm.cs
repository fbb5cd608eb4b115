using UnityEngine;

/// <summary>
/// Confirmation of a building from the town shop. Its save name is the key under which the
/// building's "seen" flag is kept (empty when the building is not in the town master).
/// </summary>
public class UI_BuildingConfirm : MonoBehaviour
{
	public static string GetBuildingItemSaveName(int buildingId)
	{
		BuildingModel.Param master = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == buildingId);
		return master == null ? string.Empty : "building_" + buildingId;
	}
}
