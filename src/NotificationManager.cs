/*
 * Shows a notice page in an embedded web view and reacts to the messages the page sends back. Open
 * shows the UI object and adds a new WebViewObject component. It then passes the app version and
 * the network manager's cookie to the page, loads the URL and sizes the view from the margin
 * fractions. OnWebViewEvent dispatches on message prefixes to open external links, restore
 * purchases or change scenes, and most branches end in Close. Close destroys the web view, passes
 * a result string to the callback given to Open, and hides the UI.
 */
using UnityEngine;
using System;
using Network = App.Network;

/// <summary>
/// NotificationManager
/// </summary>
public class NotificationManager : Singleton<NotificationManager>
{

	#region -------------------- 定数定義 --------------------

	private const string COOKIE_PT_NAME = "wcatpt";
	private const string COOKIE_KEY_VERSION = "apv";

	#endregion // 定数定義

	#region -------------------- メンバ変数 --------------------

	/** WEBVIEW管理クラス */
	private WebViewObject m_WebViewObject = null;
	/** 名前登録画面 */
	private UI_InputUserName m_InputUserName = null;

	/** 外側のマージン（画面サイズに対する割合） */
	[SerializeField]
	private Rect m_Margine;

	/** 全てのUIを含んでいるゲームオブジェクト */
	[SerializeField]
	private GameObject m_UIObject;

	/** クローズ時に呼ばれるコールバック */
	private System.Action<string> m_OnClose;

	#region ボタンのon_click

	/** Button用 */
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name) {

			/** WEBVIEW - 戻るボタン */
			case "Button (btn_back) Notification":
				{
					// The page closes when the key-binding flag is off or the page has no history;
					// only when both hold does the back button step back inside the page.
					bool isTopPage = true;
					/** UIキーバインド */
					if (UIKeyBinding.isExecuted && m_WebViewObject.canGoBack()) {
						isTopPage = false;
					}

					/** お知らせトップならWEBVIEWを閉じる */
					if (isTopPage) {
						Close(string.Empty);
					}
					/** それ以外は履歴を戻る */
					else {
						m_WebViewObject.EvaluateJS("window.history.back()");
					}
				}
				break;
		}
	}

	#endregion // ボタンのon_click


	#endregion // メンバ変数

	#region -------------------- public関数 --------------------

	/** お知らせ画面呼び出し */
	public void Open(string url, System.Action<String> onClose = null)
	{
		m_OnClose = onClose;

		// ゲームオブジェクトをアクティブにしてから
		m_UIObject.SetActive(true);

		// Appends the purchase type as a purchasetype query parameter, so the page receives it
		// with the request.
		url = Util.AddGetParam(url, "purchasetype", Native.GetPurchaseType().ToString());

		Debug.Log("[Notification] Open: " + url);
		m_WebViewObject = gameObject.AddComponent<WebViewObject>();
		// A new component is created on each Open, and OnWebViewEvent is registered as its message
		// callback.
		m_WebViewObject.Init(OnWebViewEvent, string.Empty, string.Empty, string.Empty);

		// アプリバージョンをセットする
		m_WebViewObject.EvaluateJS("var appVersion='" + NetworkNative.getNativeVersionName() + "';");

		// NetworkManagerで保持しているCookieをセット
		m_WebViewObject.SetCookie(NetworkManager.APP_HOST, COOKIE_KEY_VERSION, NetworkNative.getNativeVersionName());
		if (Singleton<NetworkManager>.I.GetPtCookieValue() != string.Empty) {
			// The stored value is read as name=value: the text before the first '=' becomes the
			// cookie name and the next segment becomes its value.
			string[] words = Singleton<NetworkManager>.I.GetPtCookieValue().Split('=');
			m_WebViewObject.SetCookie(NetworkManager.APP_HOST, words[ 0 ], words[ 1 ]);
		}

		
		m_WebViewObject.LoadURL(url);
		
		m_WebViewObject.SetVisibility(true);

		// Margins are fractions of the screen: xMin 0.05 on a 1080-pixel-wide screen gives left
		// 54; right and bottom are taken from the rect's width and height fields.
		int left = (int)(Screen.width * m_Margine.xMin);
		int top = (int)(Screen.height * m_Margine.yMin);
		int right = (int)(Screen.width * m_Margine.width);
		int bottom = (int)(Screen.height * m_Margine.height);
		m_WebViewObject.SetMargins(left, top, right, bottom);
	}


	#region ---------- メッセージ処理 ----------

	/** WEBVIEWからのメッセージ処理 */
	void OnWebViewEvent(string msg)
	{
		// メッセージなし
		if (string.IsNullOrEmpty(msg)) {
			return;
		}

		if (msg.StartsWith("mailto:")) {
			Debug.Log("[mailto]:" + msg);
			Application.OpenURL(msg);

		} else if (msg.StartsWith("browser:")) {
            string url = msg.Replace("browser:", string.Empty);

			Debug.Log("[browser]:" + url);
			Application.OpenURL(url);

		} else if (msg.StartsWith("movie:")) {
            string par = msg.Replace("movie:", string.Empty);
			Debug.Log("[movie]:" + par);

			switch (par) {

			case "tutorial":
				// The tutorial movie is attached to the web view's m_OnDestroy callback before
				// Close(msg) below destroys that component; the skill case only closes the page.
				m_WebViewObject.m_OnDestroy = () =>{
					Util.PlayFullScreenMovie("tutorial_movie.mp4");
				};
				break;

			case "skill":
				// do nothing
				break;
			}

			Close(msg);

		} else if (msg.StartsWith("checkPurchase:")) {
			// The number after the prefix sets the flag: checkPurchase:1 gives true and any other
			// integer gives false; text that is not an integer makes int.Parse throw.
			bool isPurchaseFailed = (int.Parse(msg.Replace("checkPurchase:", string.Empty)) == 1 ? true : false);
			Debug.Log("[checkPurchase]:" + isPurchaseFailed);
			Native.RestorePurchasedItem(isPurchaseFailed);

		} else if (msg.StartsWith("goto:")) {
			Singleton<SoundManager>.I.Play(SoundManager.SE.decide);

			// Close runs first, so the open callback and the name check happen before the scene
			// change; an unknown goto target only closes the page.
			Close(msg);

			string par = msg.Replace("goto:", string.Empty);
			Debug.Log("[goto]:" + par);
            switch (par)
            {

            case "gacha" :
                SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
                break;

            case "portal" :
                SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
                break;

            case "inn" :
                // 酒場は出撃前の編成
				SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
                break;

			case "weapon":
				// 武器画面も出撃編成
				SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
				break;

            case "town":
                SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
                break;

			case "weapon_gacha":
				Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponGacha = true;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
				break;

			case "event_quest":
				Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = true;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
				break;

			case "purchase_item":
				Singleton<GlobalDataManager>.I.m_Environment.autoOpenPurchaseItem = true;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
				break;

			case "purchase_jewel":
				Singleton<GlobalDataManager>.I.m_Environment.autoOpenPurchaseCrystal = true;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
				break;
            }

		} else if (msg.StartsWith("close:")) {
			// お知らせ画面を閉じる
			Debug.Log("[close]:");
			Close(msg);

		} else if (msg.StartsWith("openOpinionBox:")) {
			// お知らせ画面を閉じてご意見箱を開く
			Debug.Log("[openOpinionBox]:");
			Close(msg);
			Singleton<OutGameManager>.I.Menu.OpenOpinionPage();
		}
		return;
	}

	#endregion // メッセージ処理

	/** WEBVIEWを閉じます */
	public void Close(string result)
	{
		// Destroy removes only the WebViewObject component, not this game object, and clearing the
		// field stops later calls from reaching the destroyed component.
		Destroy(m_WebViewObject);
		m_WebViewObject = null;

		// An exception from the callback is logged and not rethrown, and the callback is cleared
		// in either case, so it runs at most once per Open.
		try {
			m_OnClose?.Invoke(result);
		} catch (Exception e) {
			Debug.LogError(e);
		} finally {
			m_OnClose = null;
		}

		// チュートリアル中以外で名前未登録の場合は、名前登録フローに入る.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() == false) {
			if (Singleton<GlobalDataManager>.I.IsNameRegistered() == false) {
				popUpdateNameDialog();
			}
		}

		// ゲームオブジェクトを非アクティブ化（最後に行うこと）
		m_UIObject.SetActive(false);
	}

	/** 改行を返します */
	string getMailParCode(int num)
	{
		string par = string.Empty;

		for (int i = 0; i < num; ++i ) {
			// Each pass adds one percent-encoded CR LF pair: num 2 yields %0D%0A%0D%0A, and num 0
			// or less yields an empty string.
			par += "%0D%0A";
		}

		return par;
	}

	/** 記載URLから可変要素を置き換えて返します */
	public string ReplaceUrl(string srcUrl)
	{
		if (string.IsNullOrEmpty(srcUrl)) {
			return srcUrl;
		}

		string url = srcUrl;

		url = url.Replace("<uid/>", Singleton<GlobalDataManager>.I.m_Player.info.id.ToString());


		// リプレース後に存在している可能性があるダブルスラッシュはここで緩和
		int schemeIndex = url.IndexOf("://");
		string head = (schemeIndex >= 0) ? url.Substring(0, schemeIndex + 3) : string.Empty;
		url = head + url.Substring(head.Length).Replace("//", "/");

		return url;
	}

	#endregion // public関数

	void popUpdateNameDialog()
	{
	}
}
