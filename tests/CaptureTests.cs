// The capture game: mission and map select, deck, stage, result, each job from its scene's start
// (Home -> Mission/WorldMap -> deck -> Main -> Result, as the player goes).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Common;
using Scene;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each fact starts a fresh server and device through Game.StartAt and then reaches its scene
	/// the way a player does; facts run one after another because the assembly disables parallel
	/// tests and they share the static Game, Host and PlayerPrefs state.
	/// </summary>
	public class CaptureTests
	{
		/// <summary>
		/// Object paths the facts tap and read: M is the mission list's root, D its deck pop-up, O
		/// the stage overlay, and Net the net button that Throw sends pointer events to.
		/// </summary>
		const string M = "UI/Parents/MotherObjct_Mission", D = M + "/DeckEditPopUp", O = "OverlayUI", Net = O + "/WeaponInventory/CaptureItem";
		/// <summary>A player past the tutorials goes from Home to `scene` (Mission or WorldMap).</summary>
		static void FromHome(string scene, Action<GameServer.Server> setUp = null)
		{
			// The caller's setUp runs after these two writes, so it can override them; last_login
			// is the server's fixed clock date in yyyy-MM-dd form.
			Game.StartAt("Home", s => { s.State["new_user"]["tutorial"] = 13; s.State["new_user"]["last_login"] = s.Clock().ToString("yyyy-MM-dd"); setUp?.Invoke(s); });
			PlayerPrefs.DeleteKey("login_count"); // left on the device by the login that downloaded the data: no bonus today
			// The first userdata_tutorial request is the sign that Home has finished its start,
			// and only then is the scene switched.
			Assert.True(Game.Until(() => Game.Sent("userdata_tutorial").Length > 0));
			Host.RunSeconds(1f);
			UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
			Assert.True(Game.Until(() => Host.ActiveScene == scene && Game.Sent("mission_newmissiondata").Length > 0));
			// Exceptions from Title and Home are dropped here, so each fact's final
			// Assert.Empty(Host.Exceptions) only counts what happened after reaching the scene.
			Host.Exceptions.Clear();
		}

		static void ToMission(Action<GameServer.Server> setUp = null)
		{
			FromHome("Mission", setUp);
			// Texts() returns an array, so this waits for a Text whose whole content is "1/1", not
			// one that merely contains it.
			Assert.True(Game.Until(() => Game.Texts().Contains("1/1")));
		}

		/// <summary>Chooses the mission on card `node` (or the map stage), departs with the deck and waits for the stage's countdown.</summary>
		static void ToStage(int node = 0, Action<GameServer.Server> setUp = null, bool map = false)
		{
			// The map and the mission list share the ScrollView/Content/NodeN layout and a
			// DeckEditPopUp under their own root, so one path prefix serves both.
			string list = map ? "UI/Parents/MotherObject_Map" : M;
			if (map) FromHome("WorldMap", setUp);
			else ToMission(setUp);
			Assert.True(Game.Until(() => Active(list + "/ScrollView/Content/Node" + node)));
			// A map node is tapped directly, while a mission card is chosen through its Receipt
			// button.
			Game.Run(map ? $"tap {list}/ScrollView/Content/Node{node}" : $"tap {Card(node)}/Content/Receipt/Button");
			// The second gives the deck pop-up time to open before its OK is tapped.
			Host.RunSeconds(1f);
			Game.Run($"tap {list}/DeckEditPopUp/OKButton");
			Game.Run($"tap {list}/DeckEditPopUp/GoToMapPopup/OKButton");
			// Home has already sent userdata_tutorial, so the count is taken now, and only a later
			// request counts as Main's own start.
			int asked = Game.Sent("userdata_tutorial").Length;
			Assert.True(Game.Until(() => Host.ActiveScene == "Main" && Game.Sent("userdata_tutorial").Length > asked));
		}

		/// <summary>
		/// Timer() reads 180 through the countdown and 999 while there is no readable timer, so a
		/// value below 180 means play has begun.
		/// </summary>
		static void Started() { Assert.True(Game.Until(() => Timer() < 180)); }

		/// <summary>
		/// Example: a timer text of "173.4" gives 173.4; a missing object or text that will not
		/// parse gives 999.
		/// </summary>
		static float Timer() { return float.TryParse(Text(O + "/Timer"), out var v) ? v : 999; }
		/// <summary>
		/// Returns null only when no active object has that path; the object found must carry a
		/// Text component.
		/// </summary>
		static string Text(string path) { return GameObject.Find(path)?.GetComponent<Text>().text; }
		static Button Btn(string path) { return GameObject.Find(path).GetComponent<Button>(); }

		/// <summary>Moves the cursor with the stick until it is over target.</summary>
		static void Aim(Transform target)
		{
			// The stage cursor is found by this exact path, spelling included.
			var cursor = GameObject.Find("scrMapBG/Map/Corsor").transform;
			// The result of Until is not asserted, so Aim returns after 10 seconds even if the
			// cursor never gets within 15 units.
			Game.Until(() =>
			{
				var d = (Vector2)(target.position - cursor.position);
				// Beyond 15 units the step is the unit vector towards the target, because the
				// magnitude then always exceeds 10; e.g. d = (30, 40) gives (0.6, 0.8).
				var step = d.magnitude < 15 ? Vector2.zero : d / Mathf.Max(d.magnitude, 10f);
				CrossPlatformInputManager.SetAxis("Horizontal", step.x);
				CrossPlatformInputManager.SetAxis("Vertical", step.y);
				// The axes go to zero only on the frame the target is reached, and that frame also
				// ends the wait.
				return step == Vector2.zero;
			}, 10f);
		}

		/// <summary>Aims at target, holds the net button for `hold` seconds (the gauge swings), aims again and lets go: the click throws.</summary>
		static void Throw(Component target, float hold = 0.2f)
		{
			Aim(target.transform);
			Game.Run($"send {Net} OnPointerDown");
			Host.RunSeconds(hold);
			// The target can move while the button is held, so the cursor is aimed again before
			// release.
			Aim(target.transform);
			Game.Run($"send {Net} OnPointerUp");
			Game.Run($"send {Net} OnPointerClick");
		}

		/// <summary>
		/// The "look" listing has lines such as "text path: value" and "button path", which the
		/// facts search with Contains.
		/// </summary>
		static string Look() { return Game.Run("look"); }
		static void Missions(GameServer.Server s, params int[] ids)
		{
			var list = new JsonObject();
			foreach (var id in ids) list[id.ToString()] = new JsonObject { ["new_flag"] = 0, ["clear_flag"] = 0 };
			// Replaces the whole missions object, so only the given ids remain, each with both
			// flags at 0.
			s.State["new_user"]["missions"] = list;
		}
		static string Card(int node) { return $"{M}/ScrollView/Content/Node{node}"; }
		/// <summary>
		/// GameObject.Find returns only active objects, so this also tells whether an object is
		/// shown.
		/// </summary>
		static bool Active(string path) { return GameObject.Find(path) != null; }
		/// <summary>Waits for the message pop-up and taps its OK.</summary>
		static void Ok() { Assert.True(Game.Until(() => Active("MsgPopUp/PopUp/OKButton"), 3f)); Game.Run("tap MsgPopUp/PopUp/OKButton"); Host.RunSeconds(0.5f); }

		[Fact]
		public void MissionListFiltersAndOpensTheDeckWhenStaminaSuffices()
		{
			ToMission();
			// One listing is taken and then checked against several titles and buttons.
			var screen = Look();
			Assert.Contains($"text {Card(0)}/Header/MissionTitle: はじめての捕獲", screen);
			Assert.Contains($"text {Card(3)}/Header/MissionTitle: 公園の社長", screen);
			Assert.DoesNotContain("駅前探索", screen);
			Assert.Contains($"button {Card(0)}/Content/Receipt/Button", screen);
			// Card 1 shows no OpenBtn button in the default seed.
			Assert.DoesNotContain($"button {Card(1)}/Header/OpenBtn", screen);
			var filter = GameObject.Find(M + "/StateSelect").GetComponent<Dropdown>();
			// Setting the value in code fires the dropdown's change, which here relabels the
			// filter and hides card 0.
			filter.value = 3;
			Assert.Contains("選択状態:クリア済み", Game.Texts());
			Assert.True(Game.Until(() => !Active(Card(0)), 2f));
			filter.value = 1;
			// Filter 1 brings card 0 back and leaves card 1 out.
			Assert.True(Game.Until(() => Active(Card(0)), 2f) && !Active(Card(1)));
			Game.Run($"tap {Card(0)}/Content/Receipt/Button");
			Assert.True(Game.Until(() => Game.Sent("deck_deckdata").Length > 0));
			// Card 0 sends mission_id "0" when its deck is asked for.
			Assert.Equal("0", Game.Sent("deck_deckdata")[0]["mission_id"]);
			// While the deck pop-up is open, the list's back button is hidden.
			Assert.True(Active(D) && !Active(M + "/BackButton"));
			Assert.Contains("駅前", Game.Texts());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void MissionWithoutStaminaOffersTheRefillOrTheCaution()
		{
			// With stamina 2 and missions 0, 1 and 3 listed, card 1 cannot be afforded.
			ToMission(s => { s.State["new_user"]["user_data"]["now_stamina"] = 2; Missions(s, 0, 1, 3); });
			Game.Run($"tap {Card(1)}/Content/Receipt/Button");
			// The stamina caution has "30" appended to its text.
			Assert.Contains(MsgConst.CAUTION_MSG[(int)CommonConst.CAUTION_MSG_TYPE.STAMINA_MSG] + "30", Game.Texts());
			Ok();
			Assert.True(Game.Until(() => Game.Texts().Contains("20 / 20")));
			// Accepting the caution buys shop item 300, after which the stamina reads "20 / 20"
			// and no deck opens.
			Assert.Equal("300", Game.Sent("shop_buydata")[0]["shop_id"]);
			Assert.False(Active(D));
			Game.Run($"tap {Card(2)}/Content/Receipt/Button");
			Assert.True(Game.Until(() => Game.Texts().Contains(MsgConst.CAUTION_MSG[15]), 2f));
			// Card 2 shows caution 15 instead, and no second purchase is made.
			Assert.Single(Game.Sent("shop_buydata"));
		}

		[Fact]
		public void MapStageCanBeChosenOnlyWhenUnlockedAndWithStamina()
		{
			const string map = "UI/Parents/MotherObject_Map", node = map + "/ScrollView/Content/Node0";
			// With only mission 0 listed, the map node is shown but cannot be tapped.
			FromHome("WorldMap", s => Missions(s, 0));
			Assert.True(Game.Until(() => Game.Texts().Contains("駅前探索")));
			Assert.False(Btn(node).interactable);
			// A second start keeps the default missions but sets stamina to 2, so the node can be
			// tapped yet cannot be afforded.
			FromHome("WorldMap", s => s.State["new_user"]["user_data"]["now_stamina"] = 2);
			Assert.True(Game.Until(() => Game.Texts().Contains("駅前探索")));
			Game.Run("tap " + node);
			Assert.Contains(MsgConst.CAUTION_MSG[(int)CommonConst.CAUTION_MSG_TYPE.STAMINA_MSG] + "30", Game.Texts());
			Ok();
			Assert.True(Game.Until(() => Game.Texts().Contains("20 / 20")));
			Game.Run("tap " + node);
			Assert.True(Game.Until(() => Game.Sent("deck_deckdata").Length > 0));
			// The map stage asks for its deck as mission "4".
			Assert.Equal("4", Game.Sent("deck_deckdata")[0]["mission_id"]);
			Assert.True(Active(map + "/DeckEditPopUp"));
			Assert.Empty(Host.Exceptions);
		}

		static void Owns(GameServer.Server s, params int[] oyaji)
		{
			// With no ids the array is empty and the lambda never runs, so oyaji[0] is not read;
			// otherwise only the first id gets new_flag 1.
			s.State["new_user"]["oyaji_list_data"] = new JsonArray(oyaji.Select(id =>
				(JsonNode)new JsonObject { ["oyaji_id"] = id, ["new_flag"] = id == oyaji[0] ? 1 : 0 }).ToArray());
		}
		/// <summary>The new user's deck holds `item`, one of which the user has.</summary>
		static void DeckItem(GameServer.Server s, int item)
		{
			s.State["new_user"]["deck"]["item_id"] = item;
			// Adds one of the item to the owned list in addition to naming it in the deck.
			s.State["new_user"]["item_list_data"].AsArray().Add(new JsonObject { ["item_id"] = item, ["item_num"] = 1 });
		}

		[Fact]
		public void DeckKeepsWithinTheCostAndDepartsToTheStage()
		{
			ToMission(s => Owns(s, 0, 1, 2));
			// The item tutorial's progress is set to 5, the value it reaches after the stage step
			// in the last fact, so no tutorial pop-ups interrupt the deck.
			PlayerPrefs.SetInt("user_item_tutorial", 5);
			Game.Run($"tap {Card(0)}/Content/Receipt/Button");
			Assert.True(Game.Until(() => Active(D + "/OyajiList/2")));
			foreach (var id in new[] { 0, 1, 2 }) Game.Run($"tap {D}/OyajiList/{id}");
			// Three oyaji make a cost of 6 against a limit of 3.
			Assert.Contains("6 / 3", Game.Texts());
			Game.Run($"tap {D}/OKButton");
			// Over the cost, OK shows caution 12 and does not open the departure pop-up.
			Assert.Contains(MsgConst.CAUTION_MSG[12], Game.Texts());
			Assert.False(Active(D + "/GoToMapPopup"));
			// Tapping a filled slot empties it, bringing the cost back to 3 / 3.
			Game.Run($"tap {D}/Slots/2");
			Assert.Contains("3 / 3", Game.Texts());
			Game.Run($"tap {D}/ItemTab");
			Game.Run($"tap {D}/ItemList/2");
			Game.Run($"tap {D}/SkinTab");
			Game.Run($"tap {D}/SkinList/1");
			Game.Run($"tap {D}/OKButton");
			Game.Run($"tap {D}/GoToMapPopup/OKButton");
			Assert.True(Game.Until(() => Host.ActiveScene == "Main" && Game.Sent("main_maingamedata").Length > 0));
			var deck = Game.Sent("deck_deckupdate").Single();
			// The empty third slot is sent as -1, next to item 2 and net skin 1.
			Assert.Equal(("3", "0", "1", "-1", "2", "1"), (deck["cost"], deck["oyaji1"], deck["oyaji2"], deck["oyaji3"], deck["item_id"], deck["net_skin"]));
			// Only oyaji 0 had new_flag set by Owns, so only it is cleared.
			Assert.Equal("[{\"oyaji_id\":0}]", Game.Sent("update_downnewflag").Single()["oyaji"]);
			// Two oyaji skills plus the item fill Item_1 to Item_3, so no Item_4 slot exists.
			Assert.True(Active(O + "/WeaponInventory/Item_3") && !Active(O + "/WeaponInventory/Item_4"));
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>
		/// GetComponentsInChildren without includeInactive skips inactive children, so caught or
		/// removed things drop out of the count.
		/// </summary>
		static T[] Spawned<T>() where T : Component { return GameObject.Find("scrMapBG/Map/Storage").GetComponentsInChildren<T>(); }
		/// <summary>Waits for the thrown net to hold target; the score its catch is worth (oyaji rarity, 1 a mob).</summary>
		static int Caught(Component target)
		{
			// A caught target is moved under an object named "Net", which is waited for here.
			Assert.True(Game.Until(() => target.transform.parent.name == "Net", 3f));
			var net = target.transform.parent;
			// Every oyaji in the net scores its rarity and every mob scores 1; e.g. one mob plus
			// an oyaji of rarity 2 gives 3.
			return net.GetComponentsInChildren<OyajiController>().Sum(o => o._getOyajiData.rare) + net.GetComponentsInChildren<MobController>().Length;
		}

		[Fact]
		public void StageSpawnsItsDataCountsDownAndFailsAtTimeUp()
		{
			ToStage();
			// The default seed spawns oyaji 0, 1 and 2, two mobs and two breakable objects.
			Assert.Equal(new[] { 0, 1, 2 }, Spawned<OyajiController>().Select(o => o._getOyajiData.id).OrderBy(i => i));
			Assert.Equal(2, Spawned<MobController>().Length);
			Assert.Equal(2, Spawned<ObjectManager>().Length);
			Assert.True(Game.Until(() => Active(O + "/CountDown"), 1f) && Timer() == 180);
			// The timer stays at 180 for the whole countdown.
			Host.RunSeconds(2.5f);
			Assert.Equal(180, Timer());
			Started();
			Assert.False(Active(O + "/CountDown"));
			// Half-second frames let 180 seconds of play pass quickly; finally restores the step
			// even if the wait fails.
			Host.FrameStep = 0.5f;
			try { Assert.True(Game.Until(() => Active(O + "/MissionFailed"), 200f)); }
			finally { Host.FrameStep = 1f / 30f; }
			Assert.Equal(0, Timer());
			// Time-up sends no result.
			Assert.Empty(Game.Sent("result_results"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void NetCatchesAMobThenAfterItsRechargeTheTargetOyajiAndClearsTheMission()
		{
			// Owns(s) with no ids empties the oyaji list, and total_exp is set to 95 before the
			// catch.
			ToStage(0, s => { Owns(s); s.State["new_user"]["user_data"]["total_exp"] = 95; });
			Started();
			var mob = Spawned<MobController>()[0];
			// Holding for 1 second lets the gauge rise above 0.1.
			Throw(mob, 1f);
			Assert.True(MainManager.GetMainManager()._getGauge.fillAmount > 0.1f);
			int points = Caught(mob);
			Assert.Equal(points.ToString(), Text(O + "/Score"));
			// After a throw the net shows its cool time and cannot be tapped.
			Assert.True(Active(Net + "/CoolTime") && !Btn(Net).interactable);
			// A caught mob is destroyed, and Unity's overloaded == makes the reference compare
			// equal to null.
			Assert.True(Game.Until(() => mob == null, 2f));
			Assert.True(Game.Until(() => !Active(Net + "/CoolTime"), 10f));
			var oyaji = Spawned<OyajiController>().First(o => o._getOyajiData.id == 0);
			var left = GameObject.Find(O + "/CaptureInfo/Num2").GetComponent<Image>();
			// The capture counter shows the sprite for one left before the target is caught, and
			// the one for zero after.
			Assert.Equal(CommonConst.NUM_MST[1], left.sprite.name);
			Throw(oyaji);
			points += Caught(oyaji);
			Assert.Equal(points.ToString(), Text(O + "/Score"));
			Assert.True(Game.Until(() => left.sprite.name == CommonConst.NUM_MST[0], 1f));
			Assert.True(Game.Until(() => Host.ActiveScene == "Result"));
			var result = Game.Sent("result_results").Single();
			// A cleared mission sends exp "10" along with oyaji and mob counts, and asks for the
			// mission reward exactly once.
			Assert.Equal("10", result["exp"]);
			Assert.Contains("{\"oyaji_id\":0,\"oyaji_num\":1}", result["oyaji_info"]);
			Assert.Contains("mob_num", result["mob_info"]);
			Assert.Single(Game.Sent("mission_newmissionreward"));
			Assert.True(Game.Until(() => Game.Texts().Contains("クリア報酬をプレゼントBOXに\n送りました。"), 20f));
			// 95 plus the 10 exp earned leaves the rank display at "2".
			Assert.Equal("2", Text("UI/Result/Rank"));
			Ok();
			Assert.Equal("サラリーマンおやじを捕まえました\n図鑑でプロフィールを確認できます。", Text("UI/Result/OyajiGetPopup/Info"));
			// The server stores two mission-reward presents with categories "3" and "0".
			Assert.Equal(new[] { "3", "0" }, Game.Server.State["users"][PlayerPrefs.GetString("user_id")]["presents"].AsArray().Where(p => p["text"].ToString() == "ミッションクリア報酬です。").Select(p => p["category"].ToString()));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TwelveTapsBreakAnObjectForAPointAndADrop()
		{
			ToStage();
			Started();
			const string breaker = O + "/Launcher/btnObjectBreak";
			// The break button is shown only while the cursor is over an object.
			Aim(Spawned<ObjectManager>()[0].transform);
			Assert.True(Game.Until(() => Active(breaker), 1f));
			// Eleven taps leave the object standing and the score at 0.
			for (int i = 0; i < 11; i++) Game.Run("tap " + breaker);
			Assert.Equal(2, Spawned<ObjectManager>().Length);
			Assert.Equal("0", Text(O + "/Score"));
			// The twelfth tap breaks it for one point, and the object goes within a second.
			Game.Run("tap " + breaker);
			Assert.Equal("1", Text(O + "/Score"));
			Assert.True(Game.Until(() => Spawned<ObjectManager>().Length == 1, 1f));
			var drop = Spawned<MapDropItemController>().Single().transform;
			var from = drop.localPosition;
			Host.RunSeconds(0.2f);
			// The drop moves within 0.2 seconds and is deactivated within 5.
			Assert.NotEqual(from, drop.localPosition);
			Assert.True(Game.Until(() => !drop.gameObject.activeSelf, 5f));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void PaintBallHitCostsHalfAHeartUnlessTheShieldIsUp()
		{
			// With only mission 1 listed, node 0 is a stage that throws paint balls.
			ToStage(0, s => Missions(s, 1));
			Started();
			var hearts = Enumerable.Range(0, 5).Select(i => GameObject.Find(O + "/HP/Heart" + i + "/Fill").GetComponent<Image>()).ToArray();
			var balls = GameObject.Find("scrMapBG/Map/PaintBalls").transform;
			var paint = GameObject.Find(O + "/DamageView").transform;
			// Waits up to 60 seconds for the first paint splat on the overlay.
			Assert.True(Game.Until(() => paint.childCount > 0, 60f));
			Game.Run($"tap {O}/btnShield");
			int hits = paint.childCount;
			// Each splat costs half a heart; e.g. 1 splat leaves 4.5 of the 5 heart fills.
			Assert.Equal(5 - hits / 2f, hearts.Sum(h => h.fillAmount));
			Assert.True(Active(O + "/Shield"));
			// While the shield is up the net cannot be tapped.
			Assert.False(Btn(Net).interactable);
			Assert.True(Game.Until(() => balls.childCount > 0, 60f));
			Assert.True(Game.Until(() => balls.childCount == 0, 3f));
			// The next volley comes and goes within 3 seconds, yet adds no splat and takes no
			// heart.
			Assert.Equal((hits, 5 - hits / 2f), (paint.childCount, hearts.Sum(h => h.fillAmount)));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void OyajiSkillsSlowTheStageAndWidenTheNetWithCoolDownsAndTheItemGivesItsPassive()
		{
			ToStage(0, s =>
			{
				Owns(s, 0, 1);
				DeckItem(s, 3);
				// Oyaji 0 and 1 fill the first two skill slots and item 3 the third.
				foreach (var (k, v) in new[] { ("oyaji1", 0), ("oyaji2", 1) }) s.State["new_user"]["deck"][k] = v;
			});
			Started();
			const string slow = O + "/WeaponInventory/Item_1", wide = O + "/WeaponInventory/Item_2", lucky = O + "/WeaponInventory/Item_3";
			Game.Run("tap " + slow);
			// The first tap selects the slot into the centre and the second fires its skill.
			Game.Run("tap " + slow);
			Assert.True(Active(slow + "/CoolTime") && Active(slow + "/SkillActivate"));
			// Some mob moving at 6.5, half the 13 a mob normally moves at, shows the slow.
			Assert.True(Game.Until(() => Spawned<MobController>().Any(m => Mathf.Abs(m.GetComponent<Rigidbody2D>().velocity.x) == 6.5f), 10f));
			Assert.True(Game.Until(() => Btn(slow).interactable, 11f));
			// The cool down ends while the skill is still running.
			Assert.True(Active(slow + "/SkillActivate"));
			Assert.True(Game.Until(() => !Active(slow + "/SkillActivate"), 12f));
			// Once the skill ends, no mob keeps the slowed speed.
			Assert.True(Game.Until(() => Spawned<MobController>().All(m => Mathf.Abs(m.GetComponent<Rigidbody2D>().velocity.x) != 6.5f), 10f));
			Game.Run("tap " + slow);
			Assert.True(Game.Until(() => Btn(slow).interactable, 11f));
			Game.Run("tap " + slow);   // again within its 20 s: the timer runs on, the stage is not slowed twice
			Assert.True(Game.Until(() => !Active(slow + "/SkillActivate"), 32f));
			Assert.True(Game.Until(() => Spawned<MobController>().Any(m => Mathf.Abs(m.GetComponent<Rigidbody2D>().velocity.x) == 13f), 10f));   // back to a mob's own speed
			var cursor = (RectTransform)GameObject.Find("scrMapBG/Map/Corsor").transform;
			Game.Run("tap " + wide);
			// The first tap on the wide-net slot widens the cursor from 200 to 300.
			Assert.Equal(300, cursor.sizeDelta.x);
			Game.Run("tap " + wide);
			// The second tap fires it: the net's scale becomes 2.5 and its slot starts a cool
			// down.
			Assert.Equal(2.5f, GameObject.Find("scrMapBG/Map/Net").transform.localScale.x);
			Assert.True(Active(wide + "/CoolTime"));
			Game.Run($"tap {Net}");
			// Throwing the net returns the cursor to 200.
			Assert.Equal(200, cursor.sizeDelta.x);
			// The item's passive is active from the start, and its slot cannot be tapped.
			Assert.False(Btn(lucky).interactable);
			Assert.True(Active(lucky + "/SkillActivate"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AnOyajiInTheDeckShowsItsEvolvedSpriteOnItsSkillSlot()
		{
			ToStage(0, s => { Owns(s, 0); s.State["new_user"]["deck"]["oyaji1"] = 0; });
			// The slot icon may not exist yet, hence the null-conditional reads inside the wait.
			Assert.True(Game.Until(() => GameObject.Find(O + "/WeaponInventory/Item_1/Icon")?.GetComponent<Image>().sprite?.name == "oyaji_0_evolve", 2f));
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>A stage with only `item` in the deck (on the map stage if `map`), its slot selected into the centre.</summary>
		static string Equip(int item, Action<GameServer.Server> setUp = null, bool map = false)
		{
			// ToStage clears Host.Exceptions, so any raised on the previous stage are checked
			// before they are lost.
			Assert.Empty(Host.Exceptions);   // none on the stage before
			ToStage(0, s => { DeckItem(s, item); setUp?.Invoke(s); }, map);
			Started();
			Game.Run("tap " + O + "/WeaponInventory/Item_1");
			return O + "/WeaponInventory/Item_1";
		}
		/// <summary>
		/// Reads the slot's remaining-uses digit as its sprite name, compared with
		/// CommonConst.NUM_MST.
		/// </summary>
		static string Uses(string slot) { return GameObject.Find(slot + "/CaptureCnt/Num2").GetComponent<Image>().sprite.name; }

		[Fact]
		public void ItemSkillsFillTheGaugeThrowFormationsWipePaintBreakAddTimeMagnetAndStopAllAndGiveExp()
		{
			var slot = Equip(4);
			var gauge = MainManager.GetMainManager()._getGauge;
			Game.Run("tap " + slot);
			// Item 4 fills the gauge, shows it and locks its slot.
			Assert.True(gauge.fillAmount == 1 && Active(O + "/Gauge") && Active(slot + "/SkillActivate") && !Btn(slot).interactable);
			// The gauge hides within 6 seconds, empty again, and the slot unlocks within 21.
			Assert.True(Game.Until(() => !Active(O + "/Gauge"), 6f) && gauge.fillAmount == 0);
			Assert.True(Game.Until(() => Btn(slot).interactable, 21f));
			slot = Equip(5);
			var cursor = GameObject.Find("scrMapBG/Map/Corsor").transform;
			// Item 5 shows four extra cursor children at x 125, 400, -125 and -400 before use, and
			// using it throws four nets.
			Assert.Equal(new[] { 125f, 400, -125, -400 }, cursor.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.localPosition.x));
			Game.Run("tap " + slot);
			Assert.Equal(4, GameObject.Find("scrMapBG/Map").GetComponentsInChildren<NetController>().Length);
			slot = Equip(8, s => Missions(s, 1));
			var paint = GameObject.Find(O + "/DamageView").transform;
			Func<float> hp = () => Enumerable.Range(0, 5).Sum(i => GameObject.Find(O + "/HP/Heart" + i + "/Fill").GetComponent<Image>().fillAmount);
			// Item 8 is tested on the paint-ball stage once a splat has cost some health.
			Assert.True(Game.Until(() => paint.childCount > 0, 60f) && hp() < 5);
			Game.Run("tap " + slot);
			Host.Frame();
			// One frame after use, every splat is gone and all 5 hearts are full.
			Assert.Equal((0, 5f), (paint.childCount, hp()));
			slot = Equip(9);
			Aim(Spawned<ObjectManager>()[0].transform);
			// Item 9 breaks the object under the cursor at once, scoring 1, and the slot is
			// tappable again.
			Game.Run("tap " + slot);
			Assert.Equal("1", Text(O + "/Score"));
			Assert.True(Game.Until(() => Spawned<ObjectManager>().Length == 1, 1f) && Btn(slot).interactable);
			slot = Equip(10);
			float left = Timer();
			Game.Run("tap " + slot);
			Host.Frame();
			// Item 10 adds 30 seconds; precision 0 compares the two rounded to whole numbers.
			Assert.Equal(left + 30, Timer(), 0);
			Host.RunSeconds(11f);
			// 11 seconds later its slot is still locked.
			Assert.False(Btn(slot).interactable);
			slot = Equip(11);
			Game.Run("tap " + slot);
			Assert.Equal("item_magnet_0", GameObject.Find("scrMapBG/Map/Net").GetComponentInChildren<SpriteRenderer>()?.sprite?.name);
			// Item 11 puts the magnet sprite on the net and leaves the use counter at 2.
			Assert.Equal(CommonConst.NUM_MST[2], Uses(slot));
			slot = Equip(12);
			Game.Run("tap " + slot);
			Assert.Equal(CommonConst.NUM_MST[2], Uses(slot));
			// One frame lets item 12's stop take hold before positions are recorded.
			Host.Frame();
			var mobs = Spawned<MobController>().Select(m => m.transform.localPosition).ToArray();
			Host.RunSeconds(4.5f);
			// Every mob stays where it was for 4.5 seconds and moves again within 3 more.
			Assert.Equal(mobs, Spawned<MobController>().Select(m => m.transform.localPosition));
			Assert.True(Game.Until(() => !mobs.SequenceEqual(Spawned<MobController>().Select(m => m.transform.localPosition)), 3f));
			foreach (var item in new[] { 6, 7 })
			{
				// Items 6 and 7 are tried on the map stage, where they are active from the start
				// and cannot be tapped.
				slot = Equip(item, null, true);
				Assert.True(Active(slot + "/SkillActivate") && !Btn(slot).interactable);
				Aim(Spawned<ObjectManager>()[0].transform);
				for (int i = 0; i < 12; i++) Game.Run($"tap {O}/Launcher/btnObjectBreak");
				Game.Run($"tap {O}/GameEnd/Button");
				Ok();
				Assert.True(Game.Until(() => Game.Sent("result_results").Length > 0));
				// Each sends exp "2" after a broken object and a finish.
				Assert.Equal("2", Game.Sent("result_results")[0]["exp"]);
			}
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>Retires from the stage: the mission-failed pop-up; its retry asks to spend girly.</summary>
		static void RetireAndRetry(int girly)
		{
			Game.Run($"tap {O}/GameEnd/Button");
			// Retiring shows caution 24 before the mission-failed pop-up.
			Assert.Contains(MsgConst.CAUTION_MSG[24], Game.Texts());
			Ok();
			Assert.True(Game.Until(() => Active(O + "/MissionFailed/BtnRetry"), 3f));
			// The end button is hidden while the mission-failed pop-up shows.
			Assert.False(Active(O + "/GameEnd"));
			Game.Run($"tap {O}/MissionFailed/BtnRetry");
			Assert.True(Game.Until(() => Active(O + "/ConfirmPopupWindow/BtnOk"), 2f));
			// The confirmation's text is caution 19 with the girly amount filled in.
			Assert.Contains(string.Format(MsgConst.CAUTION_MSG[19], girly), Game.Texts());
			Game.Run($"tap {O}/ConfirmPopupWindow/BtnOk");
			Assert.True(Game.Until(() => Game.Sent("shop_buydata").Length > 0, 2f));
			// The retry purchase is asked for as shop item 200, whether or not the user has girly.
			Assert.Equal("200", Game.Sent("shop_buydata")[0]["shop_id"]);
		}

		[Fact]
		public void RetiringFailsTheMissionAndGirlyBuysARetryWithFullTime()
		{
			ToStage();
			Started();
			// Three seconds of play make the timer's later return to 180 visible.
			Host.RunSeconds(3f);
			RetireAndRetry(30);
			Assert.True(Game.Until(() => !Active(O + "/MissionFailed"), 2f));
			Assert.Equal(180, Timer());
			Assert.True(Active(O + "/CountDown"));
			Started();
			Assert.Empty(Game.Sent("result_results"));
			// The server's stored free_girly is 27 after the retry.
			Assert.Equal(27, (int)Game.Server.State["users"][PlayerPrefs.GetString("user_id")]["user_data"]["free_girly"]);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void RetryWithoutGirlyIsRefused()
		{
			ToStage(0, s => s.State["new_user"]["user_data"]["free_girly"] = 0);
			Started();
			RetireAndRetry(0);
			// With no girly the purchase is refused with caution 21, and the stage stays failed
			// with no countdown.
			Assert.True(Game.Until(() => Game.Texts().Contains(MsgConst.CAUTION_MSG[21]), 2f));
			Assert.True(Active(O + "/MissionFailed") && !Active(O + "/CountDown"));
		}

		[Fact]
		public void MapResultCountsGoldWithTheBonusExpAndTheDropThenShowsTheThirdAdBeforeGoingOn()
		{
			// Oyaji 2 fills the first slot of the deck on the map stage.
			ToStage(0, s => { Owns(s, 2); s.State["new_user"]["deck"]["oyaji1"] = 2; }, map: true);
			Started();
			Aim(Spawned<ObjectManager>()[0].transform);
			for (int i = 0; i < 12; i++) Game.Run($"tap {O}/Launcher/btnObjectBreak");
			// On the map the end button is labelled differently and ends with caution 25.
			Assert.Equal("探索終了", Text(O + "/GameEnd/Button/Text"));
			Game.Run($"tap {O}/GameEnd/Button");
			Assert.Contains(MsgConst.CAUTION_MSG[25], Game.Texts());
			Ok();
			Assert.True(Game.Until(() => Host.ActiveScene == "Result"));
			var sent = Game.Sent("result_results").Single();
			// The map stage sends exp "1" and no item (-1), and asks for no mission reward.
			Assert.Equal(("1", "-1"), (sent["exp"], sent["item_id"]));
			Assert.Empty(Game.Sent("mission_newmissionreward"));
			// The ad counter is set once the Result scene is reached, so the move on from this
			// result shows the ad.
			PlayerPrefs.SetInt("fiveload", 2);
			const string r = "UI/Result";
			Assert.True(Game.Until(() => !Active(r + "/Skip"), 20f));
			// The gold earned is the server's money less 1000.
			var gold = Game.Server.State["users"][PlayerPrefs.GetString("user_id")]["user_data"]["money"].GetValue<int>() - 1000;
			Assert.Contains(gold.ToString(), Game.Texts());
			// The bonus is half the gold, rounded down: gold 3 shows "+(1)".
			Assert.Contains($"+({gold / 2})", Game.Texts());
			Assert.Contains("99", Game.Texts());
			Assert.Equal(0.01f, GameObject.Find(r + "/ExpBar").GetComponent<Image>().fillAmount, 3);
			// The drop's sprite is chosen by gold - 2, so only gold of 2 or 3 is accepted here.
			Assert.Equal(new[] { "evolve_beer", "evolve_yakitori" }[gold - 2], GameObject.Find(r + "/GetItem").transform.GetChild(0).GetComponent<Image>().sprite.name);
			Assert.Equal("SEARCH", Text(r + "/BtnTransMission/Text"));
			Game.Run($"tap {r}/BtnTransMission");
			// The ad mask shows first, then the Download scene runs before the WorldMap.
			Assert.True(Active(r + "/FiveAdMask"));
			Assert.True(Game.Until(() => Host.ActiveScene == "Download", 5f));
			Assert.True(Game.Until(() => Host.ActiveScene == "WorldMap", 10f));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void MapResultAtTheTopRankShowsNoExpToGoAndAFullBar()
		{
			ToStage(0, s => { var u = s.State["new_user"]["user_data"]; u["rank"] = 10; u["total_exp"] = 3200; }, map: true);   // the master's last growth row
			Started();
			Aim(Spawned<ObjectManager>()[0].transform);
			for (int i = 0; i < 12; i++) Game.Run($"tap {O}/Launcher/btnObjectBreak");
			Game.Run($"tap {O}/GameEnd/Button");
			Ok();
			Assert.True(Game.Until(() => Host.ActiveScene == "Result") && Game.Until(() => !Active("UI/Result/Skip"), 20f));
			// At this rank no exp is left to go and the bar is full.
			Assert.Equal(("10", "0"), (Text("UI/Result/Rank"), Text("UI/Result/NextExp")));
			Assert.Equal(1f, GameObject.Find("UI/Result/ExpBar").GetComponent<Image>().fillAmount);
			Game.Run("tap UI/Result/BtnTransMission");
			Assert.True(Game.Until(() => Host.ActiveScene == "WorldMap", 15f));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheDecksLastItemUsedUpIsInNeitherTheNextDeckNorTheNextStage()
		{
			const string map = "UI/Parents/MotherObject_Map";
			ToStage(0, s => s.State["new_user"]["deck"]["item_id"] = 2, map: true);   // the seed's one wide net
			Started();
			Game.Run($"tap {O}/WeaponInventory/Item_1");
			// The first tap selects the item and the second uses it.
			Game.Run($"tap {O}/WeaponInventory/Item_1");
			Game.Run($"tap {O}/GameEnd/Button");
			Ok();
			Assert.True(Game.Until(() => Host.ActiveScene == "Result") && Game.Until(() => !Active("UI/Result/Skip"), 20f));
			// The used item is reported as item 2 in the result.
			Assert.Equal("2", Game.Sent("result_results")[0]["item_id"]);
			Game.Run("tap UI/Result/BtnTransMission");
			Assert.True(Game.Until(() => Text(map + "/ScrollView/Content/Node0/MapName") == "駅前探索", 15f));
			Game.Run($"tap {map}/ScrollView/Content/Node0");
			Host.RunSeconds(1f);
			// The deck's item slot shows the empty mask sprite.
			Assert.Equal("UIMask", GameObject.Find(map + "/DeckEditPopUp/Slots/3/Image").GetComponent<Image>().sprite.name);
			Game.Run($"tap {map}/DeckEditPopUp/OKButton");
			Game.Run($"tap {map}/DeckEditPopUp/GoToMapPopup/OKButton");
			Assert.True(Game.Until(() => Host.ActiveScene == "Main"));
			Started();
			// The next stage has no item slot at all.
			Assert.False(Active(O + "/WeaponInventory/Item_1"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void PauseStopsTimeAndTheOptionsStoreSensitivityAndVolumes()
		{
			ToStage();
			Started();
			Game.Run($"tap {O}/MenuBtn");
			float left = Timer();
			Host.RunSeconds(2f);
			// While paused, timeScale is 0 and the timer does not move for 2 seconds.
			Assert.Equal((0f, left), (Time.timeScale, Timer()));
			Game.Run($"tap {O}/PauseWindow/OptionButton");
			const string sound = O + "/OptionWindow/Sound/";
			Slider Slider(string name) { return GameObject.Find(sound + name).GetComponent<Slider>(); }
			// The sensitivity slider starts at 10.
			Assert.Equal(10, Slider("SENSITIVITY/SENSITIVITYSlider").value);
			Slider("SENSITIVITY/SENSITIVITYSlider").value = 20;
			Slider("BGM/BGMSlider").value = 0;
			Slider("SE/SESlider").value = 0.5f;
			Slider("VOICE/VOICESlider").value = 0;
			// One frame lets the sliders' changes be stored in PlayerPrefs.
			Host.Frame();
			Assert.Equal((20f, 0f, 0.5f, 0f), (PlayerPrefs.GetFloat("SensitivityScrSpeed"), PlayerPrefs.GetFloat("BGM_key"), PlayerPrefs.GetFloat("SE_Key"), PlayerPrefs.GetFloat("Voice_key")));
			Game.Run($"tap {O}/OptionWindow/CloseButton");
			Game.Run($"tap {O}/PauseWindow/BtnBackGame");
			Assert.Equal(1f, Time.timeScale);
			var cursor = GameObject.Find("scrMapBG/Map/Corsor").transform;
			float x = cursor.localPosition.x;
			CrossPlatformInputManager.SetAxis("Horizontal", 1);
			Host.Frame();
			CrossPlatformInputManager.SetAxis("Horizontal", 0);
			// One frame of full stick moves the cursor by the sensitivity of 20 just set.
			Assert.Equal(x + 20, cursor.localPosition.x);
			// After resuming, the timer falls again within 1.1 seconds.
			Assert.True(Game.Until(() => Timer() < left, 1.1f));
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>
		/// The tutorial values sent must equal the flags exactly and in order, so an extra or
		/// repeated request fails the wait.
		/// </summary>
		static void Flagged(params string[] flags) { Assert.True(Game.Until(() => Game.Sent("userdata_tutorialflag").Select(r => r["tutorial"]).SequenceEqual(flags), 3f)); }

		[Fact]
		public void FirstChapterTutorialsLeadThroughMissionStageAndResultSendingTheirFlags()
		{
			// Tutorial 1 with no oyaji starts the first chapter from the mission list.
			ToMission(s => { s.State["new_user"]["tutorial"] = 1; Owns(s); });
			Ok();
			Game.Run($"tap {Card(0)}/Header/OpenBtn");
			Game.Run($"tap {Card(0)}/Content/Receipt/Button");
			Ok();
			Game.Run($"tap {Card(0)}/Content/Receipt/Button");   // the mission chosen again with the deck open: the tutorial does not go back to its pop-up
			Host.RunSeconds(0.5f);
			Assert.False(Active("MsgPopUp/PopUp/OKButton"));
			Assert.DoesNotContain(Look().Split('\n'), l => l.Contains("/ItemList/") || l.Contains("/SkinList/"));   // nor can the locked item tab be got round
			Game.Run($"tap {D}/OKButton");
			Game.Run($"tap {D}/GoToMapPopup/OKButton");
			Flagged("2");
			// Main's own userdata_tutorial request is the second one sent.
			Assert.True(Game.Until(() => Host.ActiveScene == "Main" && Game.Sent("userdata_tutorial").Length > 1));
			Ok();
			Ok();
			var cursor = GameObject.Find("scrMapBG/Map/Corsor").transform;
			// Aims at the oyaji farthest from the cursor.
			Aim(Spawned<OyajiController>().OrderBy(o => (o.transform.position - cursor.position).magnitude).Last().transform);
			Ok();
			Ok();
			var target = Spawned<OyajiController>().First(o => o._getOyajiData.id == 0).transform;
			// The throw goes to the oyaji, other than the target, that lies farthest from it.
			Throw(Spawned<OyajiController>().Where(o => o.transform != target).OrderBy(o => (o.transform.position - target.position).magnitude).Last());
			Ok();
			Flagged("2", "3");
			// The countdown runs only after the tutorial pop-ups are closed.
			Started();
			Assert.True(Game.Until(() => !Active(Net + "/CoolTime"), 11f));
			Throw(target);
			Assert.True(Game.Until(() => Host.ActiveScene == "Result"));
			Assert.True(Game.Until(() => Game.Texts().Contains("クリア報酬をプレゼントBOXに\n送りました。"), 20f));
			Ok();
			Game.Run("tap UI/Result/OyajiGetPopup/CloseButton");
			Ok();
			Game.Run("tap UI/Result/BtnTransMission");
			// Moving on from the result sends the last flag, "4".
			Flagged("2", "3", "4");
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ItemTutorialPointsAtTheItemInTheDeckThenAtItsUseInTheStage()
		{
			// The default seed gives no tutorial progress, so the item tutorial runs.
			ToMission();
			Game.Run($"tap {Card(0)}/Content/Receipt/Button");
			Host.RunSeconds(1f);
			Game.Run($"tap {D}/ItemTab");
			Ok();
			Ok();
			Game.Run($"tap {D}/ItemList/1");
			Ok();
			// Choosing the item in the deck moves the tutorial progress to 4.
			Assert.Equal(4, PlayerPrefs.GetInt("user_item_tutorial"));
			Game.Run($"tap {D}/OKButton");
			Game.Run($"tap {D}/GoToMapPopup/OKButton");
			Assert.True(Game.Until(() => Host.ActiveScene == "Main"));
			Assert.True(Game.Until(() => Game.Texts().Contains(MsgConst.TUTORIAL_MSG_6[4]), 10f));
			// The stage's tutorial message holds the timer at 180.
			Assert.Equal(180, Timer());
			Ok();
			// Closing it moves the progress to 5, and the countdown then starts.
			Assert.Equal(5, PlayerPrefs.GetInt("user_item_tutorial"));
			Started();
			Assert.Empty(Host.Exceptions);
		}
	}
}
