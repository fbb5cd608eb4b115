/*
 * Tests the crystal shop: the server's product list, store details merged into it, and the failure
 * paths that close the shop. Native.Replies works as the queue of calls between game and store. A
 * test waits until the game has queued something there, clears it, and then enqueues the store's
 * answer by hand or leaves it unanswered. OpenShop and Rows reach the shop through the gacha
 * screen and read its product rows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PurchaseTests
{
	/// <summary>
	/// A two-product server reply shared by every test below.
	/// </summary>
	static readonly object ShopList = new { result = new { shopList = new[] {
		new { productId = "crystal_5", name = "5 Crystals", priceText = "120 yen", crystalNum = 5 },
		new { productId = "crystal_60", name = "60 Crystals", priceText = "1200 yen", crystalNum = 60 } } } };

	// The crystal shop from the gacha's Purchase button.
	static UI_Purchase OpenShop()
	{
		ItemsPlayer.Press(ItemsPlayer.Find<UI_Gacha>(), "Page Top/Button Purchase");
		return ItemsPlayer.Find<UI_Purchase>();
	}

	static List<string> Rows(UI_Purchase purchase, string label)
	{
		// One Grid child per product, and the text of the named label from each row.
		return purchase.transform.Find("Grid").Cast<Transform>().Select(t => t.Find(label).GetComponent<UILabel>().text).ToList();
	}

	[Fact]
	public void TheStoresOwnDetailsReplaceTheServersForTheirProduct()
	{
		using var h = new GameHarness();
		OutGameSetup.Managers();
		h.Reply("ajax/gold/purchaseitemlist", ShopList);
		UserPurchaseItemListModel.Param list = null;
		Singleton<PurchaseListManager>.I.RequestUserPurchaseItemList(l => list = l);
		// the store answers with its own price for one product
		Assert.True(GameHarness.RunUntil(() => Native.Replies.Count > 0));
		Native.Replies.Clear();
		// The reply carries a callback name and a JSON body, and here it gives details for
		// crystal_60 only.
		Native.Replies.Enqueue(new KeyValuePair<string, string>("OnReceivePurchaseDetail",
			"{\"details\":[{\"productId\":\"crystal_60\",\"price\":9.99,\"description\":\"$9.99\",\"title\":\"60 Crystals (store)\",\"currencyCode\":\"USD\"}]}"));
		Assert.True(GameHarness.RunUntil(() => list != null));
		// Only crystal_60 takes the store's price, so crystal_5 keeps the server's "120 yen".
		Assert.Equal(new[] { "120 yen", "$9.99" }, list.shopList.Select(i => i.priceText));
		Assert.Equal("USD", list.shopList[1].currencyCode);
		// crystalNum still comes from the server's list.
		Assert.Equal(60, list.shopList[1].crystalNum);
	}

	[Fact]
	public void WithoutTheListTheShopClosesUnpaid()
	{
		using var h = new GameHarness();
		OutGameSetup.Managers();
		OutGameSetup.OpenGacha(h);

		// the server has no list
		OpenShop();
		// With no purchaseitemlist reply registered, the game shows a dialog, and OK closes the
		// shop.
		OutGameSetup.Answer("OnButtonOK");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_Purchase>() == null));

		// the store never answers: given up after 20 seconds
		h.Reply("ajax/gold/purchaseitemlist", ShopList);
		OpenShop();
		Assert.True(GameHarness.RunUntil(() => Native.Replies.Count > 0));
		Native.Replies.Clear();
		// 19 s is converted into frames, and no dialog may appear during that span; the next
		// Answer then waits for the dialog that follows.
		Assert.False(GameHarness.RunUntil(() => Singleton<UIManager>.I.CommonUI.IsOpenDialog(), (int)(19f / EngineLoop.frameTime)));
		OutGameSetup.Answer("OnButtonOK");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_Purchase>() == null));
	}

	// From the gacha's Purchase button: the server's products are listed (the store knows none of
	// them here), a product tap asks the server, the store sells nothing, the user is told, the
	// crystals stay; Close shuts the shop.
	[Fact]
	public void TheGachasShopAsksTheServerEndsUnpaidAndCloses()
	{
		using var h = new GameHarness();
		PlayerModel.Param player = ItemsPlayer.Boot();
		OutGameSetup.OpenGacha(h);
		h.Reply("ajax/gold/purchaseitemlist", ShopList);
		UI_Purchase purchase = OpenShop();
		Assert.True(GameHarness.RunUntil(() => Rows(purchase, "Label Name").Count == 2));
		Assert.Equal(new[] { "5 Crystals", "60 Crystals" }, Rows(purchase, "Label Name"));
		Assert.Equal(new[] { "120 yen", "1200 yen" }, Rows(purchase, "Label Price"));

		h.Reply("ajax/gold/canpurchase", new { result = new { } });
		// Checked before the tap, so the dialog answered next can only come from the purchase.
		Assert.False(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
		ItemsPlayer.Press(purchase, "Grid/crystal_60");
		OutGameSetup.Answer("OnButtonOK");
		Assert.Contains("\"productId\":\"crystal_60\"", h.Server.Received.Single(r => r.Key == "ajax/gold/canpurchase").Value);
		// The crystal count is unchanged at 100 after the failed purchase.
		Assert.Equal(100, player.status.crystal);
		Assert.False(Singleton<UIManager>.I.CommonUI.FrontalCollider);

		ItemsPlayer.Press(purchase, "Button Close");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_Purchase>() == null));
		Assert.Empty(EngineLoop.exceptions);
	}
}
