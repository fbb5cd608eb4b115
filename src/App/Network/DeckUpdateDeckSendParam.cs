namespace App.Network
{
	/// <summary>
	/// Request body of a deck update: the deck number and the user unit ids placed in it.
	/// </summary>
	public class DeckUpdateDeckSendParam
	{
		public int dn;									// デッキ番号
		public string[] ueids = new string[0];		// ユニットID (UnitModel.Param.ueId)

		public void SetUeids(UnitModel.Param[] units)
		{
			ueids = new string[units.Length];
			for (int i = 0; i < units.Length; i++)
			{
				ueids[i] = units[i].ueId;
			}
		}
	}
}
