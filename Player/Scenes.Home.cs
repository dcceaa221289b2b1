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
			var mask = B(p + "/Mask", false);
			Set(Add<EtcMenuManager>(p + "/EtcMenu"), "Mask", mask,
				"OptionPopUp_Go", Set(Add<OptionWindow>(p + "/OptionPopUp", false), "Mask", mask),
				"CodePublicationPopUp_Go", Add<CodePublicationPopUp>(p + "/CodePublicationPopUp", false),
				"PurchaseHistoryPopUp_Go", Add<PurchaseHistoryPopUp>(p + "/PurchaseHistoryPopUp", false),
				"Infomation_Go", B(p + "/InfomationPopUp", false),
				"ChangeName_Go", Add<ChangeNamePopUp>(p + "/ChangeNamePopUp", false),
				"NoticePopup", Notice(p + "/NoticePopUp"));
		}

		static void Home()
		{
			Ui();
			const string h = "UI/Parents/MotherObjct_Home", p = h + "/PopUpGroupObject", m = h + "/Mansion";
			var home = Add<HomeManager>(h);
			var mansion = Add<MansionController>(m);
			var floors = Enumerable.Range(1, 12).Select(i => B(m + "/" + i, false)).ToArray();
			var bg = Add<HomeBgScrollManager>(h + "/HomeBG");
			Set(bg, "_mansionCtr", mansion, "_bgObject", N(h + "/HomeBG/BG", 3, false), "_rectTrans", bg.transform);
			var zoom = Tap(h + "/ZoomBtn", mansion.ZoomControll);
			Set(mansion, "_rectTrans", mansion.transform, "_floorCntLabel", N(h + "/FloorLabels/", 11, from: 1), "_homeBgManager", bg,
				"_zoomImg", zoom, "_zoomSprite", new[] { Spr("zoom_in"), Spr("zoom_out") });

			var mask = B(p + "/Mask", false);
			var notice = Notice(p + "/NoticePopUp");
			var detail = Add<DetailPopUpManager>(p + "/DetailPopUp", false);
			const string mo = p + "/MakeOverPopUp";
			var makeOver = Add<MakeOverManager>(mo, false);
			B(mo + "/RoomPartsName");
			var scroll = Add<OnePageScrollView>(mo + "/PageScroll/Content");
			B(mo + "/PageScroll/Content/1");
			var run = Tap(mo + "/MakeOverButton", makeOver.RunMakeOver);
			var helper = Set(Add<MakeOverHelper>(mo), "_makeOverPopUp", makeOver, "_makeOverBtn", run, "_mask", mask);
			Set(makeOver, "_makeOverPageScroll", scroll, "_makeOverHelper", helper, "_makeOverBtn", run);
			Nav(mo + "/CloseButton", SCENES.NONE, hide: new object[] { makeOver.gameObject, ACTION.WINDOW, mask, ACTION.NONE });
			var ext = B(p + "/ExtensionPopUp", false);
			Tap(p + "/ExtensionPopUp/OKButton", mansion.UnlockFloor);
			Nav(p + "/ExtensionPopUp/CloseButton", SCENES.NONE, hide: new object[] { ext, ACTION.WINDOW, mask, ACTION.NONE });

			const string mb = h + "/MenuBar", c = mb + "/Content";
			var menu = Set(Add<MenuBarController>(mb), "_menuContent", B(c).transform, "_openImg", Spr("menu_open"), "_closeImg", Spr("menu_close"));
			var noticeBtn = Nav(c + "/NoticeBtn", SCENES.NONE, new object[] { notice, ACTION.WINDOW });
			var makeOverBtn = Nav(c + "/MakeOverBtn", SCENES.NONE, new object[] { makeOver.gameObject, ACTION.WINDOW, mask, ACTION.NONE });
			var extBtn = Tap(c + "/ExtensionBtn", home.ShowExtentionPop);
			var tw = Set(Add<GotoTwitter>(c + "/TwitterBtn"), "TwietterBtn", made[c + "/TwitterBtn"], "_menuBarCtr", menu);
			var line = Set(Add<GotoLine>(c + "/LineBtn"), "LineBtn", made[c + "/LineBtn"]);
			var present = Nav(h + "/PresentBtn", SCENES.PRESENT_BOX);
			present.AddComponent<ShakeManager>();
			var reward = Tap(h + "/RewardBtn", home.ShowRewardAd);
			B(h + "/RewardBtn/RewardPickUp", false);
			var pictureBook = Nav(h + "/PictureBookBtn", SCENES.HOME_POPUP);

			var tut = Add<HomeTutorialManager>(p + "/TutorialManager");
			tut.enabled = false;
			Set(tut, "_motherObjct", home, "_oyajiSpawnPoint", B(m + "/1/OyajiSpawnPoint"), "_detailPop", detail, "_detailMask", mask,
				"_zoomBtn", zoom, "_prezentBtn", present, "_noticeBtn", noticeBtn, "_extensionBtn", extBtn, "_makeOverBtn", makeOverBtn,
				"_twitterBtn", tw, "_lineBtn", line, "_menuBarCtr", menu, "_pictureBookBtn", pictureBook);
			Set(home, "_mansionControll", mansion, "_homeTutorial", tut, "_detailPopMng", detail, "_menuCtr", menu, "_noticePopUp", notice,
				"_presentNumFrame", B(h + "/PresentBtn/PresentNumFrame", false), "_presentNum", B(h + "/PresentBtn/PresentNumFrame/PresentNum"),
				"_mansion", mansion, "_extensionPop", ext, "_extensionLabel", B(p + "/ExtensionPopUp/Label"),
				"_makeOverFloorImg", B(mo + "/FloorImg", false), "_detailPopUp", detail, "_noticeBtn", noticeBtn, "_makeOverBtn", makeOverBtn,
				"_extentionBtn", extBtn, "_clowd", N(h + "/Cloud", 2), "_rewardBtn", reward, "_fiveMask", B(h + "/FiveMask", false),
				"_floorObject", floors);
		}

		/// <summary>The deck pop-up of Mission and WorldMap (DeckEditManager) and the mission tutorial that points into it.</summary>
		static void PresentBox()
		{
			Ui();
			const string p = "UI/Parents/PresentBox";
			var box = Add<PresentBoxManager>(p);
			Set(box, "btnAllReceive", Tap(p + "/AllReceiveButton", box.OnAllReceiveButton),
				"nextButton", Tap(p + "/NextButton", box.OnNextPage), "previusButton", Tap(p + "/PreviusButton", box.OnPreviusPage));
		}

		static void TransformScene()
		{
			Ui();
			G("UI/TransformScene");
			Add<TransformManager>("UI/TransformScene/TransformManager");
			B("UI/TransformScene/TransformManager/OyajiImg");
		}
	}
}
