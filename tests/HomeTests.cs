// The Home, mansion, present box, login bonus and menu jobs, each from its scene's start.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test restarts its scene through Start, drives the UI by tapping paths or sending events
	/// to objects, then checks both what the screen shows and what Game.Server stored, and finishes
	/// by requiring Host.Exceptions to be empty.
	/// </summary>
	public class HomeTests
	{
		/// <summary>
		/// H is the Home root, P holds its pop-ups and M the mansion, whose children are named by
		/// floor number (M + "/3" is floor 3). Box is the present box root and Etc the other-menu
		/// root, whose "UI/Parent" differs from the "UI/Parents" of the rest.
		/// </summary>
		const string H = "UI/Parents/MotherObjct_Home", P = H + "/PopUpGroupObject", M = H + "/Mansion", Box = "UI/Parents/PresentBox", Etc = "UI/Parent";

		/// <summary>A returning player (tutorial done, today's login bonus taken unless asked) with oyaji 0 on floor 1 and
		/// 1 on floor 2, in scene; Home is waited for until its loading clears. Returns the user on the server.</summary>
		static JsonObject Start(string scene, Action<JsonObject> user = null, bool loginBonus = false)
		{
			// The callback edits the server's template for a new user before the scene starts, and
			// the user that Start returns is read from the server's users afterwards, so every
			// change made here reaches that user.
			Game.StartAt(scene, s =>
			{
				var u = s.State["new_user"].AsObject();
				// 13 is the value the tutorial test's last chapter sends, so Home opens with no
				// tutorial messages; that test sets 0, 10 or 12 to start a chapter instead.
				u["tutorial"] = 13;
				u["user_data"]["name"] = "おやじ好き";
				// Setting the last login to today on the server's own clock suppresses the daily
				// bonus. With loginBonus the template's value is kept, so that login counts as the
				// first of the day.
				if (!loginBonus) u["last_login"] = s.Clock().ToString("yyyy-MM-dd");
				// Oyaji 0 is placed on floor 1 and oyaji 1 on floor 2. Tests that need other oyaji
				// replace this list in their callback, which runs after this line.
				u["oyaji_list_data"] = Json("[{'oyaji_id':0,'hierarchy':1},{'oyaji_id':1,'hierarchy':2}]");
				// The caller's edits run last, so they override every default set above.
				user?.Invoke(u);
			});
			if (!loginBonus) PlayerPrefs.DeleteKey("login_count"); // left on the device by the login that downloaded the data
			// Only Home is waited for here: the fade panel must be gone and the tutorial request
			// sent. Tests that start other scenes wait for their own first content.
			if (scene == "Home") Assert.True(Game.Until(() => GameObject.Find("Fade/Panel") == null && Game.Sent("userdata_tutorial").Length > 0));
			// The returned object is the server's stored user, so later asserts on it see what the
			// server changed during the test.
			return Game.Server.State["users"][PlayerPrefs.GetString("user_id")].AsObject();
		}

		/// <summary>
		/// Single quotes let JSON be written inline in C# strings; because every single quote is
		/// swapped, no text value can contain an apostrophe.
		/// </summary>
		static JsonNode Json(string json) { return JsonNode.Parse(json.Replace('\'', '"')); }
		/// <summary>
		/// Returns null when the object is missing, so Text can be polled inside Game.Until before
		/// the UI exists.
		/// </summary>
		static T Find<T>(string path) where T : Component { return GameObject.Find(path)?.GetComponent<T>(); }
		static string Text(string path) { return Find<Text>(path)?.text; }
		/// <summary>
		/// The run command must reply with an empty string; any other reply fails the test at the
		/// tap.
		/// </summary>
		static void Tap(string path) { Assert.Equal("", Game.Run("tap " + path)); }
		/// <summary>Waits for the message pop-up to show msg, then taps its OK.</summary>
		static void Ok(string msg)
		{
			// Both conditions must hold, so matching text alone does not start the tap while the
			// OK button is still absent.
			Assert.True(Game.Until(() => Text("MsgPopUp/PopUp/Msg") == msg && GameObject.Find("MsgPopUp/PopUp/OKButton") != null), "no message: " + msg);
			Tap("MsgPopUp/PopUp/OKButton");
		}
		/// <summary>
		/// Reads a key of the last request sent to endpoint; Last throws if none was sent, so
		/// callers wait for a send first.
		/// </summary>
		static string Sent(string endpoint, string key) { return Game.Sent(endpoint).Last()[key]; }

		[Fact]
		public void EnterHomeShowsHeaderBadgeFloorsAndOyaji()
		{
			Start("Home", u =>
			{
				u["home_data"]["floor2"] = 1;
				// 120 presents are put in the box so the badge has to cap; it shows 99.
				u["presents"] = new JsonArray(Enumerable.Range(1, 120).Select(i => Json("{'category':0,'item_id':0,'num':10,'text':'','code':''}")).ToArray());
			});
			// The money of 1000 is shown with a thousands separator as "1,000"; stamina is shown
			// as current / max.
			Assert.Equal(new[] { "おやじ好き", "1", "20 / 20", "1,000", "30", "99" },
				new[] { "Header/name", "Header/RankTxt", "Header/Stamina", "Header/MoneyTxt", "Header/GirlyTxt", "PresentBtn/PresentNumFrame/PresentNum" }.Select(t => Text(H + "/" + t)));
			// floor2 = 1 gave floor 2 the Japanese interior, while floor 1 keeps the default
			// background.
			Assert.Equal("interior_default", Find<Image>(M + "/1/RoomBG").sprite.name);
			Assert.Equal("interior_japanese", Find<Image>(M + "/2/RoomBG").sprite.name);
			// Only two floors exist by default, so there is no floor 3 node.
			Assert.Null(GameObject.Find(M + "/3"));
			// Only the prefix is checked: the sprite name begins with the oyaji id, and the rest
			// of the name is not fixed.
			Assert.StartsWith("oyaji_0_", Find<Image>(M + "/1/OyajiSpawnPoint/0").sprite.name);
			Assert.StartsWith("oyaji_1_", Find<Image>(M + "/2/OyajiSpawnPoint/1").sprite.name);
			Assert.Null(GameObject.Find("Fade/AnimationObj"));
			// Restarting at the top rank with 3700 total exp makes the Exp text show the exp held
			// over a next-rank need of 0.
			Start("Home", u => { u["user_data"]["rank"] = 10; u["user_data"]["total_exp"] = 3700; });   // the top rank: nothing to the next
			Assert.True(Game.Until(() => Text(H + "/Header/Exp") == "500 / 0"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SwipesOfThirtyPixelsMoveAFloorAndZoomScalesTheMansion()
		{
			// Four floors give the mansion room to scroll.
			Start("Home", u => u["home_data"]["hierarchy"] = 4);
			var mansion = GameObject.Find(M).transform;
			// A 20-pixel drag is under the 30-pixel swipe threshold, so the mansion must stay at
			// 0.
			Game.Run("drag " + M + " 0 -20");
			Game.Run("wait 1");
			Assert.Equal(0f, mansion.localPosition.y);
			// A 40-pixel upward drag passes the threshold and scrolls exactly one floor, to y =
			// -644.
			Game.Run("drag " + M + " 0 -40");
			Game.Run("wait 1");
			Assert.Equal(-644f, mansion.localPosition.y);
			// Floor labels follow the floor in view: after one step floor 2's label is shown and
			// floor 1's is removed.
			Assert.NotNull(GameObject.Find(H + "/FloorLabels/2"));
			Assert.Null(GameObject.Find(H + "/FloorLabels/1"));
			Game.Run("drag " + M + " 0 40");
			Game.Run("wait 1");
			Assert.Equal(0f, mansion.localPosition.y);
			// Zooming out scales the mansion to 0.4, swaps the button sprite and shows the labels
			// of floors 1 to 11, although only four floors are built.
			Tap(H + "/ZoomBtn");
			Game.Run("wait 1");
			Assert.Equal(0.4f, mansion.localScale.x, 3);
			Assert.Equal("zoom_out", Find<Image>(H + "/ZoomBtn").sprite.name);
			Assert.All(Enumerable.Range(1, 11), i => Assert.NotNull(GameObject.Find(H + "/FloorLabels/" + i)));
			Tap(H + "/ZoomBtn");
			Game.Run("wait 1");
			Assert.Equal(1f, mansion.localScale.x, 3);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ExtendingTheMansionBuysFloorsUntilGoldOrTheTwelfthFloorRunsOut()
		{
			// The default user has 1000 gold and two floors.
			var u = Start("Home");
			Tap(H + "/MenuBar/Content/ExtensionBtn");
			Assert.Equal("2階　→　3階", Text(P + "/ExtensionPopUp/Label"));
			Tap(P + "/ExtensionPopUp/OKButton");
			// The first extension costs 500 gold, taking money from 1000 to 500, and adds floor 3
			// through shop item 100.
			Assert.True(Game.Until(() => GameObject.Find(M + "/3") != null && Text(H + "/Header/MoneyTxt") == "500"));
			Assert.Equal("100", Sent("shop_buydata", "shop_id"));
			Assert.Equal("interior_default", Find<Image>(M + "/3/RoomBG").sprite.name);
			Tap(P + "/ExtensionPopUp/OKButton");
			// A second extension spends the last 500 and adds floor 4, leaving 0 gold.
			Assert.True(Game.Until(() => GameObject.Find(M + "/4") != null && Text(H + "/Header/MoneyTxt") == "0"));
			// With 0 gold the third try gets the shortage message; floor 5 never appears and the
			// server keeps 4 floors.
			Tap(P + "/ExtensionPopUp/OKButton");
			Ok("ゴールドが不足しています。");
			Assert.Null(GameObject.Find(M + "/5"));
			Assert.Equal(4, (int)u["home_data"]["hierarchy"]);

			// At 12 floors the label shows 12 to 12, and OK gives the limit message without
			// sending a purchase.
			Start("Home", v => v["home_data"]["hierarchy"] = 12);
			Tap(H + "/MenuBar/Content/ExtensionBtn");
			Assert.Equal("12階　→　12階", Text(P + "/ExtensionPopUp/Label"));
			Tap(P + "/ExtensionPopUp/OKButton");
			Ok("増築可能上限に達しています");
			// This is empty even though two purchases were sent earlier in the test, so the sent
			// log starts over with each Start.
			Assert.Empty(Game.Sent("shop_buydata"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void MakeOverSendsTheChosenInteriorAndShowsItOnThatFloor()
		{
			// The user owns interiors 0 and 2; the make-over pages step through these owned ones.
			var u = Start("Home", v => v["interior_list_data"] = Json("[{'item_id':0,'item_num':1},{'item_id':2,'item_num':1}]"));
			const string mo = P + "/MakeOverPopUp";
			Tap(H + "/MenuBar/Content/MakeOverBtn");
			// The pop-up opens on interior 0, the bare room.
			Assert.True(Game.Until(() => Text(mo + "/RoomPartsName") == "なにもない部屋に"));
			// Dragging the page 100 pixels to the left moves to the next owned interior, item 2,
			// the Western room.
			Game.Run("drag " + mo + "/PageScroll/Content -100 0");
			Assert.Equal("洋室に", Text(mo + "/RoomPartsName"));
			// Dropdown index 1 is the second entry, which is sent as hierarchy "2".
			Find<Dropdown>(mo + "/FloorInput").value = 1;
			Tap(mo + "/MakeOverButton");
			Assert.True(Game.Until(() => Game.Sent("home_homeinteriorchange").Length > 0));
			Assert.Equal("2", Sent("home_homeinteriorchange", "item_id"));
			Assert.Equal("2", Sent("home_homeinteriorchange", "hierarchy"));
			// The half-second wait lets floor 2's background swap before the check.
			Game.Run("wait 0.5");
			Assert.Equal("interior_western", Find<Image>(M + "/2/RoomBG").sprite.name);
			Assert.Equal(2, (int)u["home_data"]["floor2"]);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TappingAnOyajiShowsOneOfItsUnlockedLines()
		{
			// Setting favourite flags 1 and 3 unlocks two lines, so the balloon may show either of
			// the two expected texts.
			Start("Home", u => u["oyaji_list_data"] = Json("[{'oyaji_id':0,'hierarchy':1,'favorite1_flag':1,'favorite3_flag':1},{'oyaji_id':1,'hierarchy':2}]"));
			const string oyaji = M + "/1/OyajiSpawnPoint/0";
			// Down and up sent back to back count as a tap. Feed holds instead and opens the
			// detail pop-up.
			Game.Run("send " + oyaji + " OyajiPointerDown");
			Game.Run("send " + oyaji + " OyajiPointerUp");
			Assert.Contains(Text(oyaji + "/_balloon/_tweetText"), new[] { "おつかれさん", "ただいま" });
			// After 1.5 s the balloon is gone, and the tap did not open the detail pop-up.
			Game.Run("wait 1.5");
			Assert.Null(GameObject.Find(oyaji + "/_balloon"));
			Assert.Null(GameObject.Find(P + "/DetailPopUp"));
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>Holds the oyaji until its detail pop-up opens, then gives the shown item.</summary>
		static void Feed(string oyaji, string name, string item)
		{
			// The pointer stays down while the detail pop-up is polled for up to 3 seconds.
			// Releasing earlier would count as a tap and only show a balloon.
			Game.Run("send " + oyaji + " OyajiPointerDown");
			Assert.True(Game.Until(() => Text(P + "/DetailPopUp/ItemList/Label") == item && Text(P + "/DetailPopUp/_oyajiName") == name, 3f));
			Game.Run("send " + oyaji + " OyajiPointerUp");
			Tap(P + "/DetailPopUp/OKButton");
			// The confirm text is the oyaji name, then the item, then a question on a new line.
			Ok(name + "に" + item + "を\n与えますか？");
		}

		[Fact]
		public void GivingAnItemIsAcceptedHatedOrRefused()
		{
			// Oyaji 0 and 2 are on floor 1 and oyaji 3 on floor 2, so there is one gift of each
			// outcome.
			var u = Start("Home", v => v["oyaji_list_data"] = Json("[{'oyaji_id':0,'hierarchy':1},{'oyaji_id':2,'hierarchy':1},{'oyaji_id':3,'hierarchy':2}]"));
			// Oyaji 0 likes beer: the favourite effect plays, the pop-up and mask close, and the
			// server sets favourite1_flag.
			Feed(M + "/1/OyajiSpawnPoint/0", "サラリーマンおやじ", "ビール");
			Assert.True(Game.Until(() => GameObject.Find(M + "/1/OyajiSpawnPoint/0/_favoriteEffect") != null));
			Assert.True(Game.Until(() => GameObject.Find(P + "/Mask") == null && GameObject.Find(P + "/DetailPopUp") == null));
			Assert.Equal("1", Sent("arrange_itemgrant", "item_id"));
			Assert.Equal("0", Sent("arrange_itemgrant", "oyaji_id"));
			Assert.Equal(1, (int)u["oyaji_list_data"][0]["favorite1_flag"]);

			// Oyaji 2 does not like beer: it replies in its balloon and a message says so.
			Feed(M + "/1/OyajiSpawnPoint/2", "社長おやじ", "ビール");
			Assert.True(Game.Until(() => Text(M + "/1/OyajiSpawnPoint/2/_balloon/_tweetText") == "うむ"));
			Ok("このアイテムは好物ではないようだ…");
			Assert.True(Game.Until(() => GameObject.Find(P + "/Mask") == null));

			// Oyaji 3 is already evolved, so the gift is refused with a message.
			Feed(M + "/2/OyajiSpawnPoint/3", "部長おやじ", "ビール");
			Ok("このオヤジは既に進化しているようです。");
			// All three gifts, including the refused ones, were sent to the server in tap order.
			Assert.Equal(new[] { "0", "2", "3" }, Game.Sent("arrange_itemgrant").Select(r => r["oyaji_id"]));
			Assert.Equal(1, (int)u["evolve_list_data"][0]["item_num"]);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheFifthFavouriteEvolvesTheOyajiInTheTransformSceneAndOkReturnsHome()
		{
			Start("Home", u =>
			{
				// Four favourite flags are already set, so the next accepted gift is the fifth.
				u["oyaji_list_data"] = Json("[{'oyaji_id':0,'hierarchy':1,'favorite1_flag':1,'favorite2_flag':1,'favorite3_flag':1,'favorite4_flag':1}]");
				// One piece of item 2 is in stock for the gift.
				u["evolve_list_data"] = Json("[{'item_id':2,'item_num':1}]");
			});
			Feed(M + "/1/OyajiSpawnPoint/0", "サラリーマンおやじ", "焼き鳥");
			Assert.True(Game.Until(() => Host.ActiveScene == "Transform"));
			// The image may not exist yet when polling starts, hence the null-conditional chain;
			// it first shows oyaji 0's evolve sprite, then oyaji 3's.
			Assert.True(Game.Until(() => Find<Image>("UI/TransformScene/TransformManager/OyajiImg")?.sprite?.name == "oyaji_0_evolve"));
			Assert.True(Game.Until(() => Find<Image>("UI/TransformScene/TransformManager/OyajiImg").sprite.name == "oyaji_3_evolve"));
			Ok("サラリーマンおやじが\n部長おやじに変身しました。");
			// Back on Home, oyaji 3 stands on floor 1 where oyaji 0 was.
			Assert.True(Game.Until(() => Host.ActiveScene == "Home" && GameObject.Find(M + "/1/OyajiSpawnPoint/3") != null));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void HomeTutorialChaptersRunAndSendTheirFlags()
		{
			// Tutorial 0 starts chapter 1, whose messages come in the index order 99, 0, 1 and
			// then continue after the adventure tap.
			Start("Home", u => u["tutorial"] = 0);
			foreach (var i in new[] { 99, 0, 1 }) Ok(MsgConst.TUTORIAL_MSG_1[i]);
			Tap(H + "/Launcher/_advBtn");
			foreach (var i in new[] { 2, 3, 4, 5, 6 }) Ok(MsgConst.TUTORIAL_MSG_1[i]);
			Tap(H + "/Launcher/_missionBtn");
			// Tapping the mission button ends the chapter, and flag 1 is sent.
			Assert.True(Game.Until(() => Game.Sent("userdata_tutorialflag").Length > 0));
			Assert.Equal("1", Sent("userdata_tutorialflag", "tutorial"));

			// Tutorial 10 runs chapter 11: two messages, the middle header, then the picture book,
			// and flag 11 is sent.
			Start("Home", u => u["tutorial"] = 10);
			foreach (var i in new[] { 0, 1 }) Ok(MsgConst.TUTORIAL_MSG_11[i]);
			Tap(H + "/MiddleHeader");
			Tap(H + "/PictureBookBtn");
			Assert.True(Game.Until(() => Game.Sent("userdata_tutorialflag").Length > 0));
			Assert.Equal("11", Sent("userdata_tutorialflag", "tutorial"));

			// Tutorial 12 runs chapter 13, the gift chapter, on oyaji 0.
			Start("Home", u => u["tutorial"] = 12);
			const string oyaji = M + "/1/OyajiSpawnPoint/0";
			Ok(MsgConst.TUTORIAL_MSG_13[0]);
			// The pointer's parent image must be oyaji 0's sprite; the chain is null, and so not
			// true, until the pointer exists.
			Assert.True(Game.Until(() => GameObject.Find(oyaji + "/Pointer")?.transform.parent.GetComponent<Image>().sprite?.name.StartsWith("oyaji_0_") == true, 2f));   // at oyaji 0 on floor 1
			Game.Run("send " + oyaji + " OyajiPointerDown");
			Assert.True(Game.Until(() => GameObject.Find(P + "/DetailPopUp") != null, 3f));
			Game.Run("send " + oyaji + " OyajiPointerUp");
			foreach (var i in new[] { 1, 2 }) Ok(MsgConst.TUTORIAL_MSG_13[i]);
			// The OK button is waited for because the tutorial messages run before it can be
			// tapped.
			Assert.True(Game.Until(() => Find<Button>(P + "/DetailPopUp/OKButton").interactable));
			Tap(P + "/DetailPopUp/OKButton");
			Ok("サラリーマンおやじにビールを\n与えますか？");
			foreach (var i in new[] { 3, 4 }) Ok(MsgConst.TUTORIAL_MSG_13[i]);
			Assert.True(Game.Until(() => Game.Sent("userdata_tutorialflag").Length > 0));
			Assert.Equal("13", Sent("userdata_tutorialflag", "tutorial"));
			// Exactly one gift was sent during the chapter.
			Assert.Equal(1, Game.Sent("arrange_itemgrant").Length);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheLoginBonusStampsTheDayAndShowsItsReward()
		{
			// The last login was yesterday and chain_login is 2, so today is day 3 of the bonus.
			Start("Home", u => { u["last_login"] = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"); u["user_data"]["chain_login"] = 2; }, loginBonus: true);
			const string lb = "UI/Parents/LoginBonusPopUp(Clone)";
			Assert.True(Game.Until(() => Find<Image>(lb + "/todayBonusContainer/todayBonusIcon")?.sprite?.name == "item_slow"));
			Tap(lb + "/todayBonusContainer/OKButton");
			Assert.True(Game.Until(() => GameObject.Find(lb + "/BonusPopUp") != null));
			var stamps = GameObject.Find(lb + "/BonusPopUp/bonusListObject").transform;
			// The bonus sheet has 10 stamps.
			Assert.Equal(10, stamps.childCount);
			Assert.True(Game.Until(() => stamps.GetChild(2).Find("ImageReceived").gameObject.activeSelf));
			// Stamps 1 to 3 are marked as received and stamps 4 and 5 are not; the wait above
			// covers the third stamp's animation.
			Assert.Equal(new[] { true, true, true, false, false }, Enumerable.Range(0, 5).Select(i => stamps.GetChild(i).Find("ImageReceived").gameObject.activeSelf));
			Assert.Equal("item_slow", stamps.GetChild(2).Find("ImageIcon").GetComponent<Image>().sprite.name);
			Tap(lb + "/BonusPopUp/OKButton");
			// The final message names day 3 and points to the present box.
			Ok("ログインボーナスとして、\n3日目\n獲得しました！\n（プレゼントＢＯＸをご確認下さい）");
			Assert.True(Game.Until(() => GameObject.Find(lb) == null));
			// The bonus flow removes login_count from PlayerPrefs.
			Assert.False(PlayerPrefs.HasKey("login_count"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheFirstLoginOfTheDayPutsTheDaysRewardInThePresentBox()
		{
			Start("PresentBox", loginBonus: true);   // a new player's first day: loginbonus_master's day 1, 300 gold
			Assert.True(Game.Until(() => Names().Contains("ゴールド ×300")));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheNoticesListTheServersArticlesAndMarkTheNewOnes()
		{
			Start("Home");
			// rows ends with a slash so that a row index and subpath can be appended.
			const string n = P + "/NoticePopUp", rows = n + "/Scroll View/Viewport/Content/";
			Tap(H + "/MenuBar/Content/NoticeBtn");
			Assert.True(Game.Until(() => Text(rows + "1/Header/Title") == "駅前イベント開催中"));
			Assert.Equal("おやじGirly(狩)+へようこそ", Text(rows + "0/Header/Title"));
			// Only the first article is marked new.
			Assert.True(Find<Text>(rows + "0/Header/NewIcon").enabled);
			Assert.False(Find<Text>(rows + "1/Header/NewIcon").enabled);
			// The first article has no link object; the second has one, and clicking it opens its
			// link.
			Assert.Null(GameObject.Find(rows + "0/Content/Link"));
			// Click is used here because the row is reached as a Transform rather than tapped by
			// path.
			Click(GameObject.Find(rows + "1/Content/Link").transform);
			Assert.Equal("https://official.example/event", Host.OpenedUrls.Last());
			Tap(n + "/NoticeClose");
			Assert.True(Game.Until(() => GameObject.Find(n) == null));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AWatchedRewardAdClaimsThePresentAndUpdatesTheBadge()
		{
			var u = Start("Home");
			// The default user has 3 presents.
			Assert.Equal("3", Text(H + "/PresentBtn/PresentNumFrame/PresentNum"));
			Tap(H + "/RewardBtn");
			// Watching the ad sends one reward request and adds a fourth present, which holds the
			// thank-you text.
			Assert.True(Game.Until(() => Text(H + "/PresentBtn/PresentNumFrame/PresentNum") == "4"));
			Assert.Single(Game.Sent("etc_adsreward"));
			Assert.Equal("動画視聴のお礼です。", (string)u["presents"][3]["text"]);
			// After the reward the mask and pick-up marker are gone and the button can be tapped
			// again.
			Assert.Null(GameObject.Find(H + "/FiveMask"));
			Assert.Null(GameObject.Find(H + "/RewardBtn/RewardPickUp"));
			Assert.True(Find<Button>(H + "/RewardBtn").interactable);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheMenuBarOpensAndCloses()
		{
			Start("Home");
			var content = Find<RectTransform>(H + "/MenuBar/Content");
			// Opening slides the content to y = -330 within the 2-second wait and swaps the state
			// image; a second tap slides it back to 0.
			Tap(H + "/MenuBar/OpenButton");
			Game.Run("wait 2");
			Assert.Equal(-330f, content.anchoredPosition.y);
			Assert.Equal("menu_close", Find<Image>(H + "/MenuBar/_nowStateImg").sprite.name);
			Tap(H + "/MenuBar/OpenButton");
			Game.Run("wait 2");
			Assert.Equal(0f, content.anchoredPosition.y);
			Assert.Equal("menu_open", Find<Image>(H + "/MenuBar/_nowStateImg").sprite.name);
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>
		/// Enumerating a Transform yields its children, so this returns one transform per present
		/// row on the current page.
		/// </summary>
		static Transform[] Rows() { return GameObject.Find(Box + "/ScrollView/Viewport/List").transform.Cast<Transform>().ToArray(); }
		static string[] Names() { return Rows().Select(r => r.Find("PresentContainer/PresentName").GetComponent<Text>().text).ToArray(); }
		/// <summary>Taps the receive button of the row named name.</summary>
		static void Receive(string name)
		{
			// First throws if no row on the current page has that name.
			var row = Rows().First(r => r.Find("PresentContainer/PresentName").GetComponent<Text>().text == name);
			Click(row.Find("ReceiveButton"));
		}
		/// <summary>
		/// The button's click handler is called directly, without the event system.
		/// </summary>
		static void Click(Transform button) { button.GetComponent<Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData()); }
		/// <summary>The open message or link pop-up (closed ones stay, inactive, under the same name).</summary>
		static Transform EventPopUp() { return Host.AllObjects().Last(g => g.name == "EventPopup(Clone)" && g.activeInHierarchy).transform; }
		/// <summary>
		/// The first entry is always the message present with id 1; more must start with a comma to
		/// continue the array.
		/// </summary>
		static string Presents(string more) { return "[{'id':1,'category':7,'item_id':1,'num':1,'text':'運営より','code':''}" + more + "]"; }

		[Fact]
		public void ThePresentBoxPagesReceivesOneOrAllAndOpensMessagesAndLinks()
		{
			// Presents 3 to 12 are ten 100-gold gifts; id 2 is a link entry with code ABC and id
			// 13 is 5 girly, which makes 13 presents in all.
			var gifts = ",{'id':2,'category':8,'item_id':1,'num':1,'text':'','code':'ABC'}" + string.Concat(Enumerable.Range(3, 10).Select(i => ",{'id':" + i + ",'category':0,'item_id':0,'num':100,'text':'','code':''}"))
				+ ",{'id':13,'category':1,'item_id':0,'num':5,'text':'','code':''}";
			var u = Start("PresentBox", v => v["presents"] = Json(Presents(gifts)));
			// 13 presents at 10 per page gives 2 pages.
			Assert.True(Game.Until(() => Text(Box + "/PageCount") == "1/2"));
			// The two message entries are listed first, followed by 8 of the gold gifts.
			Assert.Equal(new[] { "公式サイト", "運営からのお知らせ" }.Concat(Enumerable.Repeat("ゴールド ×100", 8)), Names());
			Tap(Box + "/NextButton");
			Assert.Equal("2/2", Text(Box + "/PageCount"));
			// Page 2 holds the last 2 gold gifts and the girly.
			Assert.True(Game.Until(() => Names().SequenceEqual(new[] { "ゴールド ×100", "ゴールド ×100", "ガーリー ×5" })));

			Receive("ガーリー ×5");
			Ok("ガーリー ×5\nプレゼントを１つ受け取りました。");
			Assert.Equal("13", Sent("present_presentflag", "id"));
			// The girly is added to free girly: 30 + 5 = 35.
			Assert.Equal(35, (int)u["user_data"]["free_girly"]);
			// After a receive the box goes back to page 1; 12 presents remain, still on 2 pages.
			Assert.Equal("1/2", Text(Box + "/PageCount"));
			Assert.True(Game.Until(() => Names().Length == 10 && !Names().Contains("ガーリー ×5")));

			// Receiving a message entry opens the event pop-up instead of taking the present.
			Receive("運営からのお知らせ");
			Assert.Equal("いつも遊んでくれてありがとう。", EventPopUp().Find("Explanation").GetComponent<Text>().text);
			Assert.Equal("応募", EventPopUp().Find("Ok_butoon/Text_Ok").GetComponent<Text>().text);
			Click(EventPopUp().Find("Cancel_button"));
			Assert.True(Game.Until(() => GameObject.Find("EventPopup(Clone)") == null));
			Receive("公式サイト");
			Assert.Equal("HPへ", EventPopUp().Find("Ok_butoon/Text_Ok").GetComponent<Text>().text);
			// The link opened ends with the entry's code ABC.
			Click(EventPopUp().Find("Ok_butoon"));
			Assert.Equal("https://official.example/#ABC", Host.OpenedUrls.Last());

			Assert.True(Find<Button>(Box + "/AllReceiveButton").interactable);
			// Receive-all takes the ten gold gifts and leaves the two message entries.
			Tap(Box + "/AllReceiveButton");
			Ok("プレゼントを10個受け取りました。");
			Ok("ゴールド:1000\n");
			Assert.True(Game.Until(() => Names().Length == 2 && Text(Box + "/PageCount") == "1/1"));
			// Money goes from 1000 to 1000 + 10 × 100 = 2000.
			Assert.Equal(2000, (int)u["user_data"]["money"]);

			// A message past the first page is shown on its own page, not pulled onto the first.
			Start("PresentBox", v => v["presents"] = Json("[" + string.Concat(Enumerable.Range(3, 10).Select(i => "{'id':" + i + ",'category':0,'item_id':0,'num':100,'text':'','code':''},")) + Presents("").Substring(1)));
			Assert.True(Game.Until(() => Text(Box + "/PageCount") == "1/2" && Names().Length == 10));
			Assert.Equal(Enumerable.Repeat("ゴールド ×100", 10), Names());

			// With only a message present there is nothing to receive in bulk, so receive-all is
			// disabled.
			Start("PresentBox", v => v["presents"] = Json(Presents("")));
			Assert.True(Game.Until(() => Names().Length == 1));
			Assert.False(Find<Button>(Box + "/AllReceiveButton").interactable);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SigningUpForTheEventShowsTheServersReply()
		{
			var u = Start("PresentBox", v => v["presents"] = Json(Presents("")));
			const string ev = "UI/Parents/EventPopup(Clone)";
			Assert.True(Game.Until(() => Names().Length == 1));
			Receive("運営からのお知らせ");
			// Entering the event sends the entry and shows the server's reply; the server records
			// event_entry as true.
			Tap(ev + "/Ok_butoon");
			Assert.True(Game.Until(() => Text(ev + "/YesPopUp/OkPopupText") == "イベントランキングにエントリーしました！"));
			Assert.True((bool)u["event_entry"]);
			Tap(ev + "/YesPopUp/PopupBG/OKButton");
			Assert.True(Game.Until(() => GameObject.Find(ev) == null));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void OtherMenuShowsPresentsAndPurchaseHistoryAndOpensItsLinks()
		{
			// Paid girly of 1200 is shown as "1,200" beside the default 30 free.
			Start("EtcMenu", u => u["user_data"]["toll_girly"] = 1200);
			// The 3 default presents show as the count, and the badge image is present.
			Assert.True(Game.Until(() => Text(Etc + "/EtcMenu/PresentCount") == "3"));
			Assert.NotNull(GameObject.Find(Etc + "/EtcMenu/PresentCountImg"));
			Tap(Etc + "/EtcMenu/PurchaseHistory_Btn");
			Assert.True(Game.Until(() => Text(Etc + "/PurchaseHistoryPopUp/_PaidGirlie") == "1,200個"));
			Assert.Equal("30個", Text(Etc + "/PurchaseHistoryPopUp/_FreeGirlie"));
			// Each button opens one link, and the whole opened list must match in this order.
			foreach (var b in new[] { "Review_Btn", "Help_Btn", "Agreement_Btn", "PaymentMethod_Btn", "Credit_Btn", "GoToHP_Btn" }) Tap(Etc + "/EtcMenu/" + b);
			Assert.Equal(new[] { "https://play.google.com/store/apps/details?id=com.allevan.oyajigirlyplus", "http://game-site.example/sp/app/help/",
				"https://company.example/sp/terms/", "http://www.game-site.example/sp/app/prepaid/", "http://game-site.example/sp/app/credit/",
				"http://game-site.example/sp/app/" }, Host.OpenedUrls);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ChangingTheNameShowsTheResultOrTheReasonItWasRefused()
		{
			var u = Start("EtcMenu");
			const string c = Etc + "/ChangeNamePopUp";
			Tap(Etc + "/EtcMenu/ChangeName_Btn");
			Assert.True(Game.Until(() => Text(c + "/BeforeName") == "おやじ好き"));
			// The empty name and the over-long one each get a refusal reason; only the valid name
			// shows MessageOKButton.
			foreach (var (name, reply) in new[] { ("", "文字の記入に不備があります。"), ("とても長い名前のおやじさん", "名前は10文字以内で入力してください。"), ("新しいおやじ", "名前を変更しました。") })
			{
				Find<InputField>(c + "/AfterName").text = name;
				Tap(c + "/OK_button");
				Assert.True(Game.Until(() => Text(c + "/MessageText") == reply));
				Assert.Equal(reply == "名前を変更しました。", GameObject.Find(c + "/MessageOKButton") != null);
			}
			// Only two of the three attempts reached the server.
			Assert.Equal(2, Game.Sent("userdata_usernamechange").Length);
			Assert.Equal("新しいおやじ", (string)u["user_data"]["name"]);
			// The header shows the new name once the change succeeds.
			Assert.True(Game.Until(() => Text(Etc + "/Header/name") == "新しいおやじ"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TransferCodeIsIssuedAndCopiedAndOptionsStoreVolumesAndSchedulePushes()
		{
			Start("EtcMenu", u => u["user_data"]["now_stamina"] = 10);
			const string c = Etc + "/CodePublicationPopUp", o = Etc + "/OptionPopUp";
			Tap(Etc + "/EtcMenu/CodePublication_Btn");
			// The ID text shows the id kept in PlayerPrefs.
			Assert.Equal(PlayerPrefs.GetString("allevan_id"), Text(c + "/_IDText"));
			Tap(c + "/_IssueButton");
			Assert.True(Game.Until(() => !string.IsNullOrEmpty(Text(c + "/_CodeText"))));
			var code = Text(c + "/_CodeText");
			// The issued code is stored on the server's first account.
			Assert.Equal(code, (string)Game.Server.State["accounts"][0]["inheriting_code"]);
			Tap(c + "/_CopyButton");
			Assert.Equal(code, ClipBoard.text);
			Ok("クリップボードに\nコピーしました。");
			Tap(c + "/_CloseButton");

			// Notifications are turned off first and the recorded Android calls are cleared, so
			// the push slider starts at 0 and only calls made after this are counted.
			PlayerPrefs.SetInt("local_notification_active", 0);
			AndroidJavaObject.Calls.Clear();
			Tap(Etc + "/EtcMenu/Option_Btn");
			Find<Slider>(o + "/BGMSlider_sl").value = 0f;
			Find<Slider>(o + "/SESlider_sl").value = 0.5f;
			Find<Slider>(o + "/VoiceSlider_sl").value = 0f;
			Assert.Equal(0f, Find<Slider>(o + "/Push_sl").value);
			Find<Slider>(o + "/Push_sl").value = 1f;
			Game.Run("wait 0.1");
			Tap(o + "/CloseBtn");
			// Closing the options with pushes on schedules four notifications.
			Assert.True(Game.Until(() => AndroidJavaObject.Calls.Count(k => k.method == "sendNotification") == 4));
			Assert.Equal((0f, 0.5f, 0f), (PlayerPrefs.GetFloat("BGM_key"), PlayerPrefs.GetFloat("SE_Key"), PlayerPrefs.GetFloat("Voice_key")));
			var push = AndroidJavaObject.Calls.Last(k => k.method == "sendNotification").args;
			Assert.Equal("スタミナが全回復しました♪", push[0]);
			// The last push is the full-stamina one; its delay, the second argument, must fall in
			// a 10-wide window.
			Assert.InRange((int)push[1], 9 * 180 + 170, 9 * 180 + 180);
			Assert.Equal(1, PlayerPrefs.GetInt("local_notification_active"));
			Assert.Empty(Host.Exceptions);
		}
	}
}
