// The scene list, part: Home, mansion, presents, transform and menu scenes (see Scenes.cs).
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
using UnityEditor.Events;
using Object = UnityEngine.Object;
using SCENES = Common.BaseBtnController.SCENES;
using ACTION = Common.BaseBtnController.ACTION;

namespace Player
{
	public static partial class Scenes
	{
		static void EtcMenu()
		{
			Ui();
			const string p = "UI/Parent";
			// One mask is shared by the rename pop-up's buttons, the menu and the option pop-up.
			var mask = B(p + "/Mask", false);
			var etc = Add<EtcMenuManager>(p + "/EtcMenu");
			Nav(p + "/EtcMenu/Tutorial_Btn", SCENES.TUTORIAL);
			// The Infomation button opens the in-app web view on the game's news page, CommonConst.NEWS_URL (the setting
			// OYAJI_INFO_URL points it elsewhere).
			var web = Add<GotoWebView>(p + "/InfomationPopUp", false);
			var info = B(p + "/EtcMenu/Infomation_Btn").GetComponent<Button>();
			// AddStringPersistentListener stores a persistent listener with the URL as its fixed
			// argument. The environment variable is read once, while the scene is built, so later
			// changes to it do not reach a built scene.
			UnityEventTools.AddStringPersistentListener(info.onClick, web.SetWebView, Environment.GetEnvironmentVariable("OYAJI_INFO_URL") ?? CommonConst.NEWS_URL);
			// The rename result's OK and error buttons close the rename pop-up and the mask.
			var rename = Add<ChangeNamePopUp>(p + "/ChangeNamePopUp", false);
			// Each field name matches the child's own name, so each button is stored on the pop-up
			// under its name. The hide list pairs the rename pop-up with ACTION.WINDOW and the
			// mask with ACTION.NONE.
			foreach (var b in new[] { "MessageOKButton", "MessageErroreButton" })
				Set(rename, b, Nav(p + "/ChangeNamePopUp/" + b, SCENES.NONE, hide: new object[] { rename.gameObject, ACTION.WINDOW, mask, ACTION.NONE }));
			// The option pop-up is configured inline: the value Set returns is what gets stored as
			// OptionPopUp_Go.
			Set(etc, "Mask", mask,
				"OptionPopUp_Go", Set(Add<OptionWindow>(p + "/OptionPopUp", false), "Mask", mask),
				"CodePublicationPopUp_Go", Add<CodePublicationPopUp>(p + "/CodePublicationPopUp", false),
				"PurchaseHistoryPopUp_Go", Add<PurchaseHistoryPopUp>(p + "/PurchaseHistoryPopUp", false),
				"Infomation_Go", web.gameObject, "Infomation_Btn", info,
				"ChangeName_Go", rename,
				"NoticePopup", Notice(p + "/NoticePopUp"));
		}

		static void Home()
		{
			Ui();
			// h is the home root, p the pop-up group under it, and m the mansion under it.
			const string h = "UI/Parents/MotherObjct_Home", p = h + "/PopUpGroupObject", m = h + "/Mansion";
			var home = Add<HomeManager>(h);
			var mansion = Add<MansionController>(m);
			// Range(1, 12) gives floor objects named 1 to 12, which end up in _floorObject.
			var floors = Enumerable.Range(1, 12).Select(i => B(m + "/" + i, false)).ToArray();
			var bg = Add<HomeBgScrollManager>(h + "/HomeBG");
			// The background and the mansion point at each other, bg through _mansionCtr and the
			// mansion through _homeBgManager. Both are added before either is set up.
			Set(bg, "_mansionCtr", mansion, "_bgObject", N(h + "/HomeBG/BG", 3, false), "_rectTrans", bg.transform);
			var zoom = Tap(h + "/ZoomBtn", mansion.ZoomControll);
			Set(mansion, "_rectTrans", mansion.transform, "_floorCntLabel", N(h + "/FloorLabels/", 11, from: 1), "_homeBgManager", bg,
				"_zoomImg", zoom, "_zoomSprite", new[] { Spr("zoom_in"), Spr("zoom_out") });

			// The detail, make-over and extension pop-ups share this mask. Each one's close button
			// hides its pop-up and the mask together.
			var mask = B(p + "/Mask", false);
			var notice = Notice(p + "/NoticePopUp");
			const string dp = p + "/DetailPopUp";
			var detail = Add<DetailPopUpManager>(dp, false);
			var items = B(dp + "/ItemList").GetComponent<Dropdown>();
			// The listener discards the chosen index and calls SelectItem.
			items.onValueChanged.AddListener(_ => detail.SelectItem());
			Set(detail, "_itemLst", items, "_okBtn", B(dp + "/OKButton"), "_itemObj", Resources.Load<GameObject>("Prefab/UI/Home/FavoriteItem"));
			Nav(dp + "/CloseButton", SCENES.NONE, hide: new object[] { detail.gameObject, ACTION.WINDOW, mask, ACTION.NONE });
			const string mo = p + "/MakeOverPopUp";
			var makeOver = Add<MakeOverManager>(mo, false);
			B(mo + "/RoomPartsName");
			var scroll = Add<OnePageScrollView>(mo + "/PageScroll/Content");
			B(mo + "/PageScroll/Content/1");
			var run = Tap(mo + "/MakeOverButton", makeOver.RunMakeOver);
			// The helper goes on the same object as MakeOverManager. It is created and set up
			// before makeOver's own Set, because that Set stores the helper. Both hold the same
			// run button.
			var helper = Set(Add<MakeOverHelper>(mo), "_makeOverPopUp", makeOver, "_makeOverBtn", run, "_mask", mask);
			Set(makeOver, "_makeOverPageScroll", scroll, "_makeOverHelper", helper, "_makeOverBtn", run, "_floorinput", B(mo + "/FloorInput"));
			Nav(mo + "/CloseButton", SCENES.NONE, hide: new object[] { makeOver.gameObject, ACTION.WINDOW, mask, ACTION.NONE });
			var ext = B(p + "/ExtensionPopUp", false);
			// OK on the extension pop-up unlocks a floor through the mansion, while its close
			// button only hides the pop-up and the mask.
			Tap(p + "/ExtensionPopUp/OKButton", mansion.UnlockFloor);
			Nav(p + "/ExtensionPopUp/CloseButton", SCENES.NONE, hide: new object[] { ext, ACTION.WINDOW, mask, ACTION.NONE });

			const string mb = h + "/MenuBar", c = mb + "/Content";
			var menu = Set(Add<MenuBarController>(mb), "_menuContent", B(c).transform, "_openBtn", B(mb + "/OpenButton"), "_openImg", Spr("menu_open"), "_closeImg", Spr("menu_close"));
			// The notice button opens the notice pop-up alone, without the mask, unlike the
			// make-over button below.
			var noticeBtn = Nav(c + "/NoticeBtn", SCENES.NONE, new object[] { notice, ACTION.WINDOW });
			var makeOverBtn = Nav(c + "/MakeOverBtn", SCENES.NONE, new object[] { makeOver.gameObject, ACTION.WINDOW, mask, ACTION.NONE });
			var extBtn = Tap(c + "/ExtensionBtn", home.ShowExtentionPop);
			// The Twitter button also gets the menu bar controller; the LINE button gets only its
			// own object.
			var tw = Set(Add<GotoTwitter>(c + "/TwitterBtn"), "TwietterBtn", made[c + "/TwitterBtn"], "_menuBarCtr", menu);
			var line = Set(Add<GotoLine>(c + "/LineBtn"), "LineBtn", made[c + "/LineBtn"]);
			var present = Nav(h + "/PresentBtn", SCENES.PRESENT_BOX);
			present.AddComponent<ShakeManager>();
			var reward = Tap(h + "/RewardBtn", home.ShowRewardAd);
			// The reward button's pick-up badge starts hidden.
			B(h + "/RewardBtn/RewardPickUp", false);
			var pictureBook = Nav(h + "/PictureBookBtn", SCENES.HOME_POPUP);

			// The tutorial starts disabled and is filled with references to the buttons and
			// pop-ups created above, so it has to come after them.
			var tut = Add<HomeTutorialManager>(p + "/TutorialManager");
			tut.enabled = false;
			Set(tut, "_motherObjct", home, "_oyajiSpawnPoint", B(m + "/1/OyajiSpawnPoint"), "_detailPop", detail, "_detailMask", mask,
				"_zoomBtn", zoom, "_prezentBtn", present, "_noticeBtn", noticeBtn, "_extensionBtn", extBtn, "_makeOverBtn", makeOverBtn,
				"_twitterBtn", tw, "_lineBtn", line, "_menuBarCtr", menu, "_pictureBookBtn", pictureBook, "_itemList", items,
				"_detailSubmitBtn", made[dp + "/OKButton"], "_middleHeader", B(h + "/MiddleHeader"), "_longTapIcon", B(p + "/TutorialManager/LongTapIcon", false));
			// Some objects go in under two names: the mansion as _mansionControll and _mansion,
			// and the detail pop-up as _detailPopMng and _detailPopUp.
			Set(home, "_mansionControll", mansion, "_homeTutorial", tut, "_detailPopMng", detail, "_menuCtr", menu, "_noticePopUp", notice,
				"_presentNumFrame", B(h + "/PresentBtn/PresentNumFrame", false), "_presentNum", B(h + "/PresentBtn/PresentNumFrame/PresentNum"),
				"_mansion", mansion, "_extensionPop", ext, "_extensionLabel", B(p + "/ExtensionPopUp/Label"),
				"_makeOverFloorImg", B(mo + "/FloorImg", false), "_detailPopUp", detail, "_noticeBtn", noticeBtn, "_makeOverBtn", makeOverBtn,
				"_extentionBtn", extBtn, "_clowd", N(h + "/Cloud", 2), "_rewardBtn", reward, "_fiveMask", B(h + "/FiveMask", false),
				"_floorObject", floors, "_oyajiObj", Resources.Load<GameObject>("Prefab/UI/Home/HomeOyaji"));
		}

		/// <summary>Moves the blanks a prefab's component got for the named fields under its child parent.</summary>
		static void Move(Component c, string parent, params string[] fields)
		{
			foreach (var f in fields)
			{
				// Each named field must already hold either a GameObject or a Component; for a
				// Component, its object is the one that moves. The prefab needs a child named
				// parent. SetParent with false keeps the local position, rotation and scale
				// instead of the world ones.
				var v = Field(c.GetType(), f).GetValue(c);
				(v as GameObject ?? ((Component)v).gameObject).transform.SetParent(c.transform.FindChild(parent), false);
			}
		}

		/// <summary>What the Home, login bonus and present box prefabs held that the game relies on.</summary>
		static void HomePrefabs()
		{
			Host.RegisterPrefab("Prefab/UI/Common/FiveAdObject", go => go.AddComponent<FiveCTR>());
			// An oyaji of the mansion (HomeManager._oyajiObj): its speech balloon is hidden until it talks; pointer down
			// and up reach it through an EventTrigger (a tap talks, a hold opens the detail pop-up).
			Host.RegisterPrefab("Prefab/UI/Home/HomeOyaji", go =>
			{
				// The balloon image and tweet text are moved under _balloon before _balloon is
				// hidden, so they are hidden with it.
				var oyaji = go.AddComponent<HomeOyajiController>();
				Move(oyaji, "_balloon", "_balloonImg", "_tweetText");
				go.transform.FindChild("_balloon").gameObject.SetActive(false);
				var trigger = go.AddComponent<EventTrigger>();
				// The tuples pair PointerDown with OyajiPointerDown and PointerUp with
				// OyajiPointerUp, each registered as a persistent listener on its own entry.
				foreach (var (id, call) in new (EventTriggerType, UnityAction)[] { (EventTriggerType.PointerDown, oyaji.OyajiPointerDown), (EventTriggerType.PointerUp, oyaji.OyajiPointerUp) })
				{
					var entry = new EventTrigger.Entry { eventID = id };
					UnityEventTools.AddVoidPersistentListener(entry.callback, call);
					trigger.triggers.Add(entry);
				}
			});
			// The item that drops onto a fed oyaji (DetailPopUpManager._itemObj).
			Host.RegisterPrefab("Prefab/UI/Home/FavoriteItem", go => go.AddComponent<ItemManager>());
			// The login bonus: today's bonus (OK opens the stamp board), the board (OK shows the result) and the next board.
			Host.RegisterPrefab(LoginBonusController.PREFAB_LOGIN_BONUS_POP_UP, go =>
			{
				var lb = go.AddComponent<LoginBonusController>();
				// The today-bonus parts go under todayBonusContainer and the board parts go under
				// BonusPopUp. The hiding on the next line runs after both moves, so that it looks
				// up the nested BonusPopUp/nextBonusPanel path only then.
				Move(lb, "todayBonusContainer", "todayBonusIcon", "rightImage", "leftOyaji", "rightOyaji");
				Move(lb, "BonusPopUp", "bonusListObject", "nextBonusPanel", "onePageScrollView");
				// All three start hidden, so the pop-up shows none of its containers until the
				// controller opens them.
				foreach (var hidden in new[] { "todayBonusContainer", "BonusPopUp", "BonusPopUp/nextBonusPanel" }) go.transform.FindChild(hidden).gameObject.SetActive(false);
				// The two OK buttons call OnTodayBonus and OnLoginBonusOKButton through persistent
				// listeners.
				UnityEventTools.AddPersistentListener(go.transform.FindChild("todayBonusContainer/OKButton").GetComponent<Button>().onClick, lb.OnTodayBonus);
				UnityEventTools.AddPersistentListener(go.transform.FindChild("BonusPopUp/OKButton").GetComponent<Button>().onClick, lb.OnLoginBonusOKButton);
			});
			// A row of the present box (gift or message): its receive button calls the box back with the row's data.
			foreach (var row in new[] { "Prefab/UI/PresentBox/PresentContent", "Prefab/UI/PresentBox/MessageContent" })
				Host.RegisterPrefab(row, go =>
				{
					// Each row prefab needs a ReceiveButton child that already carries a
					// CallBackButtonController. The button's click is wired to that controller's
					// OnButton.
					var button = go.transform.FindChild("ReceiveButton").GetComponent<CallBackButtonController>();
					UnityEventTools.AddPersistentListener(button.GetComponent<Button>().onClick, button.OnButton);
				});
			// A message or link present's pop-up (OK signs up for the event or opens the link) with its reply pop-up.
			Host.RegisterPrefab("Prefab/UI/PresentBox/EventPopup", go =>
			{
				// OkPopupText is moved into YesPopUp, which is then hidden.
				Move(go.AddComponent<EventPopUp>(), "YesPopUp", "OkPopupText");
				go.transform.FindChild("YesPopUp").gameObject.SetActive(false);
			});
			Host.RegisterPrefab("Prefab/UI/PresentBox/EventYesPopupWindow", go => go.AddComponent<ReceptionCompletion>());
		}

		static void PresentBox()
		{
			Ui();
			const string p = "UI/Parents/PresentBox";
			var box = Add<PresentBoxManager>(p);
			// The all-receive, next and previous buttons call the box's handlers. The two row
			// prefabs loaded at the end are the ones set up in HomePrefabs.
			Set(box, "btnAllReceive", Tap(p + "/AllReceiveButton", box.OnAllReceiveButton),
				"nextButton", Tap(p + "/NextButton", box.OnNextPage), "previusButton", Tap(p + "/PreviusButton", box.OnPreviusPage),
				"scrview", B(p + "/ScrollView"), "scrview_PresentList", B(p + "/ScrollView/Viewport/List"), "txtPresentCnt", B(p + "/PageCount"),
				"ReturnBtn", B(p + "/ReturnButton"), "Content", Resources.Load<GameObject>("Prefab/UI/PresentBox/PresentContent"),
				"msgContent", Resources.Load<GameObject>("Prefab/UI/PresentBox/MessageContent"));
		}

		static void TransformScene()
		{
			Ui();
			G("UI/TransformScene");
			Add<TransformManager>("UI/TransformScene/TransformManager");
			// The transform scene only needs the manager and its oyaji image.
			B("UI/TransformScene/TransformManager/OyajiImg");
		}
	}
}
