// The scene list, part: the capture game: mission and map select, deck, stage, result scenes (see Scenes.cs).
// Stage sizes are in the canvas's pixels (the camera shows 1080x1920 units); characters are 100x scaled sprites.
using System.Collections.Generic;
using System.Linq;
using Common;
using Scene;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using SCENES = Common.BaseBtnController.SCENES;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>A blank button at path whose click deactivates target (a close button).</summary>
		static GameObject Close(string path, GameObject target) { return Tap(path, () => target.SetActive(false)); }

		/// <summary>The deck popup of Mission and WorldMap, and the mission tutorial's references into it.</summary>
		static void Deck(string m, GameObject[] nodes)
		{
			// Every path in the deck popup builds on d under the caller's parent m, so Mission and
			// WorldMap each get their own copy of the popup, wired the same way.
			string d = m + "/DeckEditPopUp";
			// The deck manager is created before anything else here because the slot listeners,
			// the sort category buttons, the OK button and the NG close button below all capture
			// it.
			var deck = Add<DeckEditManager>(d, false);
			B(d + "/Cost");
			// There are five slots, indexes 0 to 4, and the tutorial loop further down repeats
			// that count, so both must change together. The array that goes to _deckSlot holds
			// each slot's Image child, not the slot button itself.
			var slots = Enumerable.Range(0, 5).Select(i =>
			{
				var slot = B(d + "/Slots/" + i);
				// The lambda captures this iteration's slot object and reads its Button when the
				// click happens, so EmptySlot receives the same button that was pressed.
				slot.GetComponent<Button>().onClick.AddListener(() => deck.EmptySlot(slot.GetComponent<Button>()));
				return B(d + "/Slots/" + i + "/Image");
			}).ToArray();
			var sort = B(d + "/SortPopup", false);
			var categories = N(d + "/SortPopup/Category", 4);
			// c copies i so that each listener keeps its own category index from 0 to 3. Capturing
			// the loop variable i directly would make every button pass 4, the value i has when
			// the loop ends.
			for (int i = 0; i < categories.Length; i++) { int c = i; categories[i].GetComponent<Button>().onClick.AddListener(() => deck.SortCategorySelect(c)); }
			var go = B(d + "/GoToMapPopup", false);
			B(d + "/ItemList", false); B(d + "/SkinList", false);
			// The arguments alternate between a field name on deck and its value. The three arrow
			// objects are listed in the same order as the lists and tabs: oyaji, then item, then
			// skin. C# evaluates arguments left to right, so the lookups in made run after the
			// earlier calls in the same argument list.
			Set(deck, "_oyajiListNodes", N(d + "/OyajiList/Node", 4), "_itemListNodes", N(d + "/ItemList/Node", 4),
				"_skinListNodes", N(d + "/SkinList/Node", 4), "_arrowBtns", new[] { B(d + "/OyajiList/Arrows"), B(d + "/ItemList/Arrows"), B(d + "/SkinList/Arrows") },
				"_oyajiList", made[d + "/OyajiList"], "_itemList", made[d + "/ItemList"], "_skinList", made[d + "/SkinList"],
				"_oyajiListTab", B(d + "/OyajiTab"), "_itemListTab", B(d + "/ItemTab"), "_skinListTab", B(d + "/SkinTab"), "_deckSlot", slots,
				"_GoToMapPopup", go, "_sortPopup", sort, "_sortCategoryBtn", categories, "_nullImg", Spr("UIMask"),
				"_showPopupBtn", Tap(d + "/SortButton", deck.ShowSortPopup), "_okBtn", Tap(d + "/OKButton", deck.UpDateDeckData),
				"_cancelBtn", Close(d + "/NGButton", deck.gameObject));
			// The sort popup's own OK button sorts only the oyaji list.
			Tap(d + "/SortPopup/OKButton", deck.SortOyajiList);
			// NG on the map-transition popup hides only that popup and leaves the deck popup open.
			Close(d + "/GoToMapPopup/NGButton", go);
			// The tutorial manager sits at a fixed path outside m. Its fields point into the deck
			// popup and the list built above, so this section has to run after them. The pairs
			// list lets the per-node and per-slot entries be appended in loops.
			var tut = Add<MissionTutorialManager>("UI/TutorialManager");
			var pairs = new List<object> { "_parentObj", made[m], "_backBtn", made[m + "/BackButton"], "_deckSubmit", made[d + "/OKButton"],
				"_deckCancel", made[d + "/NGButton"], "_sceneTranceSubmit", B(d + "/GoToMapPopup/OKButton"), "_sceneTranceCancel", made[d + "/GoToMapPopup/NGButton"],
				"_deckLeft", B(d + "/OyajiList/Arrows/LeftBtn"), "_deckRigth", B(d + "/OyajiList/Arrows/RightBtn"), "_deckOyajiNode_1", made[d + "/OyajiList/Node0"],
				"_sortBtn", made[d + "/SortButton"], "_oyajiTab", made[d + "/OyajiTab"], "_itemTab", made[d + "/ItemTab"], "_skinTab", made[d + "/SkinTab"],
				"_listNodeSubmit_1", B(m + "/ScrollView/Content/Node0/Content/Receipt/Button") };
			// Adds one _listNode_ entry per node, numbered from 1. With Mission's 8 nodes this
			// gives _listNode_1 to _listNode_8; with WorldMap's 4 nodes it stops at _listNode_4.
			for (int i = 0; i < nodes.Length; i++) pairs.AddRange(new object[] { "_listNode_" + (i + 1), B(m + "/ScrollView/Content/Node" + i + "/Header/OpenBtn") });
			// Gives _deckSlotNode_1 to _deckSlotNode_5, one for each of the five slots made above.
			for (int i = 0; i < 5; i++) pairs.AddRange(new object[] { "_deckSlotNode_" + (i + 1), made[d + "/Slots/" + i] });
			Set(tut, pairs.ToArray());
			// This relies on the manager the caller added at m being the MonoBehaviour that
			// GetComponent finds there. Both MissionManager and MapManager receive the same two
			// fields from this line.
			Set(made[m].GetComponent<MonoBehaviour>(), "_deckEditPopUp", deck.gameObject, "_scrollMng", Add<ScrollManager>(m + "/ScrollView"));
		}

		/// <summary>
		/// Builds the mission list: the manager, eight nodes, the shared deck popup, the star rows
		/// of each node, and then the manager's own fields.
		/// </summary>
		static void Mission()
		{
			Ui();
			const string m = "UI/Parents/MotherObjct_Mission";
			var mission = Add<MissionManager>(m);
			B(m + "/BackButton");
			// The node count also decides how many _listNode_ tutorial fields Deck adds.
			var nodes = N(m + "/ScrollView/Content/Node", 8);
			// Deck must come after the nodes, because it uses their count and node 0's receipt
			// button. It must also come after the manager, because its last step looks the manager
			// up on m.
			Deck(m, nodes);
			// Each node gets five rarity stars under Content/TargetGrid/Rare. The returned arrays
			// are not kept.
			for (int i = 0; i < nodes.Length; i++) N(m + "/ScrollView/Content/Node" + i + "/Content/TargetGrid/Rare/Star", 5);
			var filter = B(m + "/StateSelect").GetComponent<Dropdown>();
			// The listener discards the dropdown's new index and just calls SelectMap.
			filter.onValueChanged.AddListener(_ => mission.SelectMap());
			// The page arrows pass -1 and +1 to PageFeed. The map name and map image fields point
			// into the deck popup, so this Set must follow the Deck call.
			Set(mission, "_missionNode", nodes, "_listChangeBtn", Tap(m + "/ListChangeBtn", mission.ChangeList), "_stateSelect", filter,
				"_eventEndTxt", B(m + "/EventEnd/Text"), "_halfDateTxt", B(m + "/HalfDate/Text"), "_pageLabel", B(m + "/Page"),
				"_leftBtn", Tap(m + "/LeftBtn", () => mission.PageFeed(-1)), "_rightBtn", Tap(m + "/RightBtn", () => mission.PageFeed(1)),
				"_selectMapName", B(m + "/DeckEditPopUp/MapName"), "_selectMapImage", B(m + "/DeckEditPopUp/MapImage"));
		}

		/// <summary>
		/// Follows the same order as Mission, with four map nodes and no star rows or state
		/// dropdown. Its page arrows pass false as a third argument to Tap, which Mission's do not.
		/// </summary>
		static void WorldMap()
		{
			Ui();
			const string m = "UI/Parents/MotherObject_Map";
			var map = Add<MapManager>(m);
			B(m + "/BackButton");
			var nodes = N(m + "/ScrollView/Content/Node", 4);
			Deck(m, nodes);
			// The deck popup's MapName goes into _MapNameText here, while Mission puts the same
			// path into _selectMapName.
			Set(map, "_mapNode", nodes, "_stainahalfTxt", B(m + "/StaminaHalf/Text"), "_pageLabel", B(m + "/Page"),
				"_leftBtn", Tap(m + "/LeftBtn", () => map.PageFeed(-1), false), "_rightBtn", Tap(m + "/RightBtn", () => map.PageFeed(1), false),
				"_MapNameText", B(m + "/DeckEditPopUp/MapName"), "_selectMapImage", B(m + "/DeckEditPopUp/MapImage"));
		}

		/// <summary>A plain object at path with a RectTransform of the given size.</summary>
		static RectTransform Rect(string path, float w, float h)
		{
			// Adding a RectTransform replaces the object's plain Transform. With the default
			// centred anchors, sizeDelta is the size itself, so the 2048 map below is 2048 units
			// wide and 2048 units high.
			var rt = G(path).AddComponent<RectTransform>();
			rt.sizeDelta = new Vector2(w, h);
			return rt;
		}
		/// <summary>A trigger box (size in local units) on the named layer.</summary>
		static BoxCollider2D Box(GameObject go, string layer, float w, float h)
		{
			// The layer name must exist in the project's layer settings, because NameToLayer
			// returns -1 for a name it does not know.
			go.layer = LayerMask.NameToLayer(layer);
			var box = go.AddComponent<BoxCollider2D>();
			// The size is in the object's local units before its scale is applied. A 1.28 box on a
			// sprite scaled by 100 therefore covers 128 by 128 canvas units.
			box.size = new Vector2(w, h);
			// As a trigger, the box only reports overlaps; it never pushes other bodies.
			box.isTrigger = true;
			return box;
		}
		/// <summary>A blank EventTrigger at path whose pointer-down calls action (the scene's inspector wiring).</summary>
		static EventTrigger Trigger(string path, UnityAction action, bool active = true)
		{
			// The object at path is expected to carry an EventTrigger already, since this code
			// reads one rather than adding it.
			var trigger = B(path, active).GetComponent<EventTrigger>();
			// The PointerDown entry is added even when action is null, so the trigger always gains
			// exactly one entry. The break button in MainScene is built this way.
			var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
			// The listener drops the BaseEventData argument and calls action with no arguments.
			if (action != null) entry.callback.AddListener(_ => action());
			trigger.triggers.Add(entry);
			return trigger;
		}
		/// <summary>n SimpleAnimations that play nothing (the result pop-ups' animations are art).</summary>
		static void Animations(GameObject go, int n)
		{
			// Each pass adds a new component to the same object, so n = 4 leaves four
			// SimpleAnimation components, all set to FLASHING.
			for (int i = 0; i < n; i++) go.AddComponent<SimpleAnimation>()._type = SimpleAnimation.ANIMATION_TYPE.FLASHING;
		}

		/// <summary>What the stage's prefabs held: characters, objects, the net and the result pop-ups (Resources and MainManager's fields).</summary>
		static void CapturePrefabs()
		{
			// Each registration pairs a Resources path with the setup of that prefab's object.
			// MainScene later loads the Oyaji, Mob and Object paths with Resources.Load. The net
			// is unscaled, so its box is 300 by 300 canvas units.
			Host.RegisterPrefab("Prefab/UI/Main/Net", go => { go.AddComponent<NetController>(); Box(go, "NetLayer", 300, 300); });
			// The 1.28-unit box times the scale of 100 gives a 128 by 128 hit area.
			Host.RegisterPrefab("Prefab/UI/Main/Oyaji", go => { go.AddComponent<OyajiAIController>(); go.AddComponent<SpriteRenderer>(); Box(go, "OyajiLayer", 1.28f, 1.28f); go.transform.localScale = new Vector3(100, 100, 1); });
			Host.RegisterPrefab("Prefab/UI/Main/Mob", go =>
			{
				var mob = go.AddComponent<MobController>();
				go.AddComponent<SpriteRenderer>();
				Box(go, "MobLayer", 1.28f, 1.28f);
				go.transform.localScale = new Vector3(100, 100, 1);
				// The mob prefab must have a child named Ball. That child starts hidden.
				var ball = go.transform.FindChild("Ball").gameObject;
				ball.SetActive(false);
				// The paint-ball controller receives the same Ball object twice, as a GameObject
				// and as its Transform, together with the mob controller added above.
				Set(go.AddComponent<PaintBallController>(), "_ballImg", ball, "_ballObj", ball.transform, "_mob", mob);
				// The blanks made for those fields before they were set are not part of the mob.
				foreach (Transform t in go.transform.Cast<Transform>().Where(t => t.name.StartsWith("_")).ToArray()) Object.DestroyImmediate(t.gameObject);
			});
			// The drop item gets only a renderer and its controller, with no collider.
			Host.RegisterPrefab("Prefab/UI/Main/DropItem", go => { go.AddComponent<SpriteRenderer>(); go.AddComponent<MapDropItemController>(); });
			Host.RegisterPrefab("Prefab/UI/Main/Object", go =>
			{
				go.AddComponent<SpriteRenderer>();
				// Each map object holds the DropItem prefab, loaded by the path registered just
				// above.
				Set(go.AddComponent<ObjectManager>(), "_itemObj", Resources.Load<GameObject>("Prefab/UI/Main/DropItem"));
				// A 1.5-unit box at scale 100 gives a 150 by 150 hit area, slightly larger than a
				// character's.
				Box(go, "ObjectLayer", 1.5f, 1.5f);
				go.transform.localScale = new Vector3(100, 100, 1);
			});
			// GameClear gets four blank animations, while the two failure pop-ups below get seven
			// each.
			Host.RegisterPrefab("Prefab/UI/Main/GameClear", go => Animations(go, 4));
			// MissionFailed's back button leads to SCENES.MISSION and GameOver's leads to
			// SCENES.MAPSELECT. Both prefabs need a child named BtnBack.
			Host.RegisterPrefab("Prefab/UI/Main/MissionFailed", go => { Animations(go, 7); Goes(go.transform.FindChild("BtnBack").gameObject, SCENES.MISSION); });
			Host.RegisterPrefab("Prefab/UI/Main/GameOver", go => { Animations(go, 7); Goes(go.transform.FindChild("BtnBack").gameObject, SCENES.MAPSELECT); });
		}

		static void MainScene()
		{
			Ui();
			// An orthographic size of half the screen height makes one world unit one pixel
			// vertically. For example, a 1920-pixel-tall screen gives a size of 960.
			made["MainCamera"].GetComponent<Camera>().orthographicSize = Screen.height / 2f;
			const string o = "OverlayUI";
			// The stage lives under scrMapBG, with MainManager on its root. The HUD lives under
			// OverlayUI.
			var main = Add<MainManager>("scrMapBG");
			var map = Rect("scrMapBG/Map", 2048, 2048);
			map.gameObject.AddComponent<SpriteRenderer>();
			// The cursor's rect and its trigger box are both 200 by 200. Its Animator starts
			// disabled.
			var cursor = Rect("scrMapBG/Map/Corsor", 200, 200);
			cursor.gameObject.AddComponent<CorsorCntroller>();
			cursor.gameObject.AddComponent<SpriteRenderer>();
			cursor.gameObject.AddComponent<Animator>().enabled = false;
			Box(cursor.gameObject, "CorsorLayer", 200, 200);
			// The view box takes its size from the screen this runs on, not from the 1080x1920
			// canvas.
			Box(G("scrMapBG/View"), "ViewLayer", Screen.width, Screen.height);
			Add<Canvas>(o);
			Rect(o, Screen.width, Screen.height);
			Add<UnityStandardAssets.CrossPlatformInput.Joystick>(o + "/JoyStick");
			Tap(o + "/MenuBtn", () => main.GamePause(true));
			Trigger(o + "/btnShield", main.swichShield);
			// Slot 0 is the capture item and slots 1 to 4 are named Item_1 to Item_4. For example,
			// i = 2 gives WeaponInventory/Item_2.
			var slots = Enumerable.Range(0, 5).Select(i =>
			{
				string s = o + "/WeaponInventory/" + (i == 0 ? "CaptureItem" : "Item_" + i);
				var slot = B(s);
				// Each slot's controller gets its cool-time, activation and count objects, which
				// start inactive, plus two digit images, Num1 and Num2.
				Set(slot.AddComponent<CaptureActionController>(), "_coolTimeImg", B(s + "/CoolTime", false), "_skillActivate", B(s + "/SkillActivate", false),
					"_skillCountText", B(s + "/SkillCount", false), "_cnt1", B(s + "/CaptureCnt/Num1"), "_cnt2", B(s + "/CaptureCnt/Num2"));
				slot.AddComponent<InjectionBtnController>();
				return slot;
			}).ToList();
			G(o + "/Particles");
			G(o + "/Time");
			var miniMap = Rect(o + "/MiniMap", 300, 300);
			// The minimap controller is given its own RectTransform as _miniMap.
			Set(miniMap.gameObject.AddComponent<MiniMapController>(), "_miniMap", miniMap);
			miniMap.gameObject.AddComponent<Image>();
			var tut = Add<MainTutorialManager>(o + "/TutorialManager");
			// The tutorial starts disabled even though MainManager keeps a reference to it.
			tut.enabled = false;
			var option = Add<MainOptionManager>(o + "/OptionWindow", false);
			Set(option, "_sensitivitySlider", B(o + "/OptionWindow/Sound/SENSITIVITY/SENSITIVITYSlider"), "BGMSlider_sl", B(o + "/OptionWindow/Sound/BGM/BGMSlider"),
				"SESlider_sl", B(o + "/OptionWindow/Sound/SE/SESlider"), "VoiceSlider_sl", B(o + "/OptionWindow/Sound/VOICE/VOICESlider"));
			// Every slider in the option window, including inactive ones because of the true
			// argument, is first given the range 0 to 1. The next line then narrows the
			// sensitivity slider to 1 to 30; in the reverse order it would be reset back to 0 to
			// 1.
			foreach (var slider in option.GetComponentsInChildren<Slider>(true)) { slider.minValue = 0; slider.maxValue = 1; }
			Set(made[o + "/OptionWindow/Sound/SENSITIVITY/SENSITIVITYSlider"].GetComponent<Slider>(), "minValue", 1f, "maxValue", 30f);
			Close(o + "/OptionWindow/CloseButton", option.gameObject);
			B(o + "/PauseWindow", false);
			var score = B(o + "/Score").GetComponent<Text>();
			// The score text starts at "0".
			score.text = "0";
			// There are five heart fills, Heart0 to Heart4. The three prefabs loaded at the end
			// depend on the setups registered in CapturePrefabs. The pause window's option button
			// opens the option window, which the CloseButton above hides again.
			Set(main, "items", slots, "_maxHPList", Enumerable.Range(0, 5).Select(i => B(o + "/HP/Heart" + i + "/Fill")).ToList(),
				"_shield", B(o + "/Shield", false), "_map", map, "_miniMap", miniMap, "_corsor", cursor, "_storage", G("scrMapBG/Map/Storage"),
				"_paintBallStorage", G("scrMapBG/Map/PaintBalls"), "_breakEffect", Add<ParticleSystem>("scrMapBG/BreakEffect"), "_scoreText", score,
				"_btnObjBreak", Trigger(o + "/Launcher/btnObjectBreak", null, false), "_overlayObj", made[o], "_mainTutorial", tut,
				"_joyStickMask", B(o + "/JoyStickMask", false), "_overlayMask", B(o + "/OverlayMask", false), "_gaugeImg", B(o + "/Gauge/Fill"),
				"_captureInfo", B(o + "/CaptureInfo/Image"), "_captureNum_1", B(o + "/CaptureInfo/Num1"), "_captureNum_2", B(o + "/CaptureInfo/Num2"),
				"_captureCntObj", made[o + "/CaptureInfo"], "_timerText", B(o + "/Timer"), "_btnGameEnd", B(o + "/GameEnd/Button"),
				"_pauseWindow", made[o + "/PauseWindow"], "_btnOption", Tap(o + "/PauseWindow/OptionButton", () => option.gameObject.SetActive(true)), "_optionWin", option,
				"_countDown", Add<CountDownScript>(o + "/CountDown", false), "damageView", G(o + "/DamageView"), "_damageView", made[o + "/DamageView"],
				"_miniMapCursor", B(o + "/MiniMap/Cursor"), "_miniMapFrame", B(o + "/MiniMap/Frame"), "_missionDetailText", B(o + "/MissionDetail/Text"),
				"_missionDetailTargetImage", B(o + "/MissionDetail/Image"), "_NetShootBtnImage", B(o + "/NetShoot"),
				"oyajiPrefab", Resources.Load<GameObject>("Prefab/UI/Main/Oyaji"), "mobPrefab", Resources.Load<GameObject>("Prefab/UI/Main/Mob"),
				"objPrefab", Resources.Load<GameObject>("Prefab/UI/Main/Object"));
			// The gauge is hidden only after its Fill has been passed to _gaugeImg.
			made[o + "/Gauge"].SetActive(false);
			// The countdown component is read back from made because the Add result was used
			// inline in the Set above.
			Set(made[o + "/CountDown"].GetComponent<CountDownScript>(), "_countDownImg", B(o + "/CountDown/Image"), "_cntText", B(o + "/CountDown/Text"));
			B(o + "/CountDown/CountDownMask");
		}

		static void Result()
		{
			Ui();
			const string r = "UI/Result";
			// The result screen loads its own DropItem prefab from the Result folder, a different
			// path from the stage's drop item.
			Set(Add<ResultManager>(r), "_oyajiGetPopup", B(r + "/OyajiGetPopup", false), "_getOyajiPopCloceBtn", B(r + "/OyajiGetPopup/CloseButton"),
				"_getOyajiName", B(r + "/OyajiGetPopup/Name"), "_getOyajiInfo", B(r + "/OyajiGetPopup/Info"), "_userGetItem", G(r + "/GetItem"),
				"_BackBtn", B(r + "/BtnTransMission"), "_BackHomeBtn", B(r + "/BtnTransHome"), "_skip", B(r + "/Skip"), "_FiveAdMask", B(r + "/FiveAdMask", false),
				"_userGold", B(r + "/Gold"), "_userBonusGold", B(r + "/BonusGold", false), "_userBonusGoldText", B(r + "/BonusGold/Text"),
				"_userBonusExp", B(r + "/BonusExp", false), "_userBonusExpText", B(r + "/BonusExp/Text"), "_userRank", B(r + "/Rank"),
				"_nextExp", B(r + "/NextExp"), "_userExp", B(r + "/ExpBar"), "_userRankingPt", B(r + "/RankingPt"), "_userEventPt", B(r + "/EventPt"),
				"_dropItemPrefab", Resources.Load<GameObject>("Prefab/UI/Result/DropItem"));
			// The Clear object gets a single blank animation.
			Animations(G(r + "/Clear"), 1);
		}
	}
}
