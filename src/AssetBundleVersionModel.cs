/// <summary>
/// Reply for the asset bundle version endpoint, carrying user info and status plus a flag that
/// selects split bundles and defaults to false.
/// </summary>
public class AssetBundleVersionModel : BaseModel
{
	/// <summary>
	/// ユーザー情報
	/// </summary>
	public Param	result	= new Param();

	public class Param
	{
		public UserInfoModel.Param		userInfo	= new UserInfoModel.Param();
		public UserStatusModel.Param	userStatus	= new UserStatusModel.Param();
	}
	
	
	public static	string	URL = "ajax/assetbundle/version";
	
	/// <summary>use split bundle</summary>
	public bool	useSplitBundle = false;
}
