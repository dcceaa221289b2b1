// The scene list, part: the capture game: mission and map select, deck, stage, result scenes (see Scenes.cs).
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
		static void Deck(string m, GameObject[] nodes)
		{
			string d = m + "/DeckEditPopUp";
			var deck = Add<DeckEditManager>(d, false);
			B(d + "/Cost");
			var slots = N(d + "/Slots/Slot", 5);
			Set(deck, "_oyajiListNodes", N(d + "/OyajiList/Node", 4), "_itemListNodes", N(d + "/ItemList/Node", 4),
				"_skinListNodes", N(d + "/SkinList/Node", 4), "_arrowBtns", new[] { B(d + "/OyajiList/Arrows"), B(d + "/ItemList/Arrows"), B(d + "/SkinList/Arrows") },
				"_oyajiList", made[d + "/OyajiList"], "_itemList", B(d + "/ItemList", false), "_skinList", B(d + "/SkinList", false),
				"_oyajiListTab", B(d + "/OyajiTab"), "_itemListTab", B(d + "/ItemTab"), "_skinListTab", B(d + "/SkinTab"), "_deckSlot", slots,
				"_GoToMapPopup", B(d + "/GoToMapPopup", false), "_sortPopup", B(d + "/SortPopup", false), "_sortCategoryBtn", N(d + "/SortPopup/Category", 4),
				"_showPopupBtn", Tap(d + "/SortButton", deck.ShowSortPopup), "_okBtn", B(d + "/OKButton"), "_cancelBtn", B(d + "/NGButton"));
			Tap(d + "/SortPopup/OKButton", deck.UpDateDeckData);
			var tut = Add<MissionTutorialManager>("UI/TutorialManager");
			var pairs = new List<object> { "_parentObj", made[m], "_backBtn", made[m + "/BackButton"], "_deckSubmit", made[d + "/OKButton"],
				"_deckCancel", made[d + "/NGButton"], "_sceneTranceSubmit", B(d + "/GoToMapPopup/OKButton"), "_sceneTranceCancel", B(d + "/GoToMapPopup/NGButton"),
				"_deckLeft", B(d + "/OyajiList/Arrows/LeftBtn"), "_deckRigth", B(d + "/OyajiList/Arrows/RightBtn"), "_deckOyajiNode_1", made[d + "/OyajiList/Node0"],
				"_sortBtn", made[d + "/SortButton"], "_oyajiTab", made[d + "/OyajiTab"], "_itemTab", made[d + "/ItemTab"], "_skinTab", made[d + "/SkinTab"] };
			for (int i = 0; i < nodes.Length; i++) pairs.AddRange(new object[] { "_listNode_" + (i + 1), B(m + "/ScrollView/Content/Node" + i + "/Content/Receipt/Button") });
			for (int i = 0; i < 5; i++) pairs.AddRange(new object[] { "_deckSlotNode_" + (i + 1), slots[i] });
			Set(tut, pairs.ToArray());
			Set(made[m].GetComponent<MonoBehaviour>(), "_deckEditPopUp", deck.gameObject, "_scrollMng", Add<ScrollManager>(m + "/ScrollView"));
		}

		static void Mission()
		{
			Ui();
			const string m = "UI/Parents/MotherObjct_Mission";
			var mission = Add<MissionManager>(m);
			B(m + "/BackButton");
			var nodes = N(m + "/ScrollView/Content/Node", 8);
			Set(mission, "_missionNode", nodes, "_listChangeBtn", Tap(m + "/ListChangeBtn", mission.ChangeList),
				"_eventEndTxt", B(m + "/EventEnd/Text"), "_halfDateTxt", B(m + "/HalfDate/Text"));
			Deck(m, nodes);
		}

		static void WorldMap()
		{
			Ui();
			const string m = "UI/Parents/MotherObject_Map";
			var map = Add<MapManager>(m);
			B(m + "/BackButton");
			var nodes = N(m + "/ScrollView/Content/Node", 4);
			Set(map, "_mapNode", nodes, "_stainahalfTxt", B(m + "/StaminaHalf/Text"));
			Deck(m, nodes);
		}

		static void MainScene()
		{
			Ui();
			const string o = "OverlayUI";
			var main = Add<MainManager>("scrMapBG");
			var map = G("scrMapBG/Map");
			map.AddComponent<SpriteRenderer>();
			var cursor = Add<CorsorCntroller>("scrMapBG/Corsor");
			cursor.gameObject.layer = LayerMask.NameToLayer("CorsorLayer");
			cursor.gameObject.AddComponent<BoxCollider2D>();
			Add<Canvas>(o);
			B(o + "/JoyStickMask", false);
			B(o + "/MenuBtn");
			var shield = B(o + "/btnShield").GetComponent<EventTrigger>();
			var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
			entry.callback.AddListener(_ => main.swichShield());
			shield.triggers.Add(entry);
			var breakBtn = B(o + "/Launcher/btnObjectBreak", false).GetComponent<EventTrigger>();
			var slots = Enumerable.Range(0, 5).Select(i =>
			{
				var slot = Add<Button>(o + "/WeaponInventory/Slot" + i);
				slot.gameObject.AddComponent<CaptureActionController>();
				slot.gameObject.AddComponent<InjectionBtnController>();
				B(o + "/WeaponInventory/Slot" + i + "/CaptureCnt");
				return slot.gameObject;
			}).ToList();
			G(o + "/Particles");
			G(o + "/Time");
			var miniMap = Add<MiniMapController>(o + "/MiniMap");
			Set(miniMap, "_miniMap", miniMap.transform);
			miniMap.gameObject.AddComponent<Image>();
			var tut = Add<MainTutorialManager>(o + "/TutorialManager");
			tut.enabled = false;
			Set(main, "items", slots, "_maxHPList", Enumerable.Range(0, 5).Select(i => B(o + "/HP/Heart" + i + "/Fill")).ToList(),
				"_shield", B(o + "/Shield", false), "_map", map.transform, "_miniMap", miniMap.transform, "_corsor", cursor.transform,
				"_btnObjBreak", breakBtn, "_overlayObj", G(o), "_mainTutorial", tut, "_joyStickMask", made[o + "/JoyStickMask"],
				"_overlayMask", B(o + "/OverlayMask", false), "_gaugeImg", B(o + "/Gauge/Fill"),
				"_captureInfo", B(o + "/CaptureInfo/Image"), "_btnGameEnd", B(o + "/GameEnd/Button"), "_pauseWindow", B(o + "/PauseWindow", false), "_damageView", B(o + "/DamageView", false));
		}

		static void Result()
		{
			Ui();
			const string r = "UI/Result";
			Set(Add<ResultManager>(r), "_oyajiGetPopup", B(r + "/OyajiGetPopup", false), "_userGetItem", B(r + "/GetItem"));
		}
	}
}
