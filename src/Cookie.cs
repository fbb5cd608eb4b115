using System;
using System.Net;
using App.Network;

/// <summary>
/// 通信用 Cookie.
/// The cookies sent to and received from the game server (APP_HOST); the session token is one of
/// them.
/// </summary>
public static class Cookie
{
	//!< セッショントークンの Cookie 名.
	public const string TOKEN_NAME = "token";

	//!< NetworkManager の通信で送受信する Cookie.
	public static readonly CookieContainer Container = new CookieContainer();

	/// <summary>
	/// セッショントークンを設定. An empty token leaves the session cookie out.
	/// </summary>
	public static void setCookieToken(string token)
	{
		if (string.IsNullOrEmpty(token))
		{
			return;
		}
		Container.Add(new Uri(NetworkManager.APP_HOST), new System.Net.Cookie(TOKEN_NAME, token));
	}

	/// <summary>
	/// APP_HOST 宛の Cookie の値. Empty when there is none.
	/// </summary>
	public static string GetValue(string name)
	{
		System.Net.Cookie cookie = Container.GetCookies(new Uri(NetworkManager.APP_HOST))[name];
		return (cookie != null) ? cookie.Value : string.Empty;
	}
}
