using System.Collections.Generic;

/// <summary>
/// 初期装備: the default weapon of each weapon type, looked up by WeaponModel.GetDefaultWeapon.
/// </summary>
public class DefaultWeaponModel : BaseModel
{
	[System.Serializable]
	public class Param
	{
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}
}
