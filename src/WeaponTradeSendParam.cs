using System.Collections.Generic;

/// <summary>
/// The prize (its weapon id) and the player's weapons (uwIds) given for it.
/// </summary>
public class WeaponTradeSendParam
{
	public int wId;
	public List<string> uwIds = new List<string>();
}
