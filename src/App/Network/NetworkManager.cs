// Most files name NetworkManager (and the other App.Network types) without importing the
// namespace; this one directive stands for the missing `using App.Network;` lines.
global using App.Network;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace App.Network
{
	/// <summary>
	/// 通信管理.
	/// Sends each request over HTTP to APP_HOST + the model's URL (the send param as a JSON body),
	/// parses the reply into the model class, applies it (error code, tutorial step, asset
	/// versions, server time, language, session token) and calls back on the game's frame loop.
	/// A request that gets no usable reply calls back with Error.Unknown.
	/// </summary>
	public class NetworkManager : Singleton<NetworkManager>
	{
		//!< ポイント Cookie 名.
		const string PT_COOKIE_NAME = "wcatpt";

		//!< サーバーのアドレス: the setting GAME_APP_HOST, by default the server stand-in on this machine.
		public static string APP_HOST = GetAppHost();

		//!< アセットバンドルを使うか: the assets come from the Resources folder, not from bundles.
		public static bool UseAssetBundle
		{
			get { return false; }
		}

		//!< 取得済みアセットのバージョン (request URL -> version).
		static Dictionary<string, int> s_CachedVersions = new Dictionary<string, int>();

		static HttpClient s_Client;

		//!< オンライン(協力)プレイ中か.
		public bool m_IsOnlineMode = false;

		//!< この起動中にサーバーから受け取ったセッショントークン.
		public string m_TokenTemp = null;

		static string GetAppHost()
		{
			string host = Environment.GetEnvironmentVariable("GAME_APP_HOST");
			if (string.IsNullOrEmpty(host))
			{
				host = "http://127.0.0.1:18080/";
			}
			return host.EndsWith("/") ? host : host + "/";
		}

		/// <summary>
		/// アセットの取得先 URL. With withVersion the asset's version is added as a query.
		/// </summary>
		public static string GetRequestURL(string path, bool withVersion)
		{
			string url = APP_HOST + "assets/" + path;
			if (withVersion)
			{
				url += "?v=" + GetAssetVersion(path);
			}
			return url;
		}

		/// <summary>
		/// アセットのバージョン (GlobalDataManager.m_AssetVersions); 0 when unknown.
		/// </summary>
		public static int GetAssetVersion(string path)
		{
			int version = 0;
			if (Singleton<GlobalDataManager>.IsValid())
			{
				Singleton<GlobalDataManager>.I.m_AssetVersions.TryGetValue(path, out version);
			}
			return version;
		}

		/// <summary>
		/// その URL のアセットをそのバージョンで取得済みか.
		/// </summary>
		public static bool IsVersionCached(string url, int version)
		{
			int cached;
			return s_CachedVersions.TryGetValue(url, out cached) && cached == version;
		}

		/// <summary>
		/// ポイント Cookie ("name=value"); empty when the server has set none.
		/// </summary>
		public string GetPtCookieValue()
		{
			string value = Cookie.GetValue(PT_COOKIE_NAME);
			return string.IsNullOrEmpty(value) ? string.Empty : PT_COOKIE_NAME + "=" + value;
		}

		/// <summary>
		/// オンラインのセッションから抜ける.
		/// </summary>
		public void LeaveSession()
		{
			m_IsOnlineMode = false;
		}

		public void Request<T>(string url, Action<T> onComplete, string loadingMessage = null) where T : BaseModel, new()
		{
			StartCoroutine(RequestCoroutine<T>(url, onComplete, loadingMessage));
		}

		public void Request<TParam, T>(string url, TParam param, Action<T> onComplete, string loadingMessage = null) where T : BaseModel, new()
		{
			StartCoroutine(RequestCoroutine<TParam, T>(url, param, onComplete, loadingMessage));
		}

		public IEnumerator RequestCoroutine<T>(string url, Action<T> onComplete, string loadingMessage = null) where T : BaseModel, new()
		{
			return Send<T>(url, null, onComplete);
		}

		public IEnumerator RequestCoroutine<TParam, T>(string url, TParam param, Action<T> onComplete, string loadingMessage = null) where T : BaseModel, new()
		{
			return Send<T>(url, JsonConvert.SerializeObject(param), onComplete);
		}

		/// <summary>
		/// アセット群を取得. The assets come through the ResourceManager from the Resources
		/// folder; without isCache they are not kept there after the callback. A failed asset
		/// makes the callback get null.
		/// </summary>
		public IEnumerator RequestAssetsCoroutine(List<string> paths, Action<AssetsModel> onComplete, bool isCache)
		{
			AssetsModel assets = null;
			yield return Singleton<ResourceManager>.I.LoadAsync(paths, this, (a) => { assets = a; }, true, !isCache, false);
			foreach (KeyValuePair<string, AssetModel> pair in assets.results)
			{
				if (pair.Value.Error == Error.None)
				{
					s_CachedVersions[GetRequestURL(pair.Key, false)] = GetAssetVersion(pair.Key);
				}
			}
			if (onComplete != null)
			{
				onComplete(assets.Error == Error.None ? assets : null);
			}
		}

		IEnumerator Send<T>(string url, string json, Action<T> onComplete) where T : BaseModel, new()
		{
			string requestUrl = APP_HOST + url;
			Debug.Log("[Network] request: " + requestUrl);
			Task<string> task = Post(requestUrl, json);
			// The reply is waited for frame by frame, so the game keeps running meanwhile.
			while (!task.IsCompleted)
			{
				yield return null;
			}

			T model = null;
			if (task.Status == TaskStatus.RanToCompletion)
			{
				try
				{
					model = JsonConvert.DeserializeObject<T>(task.Result);
				}
				catch (Exception e)
				{
					Debug.LogWarning("[Network] reply of " + url + " not readable: " + e.Message);
				}
			}
			else
			{
				Exception e = (task.Exception != null) ? task.Exception.GetBaseException() : null;
				Debug.LogWarning("[Network] request " + url + " failed: " + ((e != null) ? e.Message : "canceled"));
			}
			if (model == null)
			{
				model = new T();
				model.Error = Error.Unknown;
			}

			ReceiveToken();
			if (Singleton<GlobalDataManager>.IsValid())
			{
				model.Apply();
			}
			if (onComplete != null)
			{
				onComplete(model);
			}
		}

		/// <summary>
		/// サーバーが新しいセッショントークンを設定していたら保持し、アカウントに保存する
		/// (the account's token survives a restart).
		/// </summary>
		void ReceiveToken()
		{
			string token = Cookie.GetValue(Cookie.TOKEN_NAME);
			if (string.IsNullOrEmpty(token) || token == m_TokenTemp)
			{
				return;
			}
			m_TokenTemp = token;
			if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Account.token != token)
			{
				Singleton<GlobalDataManager>.I.m_Account.token = token;
				SaveData.SetData<GlobalDataManager.Account>(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
				SaveData.Save();
			}
		}

		static async Task<string> Post(string url, string json)
		{
			if (s_Client == null)
			{
				HttpClientHandler handler = new HttpClientHandler();
				handler.CookieContainer = Cookie.Container;
				handler.UseCookies = true;
				s_Client = new HttpClient(handler);
			}
			HttpResponseMessage response;
			if (json == null)
			{
				response = await s_Client.GetAsync(url).ConfigureAwait(false);
			}
			else
			{
				response = await s_Client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false);
			}
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
		}
	}
}
