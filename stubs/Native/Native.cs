// Stand-in for the game's native plugin bridge (Native: store, local notifications, tracking,
// market links on the device): keeps the state the game sets and reads. The store answers
// unpaid: it knows no products, sells nothing and restores nothing.
using System.Collections.Generic;

public static class Native
{
	//!< 登録中のローカル通知 (type, title, desc, seconds from now).
	public static readonly List<KeyValuePair<int, string[]>> LocalNotifications = new List<KeyValuePair<int, string[]>>();

	//!< ネイティブからの返答 (method name, message), taken by NativeReceiver on the next frame as
	//!< UnitySendMessage would deliver them.
	public static readonly Queue<KeyValuePair<string, string>> Replies = new Queue<KeyValuePair<string, string>>();

	public static void CheckReferrerSendToAppBrowser()
	{
	}

	public static void TrackAdjustSessionStartEvent()
	{
	}

	public static void RegisterLocalNotification(int type, string title, string desc, int seconds)
	{
		LocalNotifications.Add(new KeyValuePair<int, string[]>(type, new string[] { title, desc, seconds.ToString() }));
	}

	public static void CancelAllLocalNotification()
	{
		LocalNotifications.Clear();
	}

	public static void launchMyselfMarket()
	{
	}

	//!< 課金の種類. 0: no store on this machine.
	public static int GetPurchaseType()
	{
		return 0;
	}

	public static void RestorePurchasedItem(bool isPurchaseFailed)
	{
	}

	/// <summary>
	/// 課金アイテムの詳細を要求. The store answers with no product details.
	/// </summary>
	public static void GetPurchaseData()
	{
		Replies.Enqueue(new KeyValuePair<string, string>("OnReceivePurchaseDetail", "{\"details\":[]}"));
	}

	/// <summary>
	/// 課金アイテムの購入. The store answers with an empty receipt: nothing was bought.
	/// </summary>
	public static void Purchase(string productId)
	{
		Replies.Enqueue(new KeyValuePair<string, string>("OnReceivePurchaseResult", string.Empty));
	}
}
