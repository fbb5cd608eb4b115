/*
 * Response model for the region endpoint. result has no initializer, so it stays null until
 * filled.
 */
using UnityEngine;

public class UserRegionModel : BaseModel {
	public class Param {
		public int region;
	}
	
	public UserRegionModel.Param result;
	
	public static string URL = "ajax/user/region";
}
