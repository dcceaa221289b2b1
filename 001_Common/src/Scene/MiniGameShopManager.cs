/*
 * Runs a mini-game shop screen. Start sends three separate API requests: one for the user's
 * currency, one for the items and tickets the user owns, and one for the shop catalogue. Only the
 * catalogue callback draws anything: it styles the tabs, builds the first page of rows and turns
 * off the loading fade. The tab buttons and the page control rebuild the list through
 * SortCreateList and CreateList. Each row's purchase button comes back to OnPurchaseButton, which
 * shows a confirmation popup; OnOkButtonPurchaseConfirm then checks the balance and sends the
 * purchase. API callbacks write shopData, hasItemData and userData, and list building reads
 * whatever values they hold when it runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Common;
using Common.DataAccess;
using ApiAccess;

using Scene;

namespace Scene
{
	/// <summary>
	/// The public On* methods are the entry points for UI events. OnPurchaseButton is also reached
	/// by name, through the parameter object that CreateList hands to each row.
	/// </summary>
	public class MiniGameShopManager : MonoBehaviour
	{
		#region const
		/// <summary>1ページの最大数</summary>
		private const int MAX_LIST_COUNT = 10;
		/// <summary>処理分割呼び出し間隔</summary>
		private const int INTERVAL_CREATE = 5;
		/// <summary>購入時のSE</summary>
		private const string SE_BUY = "SE_shop_buy";
		
		// キー情報
		private const string KEY_SHOP_ITEM = "shop_item";
		private const string KEY_SHOP_TICKET = "shop_ticket";
		/// <summary>
		/// These keys are looked up in the holdings response. TabStateConvertToUserDataKey picks
		/// one of them per tab, and CreateList searches that list for the row's id.
		/// </summary>
		private const string KEY_USER_ITEM_LIST = "UserItemList";
		private const string KEY_USER_TICKET_LIST = "UserTicketList";
		private const string KEY_BUY_TYPE = "buy_type";
		private const string KEY_NAME = "name";
		private const string KEY_ID = "id";
		private const string KEY_ITEM_ID = "item_id";
		private const string KEY_PRICE = "price";
		private const string KEY_TICKET_ID = "ticket_id";
		private const string KEY_CATEGORY = "category";
		private const string KEY_DETAIL = "detail";
		private const string KEY_CURRENT = "current";
		private const string KEY_GRAPHIC = "graphic";
		private const string KEY_NUM = "num"; //現在所持している数 商品の場合は個数、お手伝い券の場合は券の枚数
		/// <summary>
		/// These are fields of the userData entry. The gold balance is read directly, while the
		/// girly balance is always the toll value plus the free value.
		/// </summary>
		private const string KEY_HAS_GOLD = "money";
		private const string KEY_HAS_TOLL_GIRLY = "toll_girly";
		private const string KEY_HAS_FREE_GIRLY = "free_girly";
		/// <summary>
		/// These are fields of the purchase response. CallBackPurchaseShopItem needs
		/// purchase_result to decide between success and failure, and shows purchase_str as the
		/// failure text.
		/// </summary>
		private const string KEY_PURCHASE_RESULT = "purchase_result";
		private const string KEY_PURCHASE_STR = "purchase_str";
		private const string KEY_SHOP_ID = "shop_id";
		
		// 文字列
		private const string TEXT_PURCHASE_CONFIRM = "個購入しますか？\n\n";
		/// <summary>
		/// OnPurchaseButton joins these pieces into the confirmation body: name, count plus the
		/// confirm text, then the consumption label and the total.
		/// </summary>
		private const string TEXT_PURCHASE_CONSUM_GIRLY = "消費ガーリー\n";
		private const string TEXT_PURCHASE_CONSUM_GOLD = "消費ゴールド\n";
		private const string TEXT_PURCHASE_CONFIRM_TITLE = "購入確認";
		private const string TEXT_PURCHASE_FAILED = "購入できませんでした。";
		private const string TEXT_SHORTAGE_GIRLY = "ガーリーが不足しています。"; //残高不足のメッセージ
		private const string TEXT_SHORTAGE_GOLD = "ゴールドが不足しています。"; //残高不足のメッセージ
		private const string TEXT_PURCHASE_FAILED_TITLE = "購入エラー";
		private const string TEXT_PURCHASE_SUCCESS_TITLE = "購入完了";
		private const string TEXT_PURCHASE_SUCCESS = "購入しました。";
		#endregion
		
		#region enum
		// タブ分け用
		/// <summary>
		/// タブの状態
		/// </summary>
		public enum TabState
		{
			/// <summary>
			/// Only ITEM and TICKET map to catalogue and holdings keys. THIRD and FOUTH map to
			/// null, so selecting them clears the list and draws no rows.
			/// </summary>
			ITEM,
			TICKET,
			THIRD,
			FOUTH,
		}
		
		/// <summary>
		/// 購入可能なカテゴリ
		/// </summary>
		private enum Category
		{
			/// <summary>
			/// These values are compared with the "category" field of a catalogue row. GIRLY does
			/// not come from the catalogue in this class; it is only the cache category under which
			/// the currency icons are reserved and awaited.
			/// </summary>
			PUZZLE_ITEM = 0,		// いたずら
			PUZZLE_TICKET = 1,		// いたずら券
			GIRLY = 30,				// ガーリー
		}
		
		/// <summary>
		/// 通貨の種類
		/// </summary>
		private enum BuyType
		{
			/// <summary>
			/// These values are compared with "buy_type". Any other value gives no price icon and a
			/// balance of 0, and pressing OK on the confirmation shows the generic failure popup.
			/// </summary>
			GORLD = 0, //ゴールド
			GIRLY = 1, //ガーリー
		}
		#endregion
		
		#region serialize
		/// <summary>
		/// Serializable so each tab's images, text, state and outline colours can be assigned in
		/// the inspector. SwitchTab calls SetActive on every entry with true for the selected tab
		/// only.
		/// </summary>
		[System.Serializable]
		private class TabController
		{
			/// <summary>
			/// タブ選択時のタブ位置
			/// </summary>
			private const float POSITION_Y_TAB_SELECT = 420f;
			/// <summary>
			/// タブ未選択時のタブ位置
			/// </summary>
			private const float POSITION_Y_TAB_UNSELECT = 385f;
			/// <summary>
			/// タブ選択時のアイコン位置
			/// </summary>
			private const float POSITION_Y_ICON_SELECT = 20f;
			/// <summary>
			/// タブ未選択時のアイコン位置
			/// </summary>
			private const float POSITION_Y_ICON_UNSELECT = 40f;
			/// <summary>
			/// タブ選択時のアウトラインのサイズ
			/// </summary>
			private readonly Vector2 SIZE_TEXT_OUTLINE_SELECT = new Vector2(200f, 110f);
			/// <summary>
			/// タブ未選択時のアウトラインのサイズ
			/// </summary>
			private readonly Vector2 SIZE_TEXT_OUTLINE_UNSELECT = new Vector2(200f, 85f);
			/// <summary>
			/// タブ選択時のタブ、背景の色
			/// </summary>
			private readonly Color COLOR_SELECT = Color.white;
			/// <summary>
			/// タブ未選択時のタブ、背景の色
			/// </summary>
			private readonly Color COLOR_UNSELECT = new Color(0.5f, 0.5f, 0.5f);
			
			/// <summary>
			/// タブの状態
			/// </summary>
			[SerializeField] private TabState mState;
			/// <summary>
			/// タブの状態
			/// </summary>
			public TabState state { get { return this.mState; } }
			/// <summary>
			/// タブのイメージ
			/// </summary>
			[SerializeField] private Image imageTab;
			/// <summary>
			/// 背景のイメージ
			/// </summary>
			[SerializeField] private Image imageBackground;
			/// <summary>
			/// タブのテキスト
			/// </summary>
			[SerializeField] private Text text;
			
			/// <summary>
			/// Starts as true so that the first SetActive(false) applies the unselected style.
			/// After that, repeated deselects return early until the tab is selected again.
			/// </summary>
			private bool isSelected = true;
			
			/// <summary>
			/// Both colours default to white and are meant to be set per tab. SetActive swaps the
			/// CircleOutLine effect colour between them.
			/// </summary>
			[SerializeField] private Color activeOutLineColor = Color.white;
			[SerializeField] private Color inactiveOutLineColor = Color.white;
			
			/// <summary>
			/// アクティブセット
			/// </summary>
			public void SetActive(bool setActive)
			{
				// If any of the three references is unassigned, the tab is left untouched and
				// isSelected does not change.
				if(null == this.imageTab || null == this.imageBackground || null == this.text)
				{
					return;
				}
				
				if(setActive)
				{
					// 選択アクティブ
					this.imageTab.color = this.COLOR_SELECT;
					this.imageBackground.color = this.COLOR_SELECT;
					// The Button on the selected tab is disabled so it cannot be tapped again
					// while shown; deselecting turns it back on.
					this.imageTab.GetComponent<Button>().enabled = false;
					// Moving the tab's parent to last sibling draws the selected tab above the
					// others, which matters because it is raised to overlap them.
					this.imageTab.transform.parent.SetAsLastSibling();
					// Only y changes, 420 when selected against 385 when not, so the selected tab
					// sits 35 units higher; x is kept.
					this.imageTab.transform.localPosition = new Vector3(this.imageTab.transform.localPosition.x, POSITION_Y_TAB_SELECT , 0f);
					this.text.rectTransform.sizeDelta = SIZE_TEXT_OUTLINE_SELECT;
					this.text.color = COLOR_SELECT;
					this.text.GetComponent<CircleOutLine>().effectColor = activeOutLineColor;
					this.isSelected = true;
				}
				else
				{
					// Selecting has no such guard, so reselecting a tab reapplies the full
					// selected style.
					if(isSelected == false)
					{
						return;
					}
					
					// 選択非アクティブ
					this.imageTab.color = this.COLOR_UNSELECT;
					this.imageBackground.color = this.COLOR_UNSELECT;
					this.imageTab.GetComponent<Button>().enabled = true;
					this.imageTab.transform.localPosition = new Vector3(this.imageTab.transform.localPosition.x, POSITION_Y_TAB_UNSELECT , 0f);
					this.text.rectTransform.sizeDelta = SIZE_TEXT_OUTLINE_UNSELECT;
					this.text.color = this.COLOR_UNSELECT;
					this.text.GetComponent<CircleOutLine>().effectColor = inactiveOutLineColor;
					this.isSelected = false;
				}
			}
		}
		#endregion
		
		#region serialize
		/// <summary>
		/// タブリスト
		/// </summary>
		[SerializeField] private List<TabController> tabList = new List<TabController>();
		/// <summary>
		/// リストに流し込む対象のプレハブ
		/// </summary>
		[SerializeField] private GameObject prefabListObject;
		/// <summary>
		/// シートのページ送り
		/// </summary>
		[SerializeField] private PageController pageController;
		/// <summary>
		/// リストに流し込む対象の親
		/// </summary>
		[SerializeField] private Transform listParent;
		#endregion
		
		#region member
		/// <summary>
		/// スプライト有り無しサイズ
		/// </summary>
		private readonly Vector2 SIZE_ITEM_ICON = new Vector2(180f, 180f);
		/// <summary>
		/// 購入通貨アイコンのサイズ
		/// </summary>
		private readonly Vector2 SIZE_PRICE_ICON = new Vector2(70f, 70f);
		/// <summary>
		/// アイテム情報
		/// </summary>
		private IDictionary shopData = null;
		/// <summary>
		/// ユーザーが所持しているアイテム情報
		/// </summary>
		private IDictionary hasItemData = null;
		/// <summary>
		/// 表示中リスト
		/// </summary>
		private IList displayList = null;
		/// <summary>
		/// 現在選択中のタブ
		/// </summary>
		private TabState tabState = TabState.ITEM;
		/// <summary>
		/// 既読、未読のどちらの商品を見せるか
		/// </summary>
		private int flagSort = 0;
		/// <summary>
		/// スプライトキャッシュ制御クラス
		/// </summary>
		private CacheSpriteController cacheSprite = new CacheSpriteController();
		/// <summary>
		/// 購入ボタンを押したときにデータを保持
		/// </summary>
		private ShopElementController onPurchaseButtonCurrent = null;
		/// <summary>
		/// ユーザーデータ
		/// </summary>
		private IDictionary userData;
		/// <summary>
		/// ユーザーデータ確認
		/// </summary>
		private bool _isHeaderCreate = false;
		#endregion
		
		/// <summary>
		/// The masters are loaded in Awake, before Start runs, so that GetMasterData can call Find
		/// on them under the same names when rows are built.
		/// </summary>
		void Awake()
		{
			//マスターデータを読み込み
			GameDataModule.LoadData<PuzzleItemMaster>("Puzzle_ItemMaster");
			GameDataModule.LoadData<PuzzleTicketMaster>("Puzzle_TicketMaster");
		}
		
		// Use this for initialization
		void Start ()
		{
			// The three requests go out back to back. Only CallBackGetMiniGameShopList draws the
			// list, so the rows show whatever holdings and balances have arrived by then.
			this.ApiGetUserData();
			this.ApiGetHasItem();
			this.ApiGetMiniGameShopList();
		}
		
		#region api
		/// <summary>
		/// 通貨
		/// </summary>
		private void ApiGetUserData()
		{
			// ユーザーデータを取得
			ApiRequest request;
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{"user_id", PlayerPrefs.GetString("user_id")}
			};
			// The user_id stored in PlayerPrefs identifies the user in this request, and in every
			// other request this class sends.
			request = new ApiRequest(ApiConfig.USER_DATA, param, CallBackGetUserData);
			ApiModule.ModuleInstance.AccessStart(request);
		}
		private IEnumerator CallBackGetUserData(IDictionary receiveData)
		{
			//ユーザーデータを取得
			IList userDataList = receiveData["user_data"] as IList;
			// Only the first element of "user_data" is kept. GetHasCurrency and the balance check
			// in OnOkButtonPurchaseConfirm read this dictionary.
			userData = userDataList[0] as IDictionary;
			
			//受け取ったユーザーデータ反映
			if(_isHeaderCreate == true) {
				HeaderManager._money.text = string.Format("{0:#,0}", userData[KEY_HAS_GOLD]);
				HeaderManager._girly.text = string.Format("{0:#,0}", (Convert.ToInt32(userData[KEY_HAS_TOLL_GIRLY]) + Convert.ToInt32(userData[KEY_HAS_FREE_GIRLY])));
			}
			
			_isHeaderCreate = true;
			yield break;
		}
		
		/// <summary>
		/// チケットとアイテムの所持数を取得
		/// </summary>
		private void ApiGetHasItem()
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{"user_id", PlayerPrefs.GetString("user_id")}
			};
			ApiRequest request = new ApiRequest(ApiConfig.PUZZLE_VARIOUS_ITEM_LIST, param, CallBackGetHasItem);
			ApiModule.ModuleInstance.AccessStart(request);
		}
		private IEnumerator CallBackGetHasItem(IDictionary receiveData)
		{
			//変数初期化
			this.hasItemData = receiveData ?? new Dictionary<string, object>();
			yield return null;
		}
		
		/// <summary>
		/// 一覧要求
		/// </summary>
		private void ApiGetMiniGameShopList()
		{
			ApiRequest request = new ApiRequest(ApiConfig.PUZZLE_SHOP_DATA, CallBackGetMiniGameShopList);
			ApiModule.ModuleInstance.AccessStart(request);
		}
		private IEnumerator CallBackGetMiniGameShopList(IDictionary receiveData)
		{
			// The whole response is kept. SortCreateList reads its "shop_item" or "shop_ticket"
			// list depending on the tab.
			this.shopData = receiveData;
			
			// 画面表示
			this.SwitchTab(this.tabState);
			this.SortCreateList(this.tabState, 0, this.flagSort);
			
			//フェードインする
			FadeBase.Instance.LoadingOn = false;
			yield break;
		}
		
		/// <summary>
		/// アイテム購入要求
		/// </summary>
		private void ApiPurchaseShopItem(int shopId, int num)
		{
			// Negative ids or counts fail without a request; zero is passed on to the server.
			if(0 > shopId || 0 > num)
			{
				PopUpPurchaseFailed(TEXT_PURCHASE_FAILED);
				return;
			}
			
			Dictionary<string, object> param = new Dictionary<string, object>{};
			param["user_id"] = PlayerPrefs.GetString("user_id");
			param[KEY_SHOP_ID] = shopId;
			param[KEY_NUM] = num;
			ApiRequest request = new ApiRequest(ApiConfig.PUZZLE_SHOP_PURCHASE_PROCESS, param, CallBackPurchaseShopItem);
			ApiModule.ModuleInstance.AccessStart(request);
		}
		/// <summary>
		/// There are three outcomes: result true shows the success popup and reloads data, result
		/// false shows the server's message, and a missing result shows the fixed failure text.
		/// </summary>
		private IEnumerator CallBackPurchaseShopItem(IDictionary receiveData)
		{
			//ヘッダーに入っているか
			if(false == CommonUtil.IsEmpty(receiveData, KEY_PURCHASE_RESULT))
			{
				//ヘッダーが入っていて、ヘッダー内にPURCHASE_RESULTが入っている場合はtrue
				if(Convert.ToBoolean(receiveData[KEY_PURCHASE_RESULT]) == true)
				{
					AudioManager.Instance.Play(SE_BUY, false, 0, 0);
					GameObject resultPopUp = CommonUtil.Instance.ShowMsgPop(TEXT_PURCHASE_SUCCESS, 40, false, null, this.transform.parent.gameObject, TextAnchor.MiddleCenter, null, true, TEXT_PURCHASE_SUCCESS_TITLE);
					// The iTween and WindowBase components are removed from the "PopUp" child and
					// its scale is reset. WindowAppearanceAnim then plays the appearance on a
					// plain object; PopUpPurchaseFailed prepares its popup the same way.
					Transform popUp = resultPopUp.transform.FindChild("PopUp");
					iTween _itween = popUp.GetComponent<iTween>();
					if(null != _itween)
					{
						GameObject.Destroy(_itween);
					}
					WindowBase windowBase = popUp.GetComponent<WindowBase>();
					if(null != windowBase)
					{
						GameObject.Destroy(windowBase);
					}
					popUp.localScale = Vector3.one;
					resultPopUp.SetActive(true);
					WindowBase.WindowAppearanceAnim(resultPopUp, null);
					
					//ユーザデータを再取得する
					this.ReloadUserData();
				}
				//ヘッダーが入っていて、ヘッダー内にPURCHAESE_RESULTがFalseの場合受け取ったメッセージを表示する
				else
				{
					// If purchase_str is absent, the failure popup opens with an empty body.
					string message = (!CommonUtil.IsEmpty(receiveData, KEY_PURCHASE_STR)) ? Convert.ToString(receiveData[KEY_PURCHASE_STR]) : string.Empty ;
					this.PopUpPurchaseFailed(message);
				}
			}
			//ヘッダーが入っていない不正な応答時は失敗ポップアップ
			else
			{
				this.PopUpPurchaseFailed(TEXT_PURCHASE_FAILED);
			}
			yield break;
		}
		
		/// <summary>
		/// 表示中の情報を再取得
		/// </summary>
		private void ReloadUserData()
		{
			// Because _isHeaderCreate is already true by now, this user-data request updates the
			// header. The holdings request that follows uses its own callback, which redraws the
			// list.
			this.ApiGetUserData();
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{"user_id", PlayerPrefs.GetString("user_id")}
			};
			ApiRequest request = new ApiRequest(ApiConfig.PUZZLE_VARIOUS_ITEM_LIST, param, CallBackReloadUserData);
			ApiModule.ModuleInstance.AccessStart(request);
		}
		private IEnumerator CallBackReloadUserData(IDictionary receiveData)
		{
			//変数初期化
			this.hasItemData = receiveData ?? new Dictionary<string, object>();
			
			//テキスト反映はリストを再描画する際に反映するのでここでは不要
			this.SortCreateList(this.tabState, this.pageController.page, this.flagSort);
			yield break;
		}
		#endregion
		
		#region sort
		/// <summary>
		/// ソートして表示する
		/// </summary>
		private void SortCreateList(TabState setState, int setPage, int setFlagSort)
		{
			// tabState is recorded before building, because CreateList reads it to choose the
			// holdings list.
			this.tabState = setState;
			
			// 指定されたソート方法で生成リストを取得
			string masterKey = this.TabStateConvertToMasterKey(setState);
			// A tab with no catalogue key gets a null list. CreateList then only clears the old
			// rows.
			IList list = (null != masterKey) ? this.shopData[masterKey] as IList : null;
			this.displayList = list;
			
			// ページ送りの総ページ数を決める
			int maxPage = ((this.displayList != null) ? this.displayList.Count / MAX_LIST_COUNT : 0);
			// Count / MAX_LIST_COUNT, lowered by one below for exact multiples: 25 items gives
			// 25/10 = 2, so pages 0..2. An empty list gives 0/10 = 0, so one empty page.
			if(this.displayList != null && maxPage != 0 && this.displayList.Count % MAX_LIST_COUNT == 0)
			{
				//最大数ぴったりの時はページ数を一つ減らさないとダメ
				maxPage--;
			}
			// The page control gets the requested page and the last page index computed above.
			this.pageController.Init(setPage, maxPage);
			
			// リストを生成
			StartCoroutine(this.CreateList(displayList, setPage));
		}
		
		/// <summary>
		/// リスト生成
		/// </summary>
		private IEnumerator CreateList(IList setDisplayList, int pageIndex)
		{
			// The old rows are destroyed first, so a null list leaves the area empty.
			CommonUtil.Instance.DelChild(this.listParent.gameObject);
			
			if(null == setDisplayList)
			{
				yield break;
			}
			
			// スプライトリソースキャッシュ
			this.cacheSprite.InitReservation();

			int stopCount = 0;
			// This walks at most ten entries starting at pageIndex × 10; with 25 entries, page 2
			// covers indexes 20 to 24. stopCount also grows for skipped entries, so skipped ones
			// count toward the ten.
			for(int index = pageIndex * MAX_LIST_COUNT; index < setDisplayList.Count && stopCount < MAX_LIST_COUNT; index++, stopCount++)
			{
				IDictionary data = setDisplayList[index] as IDictionary;
				if(null == data)
				{
					continue;
				}
				
				// 一定間隔で表示する
				if(stopCount % 5 == 0 && stopCount != 0)
				{
					yield return null;
				}
				
				// 生成
				GameObject container = Instantiate<GameObject>(this.prefabListObject);
				container.transform.SetParent(this.listParent);
				container.transform.localScale = Vector3.one;
				container.transform.localPosition = Vector3.zero;
				
				// 入手物のマスター情報取得
				int itemId = -1;
				int category = -1;
				string keyMasterId = null;
				// Ticket rows are matched by ticket_id, and every other category by item_id.
				// keyMasterId remembers which field was used so the holdings search compares the
				// same field.
				if(false == CommonUtil.IsEmpty(data, KEY_CATEGORY))
				{
					category = Convert.ToInt32(data[KEY_CATEGORY]);
					if(category == (int)Category.PUZZLE_TICKET && false == CommonUtil.IsEmpty(data, KEY_TICKET_ID))
					{
						itemId = Convert.ToInt32(data[KEY_TICKET_ID]);
						keyMasterId = KEY_TICKET_ID;
					}
					else if(false == CommonUtil.IsEmpty(data, KEY_ITEM_ID))
					{
						itemId = Convert.ToInt32(data[KEY_ITEM_ID]);
						keyMasterId = KEY_ITEM_ID;
					}
				}
				if(0 > category || 0 > itemId)
				{
					continue;
				}
				// This is null when the category is neither item nor ticket, or when no master
				// entry is found. Detail and graphic are then left out.
				IDictionary masterData = this.GetMasterData(category, itemId);
				
				// 表示反映
				ShopElementController shopElementController = container.GetComponent<ShopElementController>();
				// The row will call OnPurchaseButton on this object with its own controller stored
				// under "current". That is how the purchase handler knows which row was pressed.
				Common.CallBackButtonController.Paramerter setButtonParam = new Common.CallBackButtonController.Paramerter(this.gameObject, "OnPurchaseButton", new Dictionary<string, object>
					{
						{KEY_CURRENT, shopElementController}
					}
				);
				
				// ユーザーが持っている道具の中でこのリストオブジェクトに相当するデータがあるか参照
				IList userHasItemData = null;
				// The holdings list for the current tab is filtered to entries whose id field
				// equals this row's id.
				if(CommonUtil.IsEmpty(this.hasItemData, this.TabStateConvertToUserDataKey(this.tabState)) == false)
				{
					var convertUserItemList = (this.hasItemData[this.TabStateConvertToUserDataKey(this.tabState)] as IList).Cast<IDictionary>();
					userHasItemData = this.FindList(convertUserItemList.ToList(), (IDictionary element) =>
					{
						if(null != element && element.Contains(keyMasterId) && null != element[keyMasterId] && itemId == Convert.ToInt32(element[keyMasterId]))
						{
							return true;
						}
						return false;
					});
				}
				
				// ユーザーが持っているアイテム情報は[num]番目に現在の所持数を返す
				int hasCount = 0;
				if(null != userHasItemData && 0 < userHasItemData.Count)
				{
					// Only the first match counts. Its "num" becomes the owned count; with no
					// match the count is 0.
					hasCount = Convert.ToInt32((userHasItemData[0] as IDictionary)[KEY_NUM]);
				}
				else
				{
					hasCount = 0;
				}
				
				string detail = (false == CommonUtil.IsEmpty(masterData, KEY_DETAIL)) ? Convert.ToString(masterData[KEY_DETAIL]) : null;
				// The balance passed in is for the row's own currency, taken from userData at this
				// moment.
				shopElementController.Set(true, false, data, detail, hasCount, this.GetHasCurrency(Convert.ToInt32(data[KEY_BUY_TYPE])), setButtonParam, true);
				
				// アイテム画像
				string spriteName = null;
				if(false == CommonUtil.IsEmpty(masterData, KEY_GRAPHIC))
				{
					spriteName = masterData[KEY_GRAPHIC] as string;
					string assetBundleName = this.GetAssetBundleName(category);
					// Each sprite name is reserved once per build, even when several rows share
					// it.
					if(false == this.cacheSprite.HasCahce(spriteName) && false == this.cacheSprite.IsSetReservation(assetBundleName, spriteName))
					{
						this.cacheSprite.SetReservation(assetBundleName, spriteName, category);
					}
				}
				
				// 購入通貨アイコン
				string priceIconName = null;
				if(false == CommonUtil.IsEmpty(data, KEY_BUY_TYPE))
				{
					// 通貨アイコンのファイル名を取得
					priceIconName = this.GetPriceIconName(Convert.ToInt32(data[KEY_BUY_TYPE]));
					// Both the gold and the girly icon come from the GIRLY asset bundle and are
					// reserved under Category.GIRLY.
					if(false == this.cacheSprite.HasCahce(priceIconName) && false == this.cacheSprite.IsSetReservation(CommonConst.ASSET_BUNDLE_NAMES["GIRLY"], priceIconName))
					{
						this.cacheSprite.SetReservation(CommonConst.ASSET_BUNDLE_NAMES["GIRLY"], priceIconName, (int)Category.GIRLY);
					}
				}
				
				// 購入アイコン
				StartCoroutine(this.SetSprite(shopElementController.PriceIcon, priceIconName, (int)Category.GIRLY, SIZE_PRICE_ICON));
				
				// アイテムスプライト
				StartCoroutine(this.SetSprite(shopElementController.ItemIcon, spriteName, category, SIZE_ITEM_ICON));
			}
			
			// 予約を行った画像をアセットバンドル次元からロードして展開する
			StartCoroutine(cacheSprite.AssetBundleLoad(this));
		}
		
		
		
		/// <summary>
		/// アイテムスプライトをセット
		/// </summary>
		private IEnumerator SetSprite(Image target, string spriteName, int category, Vector2 setSize)
		{
			// Bad input hides the image instead of leaving an old or empty sprite showing.
			if(0 > category || null == target || string.IsNullOrEmpty(spriteName))
			{
				if(null != target)
				{
					target.gameObject.SetActive(false);
				}
				yield break;
			}
			
			// 画像が挿入されているカテゴリが展開されるまで待つ
			while(cacheSprite.IsLoadFinish(category) == false)
			{
				yield return null;
			}
			
			// スプライト挿入
			if(this.cacheSprite.HasCahce(spriteName))
			{
				target.sprite = cacheSprite.GetSprite(spriteName);
				target.SetNativeSize();
				float rate = 0;
				// The sprite is set to native size, then scaled so its longer target side fits.
				// Both target sizes are square, so the x branch runs: a sprite 360 px wide shown
				// at 180 gets a scale of 0.5.
				if(setSize.y > setSize.x)
				{
					rate = setSize.y / target.sprite.rect.size.y; // 挿入するスプライトサイズ / 元スプライトのサイズy
				}
				else
				{
					rate = setSize.x / target.sprite.rect.size.x; // 挿入するスプライトサイズ / 元スプライトのサイズx
				}
				// 挿入したスプライトのスケールに割合を焼き付ける
				target.transform.localScale = new Vector3(rate, rate, 1);
			}
			else
			{
				// If the load finished without the sprite in the cache, the image is hidden.
				target.gameObject.SetActive(false);
			}
		}
		#endregion
		
		#region etc method
		/// <summary>
		/// 入手ごとにカテゴリから検索してマスターデータを取得
		/// </summary>
		private IDictionary GetMasterData(int category, int id)
		{
			object masterData = null;
			switch(category)
			{
			case (int)Category.PUZZLE_ITEM:
				Common.DataAccess.PuzzleItemMaster _puzzleItemMaster = GameDataModule.Find<PuzzleItemMaster>("Puzzle_ItemMaster", (element) =>
				{
					return element.id == id;
				});
				// A found entry is accepted only when its id is not negative.
				if(0 <= _puzzleItemMaster.id)
				{
					masterData = _puzzleItemMaster;
				}
				break;
			case (int)Category.PUZZLE_TICKET:
				Common.DataAccess.PuzzleTicketMaster _puzzleTicketMaster = GameDataModule.Find<PuzzleTicketMaster>("Puzzle_TicketMaster", (element) =>
				{
					return element.id == id;
				});
				if(0 <= _puzzleTicketMaster.id)
				{
					masterData = _puzzleTicketMaster;
				}
				break;
			}
			
			IDictionary dic = null;
			if(null != masterData)
			{
				dic = new Dictionary<string, object>();
				
				// Every public field becomes a dictionary entry keyed by its field name.
				// CreateList then reads "detail" and "graphic" by those names.
				System.Reflection.FieldInfo[] fields = masterData.GetType().GetFields();
				foreach(var field in fields)
				{
					dic[field.Name] = field.GetValue(masterData);
				}
				
				masterData = null;
			}
			
			return dic;
		}
		
		/// <summary>
		/// 画像の場所が登録されているアセットバンドル名を取得
		/// </summary>
		private string GetAssetBundleName(int category)
		{
			string assetBundleName = null;
			switch(category)
			{
			case (int)Category.PUZZLE_ITEM:
				// The asset bundle names are looked up by these keys as written. Any other
				// category returns null.
				assetBundleName = CommonConst.ASSET_BUNDLE_NAMES["PUZZLE_ITEMS"];
				break;
			case (int)Category.PUZZLE_TICKET:
				assetBundleName = CommonConst.ASSET_BUNDLE_NAMES["PAZZLE_GACHA_TICKET"];
				break;
			}
			return assetBundleName;
		}
		
		/// <summary>
		/// 購入価格のアイコンのファイル名
		/// </summary>
		private string GetPriceIconName(int buyType)
		{
			string result = null;
			switch(buyType)
			{
			case (int)BuyType.GORLD:
				result = "gold";
				break;
			case (int)BuyType.GIRLY:
				result = "girly";
				break;
			}
			return result;
		}
		
		/// <summary>
		/// 購入者が持っている購入通貨料を取得
		/// </summary>
		private int GetHasCurrency(int buyType)
		{
			int result = 0;
			switch(buyType)
			{
			case (int)BuyType.GORLD:
				result = (false == CommonUtil.IsEmpty(userData, KEY_HAS_GOLD)) ? Convert.ToInt32(userData[KEY_HAS_GOLD]) : 0;
				break;
			case (int)BuyType.GIRLY:
				// The girly balance is free plus toll, with a missing field counting as 0.
				result = (false == CommonUtil.IsEmpty(userData, KEY_HAS_FREE_GIRLY)) ? Convert.ToInt32(userData[KEY_HAS_FREE_GIRLY]) : 0;
				result += (false == CommonUtil.IsEmpty(userData, KEY_HAS_TOLL_GIRLY)) ? Convert.ToInt32(userData[KEY_HAS_TOLL_GIRLY]) : 0;
				break;
			}
			return result;
		}
		
		/// <summary>
		/// タブ表示
		/// </summary>
		private void SwitchTab(TabState setState)
		{
			foreach(TabController tabContainer in this.tabList)
			{
				// Every configured tab is updated, and each tab whose state matches is shown as
				// selected.
				tabContainer.SetActive((setState == tabContainer.state));
			}
		}
		#endregion
		
		#region button event
		/// <summary>
		/// アイテムをタップ
		/// </summary>
		public void OnTabItem()
		{
			this.SwitchTab(TabState.ITEM);
			// Each tab button restarts at page 0 with flag 0.
			this.SortCreateList(TabState.ITEM, 0, 0);
		}
		
		/// <summary>
		/// チケットをタップ
		/// </summary>
		public void OnTabTicket()
		{
			this.SwitchTab(TabState.TICKET);
			this.SortCreateList(TabState.TICKET, 0, 0);
		}
		
		/// <summary>
		/// なにかをタップ
		/// </summary>
		public void OnTabThird()
		{
			this.SwitchTab(TabState.THIRD);
			this.SortCreateList(TabState.THIRD, 0, 0);
		}
		
		/// <summary>
		/// なにかをタップ
		/// </summary>
		public void OnTabFouth()
		{
			this.SwitchTab(TabState.FOUTH);
			this.SortCreateList(TabState.FOUTH, 0, 0);
		}
		
		/// <summary>
		/// 購入
		/// </summary>
		public void OnPurchaseButton(IDictionary receiveData)
		{
			// Without a row, buy_type or price the handler returns without showing anything.
			ShopElementController current = (false == CommonUtil.IsEmpty(receiveData, KEY_CURRENT)) ? receiveData[KEY_CURRENT] as ShopElementController : null;
			if(null == current || CommonUtil.IsEmpty(current.ShopItemData, KEY_BUY_TYPE) || CommonUtil.IsEmpty(current.ShopItemData, KEY_PRICE))
			{
				return;
			}
			
			//購入ボタンは購入前にタップするのでここで統括的に保持しておく
			this.onPurchaseButtonCurrent = current;
			System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
			if(false == CommonUtil.IsEmpty(current.ShopItemData, KEY_NAME))
			{
				strBuilder.Append(Convert.ToString(current.ShopItemData[KEY_NAME]));
			}
			strBuilder.Append("を\n");
			strBuilder.Append(current.ItemCount.ToString() + TEXT_PURCHASE_CONFIRM);
			switch(Convert.ToInt32(current.ShopItemData[KEY_BUY_TYPE]))
			{
			case (int)BuyType.GIRLY:
				strBuilder.Append(TEXT_PURCHASE_CONSUM_GIRLY);
				// The total is the count times the catalogue price. For example, 3 × 1500 shows
				// "4,500個" for girly; the gold line has no suffix.
				strBuilder.Append(string.Format("{0:#,0}", (current.ItemCount * Convert.ToInt32(current.ShopItemData[KEY_PRICE]))) + "個");
				break;
			case (int)BuyType.GORLD:
				strBuilder.Append(TEXT_PURCHASE_CONSUM_GOLD);
				strBuilder.Append(string.Format("{0:#,0}", (current.ItemCount * Convert.ToInt32(current.ShopItemData[KEY_PRICE]))));
				break;
			}
			
			// Passing true with OnOkButtonPurchaseConfirm makes the popup call that method when OK
			// is pressed.
			GameObject pop = CommonUtil.Instance.ShowMsgPop(strBuilder.ToString(), 40, true, OnOkButtonPurchaseConfirm, this.transform.parent.gameObject, TextAnchor.MiddleCenter, null, true, TEXT_PURCHASE_CONFIRM_TITLE);
			WindowBase.WindowAppearanceAnim(pop, null);
		}
		/// <summary>
		/// 購入確認ポップでOK
		/// </summary>
		private void OnOkButtonPurchaseConfirm()
		{
			//タップした購入ボタンから情報を取得
			if(null == onPurchaseButtonCurrent || null == onPurchaseButtonCurrent.ShopItemData || CommonUtil.IsEmpty(onPurchaseButtonCurrent.ShopItemData, KEY_BUY_TYPE))
			{
				this.PopUpPurchaseFailed(TEXT_PURCHASE_FAILED);
				return;
			}
			
			//残高確認
			bool isCurrency = false;
			// The currency chosen here sets both the balance that is read and the shortage text
			// that may be shown.
			int buyType = Convert.ToInt32(onPurchaseButtonCurrent.ShopItemData[KEY_BUY_TYPE]);
			int hasCurrency = 0;
			string shortageMessage = string.Empty;
			switch(buyType)
			{
			case (int)BuyType.GIRLY:
				isCurrency = (false == CommonUtil.IsEmpty(userData, KEY_HAS_FREE_GIRLY) && false == CommonUtil.IsEmpty(userData, KEY_HAS_FREE_GIRLY));
				if(isCurrency == true)
				{
					// The balance is the sum of the toll and free girly values in userData.
					hasCurrency = Convert.ToInt32(userData[KEY_HAS_TOLL_GIRLY]) + Convert.ToInt32(userData[KEY_HAS_FREE_GIRLY]);
				}
				shortageMessage = TEXT_SHORTAGE_GIRLY;
				break;
			case (int)BuyType.GORLD:
				isCurrency = (false == CommonUtil.IsEmpty(userData, KEY_HAS_GOLD));
				if(isCurrency == true)
				{
					hasCurrency = Convert.ToInt32(userData[KEY_HAS_GOLD]);
				}
				shortageMessage = TEXT_SHORTAGE_GOLD;
				break;
			default:
				isCurrency = false;
				break;
			}
			
			if(isCurrency == true)
			{
				//残高が足りている
				if(onPurchaseButtonCurrent.ItemCount * onPurchaseButtonCurrent.Price <= hasCurrency && false == CommonUtil.IsEmpty(onPurchaseButtonCurrent.ShopItemData, KEY_ID))
				{
					// The row's "id" is sent as shop_id, together with the chosen count.
					this.ApiPurchaseShopItem(Convert.ToInt32(onPurchaseButtonCurrent.ShopItemData[KEY_ID]), onPurchaseButtonCurrent.ItemCount);
				}
				//残高不足
				else
				{
					this.PopUpPurchaseFailed(shortageMessage);
				}
			}
			else
			{
				// An unknown currency type or a missing balance field leads to the generic failure
				// text.
				this.PopUpPurchaseFailed(TEXT_PURCHASE_FAILED);
			}
		}
		/// <summary>
		/// 購入に失敗したポップアップ
		/// </summary>
		private void PopUpPurchaseFailed(string message)
		{
			// Unlike the success path, SetActive(true) is not called here before the appearance
			// animation.
			GameObject failedPopUp = CommonUtil.Instance.ShowMsgPop(message, 40, false, null, this.transform.parent.gameObject, TextAnchor.MiddleCenter, null, true, TEXT_PURCHASE_FAILED_TITLE);
			Transform popUp = failedPopUp.transform.FindChild("PopUp");
			iTween _itween = popUp.GetComponent<iTween>();
			if(null != _itween)
			{
				GameObject.Destroy(_itween);
			}
			WindowBase windowBase = popUp.GetComponent<WindowBase>();
			if(null != windowBase)
			{
				GameObject.Destroy(windowBase);
			}
			popUp.localScale = Vector3.one;
			WindowBase.WindowAppearanceAnim(failedPopUp, null);
		}
		#endregion
		
		
		/// <summary>
		/// タブステートをタブのアイテムリストのキーに変換
		/// </summary>
		private string TabStateConvertToMasterKey(TabState setState)
		{
			string result = null;
			switch(setState)
			{
			// THIRD and FOUTH return null, which SortCreateList turns into an empty page.
			case TabState.ITEM:
				result = KEY_SHOP_ITEM;
				break;
			case TabState.TICKET:
				result = KEY_SHOP_TICKET;
				break;
			case TabState.THIRD:
				break;
			case TabState.FOUTH:
				break;
			}
			return result;
		}
		/// <summary>
		/// タブステートをユーザアイテムのキーに変換
		/// </summary>
		private string TabStateConvertToUserDataKey(TabState setState)
		{
			string result = null;
			switch(setState)
			{
			// The same two tabs that have catalogue keys also have holdings keys; the others
			// return null.
			case TabState.ITEM:
				result = KEY_USER_ITEM_LIST;
				break;
			case TabState.TICKET:
				result = KEY_USER_TICKET_LIST;
				break;
			case TabState.THIRD:
				break;
			case TabState.FOUTH:
				break;
			}
			return result;
		}
		
		/// <summary>
		/// リストから条件に合致するリストを抽出
		/// </summary>
		private List<IDictionary> FindList(List<IDictionary> targetList, System.Func<IDictionary, bool> condition)
		{
			// A null list or an exception inside the condition returns null, and the exception is
			// logged. CreateList treats null as an owned count of 0.
			bool isLoggingError = false;
			List<IDictionary> resultList = null;
			try
			{
				if(null != targetList)
				{
					System.Collections.Generic.IEnumerable<IDictionary> query = targetList.Where<IDictionary>((IDictionary element) =>
					{
						return condition(element);
					});
					resultList = query.ToList<IDictionary>();
				}
				else
				{
					isLoggingError = true;
				}
			}
			catch(System.Exception e)
			{
				isLoggingError = true;
				UnityEngine.Debug.Log(e.Message + "\n" + e.StackTrace);				
			}

			if(isLoggingError)
			{
				return null;
			}
			return resultList;
		}
		
		
		/// <summary>
		/// ページボタンを押したとき
		/// </summary>
		public void OnPageButton()
		{
			// The ScrollRect is two levels above listParent. Its momentum is stopped so the new
			// page does not keep scrolling.
			ScrollRect lastScrollRect = this.listParent.parent.parent.GetComponent<ScrollRect>();
			lastScrollRect.StopMovement();
			// The content is put back at the fixed start position before the page is rebuilt.
			this.listParent.GetComponent<RectTransform>().localPosition = new Vector3(30f, 0f, 1f);
			// Only the rows are rebuilt, from the already chosen displayList at the page control's
			// current page. The page count and tab are not recomputed.
			StartCoroutine(this.CreateList(this.displayList, this.pageController.page));
		}
	}
}
