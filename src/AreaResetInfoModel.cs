/*
 * Reply describing whether an area reset is available, with result staying null until a reply
 * fills it.
 */
using JsonFx.Serialization;

/// <summary>
/// エリアリセットする際に必要な情報.
/// </summary>
public class AreaResetInfoModel : BaseModel
{
	public	Param	result	= null;

	[System.Serializable]
	public class Param
	{
		public	int		enable	= 0;
		public	Info	info	= null;

		/// <summary>
		/// IsOpen only checks that info was sent, while Enable separately requires enable to be
		/// exactly 1, so a value of 2 reads as disabled.
		/// </summary>
		public	bool	IsOpen	{ get { return	info != null; } }
		public	bool	Enable	{ get { return	enable == 1; } }
	}

	public class Info
	{
		public int			id		= 0;
		public EndDate		end		= null;
		public int			limit	= 0;
	}
		
	public class EndDate
	{
		public string	date			= null;
		public int		timezone_type	= 0;
		public string	timezone		= null;
	}
}
