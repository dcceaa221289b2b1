// The scene list, part: shop and gacha scenes (see Scenes.cs).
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
		static void Shop()
		{
			Ui();
			const string s = "UI/Parents/Shop";
			var shop = Add<ShopManager>(s);
			var tab = Nested(typeof(ShopManager), "TabObject");
			UnityAction[] onTab = { shop.OnGirlyTab, shop.OnGoldTab, shop.OnExchangeTab, shop.OnAccountingTab };
			var tabs = Enumerable.Range(0, 4).Select(i => Data(tab, s + "/Tabs/Tab" + i)).ToArray();
			for (int i = 0; i < 4; i++) made[s + "/Tabs/Tab" + i + "/tab"].GetComponent<Button>().onClick.AddListener(onTab[i]);
			var page = Add<PageController>(s + "/Page");
			page.onPageChange.AddListener(shop.OnPageButton);
			var sort = Add<SortController>(s + "/SortPopUp", false);
			var param = typeof(SortController.SortButtonParameter);
			sort.buttonList = Enumerable.Range(0, 6).Select(i => (SortController.SortButtonParameter)Data(param, s + "/SortPopUp/Sort" + i, "flagNumber", (uint)i)).ToList();
			foreach (var b in sort.buttonList) b.button.GetComponent<Button>().onClick.AddListener(b.button.OnButton);
			sort.okCallback = new SortController.CallBack(shop.gameObject, "StartSort");
			Tap(s + "/SortPopUp/OKButton", sort.OnOkButton);
			Tap(s + "/SortPopUp/CloseButton", sort.OnClose);
			Set(shop, "tabList", tabs, "scrRect", B(s + "/ScrollView"), "listContainer", B(s + "/ScrollView/Content"),
				"pageController", page, "sortPopUp", sort,
				"sortButton", Tap(s + "/SortButton", shop.OpenSortPopUp), "indicator", Add<IndicatorController>(s + "/Indicator", false),
				"contents", Resources.Load<GameObject>("Prefab/UI/Shop/ShopElement"));
		}

		/// <summary>Removes the blanks the engine made for fields of a prefab's component that the build then wired to its own objects.</summary>
		static T Prune<T>(T c, params string[] fields) where T : Component
		{
			foreach (Transform t in c.transform.Cast<Transform>().Where(t => fields.Contains(t.name)).ToArray()) Object.DestroyImmediate(t.gameObject);
			return c;
		}

		/// <summary>What the shop's prefabs held that the game relies on (ShopElement: the list row the Shop scene points at).</summary>
		static void ShopPrefabs()
		{
			// The store object: PurchaseOyajiGirly listens to UnityIAP's events through calls wired in the inspector.
			Host.RegisterPrefab("Purchase/Purchase", go =>
			{
				var iap = Set(go.AddComponent<UnityPurchase.UnityIAP>(), "m_restoreFinish", new UnityPurchase.UnityIAP.RestoreFinishEvent());
				var purchase = Prune(Set(go.AddComponent<Purchase.PurchaseOyajiGirly>(), "unityIAP", iap, "displayParent", null), "unityIAP", "displayParent");
				UnityEventTools.AddPersistentListener(iap.initializeSuccess, purchase.OnInitializeSuccess);
				UnityEventTools.AddPersistentListener(iap.initializeFailed, purchase.OnInitializeFailed);
				UnityEventTools.AddPersistentListener(iap.purchaseSuccess, purchase.OnPurchaseSuccessEvent);
				UnityEventTools.AddPersistentListener(iap.purchaseFailed, purchase.OnPurchaseFailedEvent);
			});
			// A row: owned count (4 digits) with the buy button, exchange item count, quantity arrows, open button.
			Host.RegisterPrefab("Prefab/UI/Shop/ShopElement", go =>
			{
				var t = go.transform;
				t.FindChild("OpenButton").GetComponent<Button>();
				for (int i = 0; i < 4; i++) { t.FindChild("Has/Number/Digit" + i).GetComponent<Image>(); t.FindChild("Exchange/Number/Digit" + i).GetComponent<Image>(); }
				var buy = t.FindChild("Has/BuyButton").GetComponent<CallBackButtonController>();
				var row = Prune(Set(go.AddComponent<ShopElementController>(), "hasNumberParent", t.FindChild("Has/Number"),
					"hasExchangeNumberParent", t.FindChild("Exchange/Number"), "callBackButton", buy,
					"leftArrow", t.FindChild("LeftArrow").gameObject, "rightArrow", t.FindChild("RightArrow").gameObject),
					"hasNumberParent", "hasExchangeNumberParent", "callBackButton", "leftArrow", "rightArrow");
				UnityEventTools.AddPersistentListener(buy.GetComponent<Button>().onClick, buy.OnButton);
				UnityEventTools.AddPersistentListener(t.FindChild("LeftArrow").GetComponent<Button>().onClick, row.OnCountDown);
				UnityEventTools.AddPersistentListener(t.FindChild("RightArrow").GetComponent<Button>().onClick, row.OnCountUp);
			});
			// The purchase result (ShopManager shows it again with SetActive(true)): its OK button closes it.
			Host.RegisterPrefab("Prefab/UI/Shop/PopUpShopResult", go => Goes(go.transform.FindChild("OKButton").gameObject, SCENES.NONE, hide: new object[] { go, ACTION.WINDOW }));
			// The stage's girly shop (Main): rows of the ShopElement prefab under PopUp/List, a close button.
			Host.RegisterPrefab("Prefab/UI/Main/ProductPopUp", go =>
			{
				var t = go.transform;
				var shop = Prune(Set(go.AddComponent<PurchasePopUpController>(), "prefab", Resources.Load<GameObject>("Prefab/UI/Shop/ShopElement"),
					"listParent", t.FindChild("PopUp/List"), "popUp", t.FindChild("PopUp").gameObject, "mask", t.FindChild("Mask").gameObject), "prefab", "listParent", "popUp", "mask");
				UnityEventTools.AddPersistentListener(t.FindChild("PopUp/CloseButton").GetComponent<Button>().onClick, shop.OnClose);
			});
		}

		static void GachaList()
		{
			Ui();
			G("UI/Parent");
			G("UI/Foreground");
			const string g = "UI/Parent/GachaList";
			var list = Add<GachaListManager>(g);
			var buttons = N(g + "/GachaButton", 3);
			Set(list, "_GachaBtnList", buttons, "_GachaBtnImageList", buttons, "_gachaTicketImages", N(g + "/Ticket", 3),
				"_gachaTicketCntTexts", Enumerable.Range(0, 3).Select(i => B(g + "/Ticket" + i + "/Count")).ToList(),
				"_msgPopup", B(g + "/MsgPopup", false), "_mask", B(g + "/Mask", false));
		}

		static void Gacha()
		{
			Ui();
			const string g = "UI/Gacha";
			var gacha = Add<GachaController>(g);
			var knob = Add<DoorKnobRotation>(g + "/Room/Door/DoorKnob");
			knob._controller = gacha;
			var arrow2 = B(g + "/Room/yajirushi2", false);
			arrow2.AddComponent<LoopScaleChange>();
			var rotate = B(g + "/Room/RotateText", false);
			rotate.AddComponent<SimpleAnimation>();
			B(g + "/Light").AddComponent<SimpleAnimation>();
			Set(gacha, "_doorKnobRotate", knob, "_room", made[g + "/Room"].transform, "_door", made[g + "/Room/Door"],
				"_yajirushi01", B(g + "/Room/yajirushi1", false), "_yajirushi02", arrow2, "_rotateText", rotate,
				"_cardBoard", B(g + "/CardBoard", false), "_gachaObj", B(g + "/GachaObj", false));
		}

		/// <summary>The draw's result: no script of its own here, only its way back to the list.</summary>
		static void GachaResult()
		{
			Ui();
			Nav("UI/GachaResult/ReturnButton", SCENES.GACHA_LIST);
		}
	}
}
