// Every job reached by the start's commands alone, as a player goes: the launcher, an oyaji's tap and
// hold, the stage's joystick, rows by index, the end of the start.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Common;
using Scene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Drives the game through its command interface (tap, hold, send, look, wait) the way a player
	/// would, from a server state prepared for each test. Tests then check the scenes reached, the
	/// texts shown and the requests sent, and that Host.Exceptions stays empty. Home and StartAt
	/// seed the server's new-user record. Go pairs a tap with waits before and after it: first for
	/// the button to become interactable and the fade to clear, then for the target scene to load
	/// and the fade to clear again. The last test runs Player.Program.Main itself, feeding it
	/// commands through a replaced standard input and restoring the console and environment
	/// afterwards.
	/// </summary>
	public class StartTests
	{
		/// <summary>
		/// Shared object paths: the Home root, its pop-up group and its mansion, which the oyaji
		/// test builds its spawn-point path on.
		/// </summary>
		const string H = "UI/Parents/MotherObjct_Home", P = H + "/PopUpGroupObject", M = H + "/Mansion";

		/// <summary>A returning player (tutorials done, today's login bonus taken) in Home, its loading cleared.</summary>
		static void Home(Action<JsonObject> user = null)
		{
			StartAt("Home", user);
			// Loading counts as cleared only when the fade panel is gone and userdata_tutorial has
			// been sent; a timeout makes Until return false and fails the test.
			Assert.True(Game.Until(() => GameObject.Find("Fade/Panel") == null && Game.Sent("userdata_tutorial").Length > 0));
		}
		static void StartAt(string scene, Action<JsonObject> user = null)
		{
			Game.StartAt(scene, s =>
			{
				var u = s.State["new_user"].AsObject();
				// Setting tutorial to 13 marks the player as past the tutorials, so none of them
				// take over Home.
				u["tutorial"] = 13;
				// A last login dated today by the server's own clock means today's bonus is
				// already taken, so no bonus pop-up blocks Home.
				u["last_login"] = s.Clock().ToString("yyyy-MM-dd");
				// The caller's changes run after the defaults, so they can add fields such as
				// oyaji or presents, or override the defaults.
				user?.Invoke(u);
			});
			PlayerPrefs.DeleteKey("login_count"); // left on the device by the login that downloaded the data
		}

		/// <summary>
		/// The command prints nothing on success, so any output, such as "not found", fails the
		/// test.
		/// </summary>
		static void Tap(string path) { Assert.Equal("", Game.Run("tap " + path)); }
		/// <summary>
		/// The null-conditional chain yields null while the object or its Text is absent, so Until
		/// checks can poll before the object exists.
		/// </summary>
		static string Text(string path) { return GameObject.Find(path)?.GetComponent<Text>()?.text; }

		/// <summary>Waits for the button (and the fade) to let it be tapped, taps it and waits for the scene it goes to.</summary>
		static void Go(string button, string scene)
		{
			// The comparison is against true because the chain gives a nullable bool that is null
			// while the button is missing; the button path is the failure message.
			Assert.True(Game.Until(() => GameObject.Find(button)?.GetComponent<Button>().IsInteractable() == true && GameObject.Find("Fade/Panel") == null, 5f), button);
			Tap(button);
			// Scene loads get 15 seconds, and the fade must have cleared too, so the next step's
			// tap is not swallowed.
			Assert.True(Game.Until(() => Host.ActiveScene == scene && GameObject.Find("Fade/Panel") == null, 15f), "not reached: " + scene);
		}

		[Fact]
		public void TheLauncherReachesEveryAreaWithTheGameManagerTitleMade()
		{
			Home();
			// The manager taken in Home must be the very same instance after every scene below,
			// including the return to Home.
			var manager = GameManager.Instance;
			foreach (var (button, scene) in new[] { ("_missionBtn", "Mission"), ("_rankingBtn", "Ranking"), ("_searchBtn", "WorldMap"),
				("_minigameBtn", "MiniGameSelect"), ("_etcBtn", "EtcMenu"), ("_homeBtn", "Home") })
			{
				Go("Launcher/" + button, scene);
				Assert.Same(manager, GameManager.Instance);
			}
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheLaunchersShopSelectLeadsToTheShopAndToTheGachaWhereADrawIsSent()
		{
			Home();
			// The shop button opens a two-choice select instead of changing scene, so it is tapped
			// plainly and Go goes through the select's buttons.
			Tap("Launcher/_shopBtn");
			Go("Launcher/_shopGachaSelect/ShopButton", "Shop");
			// Look lists texts as "path: text"; the shop counts as loaded once an item name text
			// appears.
			Assert.True(Game.Until(() => Game.Run("look").Contains("/textItemName: ")));
			Tap("Launcher/_shopBtn");
			Go("Launcher/_shopGachaSelect/GachaButton", "GachaList");
			Assert.True(Game.Until(() => Game.Texts().Contains("3 枚")));
			Tap("UI/Parent/GachaList/GachaButton2");
			Tap("UI/Parent/GachaList/MsgPopup/PopUp/OKButton");
			// Confirming the draw must send exactly one puzzle_gacha request and end in the Gacha
			// scene.
			Assert.True(Game.Until(() => Game.Sent("puzzle_gacha").Length == 1 && Host.ActiveScene == "Gacha"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ANameChangedInTheOtherMenuReloadsItsHeaderAndItsResultCloses()
		{
			Home();
			Go("Launcher/_etcBtn", "EtcMenu");
			const string c = "UI/Parent/ChangeNamePopUp";
			Tap("UI/Parent/EtcMenu/ChangeName_Btn");
			// The send command calls set_text on the input field, typing the new name.
			Assert.Equal("", Game.Run("send " + c + "/AfterName set_text 新しいおやじ"));
			Tap(c + "/OK_button");
			Assert.True(Game.Until(() => Text(c + "/MessageText") == "名前を変更しました。"));
			Assert.True(Game.Until(() => Text("UI/Parent/Header/name") == "新しいおやじ"));
			Tap(c + "/MessageOKButton");
			// Within a second of OK, both the pop-up and its mask must be gone.
			Assert.True(Game.Until(() => GameObject.Find(c) == null && GameObject.Find("UI/Parent/Mask") == null, 1f));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheJoystickAimsTheCursorAtAMobTheNetCatchesItAndAFailedMissionLeadsBack()
		{
			Home();
			Go("Launcher/_missionBtn", "Mission");
			const string m = "UI/Parents/MotherObjct_Mission", o = "OverlayUI";
			Assert.True(Game.Until(() => GameObject.Find(m + "/ScrollView/Content/Node0/Content/Receipt/Button") != null));
			Tap(m + "/ScrollView/Content/Node0/Content/Receipt/Button");
			Game.Run("wait 1");
			Tap(m + "/DeckEditPopUp/OKButton");
			Tap(m + "/DeckEditPopUp/GoToMapPopup/OKButton");
			// The stage counts as running once Main is active and the timer text parses to under
			// 180, meaning it has begun counting down.
			Assert.True(Game.Until(() => Host.ActiveScene == "Main" && float.TryParse(Text(o + "/Timer"), out var t) && t < 180));
			var stage = Game.Run("look scrMapBG/Map");
			Assert.Contains("object scrMapBG/Map/Corsor (", stage);
			var mob = GameObject.Find("scrMapBG/Map/Storage").GetComponentInChildren<MobController>();
			// The mob is looked up under Storage, and the map's look output must list it by the
			// path Host reports.
			Assert.Contains("object " + Host.PathOf(mob.gameObject) + " (", stage);
			Game.Aim(mob);
			Tap(o + "/WeaponInventory/CaptureItem");
			// One catch raises the score to 1 within three seconds.
			Assert.True(Game.Until(() => Text(o + "/Score") == "1", 3f));
			Tap(o + "/GameEnd/Button");
			Tap("MsgPopUp/PopUp/OKButton");
			Assert.True(Game.Until(() => GameObject.Find(o + "/MissionFailed/BtnBack") != null, 3f));
			Tap(o + "/MissionFailed/BtnBack");
			Assert.True(Game.Until(() => Host.ActiveScene == "Mission", 15f));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheButtonsTheScenesHeldLeadOn()
		{
			foreach (var (scene, button, next) in new[] { ("PuzzleResult", "UI/Parents/PuzzleResult/RetuneButton", "OrbSet"),
				("PuzzleResult", "UI/Parents/PuzzleResult/RetryButton", "Puzzle"), ("EtcMenu", "UI/Parent/EtcMenu/Tutorial_Btn", "Tutorial"),
				("Tutorial", "UI/Tutorial/SkipBtn", "EtcMenu"), ("GachaResult", "UI/GachaResult/ReturnButton", "GachaList"),
				("PictureBook", "UI/PictureBook/HomeButton", "Home") })
			{
				// Entries chain: PuzzleResult's retune button ends in OrbSet, so the next entry
				// restarts at PuzzleResult; EtcMenu's tutorial button ends in Tutorial, so the
				// skip entry runs there without a restart.
				if (Host.ActiveScene != scene) StartAt(scene);
				Go(button, next);
			}
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheMiniGameAreaLeadsToTheOrbsThePuzzleItsResultAndTheShopAndBack()
		{
			Home();
			Go("Launcher/_minigameBtn", "MiniGameSelect");
			const string start = "UI/Parents/PuzzleGameStart";
			// Each Go starts where the previous one ended: MiniGameSelect to PuzzleGameStart,
			// OrbSet and back, then MiniGameSelect, MiniGameShop, and PuzzleGameStart again.
			foreach (var (button, scene) in new[] { ("UI/MiniGame/PuzzleButton", "PuzzleGameStart"), (start + "/OrbSetButton", "OrbSet"),
				("UI/OrbSet/SubmitButton", "PuzzleGameStart"), (start + "/ReturnButton", "MiniGameSelect"), ("UI/MiniGame/ShopButton", "MiniGameShop"),
				("UI/SceneUI/MiniGameShop/ReturnButton", "PuzzleGameStart") })
				Go(button, scene);
			Go(start + "/StartPopUp/StaminaButton", "Puzzle");
			// The puzzle gets no input here; the test allows 90 seconds for it to end by itself in
			// PuzzleResult.
			Assert.True(Game.Until(() => Host.ActiveScene == "PuzzleResult", 90f));
			Assert.True(Game.Until(() => Game.Sent("puzzle_results").Length == 1));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TappingAnOyajiMakesItTalkAndHoldingItOpensItsDetail()
		{
			// One oyaji, id 1, on hierarchy 1, is seeded; the spawn-point path below is where the
			// test then finds it.
			Home(u => u["oyaji_list_data"] = JsonNode.Parse("[{\"oyaji_id\":1,\"hierarchy\":1,\"favorite1_flag\":1}]"));
			string oyaji = M + "/1/OyajiSpawnPoint/1";
			Tap(oyaji);
			Assert.True(Game.Until(() => Text(oyaji + "/_balloon/_tweetText") != null, 1f));
			Assert.Null(GameObject.Find(P + "/DetailPopUp"));
			Game.Run("wait 2");
			// Holding for 1.5 seconds must open the detail pop-up and remove the talk balloon the
			// tap had shown.
			Assert.Equal("", Game.Run("hold " + oyaji + " 1.5"));
			Assert.NotNull(GameObject.Find(P + "/DetailPopUp"));
			Assert.Null(GameObject.Find(oyaji + "/_balloon"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ARowStepWithAnIndexReceivesTheSecondPresent()
		{
			// Two presents are seeded, so the box has one page with two rows.
			Home(u => u["presents"] = JsonNode.Parse("[{\"id\":1,\"category\":0,\"item_id\":0,\"num\":100,\"text\":\"\",\"code\":\"\"},{\"id\":2,\"category\":1,\"item_id\":0,\"num\":5,\"text\":\"\",\"code\":\"\"}]"));
			Tap(H + "/PresentBtn");
			Assert.True(Game.Until(() => Host.ActiveScene == "PresentBox" && Text("UI/Parents/PresentBox/PageCount") == "1/1", 15f));
			const string list = "UI/Parents/PresentBox/ScrollView/Viewport/List/";
			// In look's output the first row's path carries no index.
			Assert.Contains("object " + list + "PresentContent(Clone)/ReceiveButton", Game.Run("look " + list.TrimEnd('/')));
			// The index counts from zero, so [1] is the second row, which the id "2" sent next
			// confirms.
			Tap(list + "PresentContent(Clone)[1]/ReceiveButton");
			Assert.True(Game.Until(() => Game.Sent("present_presentflag").Length > 0, 3f));
			Assert.Equal("2", Game.Sent("present_presentflag")[0]["id"]);
			// With only two rows, [2] matches nothing; the output must start with "not found", so
			// Run is used here instead of Tap.
			Assert.StartsWith("not found", Game.Run("tap " + list + "PresentContent(Clone)[2]/ReceiveButton"));
		}

		/// <summary>The start itself (Player.Program.Main) on the test's device, with these commands on standard input.</summary>
		static string Main(string commands)
		{
			var (input, output) = (Console.In, Console.Out);
			var printed = new StringWriter();
			// Persistent data goes to Game.DataDir, where the test later reads PlayerPrefs.json.
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Game.DataDir);
			try
			{
				Console.SetIn(new StringReader(commands));
				Console.SetOut(printed);
				// The start reads commands until the input runs out or the game quits.
				Player.Program.Main(new[] { "Title" });
			}
			finally { Console.SetIn(input); Console.SetOut(output); Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null); }
			return printed.ToString();
		}

		[Fact]
		public void DecliningTheTermsEndsTheStartAndTheEndSavesWhatTheGameSet()
		{
			Game.Start("Splash");
			var printed = Main("tap UI/Title/TermsOfServicePopUp/NoAgreeButton\nlook\n");
			Assert.True(Host.QuitRequested);
			// The trailing look must not have printed a Title scene, so the start stopped acting
			// on commands after the decline.
			Assert.DoesNotContain("scene Title", printed);

			Game.Start("Splash");
			Main("tap UI/Title/TermsOfServicePopUp/AgreeButton\nsend UI/Title/PlayerNameField/PlayerName set_text おやじ太郎\n"
				+ "tap UI/Title/PlayerNameField/OkButton\nwait 3\nquit\nlook\n");
			// Single requires the server to hold exactly one user, and that user must carry the
			// typed name.
			Assert.Equal("おやじ太郎", (string)Game.Server.State["users"].AsObject().Single().Value["user_data"]["name"]);
			var saved = JsonNode.Parse(File.ReadAllText(Path.Combine(Game.DataDir, "PlayerPrefs.json")));
			// The file written on quit must hold login_count, which the game set during the login.
			Assert.NotNull(saved["login_count"]);
		}
	}
}
