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
				"sortButton", Tap(s + "/SortButton", shop.OpenSortPopUp), "indicator", Add<IndicatorController>(s + "/Indicator", false));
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
	}
}
