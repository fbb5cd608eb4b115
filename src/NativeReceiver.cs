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
			}
		}
	}
}
