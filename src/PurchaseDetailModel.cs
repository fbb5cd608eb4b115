/*
 * Lists product details: id, price, currency code, title and description. Unlike the other lists,
 * details starts null.
 */
using System.Collections.Generic;

public class PurchaseDetailModel
{
	public class Detail
	{
		public string productId;

		public double price;

		public string description;

		public string title;

		public string currencyCode;
	}

	public List<PurchaseDetailModel.Detail> details;
}
