// The tutorial chapters 1-13 played by a new player, and the picture book's chapter 12 (its skip, and none past it).
using System;
using System.Linq;
using Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class TutorialTests
	{
		const string H = "UI/Parents/MotherObjct_Home", M = "UI/Parents/MotherObjct_Mission", D = M + "/DeckEditPopUp", B = "UI/PictureBook",
			Card = M + "/ScrollView/Content/Node0", Net = "OverlayUI/WeaponInventory/CaptureItem", Shield = "OverlayUI/btnShield";

		static void Tap(string path) { Assert.Equal("", Game.Run("tap " + path)); }
		static bool Shown(string path) { return GameObject.Find(path) != null; }
		/// <summary>Waits until the button can be tapped, then taps it.</summary>
		static void Press(string path)
		{
			Assert.True(Game.Until(() => GameObject.Find(path)?.GetComponent<Button>().IsInteractable() == true), path);
			Tap(path);
		}
		/// <summary>Waits for the tutorial's pointer on the button, then taps it.</summary>
		static void Pointed(string path)
		{
			Assert.True(Game.Until(() => Shown(path + "/Pointer")), "no pointer on " + path);
			Tap(path);
		}
		/// <summary>Waits for the message pop-up to stand open and taps its OK, `times` times.</summary>
		static void Ok(int times = 1)
		{
			for (int i = 0; i < times; i++)
			{
				Assert.True(Game.Until(() => GameObject.Find("MsgPopUp/PopUp")?.transform.localScale.x >= 0.99f && Shown("MsgPopUp/PopUp/OKButton")), "no pop-up");
				Tap("MsgPopUp/PopUp/OKButton");
				Host.RunSeconds(0.5f);
			}
		}
		static void Reached(string scene) { Assert.True(Game.Until(() => Host.ActiveScene == scene && !Shown("Fade/Panel"), 60f), "not reached: " + scene); }

		static OyajiController[] Oyaji(Func<int, bool> id)
		{
			return UnityEngine.Object.FindObjectsOfType<OyajiController>().Where(o => id(o._getOyajiData.id) && o.GetComponent<Collider2D>().enabled).ToArray();
		}
		/// <summary>Catches `n` oyaji `id`: the shield stands up while the net cools down, and is put away to throw.</summary>
		static void Catch(int id, int n)
		{
			for (int i = 0; i < n; i++)
			{
				Assert.True(Game.Until(() => !Shown(Net + "/CoolTime"), 11f));
				if (Shown("OverlayUI/Shield")) Tap(Shield);
				Game.Aim(Oyaji(x => x == id)[0]);
				Press(Net);
				Host.RunSeconds(1f);
				if (i < n - 1) Tap(Shield);
			}
		}

		[Fact]
		public void ANewPlayerPlaysTheTutorialFromTheTermsToItsThirteenthChapter()
		{
			Game.Start("Splash");
			Press("UI/Title/TermsOfServicePopUp/AgreeButton");
			Assert.True(Game.Until(() => Shown("UI/Title/PlayerNameField")));
			Game.Run("send UI/Title/PlayerNameField/PlayerName set_text おやじ太郎");
			Press("UI/Title/PlayerNameField/OkButton");
			Assert.True(Game.Until(() => Game.Sent("userdata_apologydistribution").Length > 0));
			Press("UI/Title/StartButton");
			Press("UI/Download/MsgPopUp/PopUp/OKButton");
			Assert.True(Game.Until(() => Shown("UI/Download/OKButton"), 60f));
			Tap("UI/Download/OKButton");
			for (int i = 0; i < 4; i++) Press("UI/Tutorial/RightArrow");
			Press("UI/Tutorial/NextBtn");
			Reached("Home");
			// The first login's bonus and notice, then chapter 1: Home's menus lead to the mission list.
			Press("UI/Parents/LoginBonusPopUp(Clone)/todayBonusContainer/OKButton");
			Press("UI/Parents/LoginBonusPopUp(Clone)/BonusPopUp/OKButton");
			Ok();
			Press(H + "/PopUpGroupObject/NoticePopUp/NoticeClose");
			Ok(3);
			Press(H + "/Launcher/_advBtn");
			Ok(5);
			Press(H + "/Launcher/_missionBtn");
			Reached("Mission");
			// Chapters 2-4: mission 0, a first catch in the stage's tutorial (not counted), its target, the result.
			Ok();
			Tap(Card + "/Header/OpenBtn");
			Press(Card + "/Content/Receipt/Button");
			Ok();
			Press(D + "/OKButton");
			Press(D + "/GoToMapPopup/OKButton");
			Reached("Main");
			Ok(2);
			Game.Aim(Oyaji(id => id != 0)[0]);
			Ok(2);
			Press(Net);
			Ok();
			Catch(0, 1);
			Reached("Result");
			Ok();
			Press("UI/Result/OyajiGetPopup/CloseButton");
			Ok();
			Press("UI/Result/BtnTransMission");
			Reached("Mission");
			// Chapters 5-7: the deck, mission 1 (oyaji 0 x3) past the paint balls, the result.
			Pointed(Card + "/Header/OpenBtn");
			Press(Card + "/Content/Receipt/Button");
			Assert.True(Game.Until(() => Shown(D + "/OyajiList/0")));   // the deck's list is made (it drops the tutorial's hold on its first node)
			Ok();
			Pointed(D + "/OyajiList/0");
			Ok(3);
			Press(D + "/OKButton");
			Press(D + "/GoToMapPopup/OKButton");
			Reached("Main");
			Ok(3);
			Tap(Shield);
			Ok();
			Tap(Shield);
			Ok();
			Catch(0, 3);
			Reached("Result");
			Ok(2);
			Press("UI/Result/BtnTransMission");
			Reached("Mission");
			// Chapters 8-10: mission 2 (oyaji 1 x2), an object aimed at, the result sends the player home.
			Pointed(Card + "/Header/OpenBtn");
			Press(Card + "/Content/Receipt/Button");
			Ok();
			Press(D + "/OKButton");
			Press(D + "/GoToMapPopup/OKButton");
			Reached("Main");
			Ok();
			Game.Aim(UnityEngine.Object.FindObjectOfType<ObjectManager>());
			Ok(2);
			Catch(1, 2);
			Reached("Result");
			Ok();
			Press("UI/Result/OyajiGetPopup/CloseButton");
			Ok(2);
			Press("UI/Result/BtnTransHome");
			Reached("Home");
			// Chapter 11 leads to the picture book, 12 invites the first oyaji there, 13 feeds it at home.
			Ok(2);
			Tap(H + "/MiddleHeader");
			Press(H + "/PictureBookBtn");
			Reached("PictureBook");
			Ok();
			Press(B + "/OyajiList/Content/_oyajiListNode(Clone)");
			Ok();
			Press(B + "/OyajiDetail/SubmitButton");
			Press(B + "/OyajiDetail/CloseButton");
			// Another oyaji's page opened and closed before going home: chapter 12 does not run again.
			Tap(B + "/OyajiList/Content/_oyajiListNode(Clone)[1]");
			Press(B + "/OyajiDetail/CloseButton");
			Press(B + "/HomeButton");
			Reached("Home");
			Ok();
			Assert.Equal("", Game.Run("hold " + H + "/Mansion/1/OyajiSpawnPoint/0 1.5"));
			Ok(2);
			Press(H + "/PopUpGroupObject/DetailPopUp/OKButton");
			Ok(3);
			Assert.True(Game.Until(() => Game.Sent("userdata_tutorialflag").Length == 13, 5f));
			Assert.Equal(Enumerable.Range(1, 13).Select(i => i.ToString()), Game.Sent("userdata_tutorialflag").Select(r => r["tutorial"]));
			Assert.Equal(13, (int)Game.Server.State["users"][PlayerPrefs.GetString("user_id")]["tutorial"]);
			// Back in the picture book, swiping pages again (chapter 12 banned it for its last step).
			Tap(H + "/MiddleHeader");
			Press(H + "/PictureBookBtn");
			Reached("PictureBook");
			Press(B + "/OyajiList/Content/_oyajiListNode(Clone)");
			Game.Run("drag " + B + " -200 0");
			Assert.Equal("2 / 5", GameObject.Find(B + "/OyajiDetail/Page").GetComponent<Text>().text);
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>A player at `tutorial` who owns oyaji 0 (on no floor) goes from Home to the picture book and waits for its list.</summary>
		static void ToPictureBook(int tutorial, int step = 0)
		{
			Game.StartAt("Home", s =>
			{
				var u = s.State["new_user"];
				u["tutorial"] = tutorial;
				u["last_login"] = s.Clock().ToString("yyyy-MM-dd");
				u["oyaji_list_data"] = System.Text.Json.Nodes.JsonNode.Parse("[{\"oyaji_id\":0,\"hierarchy\":-1}]");
			});
			PlayerPrefs.DeleteKey("login_count"); // left on the device by the login that downloaded the data: no bonus today
			PlayerPrefs.SetInt("user_tutorial_check", step);   // the chapter's step saved on the device
			Assert.True(Game.Until(() => !Shown("Fade/Panel") && Game.Sent("userdata_tutorial").Length > 0));
			Press(H + "/PictureBookBtn");
			Reached("PictureBook");
			Assert.True(Game.Until(() => GameObject.Find(B + "/OyajiList/Content").transform.childCount == 5));
		}

		/// <summary>Sort, the first thumbnail, invite, a swipe to the next page, close, the launcher and Home all answer.</summary>
		static void EveryControlWorks()
		{
			Press(B + "/SortButton");
			Assert.True(Game.Until(() => Shown(B + "/SortPopUp")));
			Press(B + "/SortPopUp/CloseButton");
			Press(B + "/OyajiList/Content/_oyajiListNode(Clone)");
			Assert.Equal("サラリーマンおやじ", GameObject.Find(B + "/OyajiDetail/Name").GetComponent<Text>().text);
			Press(B + "/OyajiDetail/SubmitButton");
			Assert.True(Game.Until(() => Game.Sent("arrange_outoyaji").Length == 1));
			Game.Run("drag " + B + " -200 0");
			Assert.Equal("2 / 5", GameObject.Find(B + "/OyajiDetail/Page").GetComponent<Text>().text);
			Press(B + "/OyajiDetail/CloseButton");
			Assert.True(Game.Until(() => !Shown(B + "/OyajiDetail")));
			Assert.True(GameObject.Find("UI/CommonObj/Launcher/_missionBtn").GetComponent<Button>().IsInteractable());
			Press(B + "/HomeButton");
			Reached("Home");
		}

		[Fact]
		public void PastTheTutorialThePictureBookRunsNoTutorial()
		{
			ToPictureBook(13);
			Host.RunSeconds(1f);
			Assert.False(Shown("MsgPopUp/PopUp") || Shown("UI/SkipBtn"));
			EveryControlWorks();
			Assert.Empty(Game.Sent("userdata_tutorialflag"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SkippingChapterTwelveSendsItsEndAndFreesEveryControl()
		{
			ToPictureBook(11);
			Ok();
			Press(B + "/OyajiList/Content/_oyajiListNode(Clone)");
			Assert.True(Game.Until(() => Shown("UI/SkipBtn")));   // at the floor's pop-up, after the pointer at the floor
			Tap("UI/SkipBtn");
			Assert.True(Game.Until(() => Game.Sent("userdata_tutorialflag").Length == 1));
			Assert.Equal("13", Game.Sent("userdata_tutorialflag")[0]["tutorial"]);
			Assert.False(Shown("MsgPopUp/PopUp") || Shown(B + "/Mask"));
			Press(B + "/OyajiDetail/CloseButton");
			Assert.True(Game.Until(() => !Shown(B + "/OyajiDetail")));
			EveryControlWorks();
			Assert.Single(Game.Sent("userdata_tutorialflag"));
			Assert.Empty(Host.Exceptions);
			// The game restarted at the floor's pop-up: its skip frees the controls just the same.
			ToPictureBook(11, 3);
			Assert.True(Game.Until(() => Shown("UI/SkipBtn")));
			Tap("UI/SkipBtn");
			Assert.True(Game.Until(() => Game.Sent("userdata_tutorialflag").Length == 1));
			Assert.False(Shown("MsgPopUp/PopUp") || Shown(B + "/Mask"));
			EveryControlWorks();
			Assert.Empty(Host.Exceptions);
		}
	}
}
