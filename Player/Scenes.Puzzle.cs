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
			// The order matches Tab0 to Tab2: usual, history, then event.
			UnityAction[] onTab = { ranking.OnInUsuallyTab, ranking.OnHistoryTab, ranking.OnEventTab };
			var page = Add<PageController>(r + "/Page");
			page.onPageChange.AddListener(ranking.OnPageButton);
			// rankingListItem is the parent of Row, that is the RankingItem object, not the row
			// itself.
			Set(ranking, "tabList", Enumerable.Range(0, 3).Select(i => Tap(r + "/Tabs/Tab" + i, onTab[i])).ToList(),
				"pageController", page, "rewardButton", Tap(r + "/RewardButton", ranking.OnRewardButton),
				"listParent", B(r + "/ScrollView/Viewport/Content").transform, "textOutPeriodMessage", B(r + "/OutPeriodMessage", false),
				"rankingListItem", B(r + "/Templates/RankingItem/Row").transform.parent.gameObject);
			// The Templates parent is hidden after the template reference is taken, so the
			// template stays out of view while keeping its own active flag.
			made[r + "/Templates"].SetActive(false);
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
				"_voiceList", B(b + "/OyajiDetail/VoiceList", false), "_oyajiListContents", B(b + "/OyajiList/Content"),
				"_name", B(b + "/OyajiDetail/Name"), "_detail", B(b + "/OyajiDetail/Detail"), "_showPage", B(b + "/OyajiDetail/Page"),
				"_submitBtn", B(b + "/OyajiDetail/SubmitButton"), "_submitBtnTxt", B(b + "/OyajiDetail/SubmitButton/Text"),
				"_inputFloor", B(b + "/OyajiDetail/Floor"), "_perfectionRate", B(b + "/Perfection/Rate"), "_sortBtn", B(b + "/SortButton"));
			// The listener discards the floor index and calls ChangeFloor.
			made[b + "/OyajiDetail/Floor"].GetComponent<Dropdown>().onValueChanged.AddListener(_ => book.ChangeFloor());
			// The tutorial puts its pop-ups two levels above _motherObjct, on the canvas.
			Set(Add<PictureBookTutorialManager>("UI/TutorialManager"), "_motherObjct", B(b + "/OyajiList"), "_samneList", made[b + "/OyajiList/Content"],
				"_samneScrollView", made[b + "/OyajiList"], "_floorBtn", made[b + "/OyajiDetail/Floor"], "_submitBtn", made[b + "/OyajiDetail/SubmitButton"],
				"_mask", B(b + "/Mask", false), "_closeBtn", made[b + "/OyajiDetail/CloseButton"], "_goToHomeBtn", Nav(b + "/HomeButton", SCENES.HOME),
				"_sortBtn", made[b + "/SortButton"]);
		}

		static void MiniGameSelect()
		{
			Ui();
			const string m = "UI/MiniGame";
			G("UI/CommonLayer");
			Add<Canvas>("OverlayUI");
			var mini = Add<MiniGameManager>(m);
			// Ten ranking nodes are used. The left button feeds +1 and the right button -1, the
			// opposite signs to the mission and map lists.
			Set(mini, "_rankingNodeArray", N(m + "/Ranking/Content/Node", 10), "_rankImgArray", new[] { Spr("rank_1"), Spr("rank_2"), Spr("rank_3") },
				"_overlayUI", G("OverlayUI"), "_scrollMng", Add<ScrollManager>(m + "/Ranking"),
				"_rewardBtn", Tap(m + "/RewardButton", mini.ShowAchievementRewardPop), "_pageTxt", B(m + "/Ranking/Page"),
				"_leftBtn", Tap(m + "/Ranking/LeftButton", () => mini.PageFeed(1)), "_rightBtn", Tap(m + "/Ranking/RightButton", () => mini.PageFeed(-1)));
			Nav(m + "/PuzzleButton", SCENES.PUZZLE_START);
			Nav(m + "/ShopButton", SCENES.MINI_GAME_SHOP);
		}

		static void PuzzleGameStart()
		{
			Ui();
			const string s = "UI/Parents/PuzzleGameStart";
			var start = Add<PuzzleGameStartManager>(s);
			var item = Nested(typeof(PuzzleGameStartManager), "ItemImage");
			// _items holds five ItemImage entries, one for each of Frame0 to Frame4.
			Set(start, "_items", Enumerable.Range(0, 5).Select(i => Data(item, s + "/Items/Frame" + i)).ToArray(),
				"_explainObj", new[] { B(s + "/Explain") }, "_itemMask", B(s + "/ItemMask", false),
				"_tutorialMask3", B(s + "/TutorialMask3", false), "_tutorialMask4", B(s + "/TutorialMask4", false),
				"_tutorialPop", Add<PuzzleTutorialPopManager>(s + "/TutorialPop", false));
			// no copies i so each item button passes its own frame index. Every frame starts
			// hidden, together with its itemParent, isSelect and frame children.
			for (int i = 0; i < 5; i++)
			{
				int no = i;
				var parent = made[s + "/Items/Frame" + i + "/itemParent"];
				parent.GetComponent<Button>().onClick.AddListener(() => start.ItemButton(no));
				parent.SetActive(false);
				made[s + "/Items/Frame" + i].SetActive(false);
				made[s + "/Items/Frame" + i + "/isSelect"].SetActive(false);
				made[s + "/Items/Frame" + i + "/frame"].SetActive(false);
			}
			// The return button calls ReturnButton and is also passed SCENES.MINI_GAME.
			Goes(Tap(s + "/ReturnButton", start.ReturnButton), SCENES.MINI_GAME);
			Tap(s + "/StartButton", start.StartButton);
			// UseNumCheck takes 0 for the stamina button and 1 for the gold button.
			Set(start, "_staminaUsePlayBtn", Tap(s + "/StartPopUp/StaminaButton", () => start.UseNumCheck(0)),
				"_goldUsePlayBtn", Tap(s + "/StartPopUp/GoldButton", () => start.UseNumCheck(1)), "_gameStartMsg", B(s + "/StartPopUp/Message"));
			Goes(Tap(s + "/OrbSetButton", start.OrbSetButton), SCENES.ORB_SET);
		}

		static void Puzzle()
		{
			Ui();
			const string g = "UI/Game";
			// PuzzleManager sits on the UI root rather than on UI/Game.
			var puzzle = G("UI").AddComponent<PuzzleManager>();
			var t = typeof(PuzzleManager);
			// imgs reads the Images named 0 to n-1 under a path. For example, imgs(g +
			// "/Char/Ready", 6) reads Ready/0 to Ready/5.
			Func<string, int, Image[]> imgs = (path, n) => Enumerable.Range(0, n).Select(i => B(path + "/" + i).GetComponent<Image>()).ToArray();
			// The Character and Parents values are built with Activator.CreateInstance(type,
			// true), which also accepts a non-public constructor, and are then filled by name.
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
				"_effectImg", Enumerable.Range(0, 4).Select(i => Spr("effect" + i)).ToArray(), "_resultBtn", B(g + "/ResultButton", false),
				"_tutorialPop", Add<PuzzleTutorialPopManager>(g + "/TutorialPop", false));
			made[g + "/Info/pause"].SetActive(false);
			// The canvas renders through the camera one unit to a screen pixel (the board is touched in canvas units).
			made["MainCamera"].GetComponent<Camera>().orthographicSize = Screen.height / 2f;
			// The camera is centred on half the screen size at z -10. For a 1080x1920 screen this
			// gives the position (540, 960, -10), so canvas coordinates measured from the
			// bottom-left corner fall on screen pixels.
			made["MainCamera"].transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10f);
			Tap(g + "/PauseButton", puzzle.PauseStopButton);
			Tap(g + "/Info/pause/ResumeButton", puzzle.PauseStartButton);
			Tap(g + "/Info/pause/RetireButton", puzzle.PauseRetireButton);
			// Item0's button calls UseItem1Button and Item1's calls UseItem2Button, so the handler
			// numbers are one higher than the item indexes.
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
				"_orbSetPopup", B(s + "/OrbSetPopup", false), "_mask", B(s + "/Mask", false), "_shellMask", B(s + "/ShellMask", false),
				"_orbBtn", B(s + "/Templates/OrbButton"), "_tutorialPop", Add<PuzzleTutorialPopManager>(s + "/TutorialPop", false));
			made[s + "/Templates"].SetActive(false);
			// Each field finds its child by dropping the leading underscore. For example, _orbName
			// reads OrbSetPopup/orbName.
			foreach (var f in new[] { "_orbName", "_orbLevel", "_orbScore", "_orbExp", "_orbExpTxt", "_setButton", "_orbDetailImg", "_orbExpBar" })
				Set(orb, f, B(s + "/OrbSetPopup/" + f.Substring(1)));
			// Tab i calls ListChange(i). i is the Select lambda's own parameter, so each tab keeps
			// its own value.
			Set(orb, "_tabList", Enumerable.Range(0, 5).Select(i => Tap(s + "/Tabs/Tab" + i, () => orb.ListChange(i))).ToArray(), "_tabBGList", N(s + "/Tabs/TabBG", 5));
			// Every slot's reset button gets a listener, but only indexes 0 to 2 get a sort
			// listener, because there are only three sort buttons.
			for (int i = 0; i < 5; i++)
			{
				int no = i;
				Tap(s + "/Slate/Slot" + i + "/ResetButton", () => orb.ResetOrb(no));
				if (i < 3) made[s + "/SortPopup/Sort" + i].GetComponent<Button>().onClick.AddListener(() => orb.SortCategorySelect(no));
			}
			Tap(s + "/SortPopup/SubmitButton", orb.SortOrbList);
			// The submit button passes SCENES.PUZZLE_START as an int.
			Tap(s + "/SubmitButton", () => orb.SubmitOrbOrganization((int)SCENES.PUZZLE_START));
			Tap(s + "/SortButton", orb.ShowSortPopup);
			Tap(s + "/HelpButton", orb.HelpBtn);
		}

		static void PuzzleResult()
		{
			Ui();
			const string r = "UI/Parents/PuzzleResult";
			var result = Add<PuzzleResultManager>(r);
			var t = typeof(PuzzleResultManager);
			// There are three rank entries, and five orb entries, each built with the pair orbId
			// and -1.
			Set(result, "_rankOnj", N(r + "/Ranking/Rank", 3), "_rank", Enumerable.Range(0, 3).Select(i => Data(Nested(t, "Ranking"), r + "/Ranking/Rank" + i)).ToArray(),
				"_orbItem", Enumerable.Range(0, 5).Select(i => Data(Nested(t, "OrbClass"), r + "/Orbs/Orb" + i, "orbId", -1)).ToArray(),
				"_scrollMng", Add<ScrollManager>(r + "/Ranking"), "_newRecode", B(r + "/NewRecord", false));
			// Retry is passed SCENES.PUZZLE and the RetuneButton is passed SCENES.ORB_SET.
			Goes(Tap(r + "/RetryButton", result.RetryButton), SCENES.PUZZLE);
			Goes(Tap(r + "/RetuneButton", result.RetuneButton), SCENES.ORB_SET);
			Set(result, "_returnBtn", B(r + "/ReturnButton"), "_skipButton", Tap(r + "/SkipButton", result.SkipButton));
		}

		static void MiniGameShop()
		{
			Ui();
			G("UI/SceneUI");
			const string s = "UI/SceneUI/MiniGameShop";
			var shop = Add<MiniGameShopManager>(s);
			var tab = Nested(typeof(MiniGameShopManager), "TabController");
			// Four tab handlers are listed, but only two tabs are built, so only OnTabItem and
			// OnTabTicket are wired.
			UnityAction[] onTab = { shop.OnTabItem, shop.OnTabTicket, shop.OnTabThird, shop.OnTabFouth };
			var state = typeof(MiniGameShopManager.TabState);
			// Enum.ToObject turns 0 and 1 into the TabState values with those underlying numbers,
			// one for each tab.
			var tabs = Enumerable.Range(0, 2).Select(i => Data(tab, s + "/Tabs/Tab" + i, "mState", Enum.ToObject(state, i))).ToList();
			for (int i = 0; i < 2; i++) made[s + "/Tabs/Tab" + i + "/imageTab"].GetComponent<Button>().onClick.AddListener(onTab[i]);
			var page = Add<PageController>(s + "/Page");
			page.onPageChange.AddListener(shop.OnPageButton);
			Set(shop, "tabList", tabs, "pageController", page, "listParent", B(s + "/ScrollView/Viewport/Content").transform,
				"prefabListObject", Resources.Load<GameObject>("Prefab/UI/Shop/ShopElement"));
			Nav(s + "/ReturnButton", SCENES.PUZZLE_START);
		}

		/// <summary>What the puzzle and ranking prefabs held that the game relies on.</summary>
		static void PuzzlePrefabs()
		{
			// The border reward list: a scroll view whose content holds the rows.
			Host.RegisterPrefab("Prefab/UI/Ranking/AchievementRewardPopUp", go =>
				Set(go.AddComponent<AchievementRewardController>(), "listParent", go.transform.FindChild("ScrollView/Viewport/Content")));
			// The ranking reward table: a row template per rank group with one item (name, icon).
			Host.RegisterPrefab("Prefab/UI/Ranking/RewardPopUp", go =>
			{
				go.transform.FindChild("ScrollView/Viewport/Content");
				go.transform.FindChild("RewardContainer/Content/ItemContainer/Icon/Image");
			});
		}

		/// <summary>The download screen's falling hearts: a heart template with a trigger, and the oyaji they fall on.</summary>
		static void Hearts(string d)
		{
			var fall = Add<HartFall>(d + "/HartFall");
			var heart = B(d + "/HartFall/Prefabs/Heart");
			// The heart template gets a trigger circle collider.
			heart.AddComponent<CircleCollider2D>().isTrigger = true;
			// Hiding the Prefabs parent keeps the template itself from showing.
			made[d + "/HartFall/Prefabs"].SetActive(false);
			var oyaji = B(d + "/Oyaji");
			// The tag Oyaji must be defined in the project's tag settings; Unity throws when it is
			// given an unknown tag.
			oyaji.tag = "Oyaji";
			// The box is 80 wide and 10 high, a thin strip on the oyaji for the falling hearts to
			// reach.
			oyaji.AddComponent<BoxCollider2D>().size = new Vector2(80f, 10f);
			Set(fall, "shake", Add<ShakeManager>(d + "/HartFall/Shake"), "HeartParent", B(d + "/HartFall/Hearts").transform, "Heart", heart);
			// The Hearts container is raised 20 units above its parent.
			made[d + "/HartFall/Hearts"].transform.localPosition = new Vector3(0f, 20f, 0f);
		}
	}
}
