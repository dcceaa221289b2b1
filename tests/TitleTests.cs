// The Title, Download and Tutorial jobs, each from its scene's start through the server stand-in.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Common;
using Common.DataAccess;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Starts a fresh device at Title (and in some tests at Home, EtcMenu or Tutorial) with a
	/// server state set up per test. The tests check the login chain's requests, PlayerPrefs and
	/// server state, pop-ups and their texts, scheduled notifications and opened URLs. Title waits
	/// for a chosen endpoint, userdata_apologydistribution unless a test stops earlier, and then
	/// half a second more. The transfer tests share TitleWithAnotherDevicesAccount, which seeds a
	/// second account and fills its ID into the transfer pop-up. The download tests share
	/// DownloadAnsweredYes, which carries a new player from Start to the download's yes.
	/// </summary>
	public class TitleTests
	{
		/// <summary>
		/// T prefixes Title's objects; Pop is the shared message pop-up whose title, message and OK
		/// the tests read.
		/// </summary>
		const string T = "UI/Title/", Pop = "UI/MsgPopUp/PopUp/";

		/// <summary>A fresh device at Title until its login chain has run (or stopped at `until`).</summary>
		static void Title(Action<GameServer.Server> setUp = null, string until = "userdata_apologydistribution")
		{
			Game.Start("Title", setUp);
			Assert.True(Game.Until(() => Game.Sent(until).Length > 0), until + " was not sent");
			// The extra half second lets the scene react to the last response before assertions
			// run.
			Host.RunSeconds(0.5f);
		}

		/// <summary>
		/// The text is written straight to the InputField rather than through a send command.
		/// </summary>
		static void Type(string path, string text) { GameObject.Find(path).GetComponent<InputField>().text = text; }
		/// <summary>
		/// Besides existing, the object must be active in the hierarchy, so hidden pop-ups count as
		/// not shown.
		/// </summary>
		static bool Shown(string path) { var go = GameObject.Find(path); return go != null && go.activeInHierarchy; }
		static string Look() { return Game.Run("look"); }

		[Fact]
		public void SignUpRunsTheLoginChainAndSchedulesThreePushes()
		{
			Title();
			// The first login must send exactly these eight endpoints, in this order.
			Assert.Equal(new[] { "account_start", "account_register", "account_login", "user_login", "userdata_registuser", "userdata_userdata", "inheriting_code", "userdata_apologydistribution" },
				Game.Server.Requests.Select(r => r.Endpoint));
			// The server's account record must be mirrored field by field in the device's
			// PlayerPrefs.
			var account = Game.Server.State["accounts"][0];
			Assert.Equal(account["device"].ToString(), PlayerPrefs.GetString("uuid"));
			Assert.Equal(account["token"].ToString(), PlayerPrefs.GetString("token"));
			Assert.Equal(account["id"].ToString(), PlayerPrefs.GetString("allevan_id"));
			Assert.Equal(account["user_id"].ToString(), PlayerPrefs.GetString("user_id"));
			// The inheriting_code request carries the stored user_id inside its "api" JSON.
			Assert.Equal(PlayerPrefs.GetString("user_id"), Game.Sent("inheriting_code")[0].Json("api")["user_id"].ToString());
			// Arguments 1 to 3 of each sendNotification call are joined with commas; exactly three
			// calls are expected, in this order.
			var pushes = AndroidJavaObject.Calls.Where(c => c.method == "sendNotification").Select(c => $"{c.args[1]},{c.args[2]},{c.args[3]}");
			Assert.Equal(new[] { "7,1,3", "14,2,3", "30,3,3" }, pushes);
			Assert.True(Shown(T + "PlayerNameField"), "the first login asks for a name");
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void PushesAreNotScheduledWhileTheSwitchIsOff()
		{
			// The device is prepared before the start, with the switch key at 0 and saved, so the
			// game reads it as off from the beginning.
			Game.Start("Title", prepareDevice: () => { PlayerPrefs.SetInt(LocalNotificationController.PREFSKEY_LOCAL_NOTIFICATION_ACTIVE, 0); PlayerPrefs.Save(); });
			Assert.True(Game.Until(() => Game.Sent("userdata_apologydistribution").Length > 0));
			Host.RunSeconds(0.5f);
			Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.method == "sendNotification");
		}

		[Fact]
		public void MaintenanceShowsTheServersTextAndReloadRunsTitleAgain()
		{
			Title(s => s.State["maintenance"] = true, "user_login");
			Assert.Contains("text " + T + "MaintenancePopUp/Text: ただいまメンテナンス中です。", Look());
			// The chain stops at the maintenance check, so the user is never registered.
			Assert.Empty(Game.Sent("userdata_registuser"));
			Game.Server.State["maintenance"] = false;
			Game.Run("tap " + T + "MaintenancePopUp/ReloadButton");
			Assert.True(Game.Until(() => Game.Sent("userdata_apologydistribution").Length > 0));
			// After the flag is cleared, Reload reruns the whole chain from account_start, which
			// is therefore sent twice.
			Assert.Equal(2, Game.Sent("account_start").Length);
			Assert.False(Shown(T + "MaintenancePopUp"));
		}

		[Fact]
		public void ForcedUpdateShowsThePopUpAndOkOpensTheStore()
		{
			// A server app_ver of "9.0" makes the chain stop after userdata_registuser, before the
			// user data is fetched.
			Title(s => s.State["app_ver"] = "9.0", "userdata_registuser");
			Assert.Contains("Message: アプリの状態が最新ではないため、", Look());
			Assert.Empty(Game.Sent("userdata_userdata"));
			Game.Run("tap " + T + "AppUpdatePopUp(Clone)/OKButton");
			// OK must open exactly one URL: the store page for this app's bundle identifier.
			Assert.Equal(new[] { "market://details?id=" + Application.bundleIdentifier }, Host.OpenedUrls);
		}

		[Fact]
		public void TheFirstLoginsNameIsRegisteredAndThePopUpCloses()
		{
			Title();
			Type(T + "PlayerNameField/PlayerName", "おやじ太郎");
			Game.Run("tap " + T + "PlayerNameField/OkButton");
			Assert.True(Game.Until(() => !Shown(T + "PlayerNameField"), 3f));
			// Exactly one name change is sent, and the server's user record takes the name.
			Assert.Equal("おやじ太郎", Game.Sent("userdata_usernamechange").Single()["name"]);
			Assert.Equal("おやじ太郎", Game.Server.State["users"][PlayerPrefs.GetString("user_id")]["user_data"]["name"].ToString());
		}

		[Fact]
		public void ANameTheServerRefusesShowsItsErrorAndKeepsThePopUp()
		{
			Title();
			Type(T + "PlayerNameField/PlayerName", "とても長いおやじの名前です");
			Game.Run("tap " + T + "PlayerNameField/OkButton");
			Host.RunSeconds(1f);
			// The server's refusal is shown in the message pop-up, and the name field stays open
			// for another try.
			Assert.Contains("text " + Pop + "Msg: 名前は10文字以内で入力してください。", Look());
			Assert.True(Shown(T + "PlayerNameField"));
		}

		[Fact]
		public void AgreeingToTheTermsIsStoredAndBrowseOpensThem()
		{
			Title();
			Assert.Equal(0, PlayerPrefs.GetInt("PlayerPrefsTermsAgree"));
			Game.Run("tap " + T + "TermsOfServicePopUp/BrowseButton");
			// Browse opens exactly one URL and leaves the agree flag at 0 until Agree is tapped.
			Assert.Equal(new[] { "https://terms.example/sp/terms/" }, Host.OpenedUrls);
			Game.Run("tap " + T + "TermsOfServicePopUp/AgreeButton");
			Assert.Equal(1, PlayerPrefs.GetInt("PlayerPrefsTermsAgree"));
			Assert.False(Shown(T + "TermsOfServicePopUp"));
		}

		/// <summary>Title on a new device, with an account of another device that has issued a transfer code.</summary>
		static void TitleWithAnotherDevicesAccount()
		{
			Title(s =>
			{
				// The old account, with its id, device, token, user and issued code, is seeded
				// alongside the one this device creates.
				s.State["accounts"].AsArray().Add(new JsonObject { ["id"] = "20000001", ["device"] = "old-phone", ["token"] = "old-token", ["user_id"] = "7", ["inheriting_code"] = "ABCD2345" });
				// User 7 starts as a copy of the new-user template and is renamed so its data can
				// be told apart.
				s.State["users"]["7"] = s.State["new_user"].DeepClone();
				s.State["users"]["7"]["user_data"]["name"] = "前の端末";
			});
			Game.Run("tap " + T + "optionBtn");
			Type(T + "InheritingPopUp/InheritingBG/ID/InputField", "20000001");
		}

		[Fact]
		public void ATransferCodeTakesOverTheAccountAndReloadsTitle()
		{
			TitleWithAnotherDevicesAccount();
			Type(T + "InheritingPopUp/InheritingBG/Path/InputField", "ABCD2345");
			Game.Run("tap " + T + "InheritingPopUp/InheritingBG/OKButton");
			Host.RunSeconds(0.5f);
			Assert.Contains("Msg: データ引き継ぎが完了しました。", Look());
			Assert.Equal("20000001", PlayerPrefs.GetString("allevan_id"));
			// The old account's id and token are stored as soon as the success message shows,
			// before its OK is tapped.
			Assert.Equal("old-token", PlayerPrefs.GetString("token"));
			Game.Run("tap " + Pop + "OKButton");
			// OK reruns the login chain, so apologydistribution is sent a second time and the
			// second user_login uses the taken-over id.
			Assert.True(Game.Until(() => Game.Sent("userdata_apologydistribution").Length > 1));
			Assert.Equal("20000001", Game.Sent("user_login")[1]["id"]);
			Assert.Equal("7", PlayerPrefs.GetString("user_id"));
		}

		[Fact]
		public void AWrongTransferCodeShowsItsMessage()
		{
			TitleWithAnotherDevicesAccount();
			Type(T + "InheritingPopUp/InheritingBG/Path/InputField", "WRONG999");
			Game.Run("tap " + T + "InheritingPopUp/InheritingBG/OKButton");
			Host.RunSeconds(0.5f);
			var screen = Look();
			Assert.Contains("text " + Pop + "Title: 引き継ぎ失敗", screen);
			Assert.Contains("text " + Pop + "Msg: パスワードに誤りがございます", screen);
			// A wrong code leaves the account on the old device, and this device keeps its own id.
			Assert.Equal("old-phone", Game.Server.State["accounts"][0]["device"].ToString());
			Assert.NotEqual("20000001", PlayerPrefs.GetString("allevan_id"));
		}

		[Fact]
		public void TheSixthAndEleventhLoginInARowShowTheBoardAndPutTheDaysRewardInThePresentBox()
		{
			const string lb = "UI/Parents/LoginBonusPopUp(Clone)";
			// chain_login is set to day minus one and last_login to yesterday, so today's login
			// makes the chain `day` long: day 6 gives row "6日目" and 500 gold.
			foreach (var (day, row, gold) in new[] { (6, "6日目", 500), (11, "10日目", 3000) })   // past the table's end, its tenth day
			{
				Game.StartAt("Home", s =>
				{
					s.State["new_user"]["tutorial"] = 13;
					s.State["new_user"]["last_login"] = s.Clock().AddDays(-1).ToString("yyyy-MM-dd");
					s.State["new_user"]["user_data"]["chain_login"] = day - 1;
				});
				Assert.True(Game.Until(() => GameObject.Find(lb + "/todayBonusContainer/OKButton") != null));
				Game.Run("tap " + lb + "/todayBonusContainer/OKButton");
				Assert.True(Game.Until(() => GameObject.Find(lb + "/BonusPopUp/OKButton") != null));
				// The board lists ten rows whatever the day.
				Assert.Equal(10, GameObject.Find(lb + "/BonusPopUp/bonusListObject").transform.childCount);
				Game.Run("tap " + lb + "/BonusPopUp/OKButton");
				Assert.True(Game.Until(() => Game.Texts().Any(t => t.StartsWith("ログインボーナスとして、\n" + row + "\n獲得しました！"))));
				// The reward must be the newest present in the server's user record: the row's
				// text, category 0 and the row's gold.
				var present = Game.Server.State["users"][PlayerPrefs.GetString("user_id")]["presents"].AsArray().Last();
				Assert.Equal(("ログインボーナス" + row + "の報酬です。", 0, gold), (present["text"].ToString(), (int)present["category"], (int)present["num"]));
				Assert.Empty(Host.Exceptions);
			}
		}

		[Fact]
		public void AnIssuedCodeOutlivesARestartAndMovesTheAccountToAFreshDevice()
		{
			Game.StartAt("EtcMenu");
			const string c = "UI/Parent/CodePublicationPopUp";
			Game.Run("tap UI/Parent/EtcMenu/CodePublication_Btn");
			Game.Run("tap " + c + "/_IssueButton");
			var code = GameObject.Find(c + "/_CodeText").GetComponent<Text>();
			// The code text starts empty and fills in only when the issue request answers.
			Assert.True(Game.Until(() => code.text != ""));
			string id = PlayerPrefs.GetString("allevan_id"), issued = code.text;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Title");   // the old device starts again
			// The count reaches 2 because StartAt's own login already sent the first one.
			Assert.True(Game.Until(() => Game.Sent("userdata_apologydistribution").Length == 2));
			// Clearing every key makes the next Title log in as a new device, the third
			// apologydistribution.
			PlayerPrefs.DeleteAll();   // a fresh device
			UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
			Assert.True(Game.Until(() => Game.Sent("userdata_apologydistribution").Length == 3));
			Host.RunSeconds(0.5f);
			Game.Run("tap " + T + "optionBtn");
			Type(T + "InheritingPopUp/InheritingBG/ID/InputField", id);
			Type(T + "InheritingPopUp/InheritingBG/Path/InputField", issued);
			Game.Run("tap " + T + "InheritingPopUp/InheritingBG/OKButton");
			Host.RunSeconds(0.5f);
			Assert.Contains("Msg: データ引き継ぎが完了しました。", Look());
			// The fresh device ends up with the issuing device's account id.
			Assert.Equal(id, PlayerPrefs.GetString("allevan_id"));
		}

		[Fact]
		public void DeletingTheDataRemovesTablesBundlesAndTheDownloadFlag()
		{
			Game.StartAt("Title");
			// More than one send waits for Title's own chain after the one StartAt's setup ran.
			Assert.True(Game.Until(() => Game.Sent("userdata_apologydistribution").Length > 1));
			Assert.NotEmpty(Directory.GetFiles(CommonConst.CSV_DIRECTORY_PATH, "*.oyaji"));
			// Before deletion, the tables exist and the download flag is 1.
			Assert.Equal(1, PlayerPrefs.GetInt("first_download_flag"));
			Game.Run("tap " + T + "_deleteBtn");
			Game.Run("tap " + T + "DeletePopUp/OkButton");
			Assert.Contains("Msg: データを削除いたしました。", Look());
			Assert.Empty(Directory.GetFiles(CommonConst.CSV_DIRECTORY_PATH, "*.oyaji"));
			Assert.Empty(Directory.GetFiles(CommonConst.ASSET_BUNDLE_DIRECTORY_PATH, "*.unity3d"));
			Game.Run("tap " + Pop + "OKButton");
			// The flag is checked after the message's OK, and must be gone entirely, not just set
			// to 0.
			Assert.False(PlayerPrefs.HasKey("first_download_flag"));
			Assert.False(Shown(T + "DeletePopUp"));
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>A new player's first start: Title, then Start, then Download's yes/no pop-up answered yes.</summary>
		static void DownloadAnsweredYes(Action<GameServer.Server> setUp = null)
		{
			Title(setUp);
			Game.Run("tap " + T + "StartButton");
			Assert.True(Game.Until(() => GameObject.Find("UI/Download/MsgPopUp/PopUp/OKButton") != null));
			Assert.Contains("データを一括ダウンロードします。", Look());
			Game.Run("tap UI/Download/MsgPopUp/PopUp/OKButton");
		}

		[Fact]
		public void DownloadWritesEveryNewFileAndTheGameReadsATableBack()
		{
			DownloadAnsweredYes();
			Assert.True(Game.Until(() => Shown("UI/Download/OKButton"), 60f));
			// Every file under the storage path counts, in all subdirectories.
			var files = Directory.GetFiles(CommonConst.STRAGE_PATH, "*.*", SearchOption.AllDirectories);
			Assert.Contains($"textFileCount: {files.Length}/{files.Length}", Look());
			Assert.Contains("ゲームデータ更新完了", Game.Texts());
			// Exactly one GET is sent per file written.
			Assert.Equal(files.Length, Game.Server.Requests.Count(r => r.Method == "GET"));
			// Each file's name without its extension is stored in PlayerPrefs as 1.
			Assert.All(files, f => Assert.Equal(1, PlayerPrefs.GetInt(Path.GetFileNameWithoutExtension(f))));
			Assert.Equal("UnityStandInAssetBundle", File.ReadLines(CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + "se_Android.unity3d").First());
			var csv = File.ReadAllLines(Path.Combine(Game.Server.DataDir, "master", "growth_master.csv"));
			// The stored table does not contain the CSV's header line, so it is not kept as plain
			// CSV.
			Assert.DoesNotContain(csv[0], File.ReadAllText(CommonConst.CSV_DIRECTORY_PATH + "growth_master.oyaji"));
			GameDataModule.LoadData<growthMaster>("growth_master");
			var rank2 = GameDataModule.GetData<growthMaster>("growth_master")[1];
			Assert.Equal(csv[1], string.Join(",", rank2.id, rank2.level, rank2.cost, rank2.exp, rank2.net_num, rank2.max_stamina));
			Game.Run("tap UI/Download/OKButton");
			Assert.True(Game.Until(() => Host.ActiveScene == "Tutorial", 5f), "a first start goes on to the tutorial");
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AFileWhoseHashDoesNotMatchShowsTheErrorAndRetryFinishes()
		{
			DownloadAnsweredYes(s => s.CorruptResource = "se_Android");
			const string e = "UI/ApiErrorPopUp(Clone)/";
			Assert.True(Game.Until(() => Shown(e + "ErrorCode"), 60f));
			var screen = Look();
			// A file whose hash does not match shows error code 997.
			Assert.Contains("text " + e + "ErrorCode: Error Code : 997", screen);
			// Look prints the message's line breaks as a backslash and n, hence the doubled
			// backslashes.
			Assert.Contains("text " + e + "Message: 受信データが不正です。\\n\\nもう一度通信しますか？", screen);
			// The file that failed the check is not kept on the device.
			Assert.False(File.Exists(CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + "se_Android.unity3d"));
			Game.Server.CorruptResource = null;
			Game.Run("tap " + e + "ButtonContainer/ButtonRetry");
			Assert.True(Game.Until(() => Shown("UI/Download/OKButton"), 60f));
			Assert.Contains("ゲームデータ更新完了", Game.Texts());
			// After retry the file's PlayerPrefs marker is 1, like every other downloaded file.
			Assert.Equal(1, PlayerPrefs.GetInt("se_Android"));
		}

		[Fact]
		public void TheTutorialsArrowsTurnThePagesAndNextGoesHome()
		{
			Game.StartAt("Tutorial");
			Assert.True(Game.Until(() => FadeBase.Instance.GetFadeAlpha() == 0f, 3f), "the first start's black screen lifts once SE_launcher is loaded");
			const string t = "UI/Tutorial/";
			// Exactly one of Page0 to Page4 must be shown; Single throws if none or several are.
			Func<int> page = () => Enumerable.Range(0, 5).Single(i => Shown(t + "Page" + i));
			Assert.Equal(0, page());
			Assert.False(Shown(t + "LeftArrow"));
			// Four right taps go from page 0 to 4, one page each.
			for (int i = 1; i <= 4; i++) { Game.Run("tap " + t + "RightArrow"); Assert.Equal(i, page()); }
			Assert.False(Shown(t + "RightArrow"));
			Game.Run("tap " + t + "LeftArrow");
			Assert.Equal(3, page());
			// Next appears only on the last page, so stepping back to page 3 hides it.
			Assert.False(Shown(t + "NextBtn"));
			Game.Run("tap " + t + "RightArrow");
			Game.Run("tap " + t + "NextBtn");
			// Next on the last page leads to Home within five seconds.
			Assert.True(Game.Until(() => Host.ActiveScene == "Home", 5f));
			Assert.Empty(Host.Exceptions);
		}
	}
}
