/// <summary>
/// Pairs a message request and its static endpoint path with a result whose success is an int.
/// </summary>
public class OpinionPostModel : BaseModel
{
	public class Request
	{
		public static string URL = "ajax/opinion/post";

		public string msg;
	}

	public class Param
	{
		public int success;
	}

	public OpinionPostModel.Param result = new OpinionPostModel.Param();
}
