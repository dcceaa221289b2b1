// The scene list, part: puzzle mini-game, ranking and picture book scenes (see Scenes.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common;
using Scene;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using SCENES = Common.BaseBtnController.SCENES;
using ACTION = Common.BaseBtnController.ACTION;

namespace Player
{
	public static partial class Scenes
	{
		static void Ranking()
		{
			Ui();
			const string r = "UI/Parents/Ranking";
			var ranking = Add<RankingManager>(r);
			UnityAction[] onTab = { ranking.OnInUsuallyTab, ranking.OnHistoryTab, ranking.OnEventTab };
			var page = Add<PageController>(r + "/Page");
			page.onPageChange.AddListener(ranking.OnPageButton);
			Set(ranking, "tabList", Enumerable.Range(0, 3).Select(i => Tap(r + "/Tabs/Tab" + i, onTab[i])).ToList(),
				"pageController", page, "rewardButton", Tap(r + "/RewardButton", ranking.OnRewardButton));
		}

		static void PictureBook()
		{
			Ui();
			G("UI/CommonObj");
			const string b = "UI/PictureBook";
			var book = Add<PictureBookManager>(b);
			Set(book, "_sortPopUp", B(b + "/SortPopUp", false), "_sortCategory", N(b + "/SortPopUp/Category", 4),
				"_sortSubmitBtn", B(b + "/SortPopUp/SubmitButton"), "_sortCloseBtn", B(b + "/SortPopUp/CloseButton"),
				"_oyajiDetail", B(b + "/OyajiDetail", false), "_closeBtn", B(b + "/OyajiDetail/CloseButton"),
				"_voiceList", B(b + "/OyajiDetail/VoiceList", false), "_oyajiListContents", B(b + "/OyajiList/Content"));
			var tut = Add<PictureBookTutorialManager>("UI/TutorialManager");
			tut.enabled = false;
		}

		static void MiniGameSelect()
		{
			Ui();
			const string m = "UI/MiniGame";
			G("UI/CommonLayer");
			Add<Canvas>("OverlayUI");
			var mini = Add<MiniGameManager>(m);
			Set(mini, "_rankingNodeArray", N(m + "/Ranking/Content/Node", 10), "_rankImgArray", new[] { Spr("rank_1"), Spr("rank_2"), Spr("rank_3") },
				"_overlayUI", G("OverlayUI"), "_scrollMng", Add<ScrollManager>(m + "/Ranking"),
				"_rewardBtn", Tap(m + "/RewardButton", mini.ShowAchievementRewardPop));
		}

		static void PuzzleGameStart()
		{
			Ui();
			const string s = "UI/Parents/PuzzleGameStart";
			var start = Add<PuzzleGameStartManager>(s);
			var item = Nested(typeof(PuzzleGameStartManager), "ItemImage");
			Set(start, "_items", Enumerable.Range(0, 5).Select(i => Data(item, s + "/Items/Frame" + i)).ToArray(),
				"_explainObj", new[] { B(s + "/Explain") }, "_itemMask", B(s + "/ItemMask", false),
				"_tutorialMask3", B(s + "/TutorialMask3", false), "_tutorialMask4", B(s + "/TutorialMask4", false));
			for (int i = 0; i < 5; i++)
			{
				int no = i;
				var parent = made[s + "/Items/Frame" + i + "/itemParent"];
				parent.GetComponent<Button>().onClick.AddListener(() => start.ItemButton(no));
				parent.SetActive(false);
				made[s + "/Items/Frame" + i].SetActive(false);
			}
			Tap(s + "/ReturnButton", start.ReturnButton);
			Tap(s + "/StartButton", start.StartButton);
			Tap(s + "/OrbSetButton", start.OrbSetButton);
		}

		static void Puzzle()
		{
			Ui();
			const string g = "UI/Game";
			var puzzle = G("UI").AddComponent<PuzzleManager>();
			var t = typeof(PuzzleManager);
			Func<string, int, Image[]> imgs = (path, n) => Enumerable.Range(0, n).Select(i => B(path + "/" + i).GetComponent<Image>()).ToArray();
			Set(puzzle,
				"_prefab", Data(Nested(t, "PuzzlePrefab"), g + "/Prefabs"),
				"_char", Set(Activator.CreateInstance(Nested(t, "Character"), true), "ready", imgs(g + "/Char/Ready", 6),
					"start", imgs(g + "/Char/StartFrame/Start", 2), "fever", imgs(g + "/Char/Fever", 2), "timeUp", imgs(g + "/Char/TimeUp", 2),
					"combo", imgs(g + "/Char/Combo", 2)),
				"_backGround", Data(Nested(t, "BackGroundSeparate"), g + "/BackGroundSeparate"),
				"_parents", Set(Activator.CreateInstance(Nested(t, "Parents"), true), "orb", G(g + "/Board/Orbs"), "bubble", G(g + "/Board/Bubbles")),
				"_items", Enumerable.Range(0, 2).Select(i => Data(Nested(t, "ItemImage"), g + "/Items/Item" + i)).ToArray(),
				"_gameInfo", Set(Data(Nested(t, "GameInfo"), g + "/Info"), "time", imgs(g + "/Info/Time/Nums", 3),
					"combo", imgs(g + "/Info/ComboFrame/Combo/Nums", 3)),
				"_effectImg", Enumerable.Range(0, 4).Select(i => Spr("effect" + i)).ToArray(), "_resultBtn", B(g + "/ResultButton", false));
			made[g + "/Info/pause"].SetActive(false);
			Tap(g + "/PauseButton", puzzle.PauseStopButton);
			Tap(g + "/Info/pause/ResumeButton", puzzle.PauseStartButton);
			Tap(g + "/Info/pause/RetireButton", puzzle.PauseRetireButton);
			Tap(g + "/Items/Item0/itemParent", puzzle.UseItem1Button);
			Tap(g + "/Items/Item1/itemParent", puzzle.UseItem2Button);
			Tap(g + "/ResultButton/NextButton", puzzle.NextButton);
		}

		static void OrbSet()
		{
			Ui();
			const string s = "UI/OrbSet";
			Add<Canvas>("OverlayUI");
			var orb = Add<OrbSetManager>(s);
			var data = Nested(typeof(OrbSetManager), "SELECT_ORB_DATA");
			Set(orb, "_selectOrbData", Enumerable.Range(0, 5).Select(i => Data(data, s + "/Slate/Slot" + i)).ToList(),
				"_sortBtnAry", N(s + "/SortPopup/Sort", 3), "_sortPopup", B(s + "/SortPopup", false), "_orbScrollView", B(s + "/OrbScrollView"),
				"_orbSetPopup", B(s + "/OrbSetPopup", false), "_mask", B(s + "/Mask", false), "_shellMask", B(s + "/ShellMask", false));
			Tap(s + "/SortButton", orb.ShowSortPopup);
			Tap(s + "/HelpButton", orb.HelpBtn);
		}

		static void PuzzleResult()
		{
			Ui();
			const string r = "UI/Parents/PuzzleResult";
			var result = Add<PuzzleResultManager>(r);
			var t = typeof(PuzzleResultManager);
			Set(result, "_rankOnj", N(r + "/Ranking/Rank", 3), "_rank", Enumerable.Range(0, 3).Select(i => Data(Nested(t, "Ranking"), r + "/Ranking/Rank" + i)).ToArray(),
				"_orbItem", Enumerable.Range(0, 5).Select(i => Data(Nested(t, "OrbClass"), r + "/Orbs/Orb" + i)).ToArray(),
				"_scrollMng", Add<ScrollManager>(r + "/Ranking"), "_newRecode", B(r + "/NewRecord", false));
			Tap(r + "/RetryButton", result.RetryButton);
			Tap(r + "/ReturnButton", result.RetuneButton);
		}

		static void MiniGameShop()
		{
			Ui();
			G("UI/SceneUI");
			const string s = "UI/SceneUI/MiniGameShop";
			var shop = Add<MiniGameShopManager>(s);
			var tab = Nested(typeof(MiniGameShopManager), "TabController");
			UnityAction[] onTab = { shop.OnTabItem, shop.OnTabTicket, shop.OnTabThird, shop.OnTabFouth };
			var state = typeof(MiniGameShopManager.TabState);
			var tabs = Enumerable.Range(0, 2).Select(i => Data(tab, s + "/Tabs/Tab" + i, "mState", Enum.ToObject(state, i))).ToList();
			for (int i = 0; i < 2; i++) made[s + "/Tabs/Tab" + i + "/imageTab"].GetComponent<Button>().onClick.AddListener(onTab[i]);
			var page = Add<PageController>(s + "/Page");
			page.onPageChange.AddListener(shop.OnPageButton);
			Set(shop, "tabList", tabs, "pageController", page, "listParent", B(s + "/ScrollView/Viewport/Content").transform);
		}
	}
}
