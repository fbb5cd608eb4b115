using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ネイティブからのメッセージ受信.
/// The native side answers on a later frame; each answer is handed to the listeners of its
/// event.
/// </summary>
public class NativeReceiver : Singleton<NativeReceiver>
{
	//!< 課金アイテム詳細(JSON)の受信.
	public event System.Action<string> OnReceivePurchaseDetail;
	//!< 購入結果の受信: the store's receipt, empty when nothing was bought.
	public event System.Action<string> OnReceivePurchaseResult;

	void Update()
	{
		while (Native.Replies.Count > 0)
		{
			KeyValuePair<string, string> reply = Native.Replies.Dequeue();
			switch (reply.Key)
			{
				case "OnReceivePurchaseDetail":
					if (OnReceivePurchaseDetail != null)
					{
						OnReceivePurchaseDetail(reply.Value);
					}
					break;
				case "OnReceivePurchaseResult":
					if (OnReceivePurchaseResult != null)
					{
						OnReceivePurchaseResult(reply.Value);
					}
					break;
			}
		}
	}
}
