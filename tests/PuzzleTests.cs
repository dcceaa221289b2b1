// The puzzle mini-game (start, orbs, round, result, top, shop), the game ranking, the picture book
// and the download screen's falling hearts.
using System;
using System.Linq;
using Common;
using Scene;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Drives the puzzle screens through scene loads, taps, drags and seeded server state, then
	/// checks shown texts, sent requests and server state. The round tests rebuild the 6x6 board
	/// from orb positions and search it for swaps, so the expected score can be worked out before
	/// the drag is made.
	/// </summary>
	public class PuzzleTests
	{
		/// <summary>
		/// Root path of the start screen. The item frames, the explain text and the start pop-up
		/// all sit under it.
		/// </summary>
		const string Start = "UI/Parents/PuzzleGameStart";
		/// <summary>A round's score per orb colour: the slotted orbs of the seed (orbs 1, 2 (+1), 3, 5, 4).</summary>
		static readonly int[] Base = { 100, 130, 150, 100, 200 };

		/// <summary>
		/// GameObject.Find returns null for a missing object, so the chained GetComponent throws.
		/// Tests that may read before the object exists first wait on Find with Game.Until.
		/// </summary>
		static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

		[Fact]
		public void GameStartShowsHeldItemsKeepsTwoPicksAndStartsARound()
		{
			Game.StartAt("PuzzleGameStart");
			// The fourth frame's count must exist before all four counts are read.
			Assert.True(Game.Until(() => GameObject.Find(Start + "/Items/Frame3/num") != null));
			// Frame i shows the held count of puzzle item i from the seeded state.
			Assert.Equal(new[] { "2", "1", "1", "1" }, Enumerable.Range(0, 4).Select(i => Text(Start + $"/Items/Frame{i}/num")));
			Assert.Null(GameObject.Find(Start + "/Items/Frame4"));   // the orb shard (type 1) is no puzzle item
			// After the picks, frames 1 and 3 each show one less than before, and frame 0 is back
			// to 2. A picked item is taken off the shown count, and putting it back restores it.
			foreach (var f in new[] { 0, 1, 3 }) Game.Run($"tap {Start}/Items/Frame{f}/itemParent");
			// The third pick puts the first back.
			Assert.Equal(new[] { "2", "0", "1", "0" }, Enumerable.Range(0, 4).Select(i => Text(Start + $"/Items/Frame{i}/num")));
			Assert.Equal("しばらく時間が止まる。", Text(Start + "/Explain"));
			Game.Run($"tap {Start}/StartButton");
			// The pop-up reads the seeded 1000 gold and 20 stamina.
			Assert.Equal("消費するアイテム\n所持ゴールド:1000\n現在スタミナ:20", Text(Start + "/StartPopUp/Message"));
			Game.Run($"tap {Start}/StartPopUp/StaminaButton");
			// The stamina start both sends puzzle_maingame and loads the Puzzle scene; the test
			// waits for both.
			Assert.True(Game.Until(() => Game.Sent("puzzle_maingame").Length > 0) && Host.ActiveScene == "Puzzle");
			var sent = Game.Sent("puzzle_maingame").Single();
			// The two item ids are the frame numbers that stayed picked (1 and 3). "type" is the
			// value this request carries for a stamina start.
			Assert.Equal(("1", "3", "0"), (sent["item_id1"], sent["item_id2"], sent["type"]));
		}

		[Fact]
		public void GameStartStopsOnNoItemTooLittleGoldOrStaminaAndRefillsStamina()
		{
			// The seed mutator runs before the scene starts: 3 stamina, and none of item 2.
			Game.StartAt("PuzzleGameStart", s =>
			{
				s.State["new_user"]["user_data"]["now_stamina"] = 3;
				s.State["new_user"]["puzzle_items"][2]["num"] = 0;
			});
			Assert.True(Game.Until(() => GameObject.Find(Start + "/Items/Frame2/num") != null));
			Game.Run($"tap {Start}/Items/Frame2/itemParent");   // none held: the shop is offered
			Assert.Equal("アイテムを所持していません。\nショップで購入しますか？", Text("UI/MiniGamePopup/Detail"));
			// Each dismissed mini-game pop-up is followed by a one-second wait before the start
			// pop-up is tapped again.
			Game.Run("tap UI/MiniGamePopup/CancelBtn");
			Game.Run("wait 1");
			Game.Run($"tap {Start}/StartPopUp/GoldButton");   // 1000 gold of 5000
			Assert.Equal("ゴールドが足りません。", Text("UI/MiniGamePopup/Detail"));
			Game.Run("tap UI/MiniGamePopup/OkBtn");
			Game.Run("wait 1");
			Game.Run($"tap {Start}/StartPopUp/StaminaButton");   // 3 stamina of 7: a refill for 3 girly is offered
			Assert.Equal(("スタミナ不足", "スタミナが足りません。\n 3ガーリーを消費して \n スタミナを全回復しますか? \n 現在のガーリー：30"),
				(Text("UI/MiniGamePopup/Title"), Text("UI/MiniGamePopup/Detail")));
			Game.Run("tap UI/MiniGamePopup/OkBtn");
			// Once the refill is accepted, the header must reach the full 20 / 20.
			Assert.True(Game.Until(() => Text("UI/Parents/Header/Stamina") == "20 / 20"));
			// The refill goes through shop_buydata with shop id 300.
			Assert.Equal("300", Game.Sent("shop_buydata").Single()["shop_id"]);
			// The refill alone starts no round. A second tap of the same button is needed.
			Assert.Empty(Game.Sent("puzzle_maingame"));
			Game.Run($"tap {Start}/StartPopUp/StaminaButton");
			Assert.True(Game.Until(() => Host.ActiveScene == "Puzzle"));
		}

		[Fact]
		public void OrbSetListsEachElementSendsTheSlotsAndShowsARefusedSlot()
		{
			// The first tab lists the red orbs plus the rainbow orb.
			Game.StartAt("OrbSet");
			Assert.True(Game.Until(() => Orbs().Length == 2));
			Assert.Equal(new[] { "100", "180" }, Orbs().Select(BaseNum));   // red and the rainbow that fits every slot
			Game.Run("tap UI/OrbSet/Tabs/Tab1");
			Assert.True(Game.Until(() => Orbs().Select(BaseNum).SequenceEqual(new[] { "130", "180" })));   // blue: 120 and 10 for its +1
			// The rows share names, so a path tap cannot pick one; Click sends the pointer event
			// straight to the row.
			Click(Orbs()[0]);
			Assert.Equal(("青おやじ石+1", "<color=#FF3C3CFF> レベル：1</color>", "次のレベルまで：150", "0 / 150"),
				(Text("UI/OrbSet/OrbSetPopup/orbName"), Text("UI/OrbSet/OrbSetPopup/orbLevel"), Text("UI/OrbSet/OrbSetPopup/orbExp"), Text("UI/OrbSet/OrbSetPopup/orbExpTxt")));
			Assert.False(GameObject.Find("UI/OrbSet/OrbSetPopup/setButton").GetComponent<Button>().interactable);   // already in slot 1
			// Emptying slot 0 takes the red orb out. The submit then fails with the pop-up asking
			// for a red orb.
			Game.Run("tap UI/OrbSet/Slate/Slot0/ResetButton");
			Game.Run("tap UI/OrbSet/SubmitButton");
			Assert.True(Game.Until(() => Game.Texts().Contains("赤色のオーブ\nをセットしてください。")));
			Assert.Equal("セット失敗", Text("UI/MiniGamePopup/Title"));
			Assert.True(Game.Until(() => Orbs().Length == 2));
			// Row 1 is the rainbow orb. It can take the emptied red slot, so the second submit
			// succeeds.
			Click(Orbs()[1]);
			Assert.Equal("虹おやじ石", Text("UI/OrbSet/OrbSetPopup/orbName"));
			Game.Run("tap UI/OrbSet/OrbSetPopup/setButton");
			Game.Run("tap UI/OrbSet/SubmitButton");
			Assert.True(Game.Until(() => Host.ActiveScene == "PuzzleGameStart"));
			// The last orb_array sent reads slot by slot. Slot 0 now holds orb 6 in place of orb
			// 1, and the others keep the seed's order 2, 3, 5, 4.
			Assert.Equal("[6,2,3,5,4]", "[" + string.Join(",", Game.Sent("puzzle_orborganizationupdate").Last().Json("orb_array").AsArray().Select(x => x["orb_id"])) + "]");
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>
		/// Only active children count, so the length matches the rows on screen.
		/// </summary>
		static GameObject[] Orbs() => GameObject.Find("UI/OrbSet/OrbScrollView").transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToArray();
		static string BaseNum(GameObject orb) => orb.transform.Find("BaseNum").GetComponent<Text>().text;
		/// <summary>A tap on one of several like-named objects (a list's rows).</summary>
		static void Click(GameObject go) { ExecuteEvents.Execute(go, new PointerEventData(), ExecuteEvents.pointerClickHandler); Host.Frame(); }

		[Fact]
		public void ResultShowsScoresRaisesOrbLevelsAndEveryThirdReturnShowsAnAd()
		{
			const string r = "UI/Parents/PuzzleResult";
			// These static fields are set before the scene loads, in place of a finished round.
			Game.StartAt("PuzzleResult", s => { PuzzleResultManager._score = 25000; PuzzleResultManager._combo = 12; });   // what the round hands over
			var skip = GameObject.Find(r + "/SkipButton");
			// The skip button hides when the count-up ends, so its going inactive marks the final
			// values. The count-up can take up to 30 seconds.
			Assert.True(Game.Until(() => !skip.activeSelf, 30));
			Assert.Equal(new[] { "25,000", "12", "250pt", "25,000", "25,000" },
				new[] { "_scoreTxt", "_maxCombo", "_eventPoint", "_monthHighScore", "_soFarHighScore" }.Select(f => Text(r + "/" + f)));
			Assert.NotNull(GameObject.Find(r + "/NewRecord"));
			// Each slotted orb got 250 exp: red N 120 -> 370 passes level 2's 200, blue R and green SR pass level 1, gold UR not.
			Assert.Equal(new[] { "Lv.3", "Lv.2", "Lv.2", "Lv.2", "Lv.1" }, Enumerable.Range(0, 5).Select(i => Text(r + $"/Orbs/Orb{i}/level")));
			// The scene is reloaded before each later visit. Each load posts puzzle_results again,
			// so visit n waits for n posts.
			for (int visit = 1; visit <= 3; visit++)
			{
				if (visit > 1)
				{
					UnityEngine.SceneManagement.SceneManager.LoadScene("PuzzleResult");
					Assert.True(Game.Until(() => Game.Sent("puzzle_results").Length == visit));
				}
				// On visit 2 the red orb's further experience reaches its top level. The skip
				// button is then gone entirely, not just inactive.
				if (visit == 2)
				{   // the red orb passes 600, its top level's start: MAX, and the count-up ends
					Assert.True(Game.Until(() => GameObject.Find(r + "/SkipButton") == null, 30));
					Assert.NotNull(GameObject.Find(r + "/Orbs/Orb0/levelMax"));
				}
				Game.Run($"tap {r}/ReturnButton");
				Assert.True(Game.Until(() => Host.ActiveScene == "PuzzleGameStart", 10));
				// Across three returns the ad log appears only on the third. Visits 1 and 2 must
				// not show it.
				Assert.Equal(visit == 3, Host.Logs.Contains("広告の表示に成功しました"));
			}
		}

		[Fact]
		public void SkipOnTheResultShowsTheFinalValuesAndTheCountUpStops()
		{
			const string r = "UI/Parents/PuzzleResult";
			Game.StartAt("PuzzleResult", s => { PuzzleResultManager._score = 25000; PuzzleResultManager._combo = 12; });
			// The ?. turns a missing text object into null instead of an exception, so shown can
			// be called before the result builds.
			Func<string[]> shown = () => new[] { "_scoreTxt", "_maxCombo", "_eventPoint", "_monthHighScore", "_soFarHighScore" }.Select(f => GameObject.Find(r + "/" + f)?.GetComponent<Text>().text).ToArray();
			// Before the results arrive, all five texts are empty. The first skip must not throw
			// at this point.
			Assert.Equal(new[] { "", "", "", "", "" }, shown());   // the results have not come back yet: Skip waits for them
			Game.Run($"tap {r}/SkipButton");
			Assert.Empty(Host.Exceptions);
			// Reading "0" proves the count-up has started from zero.
			Assert.True(Game.Until(() => shown()[0] == "0"));   // the count-up has begun
			// A second skip during the count-up jumps every text to its final value at once.
			Game.Run($"tap {r}/SkipButton");
			var final = new[] { "25,000", "12", "250pt", "25,000", "25,000" };
			Assert.Equal(final, shown());
			// Until returns false only if the texts stay final for the full 2 seconds. That proves
			// the stopped count-up writes nothing afterward.
			Assert.False(Game.Until(() => !shown().SequenceEqual(final), 2f));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void RetryOnTheResultPlaysAPaidRoundWithTheHeldItemsAndIsRefusedWithoutStamina()
		{
			const string r = "UI/Parents/PuzzleResult";
			Game.StartAt("PuzzleResult", s =>
			{
				s.State["new_user"]["last_login"] = s.Clock().ToString("yyyy-MM-dd");   // a returning player: the result leads on, not to the first start's tutorial
				s.State["new_user"]["user_data"]["now_stamina"] = 10;
				// No timers are held, so the retry can take only the drink of the two last picks.
				s.State["new_user"]["puzzle_items"][3]["num"] = 0;
				PuzzleManager._selectItem = new PuzzleManager.Items?[] { PuzzleManager.Items.Drink, PuzzleManager.Items.Timer };   // the last round's picks
			});
			// This reads the server's live user node, so later asserts see what the retry changed.
			var user = Game.Server.State["users"][PlayerPrefs.GetString("user_id")];
			Game.Run($"tap {r}/RetryButton");
			Assert.True(Game.Until(() => Host.ActiveScene == "Puzzle"));
			WaitRound();
			// 10 stamina falls to 3, so a retry costs the same 7 as a start. The single drink is
			// used up, and the timer stays at 0.
			Assert.Equal((3, 0, 0), ((int)user["user_data"]["now_stamina"], (int)user["puzzle_items"][1]["num"], (int)user["puzzle_items"][3]["num"]));
			// Item slot 0 shows the drink. Slot 1 has no sprite because the timer was not held.
			Assert.Equal(new[] { "puzzle_item_drink", null }, Enumerable.Range(0, 2).Select(i => GameObject.Find($"UI/Game/Items/Item{i}/item").GetComponent<Image>().sprite?.name));
			UnityEngine.SceneManagement.SceneManager.LoadScene("PuzzleResult");
			Assert.True(Game.Until(() => Game.Sent("puzzle_results").Length == 2));
			// The second retry has only 3 stamina and is refused by the server with a 400 error
			// pop-up. Stamina stays at 3.
			Game.Run($"tap {r}/RetryButton");
			Assert.True(Game.Until(() => GameObject.Find("UI/ApiErrorPopUp(Clone)/ErrorCode") != null));
			Assert.Equal("Error Code : 400", Text("UI/ApiErrorPopUp(Clone)/ErrorCode"));
			Assert.Equal(3, (int)user["user_data"]["now_stamina"]);
		}

		[Fact]
		public void MiniGameTopPagesThePuzzleRankingAndGivesBorderRewards()
		{
			const string m = "UI/MiniGame";
			Game.StartAt("MiniGameSelect", s =>
			{
				var u = s.State["new_user"];
				u["user_data"]["name"] = "ぼく";
				u["month_hiscore"] = 40000;
				u["e_point"] = 350;
			});
			// The player's 40,000 month high score puts them fifth.
			Assert.True(Game.Until(() => Game.Texts().Contains("自分の順位：5位") && Game.Texts().Contains("スコア:40,000")));
			// Page, month high score and event points come from the seeded user.
			Assert.Equal(("1/2", "今月のハイスコア：40,000", "イベントPT：350pt"), (Text(m + "/Ranking/Page"), Text(m + "/_highScoreTxt"), Text(m + "/_eventPointTxt")));
			// Node4 is the fifth row, which is the player's own.
			Assert.Equal(("ぼく", "スコア:40,000", "5"), (Text(m + "/Ranking/Content/Node4/Name/NameTxt"), Text(m + "/Ranking/Content/Node4/Score/ScoreTxt"), Text(m + "/Ranking/Content/Node4/NoTxt")));
			Assert.Null(GameObject.Find(m + "/Ranking/Content/Node0/NoTxt"));   // the top three show a medal
			// On page 1 the left button leads to page 2.
			Game.Run($"tap {m}/Ranking/LeftButton");
			Assert.True(Game.Until(() => Text(m + "/Ranking/Page") == "2/2"));
			// One second lets page 2's rows fill before they are read.
			Host.RunSeconds(1);
			// Only rows without a medal have a number text. Page 2 starts at rank 11, so each page
			// holds ten rows and the ranking has thirteen.
			Assert.Equal(new[] { "11", "12", "13" }, Enumerable.Range(0, 10).Select(i => GameObject.Find(m + $"/Ranking/Content/Node{i}/NoTxt")).Where(t => t != null).Select(t => t.GetComponent<Text>().text));
			Game.Run($"tap {m}/RewardButton");   // 350 pt reach the 100 and 300 pt borders
			Assert.True(Game.Until(() => Game.Texts().Contains("300pt取得達成！\n報酬はプレゼントボックスに\n送られています。")));
			const string list = "OverlayUI/AchievementRewardPopUp/ScrollView/Viewport/Content";
			// The next border after 300 is 500.
			Assert.Equal("500pt", Text("OverlayUI/AchievementRewardPopUp/nextNeedPoint"));
			// Each child of the popup's list is one reward row.
			Assert.Equal(new[] { "ガーリー × 10", "ゴールド × 500", "ビール × 2" }, GameObject.Find(list).transform.Cast<Transform>().Select(t => t.Find("Content/RewardContainer/TextRewardName").GetComponent<Text>().text));
			// The server records border rewards 1 and 2, one for each border reached.
			Assert.Equal(new[] { 1, 2 }, Game.Server.State["users"]["1"]["border_rewards"].AsArray().Select(x => (int)x));
			Assert.Empty(Host.Exceptions);
			// 600 pt reach the 500 pt special border as well: the notice names the highest border.
			Game.StartAt("MiniGameSelect", s => s.State["new_user"]["e_point"] = 600);
			Assert.True(Game.Until(() => Game.Texts().Contains("イベントPT：600pt")));
			Game.Run($"tap {m}/RewardButton");
			Assert.True(Game.Until(() => Game.Texts().Contains("500pt取得達成！\n報酬はプレゼントボックスに\n送られています。")));
		}

		[Fact]
		public void MiniGameShopSellsItemsAndTicketsAndRefusesTooLittleMoney()
		{
			const string shop = "UI/SceneUI/MiniGameShop", pop = "UI/SceneUI/MsgPopUp/PopUp";
			Game.StartAt("MiniGameShop");
			// Tab 0 holds the four items, each row showing name and price.
			Assert.True(Game.Until(() => Rows().Length == 4));
			Assert.Equal(new[] { "キャンディ × 500", "ドリンク × 800", "虫眼鏡 × 5", "タイマー × 10" }, Rows().Select(Row));
			Game.Run("wait 1");   // the icons load
			// Tab 1 lists the two tickets.
			Game.Run($"tap {shop}/Tabs/Tab1/imageTab");
			Assert.True(Game.Until(() => Rows().Select(Row).SequenceEqual(new[] { "ノーマルチケット × 300", "プレミアムチケット × 50" })));
			Game.Run("wait 1");
			Click(Rows()[1].transform.Find("Has/BuyButton").gameObject);   // 50 girly of 30
			Assert.Equal("プレミアムチケットを\n1個購入しますか？\n\n消費ガーリー\n50個", Text(pop + "/Msg"));
			Game.Run($"tap {pop}/OKButton");
			Assert.True(Game.Until(() => Text(pop + "/Title") == "購入エラー"));
			Assert.Equal("ガーリーが不足しています。", Text(pop + "/Msg"));
			Assert.Empty(Game.Sent("puzzle_shoppurchaseprocess"));
			Game.Run($"tap {pop}/OKButton");
			Game.Run("wait 1");
			Click(Rows()[0].transform.Find("Has/BuyButton").gameObject);   // 300 gold of 1000
			Game.Run($"tap {pop}/OKButton");
			Assert.True(Game.Until(() => Game.Texts().Contains("購入完了")));
			Assert.Contains("購入しました。", Game.Texts());
			var buy = Game.Sent("puzzle_shoppurchaseprocess").Single();
			// Row 0 of the ticket tab is bought as shop id 11, one at a time.
			Assert.Equal(("11", "1"), (buy["shop_id"], buy["num"]));
			// After the purchase both lists are reloaded, so the second item-list request comes
			// in. Gold reads 1000 − 300 = 700.
			Assert.True(Game.Until(() => Game.Sent("puzzle_variousitemlist").Length == 2 && Text("UI/SceneUI/Header/MoneyTxt") == "700"));   // both reloaded
			// The first ticket's count on the server is 3 after this single purchase.
			Assert.Equal(3, (int)Game.Server.State["users"]["1"]["tickets"][0]["num"]);
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>
		/// Unlike Orbs, this takes every child, active or not.
		/// </summary>
		static GameObject[] Rows() => GameObject.Find("UI/SceneUI/MiniGameShop/ScrollView/Viewport/Content").transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
		/// <summary>
		/// One string per row, "name price", compared as a whole.
		/// </summary>
		static string Row(GameObject row) => row.transform.Find("textItemName").GetComponent<Text>().text + " " + row.transform.Find("textPrice").GetComponent<Text>().text;

		[Fact]
		public void RankingTabsPageBy25ShowRewardsAndTheOutOfPeriodText()
		{
			const string r = "UI/Parents/Ranking", list = r + "/ScrollView/Viewport/Content";
			Game.StartAt("Ranking", s =>
			{
				s.State["new_user"]["user_data"]["name"] = "ぼく";
				s.State["new_user"]["ranking_pt"] = 1500;
				s.State["new_user"]["e_point"] = 350;
			});
			// The ranking offers its tutorial first. NG declines it so the list can load.
			Assert.True(Game.Until(() => Game.Texts().Contains("ランキング画面のチュートリアルを確認しますか？")));
			Game.Run("tap UI/MsgPopUp/PopUp/NGButton");
			// Each row's object name is its rank, followed by user name and score.
			Func<string[]> rows = () => GameObject.Find(list).transform.Cast<Transform>().Select(t => t.name + " " + t.Find("Row/UserName").GetComponent<Text>().text
				+ " " + t.Find("Row/Score/TextScore").GetComponent<Text>().text).ToArray();
			// The first page holds 25 rows.
			Assert.True(Game.Until(() => rows().Length == 25));
			// Row 14 is the player with the seeded 1,500 points.
			Assert.Equal("14 ぼく 1,500pt", rows()[13]);
			Assert.Equal(("1,500", "4/1 00:00 ～ 4/30 23:59", "1/2"), (Text(r + "/textMyScore"), Text(r + "/textPeriod"), Text(r + "/Page/_pageText")));
			Game.Run($"tap {r}/Page/_nextButton");
			// Page 2 holds 6 rows, so the current ranking has 31 entries. The last one is rank 31.
			Assert.True(Game.Until(() => rows().Length == 6));
			Assert.Equal("31 ハンター30 890pt", rows()[5]);
			Game.Run($"tap {r}/RewardButton");   // the reward table of the current ranking
			Assert.True(Game.Until(() => GameObject.Find(r + "/RewardPopUp(Clone)") != null));
			var groups = GameObject.Find(r + "/RewardPopUp(Clone)/ScrollView/Viewport/Content").transform.Cast<Transform>();
			// Each reward group has a rank range header and one item.
			Assert.Equal(new[] { "1～10位 ガーリー × 50", "11～100位 ガーリー × 20", "101～1,000位 ゴールド × 1000" },
				groups.Select(g => g.Find("Header/Rank").GetComponent<Text>().text + " " + g.Find("Content/ItemContainer/ItemName").GetComponent<Text>().text));
			Game.Run($"tap {r}/RewardPopUp(Clone)/CloseButton");
			Game.Run("wait 1");
			Game.Run($"tap {r}/Tabs/Tab1");   // last month's
			Assert.True(Game.Until(() => rows().Length == 12 && Game.Sent("ranking_rankingdata").Last()["type"] == "1"));
			Assert.Null(GameObject.Find(r + "/RewardButton"));
			// The event tab uses its own request and shows the seeded 350 event points.
			Game.Run($"tap {r}/Tabs/Tab2");   // the event's
			Assert.True(Game.Until(() => rows().Length == 9 && Game.Sent("ranking_eventrankingdata").Length == 1));
			Assert.Equal("350", Text(r + "/textMyScore"));
			Game.Run($"tap {r}/RewardButton");   // its border rewards
			Assert.True(Game.Until(() => Game.Texts().Contains("300pt取得達成！\n報酬はプレゼントボックスに\n送られています。")));
			// Setting the server's flag to 0 makes the current tab show the totalling message and
			// no rows.
			Game.Server.State["game_ranking"]["current"]["flag"] = 0;   // the month is being totalled
			Game.Run($"tap {r}/Tabs/Tab0");
			Assert.True(Game.Until(() => GameObject.Find(r + "/OutPeriodMessage") != null));
			Assert.Equal(("集計中です。", 0), (Text(r + "/OutPeriodMessage"), rows().Length));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void PictureBookShowsOwnedOyajiAndInvitesMovesAndSendsThemBack()
		{
			const string b = "UI/PictureBook", d = b + "/OyajiDetail";
			// Oyaji 0 and 2 are on floor 1 and oyaji 1 is on no floor (hierarchy −1). Owned ones
			// show names whether placed or not.
			Game.StartAt("PictureBook", s => s.State["new_user"]["oyaji_list_data"] = System.Text.Json.Nodes.JsonNode.Parse(
				"[{\"oyaji_id\":0,\"hierarchy\":1},{\"oyaji_id\":1,\"hierarchy\":-1},{\"oyaji_id\":2,\"hierarchy\":1}]"));
			Func<GameObject[]> nodes = () => GameObject.Find(b + "/OyajiList/Content").transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
			Assert.True(Game.Until(() => nodes().Length == 5));
			Assert.Equal("60%", Text(b + "/Perfection/Rate"));   // 3 of 5 owned
			// The list names the owned ones, on the floors or off them; one not owned is "???".
			Assert.Equal(new[] { "サラリーマンおやじ", "ジョギングおやじ", "社長おやじ", "???", "???" }, nodes().Select(n => n.transform.Find("OyajiDetail/Name").GetComponent<Text>().text));
			// Node 1 is the oyaji on no floor, so its button offers to invite.
			Click(nodes()[1]);
			Assert.Equal(("ジョギングおやじ", "招 待"), (Text(d + "/Name"), Text(d + "/SubmitButton/Text")));
			var floor = GameObject.Find(d + "/Floor").GetComponent<Dropdown>();
			Assert.Equal(new[] { "1", "2" }, floor.options.Select(x => x.text));
			// Floor 1 already holds oyaji 0 and 2, so inviting there is refused and nothing is
			// sent.
			Game.Run($"tap {d}/SubmitButton");   // floor 1 already has two
			Assert.Contains("部屋に置けるおやじの最大数を超えてしまいます。", Game.Texts());
			Assert.Empty(Game.Sent("arrange_outoyaji"));
			Game.Run("tap UI/MsgPopUp/PopUp/OKButton");
			// Value 1 is the second option, floor 2.
			floor.value = 1;
			Game.Run($"tap {d}/SubmitButton");
			// Once invited, the same button offers to send the oyaji back.
			Assert.True(Game.Until(() => Text(d + "/SubmitButton/Text") == "戻 す"));
			Game.Run($"drag {b} -200 0");   // the next page: 社長おやじ on floor 1, moved to floor 2
			Assert.Equal(("社長おやじ", "戻 す"), (Text(d + "/Name"), Text(d + "/SubmitButton/Text")));
			// Changing the dropdown for an oyaji already on a floor asks to move it rather than
			// waiting for a tap.
			floor.value = 1;
			Assert.Contains("社長おやじを2階に移動しますか？", Game.Texts());
			Game.Run("tap UI/MsgPopUp/PopUp/OKButton");
			// The invite and the move each send arrange_outoyaji and reload the home data.
			Assert.True(Game.Until(() => Game.Sent("arrange_outoyaji").Length == 2 && Game.Sent("home_homedata").Length == 3));
			Game.Run($"tap {d}/SubmitButton");   // back off the floors
			Assert.True(Game.Until(() => Text(d + "/SubmitButton/Text") == "招 待"));
			// Each arrangement request is id:floor. Oyaji 1 is invited to 2, oyaji 2 is moved to
			// 2, then oyaji 2 is sent back with −1.
			Assert.Equal(new[] { "1:2", "2:2", "2:-1" }, Game.Sent("arrange_outoyaji").Select(x => x["oyaji_id"] + ":" + x["hierarchy"]));
			Game.Run($"tap {d}/CloseButton");
			// A half-second wait after each tap lets the sort pop-up open and close.
			foreach (var tap in new[] { "SortButton", "SortPopUp/Category2", "SortPopUp/SubmitButton", "SortButton", "SortPopUp/SubmitButton" }) { Game.Run($"tap {b}/{tap}"); Game.Run("wait 0.5"); }
			// Sorted rarest first, twice: the same five, reordered.
			Assert.Equal(new[] { "社長おやじ", "???", "ジョギングおやじ", "???", "サラリーマンおやじ" }, nodes().Select(n => n.transform.Find("OyajiDetail/Name").GetComponent<Text>().text));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void PictureBookPagesReadOneToFiveAndPagingPastTheLastWrapsToTheFirst()
		{
			const string b = "UI/PictureBook", d = b + "/OyajiDetail";
			Game.StartAt("PictureBook", s => s.State["new_user"]["oyaji_list_data"] = System.Text.Json.Nodes.JsonNode.Parse(
				"[{\"oyaji_id\":0,\"hierarchy\":1},{\"oyaji_id\":1,\"hierarchy\":1},{\"oyaji_id\":3,\"hierarchy\":2}]"));
			var list = GameObject.Find(b + "/OyajiList/Content").transform;
			Assert.True(Game.Until(() => list.childCount == 5));
			// The first thumbnail opens page 1.
			Click(list.GetChild(0).gameObject);
			// Each step reads the page and name, then swipes left. Six steps over five pages show
			// the wrap from page 5 back to page 1.
			var pages = Enumerable.Range(0, 6).Select(_ => { var page = Text(d + "/Page") + " " + Text(d + "/Name"); Game.Run($"drag {b} -200 0"); return page; }).ToArray();
			// Owned ids 0, 1 and 3 are named. Ids 2 and 4 are not owned, so they read "???".
			Assert.Equal(new[] { "1 / 5 サラリーマンおやじ", "2 / 5 ジョギングおやじ", "3 / 5 ???", "4 / 5 部長おやじ", "5 / 5 ???", "1 / 5 サラリーマンおやじ" }, pages);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void DownloadHeartsFallingOnTheOyajiAddToTheScore()
		{
			Game.Start("Title");
			Assert.True(Game.Until(() => Game.Sent("userdata_apologydistribution").Length > 0));
			Game.Run("tap UI/Title/StartButton");
			Assert.True(Game.Until(() => GameObject.Find("UI/Download/MsgPopUp/PopUp/OKButton") != null));
			// The global score is read before the download starts, so the check measures only the
			// hearts.
			int before = global::Score.score;
			Game.Run("tap UI/Download/MsgPopUp/PopUp/OKButton");   // the download starts and the hearts with it
			Assert.True(Game.Until(() => UnityEngine.Object.FindObjectsOfType<Fall>().Length > 0, 5));
			// At least two points must be added within 10 seconds.
			Assert.True(Game.Until(() => global::Score.score >= before + 2, 10));
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>PuzzleGameStart: picks the item frames, starts with stamina and waits until the round starts.</summary>
		static void StartRound(params int[] frames)
		{
			// Waiting for frame 3's count ensures every frame exists before the taps.
			Game.StartAt("PuzzleGameStart");
			Assert.True(Game.Until(() => GameObject.Find(Start + "/Items/Frame3/num") != null));
			foreach (var f in frames) Game.Run($"tap {Start}/Items/Frame{f}/itemParent");
			Game.Run($"tap {Start}/StartPopUp/StaminaButton");
			Assert.True(Game.Until(() => Host.ActiveScene == "Puzzle"));
			// Without this wait the drags could come while the start sign still shows.
			WaitRound();
		}

		/// <summary>Waits until the start sign is gone (the round runs).</summary>
		static void WaitRound() { var sign = GameObject.Find("UI/Game/Char/StartFrame"); Assert.True(Game.Until(() => !sign.activeSelf, 10)); }

		/// <summary>
		/// The shown score is parsed as long because scores are summed and multiplied in long.
		/// </summary>
		static long Score() => long.Parse(Text("UI/Game/Info/score"));

		/// <summary>The orbs as the player sees them on the 6x6 board, by their places (180 a cell).</summary>
		static GameObject[,] Board()
		{
			// Cells are indexed [column, row] from local positions.
			var cells = new GameObject[6, 6];
			foreach (Transform t in GameObject.Find("UI/Game/Board/Orbs").transform)
			{
				var p = t.localPosition;
				// Only orbs strictly inside 0 to 1080 on both axes are placed, each in a 180-pixel
				// cell. For example, (450, 200) falls in cell (2, 1), and orbs outside the range
				// are left out.
				if (p.x > 0 && p.x < 1080 && p.y > 0 && p.y < 1080) cells[(int)p.x / 180, (int)p.y / 180] = t.gameObject;
			}
			// A cell with no orb stays null. Names would then throw on it.
			return cells;
		}

		/// <summary>
		/// Flat index i maps to (i / 6, i % 6), so 7 is cell (1, 1). Names compare cells by object
		/// name, which carries the colour.
		/// </summary>
		static string[,] Names(GameObject[,] b) { var n = new string[6, 6]; for (int i = 0; i < 36; i++) n[i / 6, i % 6] = b[i / 6, i % 6].name; return n; }

		/// <summary>How many like orbs make a line through (x,y) along (dx,dy); items make no lines.</summary>
		static int Line(string[,] n, int x, int y, int dx, int dy)
		{
			// An item counts as a run of 1, so it never reaches the 3 needed for a line.
			if (n[x, y].StartsWith("Item")) return 1;
			// The run starts with the cell itself and walks out each way. Len grows only after a
			// step matches, and the loop breaks on a board edge or a different name. Example: for
			// R R R with x in the middle, the first direction adds 1 and the second adds 1, giving
			// 3.
			int len = 1;
			foreach (int s in new[] { 1, -1 })
				for (int i = 1; ; i++, len++)
				{
					int a = x + s * dx * i, b = y + s * dy * i;
					if (a < 0 || b < 0 || a > 5 || b > 5 || n[a, b] != n[x, y]) break;
				}
			return len;
		}

		/// <summary>Lines of 3 or more (colour, length) through both cells of a swap of (x,y) with (x+dx,y+dy).</summary>
		static (string orb, int len)[] Lines(string[,] board, int x, int y, int dx, int dy)
		{
			// The swap is tried on a copy, so the caller's names stay unchanged.
			var n = (string[,])board.Clone();
			(n[x, y], n[x + dx, y + dy]) = (n[x + dx, y + dy], n[x, y]);
			// Each of the two cells is checked across and down, giving up to four candidates, and
			// only runs of 3 or more are kept. FindSwap only swaps different names, so one line
			// can never pass through both cells and be counted twice.
			return new[] { (x, y), (x + dx, y + dy) }.SelectMany(c => new[] { (n[c.Item1, c.Item2], Line(n, c.Item1, c.Item2, 1, 0)), (n[c.Item1, c.Item2], Line(n, c.Item1, c.Item2, 0, 1)) })
				.Where(l => l.Item2 >= 3).ToArray();
		}

		/// <summary>The first swap of two different orbs whose lines satisfy want.</summary>
		static (int x, int y, int dx, int dy, (string orb, int len)[] lines)? FindSwap(GameObject[,] b, Func<(string, int)[], bool> want)
		{
			// The scan goes column by column, tries right before down, and returns the first
			// match. Items and same-name pairs are skipped.
			var n = Names(b);
			for (int x = 0; x < 6; x++)
				for (int y = 0; y < 6; y++)
					foreach (var (dx, dy) in new[] { (1, 0), (0, 1) })
						if (x + dx < 6 && y + dy < 6 && n[x, y] != n[x + dx, y + dy] && !n[x, y].StartsWith("Item") && !n[x + dx, y + dy].StartsWith("Item")
							&& want(Lines(n, x, y, dx, dy)))
							return (x, y, dx, dy, Lines(n, x, y, dx, dy));
			return null;
		}

		/// <summary>The player's finger: down on an orb, dragged by (dx,dy) screen pixels, up (the board's handlers on "UI").</summary>
		static void Drag(GameObject orb, float dx, float dy)
		{
			// The pointer handlers are called directly on the manager, not through the event
			// system.
			var pm = UnityEngine.Object.FindObjectOfType<PuzzleManager>();
			Vector2 from = orb.transform.position;
			var e = new PointerEventData { position = from };
			pm.OnPointerDown(e);
			// The drag moves in five even steps with a frame after each, so the board sees the
			// motion before the release.
			for (int i = 1; i <= 5; i++)
			{
				e.position = from + new Vector2(dx, dy) * i / 5f;
				pm.OnDrag(e);
				Host.Frame();
			}
			// The release happens at the drag's end point.
			pm.OnPointerUp(e);
		}

		/// <summary>The game's rule for one line with no combo yet: 3 per orb of the colour's score, x2/x5/x10 for 4/5/6, x2 in fever.</summary>
		static long Points(string orb, int line, bool fever) => Base[orb[3] - '0'] * 3 * (fever ? 2 : 1) * (line switch { 4 => 2, 5 => 5, 6 => 10, _ => 1 });

		[Fact]
		public void RoundSwapsScoreByTheRuleItemsWorkAndTheResultFollowsTime()
		{
			StartRound(1, 3);   // drink and timer
			var board = Board();
			var n = Names(board);
			// A fresh board must start with no line of 3 in either direction.
			for (int x = 0; x < 6; x++) for (int y = 0; y < 6; y++) Assert.True(Line(n, x, y, 1, 0) < 3 && Line(n, x, y, 0, 1) < 3);
			// The round's timing is measured from here, once the start sign is gone.
			var ready = Time.time;
			// A swap that makes no line goes back.
			var s = FindSwap(board, l => l.Length == 0).Value;
			// Each cell is 180 apart, and the drag moves 120 screen pixels toward the neighbour.
			Drag(board[s.x, s.y], s.dx * 120, s.dy * 120);
			Host.RunSeconds(1);
			// After a second the board is back as it was and no score was given.
			Assert.Equal(n, Names(Board()));
			Assert.Equal(0, Score());
			// A swap that makes a line clears it and scores by the rule.
			AssertOneLine(false);
			Host.RunSeconds(5);   // cascades settle and the combo lapses
			Game.Run("tap UI/Game/Items/Item0/itemParent");   // drink: fever
			// In fever the top background's sprite changes to BackTop1. The timer sets it to
			// BackTop2.
			Assert.Equal("BackTop1", GameObject.Find("UI/Game/BackGroundSeparate/top").GetComponent<Image>().sprite.name);
			AssertOneLine(true);
			Game.Run("tap UI/Game/Items/Item1/itemParent");   // timer: time stands still for 10 s
			Assert.Equal("BackTop2", GameObject.Find("UI/Game/BackGroundSeparate/top").GetComponent<Image>().sprite.name);
			// The clock is run to 70 seconds after ready. With the timer's pause, the round must
			// still be on.
			Host.RunSeconds(ready + 70 - Time.time);
			Assert.Equal("Puzzle", Host.ActiveScene);
			long final = Score();
			// The result must follow within 15 more seconds. It posts the score that was last
			// shown.
			Assert.True(Game.Until(() => Host.ActiveScene == "PuzzleResult", 15));
			Assert.True(Game.Until(() => Game.Sent("puzzle_results").Length == 1));
			Assert.Equal(final.ToString(), Game.Sent("puzzle_results")[0]["score"]);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void RoundMagnifierHintsMopClearsAroundAndCandyRefills()
		{
			StartRound(0, 2);   // candy and magnifier
			// A mop comes on the board now and then (1 in 50 a cell): new rounds until one stands with no other item by it
			// (and the board has a move to hint).
			(int x, int y)? mop = null;
			// Up to 30 fresh rounds are tried. The assignment in the condition keeps the latest
			// mop, and the loop ends only when a lone mop and a hintable move both exist.
			for (int i = 0; i < 30 && ((mop = LoneMop(Names(Board()))) == null || FindSwap(Board(), l => l.Length > 0) == null); i++)
			{
				UnityEngine.SceneManagement.SceneManager.LoadScene("Puzzle");
				Host.Frame();
				WaitRound();
			}
			var b = Board();
			Game.Run("tap UI/Game/Items/Item1/itemParent");   // magnifier: a hint flashes
			// The hint darkens some orb within half a second.
			Assert.True(Game.Until(() => b.Cast<GameObject>().Any(g => g.GetComponent<Image>().color == (Color)CommonConst.ColorCodes.darkGray), 0.5f));
			// The mop clears the 3x3 around it and scores as a line of 4: 150 for itself and each orb's score, x3 x2.
			var (mx, my) = mop.Value;
			// Example: a mop in corner (0,0) has three neighbours. With neighbours of orb 0, 1 and
			// 2, around is 150 + 100 + 130 + 150 = 530, and the score is 3180.
			long around = 150;
			for (int x = Math.Max(0, mx - 1); x <= Math.Min(5, mx + 1); x++)
				for (int y = Math.Max(0, my - 1); y <= Math.Min(5, my + 1); y++)
					if (x != mx || y != my) around += Base[b[x, y].name[3] - '0'];
			// A zero-length drag is a tap on the mop.
			Drag(b[mx, my], 0, 0);
			// The ×3 per orb and the ×2 for a line of 4 give ×6.
			Assert.Equal(around * 6, Score());
			Host.RunSeconds(3);
			var names = Names(Board());
			long score = Score();
			// The candy shuffles the board: the names change but the score does not.
			Game.Run("tap UI/Game/Items/Item0/itemParent");   // candy: a new board, no score
			Host.RunSeconds(2);
			Assert.Equal(score, Score());
			Assert.NotEqual(names, Names(Board()));
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>
		/// Returns the first item whose 3×3 block, clipped at the edges, holds no item but itself.
		/// Otherwise it returns null.
		/// </summary>
		static (int, int)? LoneMop(string[,] n)
		{
			for (int x = 0; x < 6; x++)
				for (int y = 0; y < 6; y++)
					if (n[x, y].StartsWith("Item") && Enumerable.Range(x - 1, 3).SelectMany(a => Enumerable.Range(y - 1, 3).Select(c => (a, c)))
						.Count(p => p.a >= 0 && p.c >= 0 && p.a < 6 && p.c < 6 && n[p.a, p.c].StartsWith("Item")) == 1)
						return (x, y);
			return null;
		}

		/// <summary>
		/// The chosen swap makes exactly one line, so Points alone predicts the gain.
		/// </summary>
		void AssertOneLine(bool fever)
		{
			var b = Board();
			// Value throws if the board has no such swap.
			var s = FindSwap(b, l => l.Length == 1).Value;
			long before = Score();
			Drag(b[s.x, s.y], s.dx * 120, s.dy * 120);
			// The score changes within 2 seconds of the drag.
			Assert.True(Game.Until(() => Score() != before, 2));
			// Points uses the orb name's fourth character as the Base index. A line of 3 of "Orb2"
			// gives 150 × 3 = 450, and 900 in fever.
			Assert.Equal(before + Points(s.lines[0].orb, s.lines[0].len, fever), Score());
		}
	}
}
