using System.Collections.Generic;

/// <summary>
/// The weapons (uwIds) sold at once.
/// </summary>
public class WeaponSellSendParam
{
	public List<string> uwIds = new List<string>();
}
