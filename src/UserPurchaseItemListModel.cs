/*
 * Lists purchasable shop items returned by the purchase item list endpoint. Store data can
 * overwrite each entry's display fields.
 */
using System.Collections.Generic;

public class UserPurchaseItemListModel : BaseModel {
	public UserPurchaseItemListModel.Param result = new UserPurchaseItemListModel.Param();

	public class Param {
		public class Info {
			public double price;
			public int priceIncludeTax;
			public string productId = string.Empty;
			public string priceText = string.Empty;
			public string name = string.Empty;
			public int crystalNum;
			public string currencyCode;
			public string iconImg = string.Empty;
			public int isPurchase = 1;
			public string subText = string.Empty;

			/// <summary>
			/// Copies only four fields from the store detail. priceText takes the detail's
			/// description rather than a price string. productId, priceIncludeTax, crystalNum,
			/// iconImg and the rest keep their received values.
			/// </summary>
			public void SetMarketData(PurchaseDetailModel.Detail detail)
			{
				this.priceText = detail.description;
				this.price = detail.price;
				this.name = detail.title;
				this.currencyCode = detail.currencyCode;
			}
		}

		public List<Info> shopList = new List<Info>();
	}
	
	public static string URL = "ajax/gold/purchaseitemlist";
}
