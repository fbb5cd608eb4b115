// Stand-in for the device's native network bridge (NetworkNative): answers with this machine's
// values.
using System.Reflection;

public static class NetworkNative
{
	//!< アプリのバージョン名: the version of the running program.
	public static string getNativeVersionName()
	{
		Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
		return assembly.GetName().Version.ToString();
	}
}
