// The shop (gold, girly and exchange purchases, real-money girly that ends unpaid), the stage's girly
// pop-up, the gacha, sharing to Twitter/LINE and the in-app web view.
using System;
using System.IO;
using System.Linq;
using Scene;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test starts its scene with Game.StartAt, taps paths and checks the text dump, the
	/// requests sent and the server state, and ends with NoExceptions.
	/// </summary>
	public class ShopTests
	{
		/// <summary>
		/// Row is used on the first shop row shown, so the tests sort or switch tabs until the row
		/// they want is first.
		/// </summary>
		const string S = "UI/Parents/Shop/", Row = S + "ScrollView/Content/ShopElement(Clone)/", G = "UI/Parent/GachaList/";

		static string Look() { return Game.Run("look"); }
		/// <summary>The item names of the rows shown, top to bottom.</summary>
		static string[] Rows() { return Look().Split('\n').Where(l => l.Contains("/textItemName: ")).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray(); }
		static void Tap(string path, float wait = 1f)
		{
			Assert.Equal("", Game.Run("tap " + path));
			// After every tap the host runs for wait seconds, one by default, so pop-ups and
			// requests can finish.
			Host.RunSeconds(wait);
		}
		static void Sort(int button)
		{
			Tap(S + "SortButton");
			// The sort choice is tapped with no wait, since the OK tap that follows runs the host.
			Tap(S + "SortPopUp/Sort" + button + "/button", 0);
			Tap(S + "SortPopUp/OKButton");
		}
		static void OpenShop(Action<GameServer.Server> setUp = null)
		{
			Game.StartAt("Shop", setUp);
			// The shop is ready once at least one row is shown.
			Assert.True(Game.Until(() => Rows().Length > 0));
		}
		/// <summary>
		/// Exceptions are turned into strings so that a failure prints them.
		/// </summary>
		static void NoExceptions() { Assert.Empty(Host.Exceptions.Select(e => e.ToString())); }
		/// <summary>
		/// Server user "1" is the player created at start.
		/// </summary>
		static System.Text.Json.Nodes.JsonNode User() { return Game.Server.State["users"]["1"]; }

		[Fact]
		public void ShopTabsPagesAndSortThenBuysWithGoldAndAnExchangeItemClosingEachResult()
		{
			OpenShop();
			Assert.Equal(new[] { "ネクタイ", "招き猫", "でか網" }, Rows());
			Tap(S + "Tabs/Tab1/tab");
			// Tab 1 holds 12 items: 10 on page 1 and 2 on page 2.
			Assert.Equal(10, Rows().Length);
			Assert.Contains("_pageText: 1/2", Look());
			Tap(S + "Page/_nextButton");
			Assert.Equal(new[] { "洋室", "ビール" }, Rows());
			Sort(1);
			// Sort 1 leaves four rows, with beer first.
			Assert.Equal(new[] { "ビール", "焼き鳥", "ネクタイ", "ビール" }, Rows());

			// Beer costs 100 gold, taking money from 1000 to 900; shop item 101 is sent and the
			// shop data is fetched a second time.
			Tap(Row + "Has/BuyButton");
			Assert.Contains("ビールを\n1個購入しますか？\n\n消費ゴールド\n100", Game.Texts());
			Tap("UI/Parents/MsgPopUp/PopUp/OKButton", 2);
			Assert.Contains("購入完了", Game.Texts());
			Assert.Contains("購入しました。", Game.Texts());
			Assert.Equal("101", Game.Sent("shop_buydata").Single()["shop_id"]);
			Assert.Contains("Header/MoneyTxt: 900", Look());
			Assert.Equal(2, Game.Sent("shop_shopdata").Length);
			Tap("UI/Parents/PopUpShopResult(Clone)/OKButton");
			Assert.DoesNotContain("購入完了", Game.Texts());

			Tap(S + "Tabs/Tab2/tab");
			Assert.Equal(new[] { "焼き鳥", "招き猫" }, Rows());
			// In the exchange tab, yakitori costs 2 beers; shop item 301 is sent and the server's
			// stock of item 1 ends at 2.
			Tap(Row + "Has/BuyButton");
			Assert.Contains("焼き鳥を\n1個購入しますか？\n\n消費アイテム\nビール\n2個", Game.Texts());
			Tap("UI/Parents/MsgPopUp/PopUp/OKButton", 2);
			Assert.Contains("購入完了", Game.Texts());
			Assert.Equal("301", Game.Sent("shop_buydata")[1]["shop_id"]);
			Assert.Equal(2, (int)User()["evolve_list_data"].AsArray().First(i => (int)i["item_id"] == 1)["item_num"]);
			NoExceptions();
		}

		[Fact]
		public void TooLittleGirlyOrExchangeItemsShowsTheShortageAndSendsNothing()
		{
			OpenShop();
			// Sort 2 leaves only the lucky-cat row, which costs more girly than the player has.
			Sort(2);
			Assert.Equal(new[] { "招き猫" }, Rows());
			Tap(Row + "Has/BuyButton");
			Tap("UI/Parents/MsgPopUp/PopUp/OKButton");
			Assert.Contains("ガーリーが不足しています。", Game.Texts());
			Tap("UI/Parents/MsgPopUp/PopUp/OKButton");

			Tap(S + "Tabs/Tab2/tab");
			Sort(2);
			Tap(Row + "Has/BuyButton");
			// In the exchange tab the same row costs 3 slow gels, which the player lacks, so no
			// purchase request is sent.
			Assert.Contains("招き猫を\n1個購入しますか？\n\n消費アイテム\nスロージェル\n3個", Game.Texts());
			Tap("UI/Parents/MsgPopUp/PopUp/OKButton");
			Assert.Contains("スロージェルが不足しています。", Game.Texts());
			Assert.Empty(Game.Sent("shop_buydata"));
			NoExceptions();
		}

		[Fact]
		public void BuyingGirlyWithRealMoneyEndsUnpaidAndCancelsTheReservation()
		{
			OpenShop();
			Tap(S + "Tabs/Tab3/tab");
			Assert.Equal(new[] { "おとめ成分 10個", "おとめ成分 55個", "おとめ成分 120個" }, Rows());
			// The real-money button sends a reservation, the store purchase ends cancelled with
			// error 4, and OK sends the reservation cancel.
			Tap(Row + "BuyButton");
			Assert.Equal("girly_010", Game.Sent("shop_buygirlytmp").Single()["product_id"]);
			Assert.Contains("キャンセルしました。\n\nErrorCode:4", Game.Texts());
			Tap("UI/MsgPopUp/PopUp/OKButton");
			Assert.Equal("1001", Game.Sent("shop_buygirlytmpcancel").Single()["buy_tmpid"]);
			Assert.Empty(Game.Sent("shop_buygirly"));
			// The purchase is never completed, the server keeps no reservation, the indicator is
			// gone and girly stays at 30.
			Assert.Empty(Game.Server.State["girly_tmp"].AsArray());
			Assert.Null(GameObject.Find("UI/Indicator(Clone)"));
			Assert.Contains("Header/GirlyTxt: 30", Look());
			Assert.DoesNotContain("購入完了", Game.Texts());
			NoExceptions();
		}

		[Fact]
		public void StagesGirlyPopUpListsTheProductsAndAPurchaseEndsUnpaid()
		{
			const string M = "UI/Parents/MotherObjct_Mission/", O = "OverlayUI/";
			// Starting with 0 free girly means the retry after the failed mission cannot be paid.
			Game.StartAt("Mission", s => { s.State["new_user"]["tutorial"] = 13; s.State["new_user"]["user_data"]["free_girly"] = 0; });
			Assert.True(Game.Until(() => Game.Texts().Contains("1/1")));
			Tap(M + "ScrollView/Content/Node0/Content/Receipt/Button");
			Tap(M + "DeckEditPopUp/OKButton", 0);
			Tap(M + "DeckEditPopUp/GoToMapPopup/OKButton");
			Assert.True(Game.Until(() => GameObject.Find(O + "GameEnd/Button") != null));
			Tap(O + "GameEnd/Button");
			Tap(O + "MsgPopUp/PopUp/OKButton", 3);
			Tap(O + "MissionFailed/BtnRetry");
			Tap(O + "ConfirmPopupWindow/BtnOk");
			// The retry is sent as shop item 200; after the shortage question, the product pop-up
			// lists the same three products.
			Assert.Equal("200", Game.Sent("shop_buydata").Single()["shop_id"]);
			Assert.Contains("ガーリーが不足しています。\nガーリーを購入しますか？", Game.Texts());
			Tap(O + "MsgPopUp/PopUp/OKButton", 2);
			Assert.Equal(new[] { "おとめ成分 10個", "おとめ成分 55個", "おとめ成分 120個" }, Rows());
			Tap(O + "ProductPopUp(Clone)/PopUp/List/ShopElement(Clone)/BuyButton");
			Assert.Equal("girly_010", Game.Sent("shop_buygirlytmp").Single()["product_id"]);
			Assert.Contains("キャンセルしました。\n\nErrorCode:4", Game.Texts());
			Tap(O + "MsgPopUp/PopUp/OKButton");
			Assert.Equal("1001", Game.Sent("shop_buygirlytmpcancel").Single()["buy_tmpid"]);
			Assert.Empty(Game.Sent("shop_buygirly"));
			// The purchase ends unpaid as in the shop, so paid girly stays 0.
			Assert.Equal(0, (int)User()["user_data"]["toll_girly"]);
			NoExceptions();
		}

		[Fact]
		public void GirlyPastTheHoldingLimitIsRefusedBeforeTheStore()
		{
			// Paid girly of 99999990 is so close to the limit that a purchase is refused before
			// any reservation is sent.
			OpenShop(s => s.State["new_user"]["user_data"]["toll_girly"] = 99999990);
			Tap(S + "Tabs/Tab3/tab");
			Tap(Row + "BuyButton");
			Assert.Contains("これ以上、購入できません。", Game.Texts());
			Assert.Empty(Game.Sent("shop_buygirlytmp"));
			NoExceptions();
		}

		[Fact]
		public void GachaDrawSendsTheTicketRevealsTheCardsAndLoadsTheResult()
		{
			Game.StartAt("GachaList");
			Assert.True(Game.Until(() => Game.Texts().Contains("3 枚")));
			// The three ticket counts are shown in button order.
			Assert.Equal(new[] { "2 枚", "0 枚", "3 枚" }, Game.Texts().Where(t => t.EndsWith(" 枚")));
			Tap(G + "GachaButton2");
			Assert.Contains("11連ガチャを引きますか？", Game.Texts());
			// The 11-draw uses 3 tickets of ticket 11.
			Assert.Contains("3 枚消費", Game.Texts());
			Tap(G + "MsgPopup/PopUp/OKButton");
			Assert.True(Game.Until(() => Host.ActiveScene == "Gacha"));
			Assert.Equal("11", Game.Sent("puzzle_gacha").Single()["ticket_id"]);
			Assert.Equal(11, GachaListManager._gachaResult.Count);
			// The result list holds 11 cards, and the selected ticket count drops to 0.
			Assert.Equal(0, GachaListManager._getSelectTicketCnt);

			Host.RunSeconds(4);
			// Dragging the knob down opens the door, after which each drawn card's sprite must
			// appear in turn.
			Game.Run("drag UI/Gacha/Room/Door/DoorKnob 0 -40");
			foreach (var drawn in GachaListManager._gachaResult)
				Assert.True(Game.Until(() => Game.Run("look UI/Gacha/GachaObj").Contains(" sprite " + drawn.graphic + "\n"), 10), drawn.graphic);
			Tap("UI/Gacha/_gachaSkipBtn", 0);
			Assert.True(Game.Until(() => Host.ActiveScene == "GachaResult", 5));
			// The server's stock of ticket 11 goes from 3 to 0.
			Assert.Equal(0, (int)User()["tickets"].AsArray().First(t => (int)t["ticket_id"] == 11)["num"]);
			NoExceptions();
		}

		[Fact]
		public void GachaWithoutTicketsShowsTheServersCaution()
		{
			Game.StartAt("GachaList");
			Assert.True(Game.Until(() => Game.Texts().Contains("3 枚")));
			Tap(G + "GachaButton1");
			Tap(G + "MsgPopup/PopUp/OKButton", 2);
			// The request is sent; the server's caution is shown and the scene stays on the list.
			Assert.Equal("1", Game.Sent("puzzle_gacha").Single()["ticket_id"]);
			Assert.Contains("チケットを所持していません。", Game.Texts());
			Assert.Equal("GachaList", Host.ActiveScene);
			NoExceptions();
		}

		[Fact]
		public void HomeMenuSharesToTwitterWithAScreenshotAndToLine()
		{
			// The static capture fields are cleared so that the checks see only this test's
			// shares.
			SocialConnector.lastText = SocialConnector.lastImagePath = null;
			Game.StartAt("Home");
			const string menu = "UI/Parents/MotherObjct_Home/MenuBar/";
			Tap(menu + "OpenButton");
			Tap(menu + "Content/TwitterBtn");
			// The Twitter share waits for the screenshot file, which must exist on disk.
			Assert.True(Game.Until(() => SocialConnector.lastImagePath != null, 5));
			Assert.Equal(SocialConnector.ServiceType.TWITTER, SocialConnector.lastService);
			Assert.Contains("Myおやじマンションを公開！\n", SocialConnector.lastText);
			Assert.True(File.Exists(SocialConnector.lastImagePath));
			Tap(menu + "Content/LineBtn");
			Assert.Equal(SocialConnector.ServiceType.LINE, SocialConnector.lastService);
			// The LINE text carries a URL-encoded line break.
			Assert.StartsWith("おやじにハマり中✩%0D%0AおやじGirly(狩)+でおやじ集めしない？", SocialConnector.lastText);
			NoExceptions();
		}

		[Fact]
		public void InformationOpensInTheWebViewClosesAndShowsTheErrorWhenTheLoadFails()
		{
			const string page = "UI/Parent/InfomationPopUp", button = "UI/Parent/EtcMenu/Infomation_Btn";
			// The process id keeps the temp file name apart from other runs.
			var file = Path.Combine(Path.GetTempPath(), "oyaji-info-" + Environment.ProcessId + ".html");
			File.WriteAllText(file, "<html><body>お知らせ</body></html>");
			// The environment variable points the information page at the temp file; the finally
			// block clears it and deletes the file.
			Environment.SetEnvironmentVariable("OYAJI_INFO_URL", "file://" + file);
			try
			{
				Game.StartAt("EtcMenu");
				Tap(button);
				var view = UnityEngine.Object.FindObjectOfType<UniWebView>();
				Assert.Equal("file://" + file, view.url);
				Assert.True(view.shown);
				Assert.NotNull(GameObject.Find(page));
				Tap(page + "/Deleate_Btn");
				Assert.Null(UnityEngine.Object.FindObjectOfType<UniWebView>());
				Assert.Null(GameObject.Find(page));
			}
			finally { Environment.SetEnvironmentVariable("OYAJI_INFO_URL", null); File.Delete(file); }

			// Reloaded with no variable set, the page fails to load: the connection error is shown
			// and no web view or page is left.
			UnityEngine.SceneManagement.SceneManager.LoadScene("EtcMenu");
			Host.RunSeconds(1);
			Tap(button);
			Assert.Contains("通信エラーが発生しました。\n電波状況の良いところで再度お繋ぎください。", Game.Texts());
			Assert.Null(UnityEngine.Object.FindObjectOfType<UniWebView>());
			Tap("UI/MsgPopUp/PopUp/OKButton");
			Assert.Null(GameObject.Find(page));
			NoExceptions();
		}
	}
}
