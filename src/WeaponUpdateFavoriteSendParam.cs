using System.Collections.Generic;

/// <summary>
/// The favourite marks of every stock weapon, sent at once: the uwIds marked and the uwIds not
/// marked.
/// </summary>
public class WeaponUpdateFavoriteSendParam
{
	public List<string> favoriteUwIds = new List<string>();
	public List<string> unFavoriteUwIds = new List<string>();

	/// <summary>
	/// Fills both lists from the player's stock weapons.
	/// </summary>
	public void SetupParam()
	{
		favoriteUwIds.Clear();
		unFavoriteUwIds.Clear();
		foreach ( WeaponModel.Param weapon in Singleton<GlobalDataManager>.I.m_Player.stockWeapons )
		{
			if ( weapon.favorite )
			{
				favoriteUwIds.Add( weapon.uwId );
			}
			else
			{
				unFavoriteUwIds.Add( weapon.uwId );
			}
		}
	}
}
