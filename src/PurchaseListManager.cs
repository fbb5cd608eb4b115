/*
 * Builds the purchase list for the current user. The server list of items comes first; then the
 * native side is asked for store details, which are merged into matching items by productId. The
 * callback receives the merged list, or null when the server request fails, the native reply is
 * empty, or 20 seconds pass without a reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PurchaseListManager : Singleton<PurchaseListManager> {
	
	UserPurchaseItemListModel.Param m_UserPurchaseItemList;
	/// <summary>
	/// ユーザ毎のパーチェスアイテムリスト
	/// </summary>
	public UserPurchaseItemListModel.Param UserPurchaseItemList { get { return m_UserPurchaseItemList; } }
	
	/// <summary>
	/// プロダクトIDリストを外部に渡す
	/// </summary>
	public List<string> productIds { get { return UserPurchaseItemList.shopList.Select(x => x.productId).ToList(); } }
	/// <summary>
	/// 通貨記号を外部に渡す
	/// </summary>
    public string currencyCode
    {
        get
        {
			// Uses the first shop entry's currency code and returns null when the list is empty.
			UserPurchaseItemListModel.Param.Info info = UserPurchaseItemList.shopList.FirstOrDefault();
			if (info != null)
			{
				return info.currencyCode;
			}
			else
			{
				return null;
			}
        }
	}

	System.Action<UserPurchaseItemListModel.Param> m_OnComplete;
	
	/// <summary>
	/// ユーザ毎のパーチェスアイテムリスト の作成
	/// </summary>
	/// <param name="onComplete"></param>
	public void RequestUserPurchaseItemList(System.Action<UserPurchaseItemListModel.Param> onComplete) {
		
		// イベントハンドラ削除
		Singleton<NativeReceiver>.I.OnReceivePurchaseDetail -= DeserializeNative;
		
		m_OnComplete = onComplete;
		Singleton<NetworkManager>.I.Request<UserPurchaseItemListModel>(UserPurchaseItemListModel.URL, ret =>
		{
			switch(ret.Error)
			{
				case App.Network.Error.None:
				// アプリ内課金アイテム デシリアライズ
				m_UserPurchaseItemList = ret.result;
					
				// ネイティブより　課金リストを取得する。
				CheckNative();
				break;
				default:
				// パーチェスリストの取得に失敗した場合
				onComplete(null);
				break;
			}
		});
	}
	
	void CheckNative() {
		// The handler is subscribed before the native call so that a reply is not missed, and the
		// timeout starts at the same time.
		Singleton<NativeReceiver>.I.OnReceivePurchaseDetail += DeserializeNative;
		Native.GetPurchaseData();
		
		StartCoroutine(CheckTimeout());
	}
	
	void DeserializeNative(string json)
	{
		Debug.Log("[DeserializeNative] => " + json);
		// Stops the pending timeout so that it does not also report null after this reply.
		StopAllCoroutines();
		if (string.IsNullOrEmpty(json) == false)
		{
			PurchaseDetailModel purchaseDetailModel = JSONSerializer.Deserialize<PurchaseDetailModel>(json);
			foreach (var purchase in UserPurchaseItemList.shopList)
			{
				// Items with no matching native detail keep the values that came from the server.
				PurchaseDetailModel.Detail detail = purchaseDetailModel.details.Find(d => d.productId == purchase.productId);
				if (detail != null)
				{
					purchase.SetMarketData(detail);
				}
			}
			if (m_OnComplete != null)
			{
				m_OnComplete(m_UserPurchaseItemList);
			}
		}
		else
		{
			if (m_OnComplete != null)
			{
				m_OnComplete(null);
			}
		}
	}
	
	IEnumerator CheckTimeout()
	{
		yield return new WaitForSeconds(20.0f);
		// If no reply arrives within 20 seconds, the handler is removed and the caller gets null.
		Singleton<NativeReceiver>.I.OnReceivePurchaseDetail -= DeserializeNative;
		if (m_OnComplete != null)
		{
			m_OnComplete(null);
		}
	}
}
