using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One deck: every unit of the deck, of which the units with an order of 0 or more are the party
/// taken to a quest, and the units of the crusade party.
/// </summary>
public class DeckModel : BaseModel
{
	[System.Serializable]
	public class Param
	{
		public List<UnitModel.Param> units = new List<UnitModel.Param>();
		public List<UnitModel.Param> crusadeUnits = new List<UnitModel.Param>();

		/// <summary>
		/// The party: units with an order of 0 or more, by order. Rebuilt on every read.
		/// </summary>
		public List<UnitModel.Param> HandUnits
		{
			get { return units.Where( u => u.order >= 0 ).OrderBy( u => u.order ).ToList(); }
		}

		/// <summary>
		/// The first party unit, or null when the party is empty.
		/// </summary>
		public UnitModel.Param HandLeaderUnit
		{
			get { return HandUnits.FirstOrDefault(); }
		}
	}
}
