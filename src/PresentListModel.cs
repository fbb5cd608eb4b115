/*
 * Carries one page of presents with the user's present count and the highest page number.
 */
using System.Collections.Generic;

public class PresentListModel : BaseModel
{
	public class Param
	{
		public int userPresentNum;

		public int pageNumMax;

		public List<PresentModel.Param> userPresents = new List<PresentModel.Param>();

		/// <summary>
		/// Read-only alias that returns the same list instance as userPresents, so changes made
		/// through either name are shared.
		/// </summary>
		public List<PresentModel.Param> presents
		{
			get
			{
				return this.userPresents;
			}
		}
	}

	public static string URL = "ajax/present/list";

	public PresentListModel.Param result = new PresentListModel.Param();
}
