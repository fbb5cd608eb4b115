/*
 * Wraps a list of GlobalDataManager projectile weapon entries, which starts empty.
 */
using System.Collections.Generic;

public class ProjectileWeaponListModel : BaseModel
{
	public List<GlobalDataManager.ProjectileWeapon> pw = new List<GlobalDataManager.ProjectileWeapon>();
}
