/// <summary>
/// Constants named by the scripts: Server.ErrorAPI.Default is a request's result without error.
/// </summary>
public static class Constant
{
	public static class Server
	{
		public static class ErrorAPI
		{
			public const App.Network.Error Default = App.Network.Error.None;
		}
	}
}
