/*
 * Holds a single achievement entry: an integer id and a key string.
 */
using UnityEngine;

using JsonFx.Serialization;

public class AchievementModel : BaseModel
{
	[System.Serializable]
	public class Param {
		public int		id = 0;
		public string	key = null;
	}

	public Param		result	=	new Param();
}
