/*
 * Runs a shop screen. On start it requests the player's data and owned items, the real-money
 * product list and the shop lineup from the API. The lineup callback styles the tabs and starts
 * DisplayList. DisplayList picks the current tab's list, filters it by sort type, pages it in
 * tens, starts asset-bundle loading of that page's sprites into cacheSpriteData, and then builds
 * the rows in CreateList. Each row's SetTexture coroutine waits until its sprite is in the cache,
 * or until ReceiveLoadSprite sets the category's bit in assetBundleLoadBitFlag. Purchases go from
 * OnButtonBuy through a confirm popup to StartShopBuyDataAPI and CallBackShopBuyData, which
 * reloads user data and the lineup; real-money products go through the purchase module instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Scene {

	/// <summary>
	/// Unity component for the shop screen. isListCreateFinish makes tab, sort and page input wait
	/// while a list is being built.
	/// </summary>
	public class ShopManager : MonoBehaviour {

		#region CONSTANT

		/// <summary>
		/// OnButtonBuy allows a real-money purchase only while the saved girly count plus the
		/// product's count stays strictly below this: 99,999,990 + 10 = 100,000,000 is refused.
		/// </summary>
		private const int LIMIT_HAS_GIRLY 			= 100000000;	// 所持ガーリー上限数
		/// <summary>
		/// CreateList, AssetBundleLoadSprite and ReceiveLoadSprite each yield a frame when their
		/// counter reaches a multiple of this value.
		/// </summary>
		private const int LIMIT_CREATE_PER_FRAM 	= 3;			// 1フレームあたり生成数上限
		/// <summary>
		/// Page size: page p covers indices 10p to 10p+9 of displayDataList, and the same range is
		/// used for sprite loading and row creation.
		/// </summary>
		private const int MAX_LIST 					= 10;			// 1ページ上限
		private const int SIZE_FONT_POP_UP			= 45;			// ポップアップフォントサイズ

		private const string SE_BUY					= "SE_shop_buy";// 購入時サウンド

		private const string RESOURCE_POP_UP_RESULT	= "Prefab/UI/Shop/PopUpShopResult";	// 購入結果ポップアップ

		//	API キー
		private const string KEY_ITEM						= "shop_item";
		/// <summary>
		/// Together with KEY_ITEM above, these are the response keys stored in shopData. GetKey
		/// maps EXCHANGE to KEY_ITEM, GIRLY to KEY_GIRLY and GOLD to KEY_GOLD.
		/// </summary>
		private const string KEY_GIRLY						= "shop_girly";
		private const string KEY_GOLD						= "shop_gold";

		/// <summary>
		/// Field keys inside each shop entry. Name and price are public, so other code can read the
		/// same entry dictionaries.
		/// </summary>
		public const string KEY_ITEM_NAME					= "name";
		public const string KEY_PRICE						= "price";
		/// <summary>
		/// The value of lineup_type is compared as an ItemCategory number throughout the file.
		/// </summary>
		private const string KEY_LINE_UP_TYPE				= "lineup_type";
		private const string KEY_ITEM_ID					= "item_id";
		/// <summary>
		/// The value of buyitemtype is a PriceType number. For EXCHANGE, swap_id names the item
		/// that is spent.
		/// </summary>
		private const string KEY_BUY_TYPE					= "buyitemtype";
		private const string KEY_SWAP_ID					= "swap_id";
		private const string KEY_BUY_STR					= "buy_str";

		/// <summary>
		/// Keys of the owned-item lists, both in the user-data response and in hasItemData.
		/// GetHasCount chooses one of them by ItemCategory.
		/// </summary>
		private const string KEY_HAS_EVOLVE_LIST			= "evolve_list_data";
		private const string KEY_HAS_INTERIOR_LIST			= "interior_list_data";
		private const string KEY_HAS_ITEM_LIST				= "item_list_data";
		private const string KEY_HAS_NET_LIST				= "net_list_data";
		/// <summary>
		/// Owned count field. GetHasCount reads it only for EVOLVE and ITEM, because HOME and NET
		/// count as 1 when owned.
		/// </summary>
		private const string KEY_HAS_NUM					= "item_num";

		private const string KEY_ID							= "id";
		/// <summary>
		/// Carries the row's ShopElementController inside the buy button's parameter dictionary to
		/// OnButtonBuy.
		/// </summary>
		private const string KEY_CURRENT					= "current";
		private const string KEY_SORT_TYPE					= "sort_type";

		//	ポップアンアップ関連
		private const string TEXT_LIMIT_COUNT				= "これ以上、購入できません。";
		/// <summary>
		/// Appended to the name of the missing currency or item in StartShopBuyDataAPI.
		/// </summary>
		private const string TEXT_SHORTAGE					= "が不足しています。";

		//	ゲームオブジェクト
		private const string NAME_BUTTON_DEFAULT			= "DefaultButton";
		private const string NAME_BUTTON_INTERIOR			= "InteriorButton";
		private const string NAME_BUTTON_SKIN				= "SkinButton";
		private const string NAME_BUTTON_EVOLVE				= "EvolveButton";

		//	タブ
		private const float	POSITON_Y_ON_TAB_ICON			= 16.0f;
		private const float	POSITON_Y_OFF_TAB_ICON			= 35.0f;
		/// <summary>
		/// SwitchTab raises the selected tab to this local y and puts every other tab back at y 0.
		/// </summary>
		private const float	POSITION_Y_OFF_TAB				= 25.0f;
	    #endregion CONSTANT	

		#region ENUM

		/// <summary>
		/// Each value is one more than the matching ItemCategory, with NONE at 0. ListSort
		/// subtracts 1 before comparing to lineup_type, so HOME (4) matches lineup_type 3, and
		/// OpenSortPopUp sends 1 &lt;&lt; value.
		/// </summary>
		public enum SortType {
			NONE = 0,
			EVOLVE,
			ITEM,
			NET,
			HOME,
			GIRLY_PRODUCT,
		}

		/// <summary>
		/// The integer value also indexes tabList in SwitchTab. MAX_TAB is not a tab, and SwitchTab
		/// ignores it.
		/// </summary>
		public enum TabState {
			GIRLY = 0,				//  ガーリータブ状態
			GOLD,					//	ゴールドタブ状態
			EXCHANGE,				//	ガーリー交換タブ状態
			ACCOUNTING,				//	課金タブ状態
			MAX_TAB,				//	最大タブ
		}

		/// <summary>
		/// Matches the lineup_type numbers in shop entries. Each value also names one bit in
		/// assetBundleLoadBitFlag (1 &lt;&lt; category).
		/// </summary>
		public enum ItemCategory {
			EVOLVE = 0,
			ITEM,
			NET,
			HOME,
			GIRLY_PRODUCT,
		}

		/// <summary>
		/// Values of buyitemtype. EXCHANGE pays with the item given by swap_id; MONEY is used only
		/// for the accounting tab's price icon.
		/// </summary>
		public enum PriceType
		{
			GOLD   = 0,
			GIRLY  = 1,
			EXCHANGE = 2,
			MONEY = 3,
		}

	    #endregion ENUM

		#region SERIALIZE_FIELD
	    /// <summary>
	    /// CreateList stops its movement after building a page.
	    /// </summary>
	    [SerializeField] private ScrollRect scrRect;
		/// <summary>
		/// Start overwrites this with listContainer's RectTransform, and CreateList resets its
		/// anchoredPosition to the top.
		/// </summary>
		[SerializeField] private RectTransform rectTransform;
		/// <summary>
		/// Parent of the row instances; DisplayList clears its children before each rebuild.
		/// </summary>
		[SerializeField] public GameObject listContainer;
	    /// <summary>
	    /// One entry per tab, in TabState order.
	    /// </summary>
	    [SerializeField] private TabObject[] tabList;

	    /// <summary>
	    /// Prefab cloned for each row. CreateList reads a ShopElementController from it.
	    /// </summary>
	    [SerializeField] private GameObject contents;
	    #endregion SERIALIZE_FIELD

		#region PRIVATE_FIELD

		/// <summary>
		/// Tab image and label colours for the selected and unselected states.
		/// </summary>
		private readonly Color COLOR_ACTIVE_TAB						= new Color(1, 1, 1);
		private readonly Color COLOR_INACTIVE_TAB					= new Color(0.3f, 0.3f, 0.3f);

		/// <summary>
		/// Target boxes passed to SetIconScale; the longer side of a sprite is scaled to fit the
		/// matching dimension.
		/// </summary>
		private readonly Vector2 SCALE_ACCOUNTING_PRICE_ICON 		= new Vector2(90.0f,90.0f);
		private readonly Vector2 SCALE_ITEM_ICON 					= new Vector2(210.0f,210.0f);
		private readonly Vector2 SCALE_GIRLY_ICON 					= new Vector2(120.0f,120.0f);
		private readonly Vector2 SCALE_PRICE_ICON 					= new Vector2(70.0f,70.0f);
		private readonly Vector2 SCALE_EXCHANGE_PRICE_ICON 			= new Vector2(90.0f, 90.0f);

		/// <summary>
		/// First element of the user_data list from the user-data response. CreateList and
		/// StartShopBuyDataAPI read toll_girly, free_girly and money from it, and it is null until
		/// CallBackUserData stores it.
		/// </summary>
		private IDictionary userData 			= null;							
		/// <summary>
		/// Created from Resources on the first purchase result, then shown again with SetActive.
		/// </summary>
		private GameObject popUpResult 			= null;							// 結果表示ポップアップオブジェクト
		/// <summary>
		/// Filled from girly_data. It serves as the ACCOUNTING tab's list and is handed to the
		/// purchase module.
		/// </summary>
		private IList girlyProductList 			= null;		// ガーリー商品データ(課金)
		/// <summary>
		/// Stays false until the first DisplayList finishes, and is false again during every
		/// rebuild, so the tab, sort and page handlers do nothing in between.
		/// </summary>
		private bool isListCreateFinish 		= false;						
		private TabState state 					= TabState.GIRLY;				// 現在のタブ表示状態
		/// <summary>
		/// One bit per ItemCategory, set by ReceiveLoadSprite when that category's bundle callback
		/// has finished. AssetBundleLoadSprite clears it at each start and sets every bit when
		/// there is no list, so waiting SetTexture calls can stop.
		/// </summary>
		private uint assetBundleLoadBitFlag	 	= 0;							// アセットバンドルロード状態(フラグ生成)
		/// <summary>
		/// Set before each bundle load. ReceiveLoadSprite copies it to know which bit to set.
		/// </summary>
		private int loadingItemCategory 		= (int)ItemCategory.EVOLVE;		// ロード中アイテムカテゴリ

		[SerializeField] private PageController pageController 	= null;			// ページ
		/// <summary>
		/// Sort applied to the list on screen; StartSort ignores a request for the same value.
		/// </summary>
		private SortType sortType 				= SortType.NONE;				// ソートの種類
		/// <summary>
		/// Row whose confirm popup was opened last; StartShopBuyDataAPI reads it when the player
		/// confirms.
		/// </summary>
		private ShopElementController selectShopElementController   = null;		// 選択中表示リスト要素アクセスコントローラ 

		/// <summary>
		/// Sprites keyed by sprite name, filled by ReceiveLoadSprite. SetTexture and
		/// AssetBundleLoadSprite look them up by the graphics names from the masters, so the two
		/// must match.
		/// </summary>
		private Dictionary<string, Sprite> cacheSpriteData 				= new Dictionary<string, Sprite>();				// キャッシュスプライトデータ
		/// <summary>
		/// Lineup lists keyed by KEY_ITEM, KEY_GOLD and KEY_GIRLY.
		/// </summary>
		private Dictionary<string, IList> shopData 						= new Dictionary<string, IList>();				// ショップ商品データ
		/// <summary>
		/// Owned-item lists keyed by the KEY_HAS_* names, filled by CallBackUserData.
		/// </summary>
		private IDictionary hasItemData 										= new Dictionary<string, object>();				// 所持アイテムステータスデータ
		/// <summary>
		/// Maps bundle name to ItemCategory. GetAssetBundleName and the GIRLY branch of
		/// AssetBundleLoadSprite fill it, and the load loop reads it for every bundle key it
		/// gathers.
		/// </summary>
		private Dictionary<string, int> loadAssetBundleCategory 		= new Dictionary<string, int>();				// アセットバンドルアイテムカテゴリ(登録鍵)
		/// <summary>
		/// The list whose current page is on screen, after any sort.
		/// </summary>
		private IList displayDataList 											= null;											// ソートもしくはフェイルセーフしてる表示中リスト

		/// <summary>
		/// Shown while the page's asset bundles load.
		/// </summary>
		[SerializeField] private Common.IndicatorController indicator	= null;
		[SerializeField] private GameObject sortPopUp 			= null;			// ソートポップアップ
		/// <summary>
		/// SwitchTab hides this only on the ACCOUNTING tab.
		/// </summary>
		[SerializeField] private GameObject sortButton 			= null;			// ソートポップアップ表示ボタンオブジェクト 

		#endregion PRIVATE_FIELD

		#region MONO_BEHAVIOUR_METHODS

		/// <summary>
		/// Loads the five master tables that GetItemIconPath and GetMasterData read, and registers
		/// Destoracter with the fade so this object is removed before a scene transition.
		/// </summary>
		private void Awake()
		{
			// マスターデータをロードしとく
			Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.ItemMaster>("item_master");
			Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.EvolveMaster>("evolve_master");
			Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.InteriorMaster>("interior_master");
			Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.netMaster>("net_master");
			Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.GirlyShopMaster>("girly_shop_master");

			// 遷移時までに破棄するのを登録
			FadeBase.Instance.SetBeforeTransitionAction (Destoracter);
		}

		/// <summary>
		/// Sends three requests. The shop lineup callback, CallBackShopDataAPI, is what triggers
		/// the first list build and clears the loading overlay.
		/// </summary>
		private void Start()
		{
			// 所持アイテムリストAPI発行
			StartHasItemListApi();

			//	ガーリー商品データのリクエスト
			{
				IDictionary sendData = new Dictionary<string, object>()
				{
					{"terminal", ApiAccess.ApiConfig.TERMINAL},
				};

				ApiAccess.ApiRequest apiRequest = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.SHOP_GIRLY_PRODUCT_LIST, sendData, CallBackShopGirlyProductAPI);
				ApiAccess.ApiModule.ModuleInstance.SetApiRequest(apiRequest);
			}

			//	ショップ商品リストのリクエスト
			{
				IDictionary sendData = new Dictionary<string, object>()
				{
					{"user_id", PlayerPrefs.GetString("user_id")},
				};

				ApiAccess.ApiRequest apiRequest = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.SHOP_SHOP_DATA, sendData, CallBackShopDataAPI);
				ApiAccess.ApiModule.ModuleInstance.AccessStart(apiRequest);
			}

		    // The first list shown is the GIRLY tab.
		    state = TabState.GIRLY;
			rectTransform = listContainer.GetComponent<RectTransform>();
			InitializeIndicator();
		}

		/// <summary>
		/// Clears and drops the caches, lists and scene references held here, then asks Unity to
		/// unload assets that are no longer referenced so the released sprites can be freed.
		/// </summary>
		void OnDestroy()
		{
			//	キャッシュからデータの削除
			if(cacheSpriteData != null)
			{
				cacheSpriteData.Clear();
				cacheSpriteData = null;
			}

			//	ショップ商品リストの削除
			if(shopData != null)
			{
				shopData.Clear();
				shopData = null;
			}

			//	ガーリー商品リストの削除
			if(girlyProductList != null)
			{
				girlyProductList.Clear();
				girlyProductList = null;
			}

			//	所持アイテム状態データの削除
			if(hasItemData != null)
			{
				hasItemData.Clear();
				hasItemData = null;
			}

			//	表示リストの削除
			if(displayDataList != null)
			{
				displayDataList.Clear();
				displayDataList = null;
			}

			//	ユーザーデータの削除
			if(userData != null)
			{
				userData.Clear();
				userData = null;
			}

			//	ソートポップアップの削除
			if(null != sortPopUp)
			{
				UnityEngine.Object.Destroy(sortPopUp);
			}

			// タブの削除
			tabList.Initialize ();
			// オブジェクトの削除　このスクリプトは、ゲームオブジェクトにしか付けることがないので、問題なし(はず)
			tabList						= null;
			popUpResult 				= null;
			rectTransform 				= null;
			listContainer				= null;
			contents 					= null;
			scrRect 					= null;
			loadAssetBundleCategory 	= null;
			pageController				= null;
			selectShopElementController = null;
			indicator					= null;	
			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// Hides the object first, because Unity carries out Destroy later in the frame.
		/// </summary>
		private void Destoracter()
		{
			// 念のため非表示
			this.gameObject.SetActive(false);
			UnityEngine.Object.Destroy (this.gameObject);
		}

		#endregion MONO_BEHAVIOUR_METHODS

		#region PUBLIC_METHOD

		/// <summary>
		/// 商品リスト生成
		/// </summary>
		/// <param name="displayList">商品リスト</param>
		public IEnumerator CreateList(IList displayList)
		{
			// Builds up to ten rows for the current page. For each entry it clones contents,
			// starts SetTexture coroutines for the item icon and price icon, computes description
			// and owned counts, and passes everything plus a buy callback to
			// ShopElementController.Set. Null lists or a missing prefab yield nothing.
			if(displayList == null)
			{
				yield break;
			}

			if(contents == null)
			{
				yield break;
			}

			IDictionary data 							= null;
			string priceIconPath						= string.Empty;	// 価格画像パス
			string itemIconPath 						= string.Empty;	// アイコン画像パス
			GameObject listObject 						= null;			// 生成リストオブジェクト

			int itemCategory							= 0;			// アイテムカテゴリ
			int priceIconCategory						= 0;

			Common.CallBackButtonController.Paramerter setButtonParam = null;
			ShopElementController shopElementController 				= null;

			// Declared outside the loop, so a row that takes no branch assigning them keeps the
			// previous row's values.
			bool isConsum 		= true;				// 課金商品であるか
			bool possibleOpen 	= true;				// 課金商品でないもののうち開放できるものであるか
			bool isExchangeType = false;			// 交換タブ時専用フラグ

			int count 			= 0;				// 生成数カウント
			int index 			= 0;				// データ取得インデックス

			// The walk starts at page × 10. For page 2 of a 25-entry list, indices 20 to 24 give
			// five rows.
			index 			= MAX_LIST * pageController.page;
			for(; index < displayList.Count && count < MAX_LIST; index++, count++)
			{
				data = displayList[index] as IDictionary;
				if(data == null)
				{
					// A skipped entry still uses up one of the ten slots, because the
					// for-increment also advances count.
					continue;
				}
				
				// 不正なデータの場合continue
				if(Common.CommonUtil.IsEmpty(data, KEY_PRICE) &&
				   Convert.ToInt32(data[KEY_PRICE]) >= 0)
				{
					continue;
				}

				//	生成リストオブジェクトの生成。
				listObject = GameObject.Instantiate(contents) as GameObject;
				// The clone is parented under listContainer, with its scale and position reset so
				// the container's layout places it.
				listObject.transform.SetParent(listContainer.transform);
				listObject.transform.localScale = Vector3.one;
				listObject.transform.localPosition = Vector3.zero;

				//	リスト要素を取得してショップアイテムを設定し始める。
				shopElementController = listObject.GetComponent<ShopElementController>();

				// 商品アイコンPATH決定
				Vector2 setIconSize = Vector2.zero;
				// On the ACCOUNTING tab the icon comes from the girly product master by id. On
				// other tabs it needs lineup_type and item_id, and that category's master gives
				// the graphics name. With neither, the path is null and SetTexture returns at
				// once, leaving the prefab's image as is.
				if(state == TabState.ACCOUNTING &&
				   !Common.CommonUtil.IsEmpty(data, KEY_ID))
				{
					// PATH(ガーリー商品は、CommonConstにPATHあるので、そこから勝手に取ってくる)
					possibleOpen		= false;
					itemCategory		= (int)ItemCategory.GIRLY_PRODUCT;
					itemIconPath 		= GetItemIconPath(itemCategory, Convert.ToInt32(data[KEY_ID]));
					setIconSize			= SCALE_GIRLY_ICON;
				}
				else if(state != TabState.ACCOUNTING &&
						!Common.CommonUtil.IsEmpty(data, KEY_LINE_UP_TYPE) &&
						!Common.CommonUtil.IsEmpty(data, KEY_ITEM_ID))
				{
					possibleOpen 		= true;
					itemCategory		= Convert.ToInt32(data[KEY_LINE_UP_TYPE]);
					itemIconPath 		= GetItemIconPath(itemCategory, Convert.ToInt32(data[KEY_ITEM_ID]));
					setIconSize			= SCALE_ITEM_ICON;

					// ミサイル、家具は所持している場合のみ使用可能
					if((itemCategory == (int)ItemCategory.NET || itemCategory == (int)ItemCategory.HOME) &&
					   !Common.CommonUtil.IsEmpty(data, KEY_ID))
					{
						// NET and HOME entries that carry an id are passed to the row with
						// isConsum false; all others pass true.
						isConsum = false;
					}
					else
					{
						isConsum = true;
					}
				}
				else
				{
					itemIconPath = null;
					setIconSize			= SCALE_ITEM_ICON;
				}
				// 商品アイコン設定
				try
				{
					// Runs without waiting. The coroutine hides the image until the sprite shows
					// up in cacheSpriteData.
					StartCoroutine(SetTexture(shopElementController.ItemIcon,
											  itemIconPath,
											  setIconSize,
											  itemCategory));
				}
				catch(Exception exception)
				{
					UnityEngine.Debug.Log(exception.Message);
				}

				// 購入価格アイコンPATH決定
				if(state == TabState.ACCOUNTING)
				{
					// ガーリー商品は必ず購入タイプは課金
					isExchangeType = false;
					// Every accounting row shows the yen price icon, which is loaded from the
					// GIRLY bundle.
					priceIconPath		= GetPriceIconPath((int)PriceType.MONEY, 0, 0);
					priceIconCategory	= (int)ItemCategory.GIRLY_PRODUCT;
					setIconSize			= SCALE_ACCOUNTING_PRICE_ICON;
				} else
				if(state != TabState.ACCOUNTING &&
				   !Common.CommonUtil.IsEmpty(data, KEY_BUY_TYPE) &&
				   !Common.CommonUtil.IsEmpty(data, KEY_SWAP_ID))
				{
					// GIRLY and GOLD give fixed sprite names. EXCHANGE gives the icon of the
					// swap_id item, looked up in the same category as the bought item.
					priceIconPath 	= GetPriceIconPath(Convert.ToInt32(data[KEY_BUY_TYPE]),
													   itemCategory,
													   Convert.ToInt32(data[KEY_SWAP_ID]));

					// The category passed to SetTexture decides which load bit it waits on.
					// Exchange icons come from the item's own bundle, while girly and gold icons
					// come from the GIRLY bundle.
					if(state == TabState.EXCHANGE)
					{
						// 交換タブ時は交換アイテムアイコンパス
						isExchangeType = true;
						priceIconCategory		= itemCategory;
						setIconSize				= SCALE_EXCHANGE_PRICE_ICON;
					}
					else
					{
						// それ以外は、料金アイコンパス
						isExchangeType = false;
						priceIconCategory	= (int)ItemCategory.GIRLY_PRODUCT;
						setIconSize			= SCALE_PRICE_ICON;
					}
				}
				else
				{
					// No usable buy type, so SetTexture returns without touching the price icon.
					priceIconPath = null;
					setIconSize			= SCALE_PRICE_ICON;
				}
				// 価格アイコン設定
				try
				{
					StartCoroutine(SetTexture(shopElementController.PriceIcon, 
											  priceIconPath, 
											  setIconSize,
											  priceIconCategory));
				}
				catch(Exception peyError)
				{
					UnityEngine.Debug.Log(peyError.Message);
				}

				// アイテム説明
				string itemInfo = null;
				// The description comes from the master record, copied into a dictionary by
				// GetMasterData.
				if(!Common.CommonUtil.IsEmpty(data, KEY_LINE_UP_TYPE) &&
				   !Common.CommonUtil.IsEmpty(data, KEY_ITEM_ID))
				{
					int itemId		= Convert.ToInt32(data[KEY_ITEM_ID]);
					IDictionary masterData = GetMasterData(itemCategory, itemId);
					if(!Common.CommonUtil.IsEmpty(masterData, "description"))
					{
						itemInfo = masterData["description"] as string;
					}
				}

				// アイテム個数
				int hasCount = GetHasCount(itemCategory, Convert.ToInt32(data[KEY_ITEM_ID]));

				// 交換アイテム個数
				int exchangeHasCount = 0;
				// Amount of what the row spends: the owned count of the swap item, paid plus free
				// girly, or gold. The GIRLY and GOLD cases read userData, so they need
				// CallBackUserData to have run.
				if(!Common.CommonUtil.IsEmpty(data, KEY_BUY_TYPE))
				{
					switch(Convert.ToInt32(data [KEY_BUY_TYPE]))
					{
					case (int)PriceType.EXCHANGE:

						// ガーリー交換
						exchangeHasCount	= GetHasCount(itemCategory,
														  Convert.ToInt32(data[KEY_SWAP_ID]));
						break;

					case (int)PriceType.GIRLY:
						// ガーリー
						exchangeHasCount	= Convert.ToInt32(userData["toll_girly"]) +
							  					  Convert.ToInt32(userData["free_girly"]);
						break;

					case (int)PriceType.GOLD:
						// ゴールド
						exchangeHasCount	= Convert.ToInt32(userData["money"]);
						break;
					}
				}

				// ガーリー交換タブ時交換アイコン設定
				if(state == TabState.EXCHANGE)
				{
					// The exchange tab also shows the swap item's icon next to its owned count,
					// using the same path, size and category as the price icon.
					StartCoroutine(SetTexture(shopElementController.HasExchangeItemIcon,
											  priceIconPath,
											  setIconSize,
											  priceIconCategory));
				}

				// コールバック(購入ボタン押下)設定
				setButtonParam = new Common.CallBackButtonController.Paramerter(
					this.gameObject,
					"OnButtonBuy",
					new Dictionary<string, object>(){{KEY_CURRENT, shopElementController}}
				);

				// リスト要素設定
				shopElementController.Set(possibleOpen,
										  isExchangeType,
										  data,
										  itemInfo,
										  hasCount,
										  exchangeHasCount,
										  setButtonParam,
										  isConsum);

				// 一定数生成ごとに1フレーム待機
				if(index != 0 && index % LIMIT_CREATE_PER_FRAM == 0)
				{
					// Yields after rows whose list index is a nonzero multiple of 3. Page 0 pauses
					// after indices 3, 6 and 9, and ForceUpdateCanvases lays the new rows out
					// before each pause.
					Canvas.ForceUpdateCanvases();
					yield return null;
				}
			}

			//	スクロールリストを、先頭にセットする。
			scrRect.StopMovement();
			// Returns the scroll view to the top of the new page.
			rectTransform.anchoredPosition = new Vector2(0.0f,0.0f);
			yield break;
		}

		/// <summary>
		/// 描画リストの生成
		/// </summary>
		/// <param name="setPage">需要ページ</param>
		/// <param name="setSortType">ソートタイプ</param>
		/// <param name="setTabState">需要タブ</param>
		/// <returns></returns>
		private IEnumerator DisplayList(int setPage, SortType setSortType, TabState setTabState)
		{
			// Picks the tab's list, sorts it, checks the page number, then clears the old rows and
			// builds new ones. The sprite load for the page runs alongside the build, and rows
			// wait for it through SetTexture.
			IList dataList = null;
			if(setTabState == TabState.ACCOUNTING)
			{
				// The accounting tab also hands its list to the purchase module. It passes a
				// header reload for completed purchases and CallBackRestoreSucceed for restored
				// ones.
				dataList = girlyProductList;
				Purchase.PurchaseOyajiGirly.instance.SetProductList(girlyProductList, ()=> { HeaderManager.ReLoadUserData(); }, CallBackRestoreSucceed);
			}
			else
			{
				// CallBackShopDataAPI only stores keys that were present, so a missing tab key
				// leaves dataList null and an empty list is shown.
				shopData.TryGetValue(GetKey(setTabState), out dataList);
			}

			// Sorting happens only when a list was already shown. On the first call
			// displayDataList is null, so the raw list is used; ListSort returns null for a null
			// list.
			if(displayDataList != null)
			{
				displayDataList = ListSort(dataList, setSortType);
			}
			else
			{
				displayDataList = dataList;
			}

			int listCount 	= displayDataList != null ? displayDataList.Count : 0;
			// Last valid zero-based page: 20 entries give 1, 21 give 2, and 0 entries give 0.
			int maxPage 	= (listCount != 0 && (listCount % MAX_LIST) == 0) ? listCount / MAX_LIST-1 : (listCount / MAX_LIST);

			//	ページの不正値チェック。
			if(0 > setPage)
			{
				// An out-of-range page ends the coroutine without a rebuild. setPage is a
				// parameter, so these assignments change nothing outside, and displayDataList has
				// already been replaced by this point.
				setPage = 0;
				yield break;
			}
			if(setPage > maxPage)
			{
				setPage = maxPage;
				yield break;
			}
			// sortType and state change only after the page check passes.
			sortType = setSortType;
			// The rest of the method clears isListCreateFinish and disables the page buttons, so
			// input waits for the build. It sets up the pager, starts sprite loading without
			// waiting, clears old rows, waits a frame, then waits for CreateList before enabling
			// input again.
			state	 = setTabState;

			//	リスト生成完了フラグオフ
			isListCreateFinish = false;

			// ページボタン無効
			pageController.SetInactiveButton();	

			//	ページの初期化
			pageController.Init(setPage, maxPage);

			//	スプライトのアセットバンドルロード
			StartCoroutine(AssetBundleLoadSprite(displayDataList));

			//	削除
			Common.CommonUtil.Instance.DelChild(listContainer);

			//	1フレーム待機
			yield return null;

			//	生成
			yield return StartCoroutine(CreateList(displayDataList));

			//	リスト生成完了フラグ
			isListCreateFinish = true;	

			// ページボタン有効
			pageController.SetActiveButton();
		}

		/// <summary>
		/// 所持アイテム個数を取得
		/// </summary>
		/// <param name="category">カテゴリ</param>
		/// <param name="id">ID</param>
		/// <returns>所持アイテム個数</returns>
		private int GetHasCount(int category, int id)
		{
			// Maps the category to its owned-list key and looks for an entry whose item_id equals
			// id. It returns 0 when the list or a match is missing; GIRLY_PRODUCT has no key.
			int result 			= 0;
			IList hasItems 		= null;
			// カテゴリでListをセット。
			string categoryKey = string.Empty;
			switch(category)
			{
			case (int)ItemCategory.EVOLVE:
				categoryKey = KEY_HAS_EVOLVE_LIST;
				break;
			case (int)ItemCategory.HOME:
				categoryKey = KEY_HAS_INTERIOR_LIST;
				break;
			case (int)ItemCategory.ITEM:
				categoryKey = KEY_HAS_ITEM_LIST;
				break;
			case (int)ItemCategory.NET:
				categoryKey = KEY_HAS_NET_LIST;
				break;
			}
			if(!Common.CommonUtil.IsEmpty(hasItemData, categoryKey))
			{
				hasItems = hasItemData[categoryKey] as IList;
			}

			//HasListリストから対象を抽出し、1件もなければ0を返す

			if(hasItems != null && hasItems.Count > 0)
			{
				Func<object, bool> condition = (element) =>
				{
					IDictionary elm = element as IDictionary;
					if(!Common.CommonUtil.IsEmpty(elm, KEY_ITEM_ID) &&
					   Convert.ToInt32(elm[KEY_ITEM_ID]) == id)
					{
						return true;
					}
					return false;
				};

				// The owned list is read as List<object>, and only the first matching entry is
				// used.
				var select = (from data in hasItems as List<object>
							  where condition(data)
							  select data);
				
				List<object> hasData = null;
				if(select != null)
				{
					hasData	 = select.ToList();
					if(hasData.Count > 0)
					{
						// Owned furniture and missiles count as 1. Other categories return
						// item_num, so an entry {item_id: 5, item_num: 3} gives 3.
						IDictionary hasItem = hasData[0] as IDictionary;
						if(category == (int)ItemCategory.HOME ||
						   category == (int)ItemCategory.NET)
						{
							// 家具、ミサイルホーミング
							result = 1;
						}
						else if(!Common.CommonUtil.IsEmpty(hasItem, KEY_HAS_NUM))
						{
							result = Convert.ToInt32(hasItem[KEY_HAS_NUM]);
						}
						else
						{
							result = 0;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// タブ状態に対応した商品リストのキーを取得する
		/// </summary>
		/// <param name="category">タブ状態カテゴリー</param>
		/// <returns></returns>
		private string GetKey(TabState category)
		{
			// ACCOUNTING and MAX_TAB give an empty key, which DisplayList never looks up because
			// the ACCOUNTING tab reads girlyProductList.
			string result = string.Empty;
			switch(category)
			{
			case TabState.EXCHANGE:
				result = KEY_ITEM;
				break;
			case TabState.GIRLY:
				result = KEY_GIRLY;
				break;
			case TabState.GOLD:
				result = KEY_GOLD;
				break;
			default:
				break;
			}
			
			return result;
		}

		/// <summary>
		/// リクエスト先を見て、支払いアイコンパスを取得する
		/// </summary>
		/// <param name="type">購入方法　0:ゴールド, 1:ガーリー, 2:交換アイテム, 3:課金</param>
		/// <param name="category">交換アイテムカテゴリ</param>
		/// <param name="swapId">交換アイテムID</param>
		/// <returns></returns>
		private string GetPriceIconPath(int type, int category, int swapId)
		{
			// Returns a sprite name that is looked up in cacheSpriteData. An unknown type gives an
			// empty name, which SetTexture treats as nothing to show.
			string result = string.Empty;
			switch(type)
			{
			case (int)PriceType.GIRLY:
				result = "girly";
				break;

			case (int)PriceType.GOLD:
				result = "gold";
				break;

			case (int)PriceType.EXCHANGE:
				result = GetItemIconPath(category, swapId);
				break;
			case (int)PriceType.MONEY:
				result = "yen";
				break;
			default:
				break;
			}
			return result;
		}
		
		/// <summary>
		/// アイテムカテゴリに対応したアイコンパスを返す
		/// PriceType.EXCHANGEが行きつく場合がある　自分のページのアイテムIDと交換アイテムIDが食い違うときにはこのパスになる
		/// </summary>
		/// <param name="category">アイテムリクエストをおこなう際のアイテムカテゴリー</param>
		/// <param name="id">マスターデータのID</param>
		/// <returns></returns>
		private string GetItemIconPath(int category, int id)
		{
			// Each case loads that master table, finds the record with the matching id and returns
			// its graphics field. Any other category returns an empty string.
			string result = string.Empty;
			switch(category)
			{
			case (int)ItemCategory.ITEM:
				{
				var itemData = Common.DataAccess.GameDataModule.GetData<Common.DataAccess.ItemMaster>("item_master");
				var item = Common.DataAccess.GameDataModule.Find<Common.DataAccess.ItemMaster>(itemData, element => element.id == id);
			 	result = item.graphics;
				}
				break;
			case (int)ItemCategory.EVOLVE:
				{
				var itemData = Common.DataAccess.GameDataModule.GetData<Common.DataAccess.EvolveMaster>("evolve_master");
				var item = Common.DataAccess.GameDataModule.Find<Common.DataAccess.EvolveMaster>(itemData, element => element.id == id);
			 	result = item.graphics;
				}
				break;
			case (int)ItemCategory.NET:
				{
				var itemData = Common.DataAccess.GameDataModule.GetData<Common.DataAccess.netMaster>("net_master");
				var item = Common.DataAccess.GameDataModule.Find<Common.DataAccess.netMaster>(itemData, element => element.id == id);
				result	= item.graphics;
				}
				break;
			case (int)ItemCategory.HOME:
				{
				var itemData = Common.DataAccess.GameDataModule.GetData<Common.DataAccess.InteriorMaster>("interior_master");
				var item = Common.DataAccess.GameDataModule.Find<Common.DataAccess.InteriorMaster>(itemData, element => element.id == id);
				result 	= item.graphics;
				}
				break;
			case (int)ItemCategory.GIRLY_PRODUCT:
				{
				var itemData = Common.DataAccess.GameDataModule.GetData<Common.DataAccess.GirlyShopMaster>("girly_shop_master");
				var item = Common.DataAccess.GameDataModule.Find<Common.DataAccess.GirlyShopMaster>(itemData, element => element.id == id);
				result 	= item.graphics;
				}
				break;
			default:
					break;
			}
			return result;
		}

		/// <summary>
		/// カテゴリと、アイテムIDから対象アイテムのマスターデータを返す
		/// </summary>
		/// <param name="category">カテゴリー</param>
		/// <param name="id">アイテムID</param>
		/// <returns></returns>
		private IDictionary GetMasterData(int category, int id)
		{
			// Only the four item categories are mapped. The chosen record's public fields are
			// copied by reflection into a dictionary keyed by field name, which is how callers
			// read description and name.
			object at 	= null;
			switch(category)
			{
			case (int)ItemCategory.ITEM:
				var itemData = Common.DataAccess.GameDataModule.GetData<Common.DataAccess.ItemMaster>("item_master");
				var item = Common.DataAccess.GameDataModule.Find<Common.DataAccess.ItemMaster>(itemData, element => element.id == id);
			 	at = item as object;
				break;
			case (int)ItemCategory.EVOLVE:
				var itemData2 = Common.DataAccess.GameDataModule.GetData<Common.DataAccess.EvolveMaster>("evolve_master");
				var item2 = Common.DataAccess.GameDataModule.Find<Common.DataAccess.EvolveMaster>(itemData2, element => element.id == id);
				at = item2 as object;
				break;
			case (int)ItemCategory.NET:
				var itemData3 = Common.DataAccess.GameDataModule.GetData<Common.DataAccess.netMaster>("net_master");
				var item3 = Common.DataAccess.GameDataModule.Find<Common.DataAccess.netMaster>(itemData3, element => element.id == id);
				at = item3 as object;
				break;
			case (int)ItemCategory.HOME:
				var itemData4 = Common.DataAccess.GameDataModule.GetData<Common.DataAccess.InteriorMaster>("interior_master");
				var item4 = Common.DataAccess.GameDataModule.Find<Common.DataAccess.InteriorMaster>(itemData4, element => element.id == id);
				at = item4 as object;
				break;
			}

			IDictionary result = new Dictionary<string, object>();
			FieldInfo[] fields = at.GetType().GetFields();
			if (fields != null) {
				foreach(var field in fields) {
					result [field.Name] = field.GetValue (at);
				}
			}
			return result;
		}

		/// <summary>
		/// 対象アイコンの大きさを設定
		/// </summary>
		/// <param name="image">アイコン</param>
		/// <param name="setSize">設定する大きさ</param>
		private void SetIconScale(Image image, Vector2 setSize)
		{
			// Scales by the longer side. A 300×150 sprite with target 210×210 gets factor 0.7,
			// sizeDelta 300×150, and shows as 210×105; a square or taller sprite uses the height
			// instead.
			if(null != image.sprite)
			{
				//	高さか横幅の長い方の、スプライトを拡張する率を取得する。
				float size = 0.0f;

				if(image.sprite.rect.width > image.sprite.rect.height)
				{
					size = setSize.x / image.sprite.rect.width;
				}
				else
				{
					size = setSize.y / image.sprite.rect.height;
				}
				//	対象の大きさを、スプライトの画像サイズと合わせて、縮小拡大する率を設定する。
				image.GetComponent<RectTransform>().sizeDelta = new Vector2(image.sprite.rect.width, 
																			image.sprite.rect.height);
				image.transform.localScale = new Vector3(size, size, 1.0f);
			}
		}

		/// <summary>
		/// アイコンスプライトの適応
		/// </summary>
		/// <param name="target"></param>
		/// <param name="spriteName"></param>
		/// <returns></returns>
		private IEnumerator SetTexture(Image target, string spriteName, Vector2 size, int category)
		{
			// An empty name or missing image ends at once. Otherwise the image is hidden, then
			// shown with the cached sprite and resized once the sprite arrives.
			if(null == target || string.IsNullOrEmpty(spriteName))
			{
				yield break;
			}
			// Stays hidden until a sprite is set, so rows never show a stale image.
			target.gameObject.SetActive(false);

						// キャッシュスプライトデータに対象のスプライトが取り込まれているか監視
						while(!cacheSpriteData.ContainsKey(spriteName))
						{
							// Polls once per frame and stops if the image has been destroyed
							// meanwhile.
							yield return null;
							// 監視中に破棄されていたら処理を離脱
							if(null == target)
							{
								yield break;
							}

							// そのアセットバンドルのアイテムのロードが終了している場合
							if((assetBundleLoadBitFlag & (uint)(1 << category)) > 0 &&
							   !cacheSpriteData.ContainsKey(spriteName))
							{
								// 破棄できるアイコンは破棄しておく(1屇目のフレーム前)
								target.gameObject.SetActive(false);
								// The category's bundle has finished (bit 1 << category, for
								// example bit 4 for NET) without supplying this sprite, so the
								// wait ends and the image stays hidden.
								yield break;
							}

							// アイテムの再登録
							if((assetBundleLoadBitFlag & (uint)(1 << category)) > 0 &&
							    cacheSpriteData.ContainsKey(spriteName) && 
							    null == cacheSpriteData[spriteName])
							{
								// After the category has loaded, a null entry is removed; the loop
								// then keeps going and ends at the check above.
								cacheSpriteData.Remove(spriteName);
							}
						}
						// 対象オブジェクトのアクティブ化
						target.gameObject.SetActive(true);
						// スプライトを適応
						target.sprite = cacheSpriteData[spriteName];
						// サイズを調整
						SetIconScale(target, size);
			yield break;
		}

		/// <summary>
		/// ガーリー交換タブ変更
		/// </summary>
		public void OnExchangeTab()
		{
			// Works only after a build has finished. StopAllCoroutines cancels this component's
			// pending list build, sprite loads and icon waits before the tab restyle and the
			// rebuild at page 0 with no sort.
			if(isListCreateFinish)
			{
				StopAllCoroutines();
				SwitchTab(TabState.EXCHANGE);
				StartCoroutine(DisplayList(0, SortType.NONE, TabState.EXCHANGE));
			}
		}

		/// <summary>
		/// ゴールドタブ変更
		/// </summary>
		public void OnGoldTab()
		{
			// Same steps as the exchange tab, for the GOLD list.
			if(isListCreateFinish)
			{
				StopAllCoroutines();
				SwitchTab(TabState.GOLD);
				StartCoroutine(DisplayList(0, SortType.NONE, TabState.GOLD));
			}
		}

		/// <summary>
		/// ガーリータブ変更
		/// </summary>
		public void OnGirlyTab()
		{
			if(isListCreateFinish)
			{
				// Same steps as the exchange tab, for the GIRLY list.
				StopAllCoroutines();
				SwitchTab(TabState.GIRLY);
				StartCoroutine(DisplayList(0, SortType.NONE, TabState.GIRLY));
			}
		}

		/// <summary>
		/// ガーリー課金タブ変更
		/// </summary>
		public void OnAccountingTab()
		{
			if(isListCreateFinish)
			{
				// Same steps as the exchange tab, for girlyProductList.
				StopAllCoroutines();
				SwitchTab(TabState.ACCOUNTING);
				StartCoroutine(DisplayList(0, SortType.NONE, TabState.ACCOUNTING));
			}
		}

		/// <summary>
		/// 各タブに必要な表示内容の切り替え
		/// </summary>
		/// <param name="setState"></param>
		private void SwitchTab(TabState setState)
		{
			//　タブリストがnullなら切り替えもくそもない
			if(tabList == null || setState == TabState.MAX_TAB)
			{
				return;
			}

			// 課金タブの時だけソートボタンを非表示に
			if(setState == TabState.ACCOUNTING)
			{
				// The sort button is hidden on the ACCOUNTING tab and shown on every other tab.
				sortButton.SetActive(false);
			} else {
				sortButton.SetActive(true);
			}

			// Unselected tabs take sibling indices counting down from Length−2 in array order.
			// With four tabs they get 2, 1 and 0, and the selected tab is moved after them.
			int index = tabList.Length-2;
			for(int i = 0; i < tabList.Length; i++)
			{
				// 次の状態に近いタブを表示させる
				if((int)setState == i)
				{
					// Selected tab: full colour, raised, taller label, outline in activeColor, and
					// its background shown.
					tabList[i].tab.color = COLOR_ACTIVE_TAB;
					tabList[i].tab.transform.SetSiblingIndex(tabList.Length+1);
					tabList[i].tab.transform.localPosition = new Vector3(tabList[i].tab.transform.localPosition.x, POSITION_Y_OFF_TAB, 0.0f);
					tabList[i].text.color = COLOR_ACTIVE_TAB;
					tabList[i].text.rectTransform.sizeDelta = new Vector2(200.0f, 110.0f);
					tabList[i].text.GetComponent<CircleOutLine>().effectColor = tabList[i].activeColor;
					tabList[i].background.SetActive(true);
					continue;
				}
					// Other tabs: dimmed, at y 0, shorter label, outline in iinactiveColor, and
					// their background hidden.
					tabList[i].tab.color = COLOR_INACTIVE_TAB;
					tabList[i].tab.transform.SetSiblingIndex(index);
					tabList[i].tab.transform.localPosition = new Vector3(tabList[i].tab.transform.localPosition.x, 0.0f, 0.0f);
					tabList[i].text.color = COLOR_INACTIVE_TAB;
					tabList[i].text.rectTransform.sizeDelta = new Vector2(200.0f, 85.0f);
					tabList[i].text.GetComponent<CircleOutLine>().effectColor = tabList[i].iinactiveColor;
					tabList[i].background.SetActive(false);
					index--;
			}
		}

		/// <summary>
		/// NONE returns the same list object and a null list returns null. Any other type keeps the
		/// entries whose lineup_type equals type − 1, so ITEM (2) keeps lineup_type 1, and entries
		/// without lineup_type are dropped.
		/// </summary>
		private IList ListSort(IList originalList, SortType type)
		{
			IList list = null;
			if(originalList != null)
			{
				// enumのNoneは0なのでそのまま返してよかろう
				if(type == SortType.NONE)
				{
					return originalList;
				}

				// 一応変換
				int convertToLineType = (int)type - 1;

				Func<IDictionary, bool> condition = (element) =>
				{
					if(element[KEY_LINE_UP_TYPE] != null &&
					   Convert.ToInt32(element[KEY_LINE_UP_TYPE]) == convertToLineType)
					{
						return true;
					}
					return false;
				};

				var select = from data in originalList.Cast<IDictionary>() where condition(data) select data;
				list = select.ToList();
			}
			return list;
		}

		/// <summary>
		/// ソートポップアップを表示する。
		/// </summary>
		public void OpenSortPopUp()
		{
			// Passes the current sort as a bit (NET, 3, becomes 8) and brings the popup to the
			// front.
			sortPopUp.SetActive(true);
			sortPopUp.GetComponent<SortController>().OpenSortPopUp(1 << (int)sortType);
			sortPopUp.transform.SetAsLastSibling();
		}

		/// <summary>
		/// ソートボタンをタッチしたときの処理
		/// SortControllerでbitFlagをつかって判断可能
		/// </summary>
		/// <param name="bitFlag"></param>
		public void StartSort(int bitFlag)
		{
			// Maps the popup's id to a SortType; an unknown id counts as NONE. It does nothing
			// while a build is running or when the sort is unchanged, and otherwise rebuilds the
			// current tab from page 0.
			SortType type = SortType.NONE;

			switch(bitFlag)
			{
			case (int)SortController.ID.ALL:
				type = SortType.NONE;
				break;
			case (int)SortController.ID.EVOLVE:
				type = SortType.EVOLVE;
				break;
			case (int)SortController.ID.ITEM:
				type = SortType.ITEM;
				break;
			case (int)SortController.ID.NET_MISSILE:
				type = SortType.NET;
				break;
			case (int)SortController.ID.FURNITURE:
				type = SortType.HOME;
				break;
			case (int)SortController.ID.GIRLY_PRODUCT:
				type = SortType.GIRLY_PRODUCT;
				break;
			}
		
			if(!isListCreateFinish || type == sortType)
			{
				return;
			}
		    
			StartCoroutine(DisplayList(0, type, state));
		}

		/// <summary>
		/// ページをめくるときの。
		/// </summary>
		public void OnPageButton()
		{
			// Rebuilds at the page held by pageController, keeping the current sort and tab.
			if(isListCreateFinish)
			{
			    StartCoroutine(DisplayList(pageController.page, sortType, state));
			}
		}

		/// <summary>
		/// 購入ボタン(アイテム購入)
		/// </summary>
		/// <param name="current">押下したリスト要素のコントローラ</param>
		public void OnButtonBuy(IDictionary current)
		{
			// リスト要素コントローラ
			ShopElementController shopElementController = current[KEY_CURRENT] as ShopElementController;

			// Entries with buyitemtype open the confirm popup. Entries with product_id and count
			// are real-money products, checked against the girly limit using the saved user_girly
			// value. Anything else throws.
			if(!Common.CommonUtil.IsEmpty(shopElementController.ShopItemData, KEY_BUY_TYPE))
			{
				// アイテム交換(ゴールド, ガーリー, アイテム交換)
				CreatePopUpConfirm(shopElementController);
				return;
			}
			else if(!Common.CommonUtil.IsEmpty(shopElementController.ShopItemData, "product_id") &&
					!Common.CommonUtil.IsEmpty(shopElementController.ShopItemData, "count"))
			{
				// ガーリー購入
				// オヤジ上限ガーリー数であるかチェック
				int setGirly = Convert.ToInt32 (shopElementController.ShopItemData ["count"]);
				// 所持ガーリー数 + 追加数が上限未満か
				if((PlayerPrefs.GetInt("user_girly") + setGirly) < LIMIT_HAS_GIRLY)
				{
					// 購入開始
					string id = Convert.ToString (shopElementController.ShopItemData ["product_id"]);
					// Starts the store purchase; a successful one calls CallBackPurchaseSucceed.
					Purchase.PurchaseOyajiGirly.instance.PurchaseStart (id, CallBackPurchaseSucceed);
				}
				else
				{
					// 上限超えポップアップ生成
					CreateLimitErrorPopUp();
				}

				return;
			}
			else
			{
				throw new Exception ("invalied shopItemData : " + (shopElementController.ShopItemData == null ? "null" : "Is"));
			}
		}

		/// <summary>
		/// ガーリー購入上限エラーポップアップ生成
		/// </summary>
		private void CreateLimitErrorPopUp()
		{
			// One-button popup parented under this object.
			GameObject createPopUpObject = Common.CommonUtil.Instance.ShowMsgPop(
				TEXT_LIMIT_COUNT,
				SIZE_FONT_POP_UP,
				false,
				null,
				this.gameObject,
				TextAnchor.MiddleLeft,
				null,
				true,
				string.Empty
				);
			createPopUpObject.transform.localScale = Vector3.one;
			createPopUpObject.transform.localPosition = Vector3.zero;
			WindowBase.WindowAppearanceAnim(createPopUpObject);
		}

		/// <summary>
		/// 購入確認を表すの生成
		/// </summary>
		/// <param name="onElement">交換内容</param>
		private void CreatePopUpConfirm(ShopElementController onElement)
		{
			if(null == onElement)
			{
				return;
			}

			// 押下した要素のデータを保持。API結果通信用
			selectShopElementController = onElement;
			// The element is kept in selectShopElementController for StartShopBuyDataAPI. The
			// message lists item name, quantity and what will be spent.
			StringBuilder strBulder = new StringBuilder();
			// line_up_type
			int setLineType = 0;
			if(!Common.CommonUtil.IsEmpty(onElement.ShopItemData, KEY_LINE_UP_TYPE))
			{
				setLineType = Convert.ToInt32(onElement.ShopItemData[KEY_LINE_UP_TYPE]);
			}
			
			// 取得アイテム名
			string setItemName = (!Common.CommonUtil.IsEmpty(onElement.ShopItemData, KEY_ITEM_NAME)) ?
									  Convert.ToString(onElement.ShopItemData[KEY_ITEM_NAME]) :
									  string.Empty;
			
			// price
			int setPrice = 0;
			if(!Common.CommonUtil.IsEmpty(onElement.ShopItemData, KEY_PRICE))
			{
				setPrice = Convert.ToInt32(onElement.ShopItemData[KEY_PRICE]);
			}
			
			// 消費項目
			string useItemName = string.Empty;
			if(!Common.CommonUtil.IsEmpty(onElement.ShopItemData, KEY_BUY_TYPE))
			{
				switch(Convert.ToInt32(onElement.ShopItemData[KEY_BUY_TYPE]))
				{
				case (int)PriceType.EXCHANGE:
					// ガーリー交換
					IDictionary itemData = GetMasterData(setLineType, 
														 Convert.ToInt32(onElement.ShopItemData[KEY_SWAP_ID]));

					// The total spent is quantity × price, so 3 × 50 = 150 of the swap item. Its
					// name comes from the master record for lineup_type and swap_id.
					useItemName = "消費アイテム\n" +
						Convert.ToString(itemData[KEY_ITEM_NAME]) +
							"\n" + (onElement.ItemCount * setPrice).ToString() + "個";
					break;

				// The {0:#,0} format adds thousands separators, so 12500 becomes 12,500.
				case (int)PriceType.GIRLY:
					// ガーリー
					useItemName = "消費ガーリー\n" 
						+  string.Format("{0:#,0}", (onElement.ItemCount * setPrice)) + "個";
					break;	

				case (int)PriceType.GOLD:
					// ゴールド
					useItemName = "消費ゴールド\n"
						+  string.Format("{0:#,0}",(onElement.ItemCount * setPrice));
					break;
				}
			}

			// フォーマットへ文字入力
			strBulder.Append(setItemName + "を\n"
				+ string.Format("{0:#,0}", onElement.ItemCount) + "個購入しますか？\n\n");
			strBulder.Append(useItemName);

			// The confirm button calls StartShopBuyDataAPI; the popup is parented under this
			// object's parent.
			GameObject createPopUpObject = Common.CommonUtil.Instance.ShowMsgPop(
				strBulder.ToString(),
				SIZE_FONT_POP_UP,
				true,
				StartShopBuyDataAPI,
				this.transform.parent.gameObject,
				TextAnchor.MiddleCenter,
				null,
				true, 
				"購入確認"
				);
			WindowBase.WindowAppearanceAnim(createPopUpObject);
		} 
	    #endregion PUBLIC_METHOD

	    #region API
		/// <summary>
		/// 所持アイテムリストAPI発行
		/// </summary>
		private void StartHasItemListApi()
		{
			// Requests the player's data and owned items. Start, ReloadUserData and the restore
			// path use it.
			IDictionary sendData = new Dictionary<string, object>()
			{
				{"user_id", PlayerPrefs.GetString("user_id")},
			};
			
			ApiAccess.ApiRequest apiRequest = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.USER_DATA, sendData, CallBackUserData);
			ApiAccess.ApiModule.ModuleInstance.AccessStart(apiRequest);
		}

		/// <summary>
		/// 所持アイテムデータ取得APIコールバック
		/// </summary>
		/// <param name="receiveData">受信データ</param>
		/// <returns></returns>
		private IEnumerator CallBackUserData(IDictionary receiveData)
		{
			// 所持進化ラン
			if (!Common.CommonUtil.IsEmpty (receiveData, KEY_HAS_EVOLVE_LIST)) {
				// Only lists found in the response replace stored ones, so an earlier list stays
				// when a key is missing.
				hasItemData [KEY_HAS_EVOLVE_LIST] = receiveData [KEY_HAS_EVOLVE_LIST] as IList;
			}

			// 所持インテリア
			if (!Common.CommonUtil.IsEmpty (receiveData, KEY_HAS_INTERIOR_LIST)) {
				hasItemData [KEY_HAS_INTERIOR_LIST] = receiveData [KEY_HAS_INTERIOR_LIST] as IList;
			}

			// 所持支援アイテム
			if (!Common.CommonUtil.IsEmpty (receiveData, KEY_HAS_ITEM_LIST)) {
				hasItemData [KEY_HAS_ITEM_LIST] = receiveData [KEY_HAS_ITEM_LIST] as IList;
			}

			// 所持ミサイル
			if (!Common.CommonUtil.IsEmpty (receiveData, KEY_HAS_NET_LIST)) {
				hasItemData [KEY_HAS_NET_LIST] = receiveData [KEY_HAS_NET_LIST] as IList;
			}

			// ユーザーデータ
			if (!Common.CommonUtil.IsEmpty (receiveData, "user_data")) {
				// user_data arrives as a list, and its first element becomes userData.
				userData = (receiveData ["user_data"] as IList) [0] as IDictionary;	
			}

			yield break;
		}

		/// <summary>
		/// ガーリー商品データ取得APIコールバック
		/// </summary>
		/// <param name="receiveData"></param>
		/// <returns></returns>
		private IEnumerator CallBackShopGirlyProductAPI(IDictionary receiveData)
		{
			// ガーリー商品リストデータのセット
			if(! Common.CommonUtil.IsEmpty(receiveData, "girly_data"))
			{
				// Kept only when girly_data is returned, otherwise the previous list stays.
				girlyProductList = receiveData["girly_data"] as IList;
			}

			yield break;
		}

		/// <summary>
		/// ショップデータ取得APIコールバック
		/// </summary>
		/// <param name="receiveData"></param>
		/// <returns></returns>
		private IEnumerator CallBackShopDataAPI(IDictionary receiveData)
		{
			// Stores each lineup list found in the response. It runs at start and after every
			// successful purchase.
			if(!Common.CommonUtil.IsEmpty(receiveData, KEY_ITEM))
			{
				shopData[KEY_ITEM] = receiveData[KEY_ITEM] as IList;
			}

			if(!Common.CommonUtil.IsEmpty(receiveData, KEY_GOLD))
			{
				shopData[KEY_GOLD] = receiveData[KEY_GOLD] as IList;
			}			

			if(!Common.CommonUtil.IsEmpty(receiveData, KEY_GIRLY))
			{
				shopData[KEY_GIRLY] = receiveData[KEY_GIRLY] as IList;
			}

			// Restyles the tabs, then rebuilds the current tab at the current page and sort. This
			// first call is what sets isListCreateFinish.
			SwitchTab(state);
			
			StartCoroutine(DisplayList(pageController.page, sortType, state));

			// Clears the fade's loading state once the lineup has arrived.
			FadeBase.Instance.LoadingOn = false;
			yield break;
		}
		#endregion API

		/// <summary>
		/// ショッピングAPI発行
		/// </summary>
		public void StartShopBuyDataAPI()
		{
			// Needs a remembered row whose entry has an id.
			if(null == selectShopElementController ||
			   Common.CommonUtil.IsEmpty(selectShopElementController.ShopItemData, KEY_ID))
			{
				return;
			}

			// 所持金格納
			int hasMoney = 0;
			// The balance depends on the tab: owned swap items, paid plus free girly, or gold.
			// ACCOUNTING leaves 0.
			switch(state)
			{
			case TabState.EXCHANGE:
				hasMoney = selectShopElementController.HasExchangeCount;
				break;
			case TabState.GIRLY:
				hasMoney = Convert.ToInt32(userData["toll_girly"]) + Convert.ToInt32(userData["free_girly"]);
				break;
			case TabState.GOLD:
				hasMoney = Convert.ToInt32(userData["money"]);
				break;
			}

			// Compares against quantity × price. Buying 2 at 300 with 500 on hand (600 > 500)
			// shows the shortage popup instead of sending the request.
			if(hasMoney < (selectShopElementController.ItemCount * selectShopElementController.Price))
			{
				// 表示されるのはガーリー交換の時に不足しているアイテム名になる
				string useItemName = string.Empty;
				if(!Common.CommonUtil.IsEmpty(selectShopElementController.ShopItemData, KEY_BUY_TYPE))
				{
					switch(Convert.ToInt32(selectShopElementController.ShopItemData[KEY_BUY_TYPE]))
					{
					case (int)PriceType.EXCHANGE:
						// ガーリー交換
						int lineType = Convert.ToInt32(selectShopElementController.ShopItemData[KEY_LINE_UP_TYPE]);
						IDictionary itemData = GetMasterData(lineType, 
														   Convert.ToInt32(selectShopElementController.ShopItemData[KEY_SWAP_ID]));
						useItemName = Convert.ToString(itemData[KEY_ITEM_NAME]);
						break;
					case (int)PriceType.GIRLY:
						// ガーリー
						useItemName = "ガーリー";
						break;
					case (int)PriceType.GOLD:
						// ゴールド
						useItemName = "ゴールド";
						break;
					default:
						break;
					}
				}

				// Shortage popup with no callback and a null parent.
				GameObject createPopUpObject = Common.CommonUtil.Instance.ShowMsgPop(
					useItemName + TEXT_SHORTAGE, 
					SIZE_FONT_POP_UP,
					false,
					null,
					null,
					TextAnchor.MiddleLeft,
					null,
					true,
					string.Empty
					);
				WindowBase.WindowAppearanceAnim(createPopUpObject);
			}
			else
			{
				//	パラメータを設定し、APIに商品の購入を要求する。
				IDictionary sendData = new Dictionary<string, object>()
				{
					{"shop_id", Convert.ToInt32(selectShopElementController.ShopItemData[KEY_ID])},
					{"user_id", PlayerPrefs.GetString("user_id")},
					{"num", selectShopElementController.ItemCount},
				};

				// Sends shop id, user id and quantity; the result goes to CallBackShopBuyData.
				ApiAccess.ApiRequest apiRequest = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.SHOP_BUY_DATA, sendData, CallBackShopBuyData);
				ApiAccess.ApiModule.ModuleInstance.AccessStart(apiRequest);
			}
		}

		/// <summary>
		/// APIの購入アイテムデータ結果を表示するポップアップを表示し、購入したアイテムの結果によって更新処理をする。
		/// </summary>
		/// <returns></returns>
		public IEnumerator CallBackShopBuyData(IDictionary receiveData)
		{
			//	ポップアップがまだ読み込まれていなければ読み込みし表示。
			if(null == popUpResult)
			{
				// The result popup is loaded from Resources on the first use and reused
				// afterwards.
				popUpResult = GameObject.Instantiate(Resources.Load(RESOURCE_POP_UP_RESULT)) as GameObject;
				popUpResult.transform.SetParent(this.transform.parent);
				popUpResult.transform.localScale = Vector3.one;
				popUpResult.transform.localPosition = Vector3.zero;
			}
			else
			{
				popUpResult.SetActive(true);
			}

			//	購入したので、結果を表示する。
			if(!Common.CommonUtil.IsEmpty(receiveData, "buy_result") && Convert.ToBoolean (receiveData ["buy_result"]))
			{
				// On success it plays the buy sound and waits for ReloadUserData, then re-requests
				// the lineup so counts and the list are rebuilt.
				Common.AudioManager.Instance.Play(SE_BUY, false);
				popUpResult.transform.FindChild("TextTitle").GetComponent<Text>().text = "購入完了";
				popUpResult.transform.FindChild("TextMessage").GetComponent<Text>().text = "購入しました。";

				//	所持品データも一緒にリロードする。
				yield return StartCoroutine(ReloadUserData());

				IDictionary sendData = new Dictionary<string, object>()
				{
					{"user_id", PlayerPrefs.GetString("user_id")},
				};
				
				ApiAccess.ApiRequest request = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.SHOP_SHOP_DATA, sendData, CallBackShopDataAPI);
				ApiAccess.ApiModule.ModuleInstance.AccessStart(request);
			}
			//	ミサイルか家具を、所持していて購入できなかった。
			else
			{
				// On failure it shows buy_str when the server sends one, otherwise a generic
				// message.
				popUpResult.transform.FindChild("TextTitle").GetComponent<Text>().text = "購入失敗";

				if(!Common.CommonUtil.IsEmpty(receiveData, KEY_BUY_STR))
				{
					popUpResult.transform.FindChild("TextMessage").GetComponent<Text>().text = Convert.ToString(receiveData[KEY_BUY_STR]);
				}
				else
				{
					popUpResult.transform.FindChild("TextMessage").GetComponent<Text>().text = "購入できませんでした。";
				}
			}

			WindowBase.WindowAppearanceAnim(popUpResult);
			yield break;
		}

		/// <summary>
		/// ガーリー購入課金成功
		/// </summary>
		public void CallBackPurchaseSucceed()
		{
			// 購入成功時、メッセージを作って CallBackShopBuyData を読んで成功した風にして処理する
			// 結果を表示する。
			IDictionary msg = new Dictionary<string, object>();
			// Builds a success result so a store purchase takes the same path as a shop purchase,
			// including the data and lineup reload.
			msg ["buy_result"] = true;
			StartCoroutine (CallBackShopBuyData (msg));
		}
		/// <summary>
		/// Restore callback given to the purchase module in DisplayList: reloads user data and
		/// shows a confirmation popup on top.
		/// </summary>
		public void CallBackRestoreSucceed()
		{
			StartCoroutine(ReloadUserData());
			Common.CommonUtil.Instance.ShowMsgPop(
				"未反映のガーリーを反映しました。",
				40,
				false,
				null,
				this.transform.parent.gameObject,
				TextAnchor.MiddleCenter,
				null,
				true, 
				"反映完了"
				).transform.SetAsLastSibling();
		}

		/// <summary>
		/// Reloads the header data, waits a frame, then re-requests owned items and user data.
		/// </summary>
		private IEnumerator ReloadUserData()
		{
			HeaderManager.ReLoadUserData();
			yield return null;
			StartHasItemListApi();
		}

		// アセットバンドルをロードしてそれから必要要素を登録をするコルーチン
		#region AssetBundleMethod
		/// <summary>
		/// 表示ページ分のスプライトをアセットバンドルからロードする
		/// </summary>
		/// <param name="displayList"></param>
		/// <returns></returns>
		private IEnumerator AssetBundleLoadSprite(IList displayList)
		{
			//　ビットフラグの初期化
			assetBundleLoadBitFlag = 0;

			// 表示リストがnullだったら
			if(displayList == null)
			{
				// ビットフラグのオン
				assetBundleLoadBitFlag = ~assetBundleLoadBitFlag;
				// With no list, every bit is set (~0), so any waiting SetTexture finds its
				// category done and stops.
				yield break;
			}

			// 一時的なスプライト情報格納リスト
			Dictionary<string, List<string>> tmpAssetBundleLoadData = new Dictionary<string, List<string>>();

			//リストのデータを取るための一時変数をnullでインスタンス化
			IDictionary data 			= null;
			// Collects, for the current page only, each item-icon and price-icon name not already
			// cached, grouped by bundle name without duplicates. Each bundle is then loaded in
			// turn.
			string assetBundleName		= string.Empty;
			string spriteName 			= string.Empty;
			string priceIconName		= string.Empty;

			int count = 0;
			// Same page range as CreateList, so only the visible rows' sprites are requested.
			int index = MAX_LIST * pageController.page;
			while(index < displayList.Count && count < MAX_LIST)
			{
				data = displayList[index] as IDictionary;

				// Real-money products use the girly master by id; other entries use lineup_type
				// and item_id.
				if(!Common.CommonUtil.IsEmpty(data, "product_id"))
				{
					// ガーリー商品ならガーリー系のアセットバンドルから持ってくるように名前をセット
					spriteName = GetItemIconPath((int)ItemCategory.GIRLY_PRODUCT, Convert.ToInt32(data[KEY_ID]));
				}
				else if(!Common.CommonUtil.IsEmpty(data, KEY_ITEM_ID))
				{
					spriteName = GetItemIconPath(Convert.ToInt32(data[KEY_LINE_UP_TYPE]), Convert.ToInt32(data[KEY_ITEM_ID]));
				}
				else
				{
					spriteName = string.Empty;
				}

				// すでにスプライトがキャッシュに入っていたら必要がないので排除
				if(!string.IsNullOrEmpty(spriteName) && 
				   !cacheSpriteData.ContainsKey(spriteName))
				{
					// GetAssetBundleName also registers the bundle's category in
					// loadAssetBundleCategory, which the load loop below depends on.
					if(!Common.CommonUtil.IsEmpty(data, "product_id"))
					{
						assetBundleName = GetAssetBundleName((int)ItemCategory.GIRLY_PRODUCT);
					} else if(!Common.CommonUtil.IsEmpty(data, KEY_LINE_UP_TYPE))
					{
						// 取得したアイテムのライン確認を行い、それに合わせたアセットバンドルのリストに要素を追加
						assetBundleName = GetAssetBundleName(Convert.ToInt32(data[KEY_LINE_UP_TYPE]));
					}

					if(!tmpAssetBundleLoadData.ContainsKey (assetBundleName))
					{
						tmpAssetBundleLoadData[assetBundleName] = new List<string>();
					}
					
					if(!tmpAssetBundleLoadData[assetBundleName].Contains(spriteName))
					{
						tmpAssetBundleLoadData[assetBundleName].Add(spriteName);
					}
				}

				// Products use the yen icon; other entries take the icon for their buy type.
				if(!Common.CommonUtil.IsEmpty(data, "product_id"))
				{
					// ガーリー商品なら金額が表示ではなく課金表示
					priceIconName = GetPriceIconPath((int)PriceType.MONEY, 0, 0);
				} else if(!Common.CommonUtil.IsEmpty(data, KEY_BUY_TYPE) && !Common.CommonUtil.IsEmpty(data, KEY_LINE_UP_TYPE) && !Common.CommonUtil.IsEmpty(data, KEY_ITEM_ID))
				{
					// 適応条件は、ガーリー商品以外ページ内のリストの要素の中に、購入タイプ、アイテムタイプ、アイテムIDが入っていること
					priceIconName = GetPriceIconPath(Convert.ToInt32(data[KEY_BUY_TYPE]), 
													 Convert.ToInt32(data[KEY_LINE_UP_TYPE]), 
													 Convert.ToInt32(data[KEY_SWAP_ID]));
				}

				// Exchange price icons join the item category's bundle. Girly, gold and yen icons
				// join the GIRLY bundle.
				if(!string.IsNullOrEmpty(priceIconName) && 
				   !cacheSpriteData.ContainsKey(priceIconName))
				{
					if(!Common.CommonUtil.IsEmpty(data, KEY_BUY_TYPE) &&
					   Convert.ToInt32(data[KEY_BUY_TYPE]) == (int)PriceType.EXCHANGE)
					{
						// 購入タイプが交換の場合交換アイテムに対しての表示なので、交換アイテムのアセットバンドルを落とすようにセット
						if(!Common.CommonUtil.IsEmpty(data, KEY_LINE_UP_TYPE))
						{
							assetBundleName = GetAssetBundleName(Convert.ToInt32(data[KEY_LINE_UP_TYPE]));
						}

						if(!tmpAssetBundleLoadData.ContainsKey (assetBundleName))
						{
							tmpAssetBundleLoadData[assetBundleName] = new List<string>();
						}
						
						if(!tmpAssetBundleLoadData[assetBundleName].Contains(priceIconName))
						{
							tmpAssetBundleLoadData[assetBundleName].Add(priceIconName);
						}
					} else {
						// This branch calls no GetAssetBundleName, so it registers the GIRLY
						// category itself.
						if(!tmpAssetBundleLoadData.ContainsKey(Common.CommonConst.ASSET_BUNDLE_NAMES["GIRLY"]))
						{
							tmpAssetBundleLoadData[Common.CommonConst.ASSET_BUNDLE_NAMES["GIRLY"]] = new List<string>();
							loadAssetBundleCategory[Common.CommonConst.ASSET_BUNDLE_NAMES["GIRLY"]] = (int)ItemCategory.GIRLY_PRODUCT;
						}
						
						if(!tmpAssetBundleLoadData[Common.CommonConst.ASSET_BUNDLE_NAMES["GIRLY"]].Contains(priceIconName))
						{
							tmpAssetBundleLoadData[Common.CommonConst.ASSET_BUNDLE_NAMES["GIRLY"]].Add(priceIconName);
						}
					}
				}

				// Yields after every third entry while scanning.
				if(count != 0 && count % LIMIT_CREATE_PER_FRAM == 0)
				{
					yield return null;
				}

				index++;
				count++;
			}

			// ロード開始(おおよそここで止まるのがデフォルト)
			DisplayIndicator(true);
			// Bundles load one after another. loadingItemCategory is set before each, and
			// ReceiveLoadSprite copies it as soon as the callback starts it.
			LoadAssetBundle loadAssetBundle = new LoadAssetBundle();
			foreach(string key in tmpAssetBundleLoadData.Keys)
			{
				loadingItemCategory = loadAssetBundleCategory[key];
				yield return StartCoroutine(loadAssetBundle.LoadSetSingleSprite(key, 
																				tmpAssetBundleLoadData[key], 
																				CallBackAssetBundleLoadSingleSprite));
			}
			// Hides the indicator after the last bundle.
			DisplayIndicator(false);
		}

		/// <summary>
		/// レベル別カテゴリから複製カテゴリからアセットバンドル名を取得
		/// ※上位カテゴリから繋がり方によって変動する
		/// </summary>
		/// <param name="category">バンドル別カテゴリ</param>
		/// <returns>アセットパック名</returns>
		private string GetAssetBundleName(int category)
		{
			// レベル別カテゴリから上位カテゴリでアセットバンドルカテゴリーに繋げるのも考えたけど、上位カテゴリの都合で
			// バンドル別カテゴリに合わせると再利用性があるのでこっちで実装。
			string result = string.Empty;
			// Returns the bundle name for a category and records name → category in
			// loadAssetBundleCategory. An unknown category returns an empty string and records
			// nothing.
			switch(category)
			{
			case (int)ItemCategory.EVOLVE:
				result 	= Common.CommonConst.ASSET_BUNDLE_NAMES["EVOLVE_ITEM"];
				loadAssetBundleCategory[Common.CommonConst.ASSET_BUNDLE_NAMES["EVOLVE_ITEM"]] = (int)ItemCategory.EVOLVE;
				break;
			case (int)ItemCategory.ITEM:
				result 	= Common.CommonConst.ASSET_BUNDLE_NAMES["SUPPORT_ITEM_SINGLE"];
				loadAssetBundleCategory[Common.CommonConst.ASSET_BUNDLE_NAMES["SUPPORT_ITEM_SINGLE"]] = (int)ItemCategory.ITEM;
				break;
			case (int)ItemCategory.NET:
				result 	= Common.CommonConst.ASSET_BUNDLE_NAMES["NET_SINGLE"];
				loadAssetBundleCategory[Common.CommonConst.ASSET_BUNDLE_NAMES["NET_SINGLE"]] = (int)ItemCategory.NET;
				break;
			case (int)ItemCategory.HOME:
				result 	= Common.CommonConst.ASSET_BUNDLE_NAMES["INTERIOR"];
				loadAssetBundleCategory[Common.CommonConst.ASSET_BUNDLE_NAMES["INTERIOR"]] = (int)ItemCategory.HOME;
				break;
			case (int)ItemCategory.GIRLY_PRODUCT:
				result 	= Common.CommonConst.ASSET_BUNDLE_NAMES["GIRLY"];
				loadAssetBundleCategory[Common.CommonConst.ASSET_BUNDLE_NAMES["GIRLY"]] = (int)ItemCategory.GIRLY_PRODUCT;
				break;
			}

			return result;
		}
		#endregion AssetBundleMethod
		// アセットバンドルロードコールバック
		/// <summary>
		/// シングルスプライトロード関数
		/// </summary>
		/// <param name="spriteList">ロードしたスプライトのリスト</param>
		private void CallBackAssetBundleLoadSingleSprite(List<Sprite> spriteList)
		{
			// Hands the loaded sprites to a coroutine so they can be cached over several frames.
			StartCoroutine(ReceiveLoadSprite(spriteList)); 
		}

		/// <summary>
		/// ロードしたスプライトの情報を格納抜き終わるまで次のカテゴリへ移行しないコルーチン
		/// </summary>
		/// <param name="setSpriteList">スプライトリスト</param>
		/// <returns></returns>
		private IEnumerator ReceiveLoadSprite(List<Sprite> setSpriteList)
		{
			// Copies the category first, because loadingItemCategory changes when the next bundle
			// starts.
			int category = loadingItemCategory;
		
			if(setSpriteList != null)
			{
				int count = 0;
				foreach(Sprite sprite in setSpriteList)
				{
					if(null != sprite &&
					   !cacheSpriteData.ContainsKey(sprite.name))
					{
						// Keyed by sprite name. The first sprite stored under a name is kept, and
						// null sprites are skipped.
						cacheSpriteData[sprite.name] = sprite;
					}

					count++;

					if(count != 0 && count % LIMIT_CREATE_PER_FRAM == 0)
					{
						// Yields after every third sprite.
						yield return null;
					}
				}
			}
			
			// アイテムロード終了フラグ
			uint flag = (uint)1 << category;
			// Marks the category done, for example HOME (3) sets bit 8. A null list still sets it,
			// so SetTexture calls waiting on that category stop.
			assetBundleLoadBitFlag = assetBundleLoadBitFlag | flag;
		}

		#region Indicator

		private void InitializeIndicator()
		{
			// Makes the indicator 1.1 times the grandparent's size, so 1000×600 becomes 1100×660.
			Vector2 parentScale					= this.transform.parent.parent.GetComponent<RectTransform>().sizeDelta;
			indicator.GetComponent<RectTransform>().sizeDelta = parentScale * 1.1f;
		}

		private void DisplayIndicator(bool visibleFlag)
		{
			// 表示状態が違うならば代入してから、回転処理
			if(indicator.gameObject.activeSelf != visibleFlag)
			{
				// Acts only when visibility changes, so repeated calls do not restart the
				// animation.
				indicator.gameObject.SetActive(visibleFlag);
				
				if(visibleFlag)
				{
					indicator.StartAnimation();
				}
				else
				{
					indicator.StopAnimation();
				}
			}
		}

		#endregion Indicator

		#region INNER_CLASS

		/// <summary>
		/// Serializable, so tabList can be filled in the Unity inspector. SwitchTab uses
		/// activeColor and iinactiveColor for the label outline.
		/// </summary>
		[Serializable]
		public class TabObject
		{
			public Image tab;
			public GameObject background;
			public Text text; 
			public Color activeColor 	= Color.white;
			public Color iinactiveColor = Color.white;
		}
		#endregion INNER_CLASS
	}	

}
