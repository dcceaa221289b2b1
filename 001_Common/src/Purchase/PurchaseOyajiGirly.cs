/*
 * Runs in-app purchases of consumable products through a Unity IAP wrapper and a game server. A
 * purchase first asks the server for reservations (temporary buy ids) for one product. The
 * Purchase coroutine then buys the first matching reservation through the store and cancels the
 * rest on the server, one at a time, waiting on the nextReservation flag that API callbacks set.
 * When the store reports success, the receipt and buy id go to the server, and the store
 * transaction is completed only after the server accepts it. Store successes that arrive with no
 * purchase in flight are queued and sent one by one by ReflectReceiptToSever, which waits on
 * nextReceipt and first finds or requests a buy id for each; failures show popups offering a retry
 * or a return to the title scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityPurchase;
using ApiAccess;
using Common;

namespace Purchase
{
	/// <summary>
	/// Singleton MonoBehaviour that lives on a GameObject named NAME, built from the
	/// RESOURCE_PURCHASE prefab when no such object exists yet.
	/// </summary>
	public class PurchaseOyajiGirly : MonoBehaviour 
	{
		#region Constant
		private const string RESOURCE_PURCHASE = "Purchase/Purchase";
		private const string NAME = "Purchase";
		private const string GOOGLE_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";   

		/// <summary>
		/// Keys of the server request and response dictionaries; a reservation reply is used only
		/// when KEY_BUY_RESULT is 0 and KEY_BUY_LIST is not empty.
		/// </summary>
		private const string KEY_PRODUCT_ID			= "product_id";
		private const string KEY_ID 						= "id";
		private const string KEY_BUY_LIST				= "buygirlytmp_info";
		private const string KEY_BUY_DATE				= "buydate";
		private const string KEY_BUY_TMP_ID			= "buy_tmpid";
		private const string KEY_BUY_RESULT			= "buygirlytmp_result";

		private const string RESOURCE_INDICATOR_OBJECT = "Prefab/UI/Common/Indicator";
		#endregion
		#region PrivateValue
		private string productId  = string.Empty;
		/// <summary>
		/// Latest reservation list from the server, replaced by every reservation callback; null
		/// until the first reply, and null again if a reply's list is empty.
		/// </summary>
		private List<PurchaseReservation> purchaseReservationList = null;
		private GameObject indicator										= null;
		private GameObject msgPopUp											= null;
		/// <summary>
		/// Reservation whose store purchase is in flight; OnPurchaseSuccessEvent treats a success
		/// that arrives while this is null as an earlier unfinished transaction and queues it.
		/// </summary>
		private PurchaseReservation purchaseReservation 	= null;
		/// <summary>
		/// Holds the bought product between the store success and the server reply, so
		/// CallBackShopBuyGirlyApi can complete it.
		/// </summary>
		private Product purchaseProduct 									= null;
		/// <summary>
		/// nextReceipt releases ReflectReceiptToSever's wait, isExecuteReflectReceipt stops a
		/// second copy of that coroutine from starting, and nextReservation releases Purchase's
		/// wait.
		/// </summary>
		private bool nextReceipt													= false;
		private bool isExecuteReflectReceipt							= false;
		private bool nextReservation											= false;
		/// <summary>
		/// Queue of store products waiting to be reflected on the server; every restoration
		/// callback and both retry methods work on element 0, the one being processed.
		/// </summary>
		private List<PurchaseReservation> reflectReservationList = new List<PurchaseReservation>();

		[SerializeField] private UnityPurchase.UnityIAP unityIAP	= null;
		
		/// <summary>
		/// Set when at least one queued receipt gets a SUCCESS reply, so restoreSuccessAction runs
		/// once when the queue empties; SetProductList resets it.
		/// </summary>
		private bool isSuccessReflectReceipt = false;

		public class PopUpMessage
		{
			public const string TITLE_SUCCESS = "購入完了";
			public const string TITLE_API_FAILED = "通信エラー";
			public const string TITLE_PURCHASE_FAILED = "購入失敗";
			public const string TITLE_REFLECT = "反映完了";

			public const string RETRY = "もう一度通信しますか？";
			public const string ERROR_CODE = "\n\nErrorCode:{0}";

			public const string SUCCESS_PURCHASE = "購入しました。";
			public const string SUCCESS_REFLECT_RECEIPT = "未反映のガーリーを反映しました。";
			public const string FAILED_PURCHASE = "購入に失敗しました。";
			public const string INVALID_RECEIPT = "レシートが不正です。\nもう一度通信しますか？\n\nErrorCode:{0}";
			public const string NOT_CONECT_TO_NETWORK = "ネットワークに接続できません。\nもう一度通信しますか？";
			public const string USER_CANCEL = "キャンセルしました。";
			public const string FAILED_RESTORATION = "未反映の購入結果の反映に失敗しました。";
			public const string FAILED_PAYMENT_RESTROCTION = "端末の課金機能をオンにし、アプリを再起動してから、もう一度お試しください。";
		}
		#endregion

		private static PurchaseOyajiGirly m_instance  = null;
		#region Accessor
		/// <summary>
		/// Lazily resolves the singleton by finding an existing object, otherwise instantiating the
		/// prefab, then getting or adding the component; OnDestroy clears the cache, so the next
		/// access looks everything up again.
		/// </summary>
		public static PurchaseOyajiGirly instance
		{
			get
			{
				if(null == m_instance)
				{
					GameObject baseObj = GameObject.Find(NAME);
					if(null == baseObj)
					{
						baseObj = Instantiate(Resources.Load(RESOURCE_PURCHASE)) as GameObject;
						baseObj.name = NAME;
					}

					m_instance = baseObj.GetComponent<PurchaseOyajiGirly>();
					if(null == m_instance)
					{
						m_instance = baseObj.AddComponent<PurchaseOyajiGirly>();
					}
				}

				return m_instance;
			}
		}

		/// <summary>
		/// Reset at the start of each Purchase run and set when the server accepts a receipt; it
		/// decides whether finishSuccessAction is invoked at the end of the run.
		/// </summary>
		public bool IsSuccess
		{
			get;
			private set;
		}
		#endregion

		#region Enum
		/// <summary>
		/// Values compared with the server's "buygirly_result": the normal flow accepts SUCCESS or
		/// REGISTERED_RECEIPT, the restoration flow also accepts PROCESSED_RECEIPT_REGOSTRATOON,
		/// and any other value brings up an error popup.
		/// </summary>
		public enum BuyGirlyState
		{
			SUCCESS									= 0,
			RECEIPT_REGISTER				= 11,
			STORE_CHECK							= 21,
			GALBOA_CHECK						= 31,
			GIRLY_UPDATE						= 40,
			PROCESSED_RECEIPT_REGOSTRATOON	= 41,
			BUY_TMP_ID						= 51,
			REGISTERED_RECEIPT				= 61,
			NONE_STATE							= 99,
		}
		#endregion
		/// <summary>
		/// Falls back to a UnityIAP component on the same GameObject when the serialized field was
		/// not assigned.
		/// </summary>
		private void Awake()
		{
			if(null == unityIAP)
			{
				unityIAP = this.GetComponent<UnityIAP>();
			}
		}

		/// <summary>
		/// Clearing m_instance here lets the instance accessor build or find a fresh object after
		/// this one is destroyed.
		/// </summary>
		private void OnDestroy()
		{
			if(null != indicator)
			{
				DeleteIndicator();
			}
			
			if(null != purchaseReservationList)
			{
				purchaseReservationList.Clear();
				purchaseReservationList = null;
			}

			if(null != reflectReservationList)
			{
				reflectReservationList.Clear();
				reflectReservationList = null;
			}

			purchaseReservation = null;

			msgPopUp = null;

			restoreSuccessAction = null;

			reflectReservationList = null;
			
			productId = null;

			unityIAP = null;

			finishSuccessAction = null;

			reflectionAction = null;

			m_instance = null;
		}

		#region Function
		/// <summary>
		/// Builds one consumable ProductDefinition per entry, using product_id as both the id and
		/// the store-specific id, or an empty string when the key is missing. For example, two
		/// entries give two definitions, and the indicator stays up until an initialization
		/// callback. A null or empty list changes nothing, including the stored callbacks.
		/// </summary>
		public void SetProductList(IList productList, UnityAction setReflectionAction, UnityAction setRestoreCallback = null)
		{
			if(null != productList)
			{
				List<ProductDefinition> productDefinitionList = new List<ProductDefinition>();
				
				string key = null;
				string productId = null;
				
				IDictionary productInfo = null;
				
				for(int i = 0; i < productList.Count; ++i)
				{
					productInfo = productList[i] as IDictionary;
					productId = CommonUtil.IsEmpty(productInfo, KEY_PRODUCT_ID) == true ? string.Empty : Convert.ToString(productInfo[KEY_PRODUCT_ID]);
					key = productId;
					productDefinitionList.Add(new ProductDefinition(key, productId, ProductType.Consumable));
				}
				
				if(0 < productDefinitionList.Count)
				{
					reflectionAction = setReflectionAction;
					restoreSuccessAction = setRestoreCallback;
					CreateIndicator();
					unityIAP.InitializeProduct(productDefinitionList.ToArray());
					isSuccessReflectReceipt = false;
				}
			}
		}

		/// <summary>
		/// Success and failure of initialization both just remove the indicator that SetProductList
		/// showed.
		/// </summary>
		public void OnInitializeSuccess()
		{
			DeleteIndicator();
		}

		// 商品設定失敗
		public void OnInitializeFailed(int errorCode)
		{
			DeleteIndicator();
		}

		/// <summary>
		/// Only stores the callback and requests reservations; the store purchase itself starts in
		/// CallBackPurchaseReservationApi.
		/// </summary>
		public void PurchaseStart(string setProductId, UnityAction callback)
		{
			finishSuccessAction = callback;
			PurchaseReservationApi(setProductId, CallBackPurchaseReservationApi);
		}
		// 決済開始
		private IEnumerator Purchase(List<PurchaseReservation> reservationList)
		{
			// Only the first reservation is bought through the store; every later one is cancelled
			// on the server. For example, three reservations for one product give one store
			// purchase, then two cancel calls, then the indicator is removed.
			IsSuccess = false;
			CreateIndicator();

			var isFirst = true;
			
			while(0 < reservationList.Count)
			{
				nextReservation = false;
				
				if(isFirst == true)
				{
					isFirst = false;
					
					purchaseReservation = reservationList[0];

					// purchaseReservation is set before the store call so that
					// OnPurchaseSuccessEvent recognizes the result as this purchase.
					unityIAP.Purchase(purchaseReservation.productId);
				}
				else
				{
					ShopBuyGirlyCancelApi(int.Parse(reservationList[0].tmpId));
				}
				
				// Released by CallBackShopBuyGirlyApi, OnPurchaseCancel or
				// CallBackShopBuyGirlyCancelAPI.
				while(nextReservation == false)
				{
					yield return null;
				}
				
				// The head is removed only after its step finished; with the list from FindAll
				// this consumes a new list, leaving the cached reservation list unchanged.
				reservationList.RemoveAt(0);
			}
			
			DeleteIndicator();
			
			// finishSuccessAction runs only if some receipt in this run was accepted.
			if(IsSuccess == true && null != finishSuccessAction)
			{
				finishSuccessAction();
			}
		}

		/// <summary>
		/// Routes a store success three ways: a receipt with a purchase in flight goes straight to
		/// the server, a receipt without one is queued for restoration, and no receipt shows a
		/// failure popup.
		/// </summary>
		public void OnPurchaseSuccessEvent(Product setPurchaseProduct)
		{
			if(true == setPurchaseProduct.hasReceipt)
			{
				if(null != purchaseReservation)
				{
					purchaseProduct = setPurchaseProduct;
					ShopBuyGirlyApi(unityIAP.GetReceipt(purchaseProduct), purchaseReservation.tmpId, CallBackShopBuyGirlyApi);
					purchaseReservation = null;
				}
				else
				{
					// The queued item starts with an empty buy id and the store-specific id as its
					// product id; ReflectReceiptToSever fills in the buy id later.
					var reservation = new PurchaseReservation(string.Empty, setPurchaseProduct.definition.storeSpecificId);
					reservation.product = setPurchaseProduct;
					reflectReservationList.Add(reservation);
					// While the restoration coroutine is already running, its loop picks up the
					// newly added item, so no second coroutine is started.
					if(isExecuteReflectReceipt == false)
					{
						StartCoroutine(ReflectReceiptToSever());
					}
				}
			}
			else
			{
				// displayParent is resolved lazily from the scene object named "UI" and then
				// reused.
				if(null == displayParent)
				{
					GameObject ui = GameObject.Find("UI");
					displayParent = ui.transform;
				}
				// Closing this popup calls OnPurchaseCancel, which cancels the reservation on the
				// server or directly releases the Purchase loop.
				msgPopUp = CommonUtil.Instance.ShowMsgPop("購入に失敗しました。" + string.Format("\n\nErrorCode:{0}", UnityIAPErrorReason.PurchaseError.NoReceipt),
														  40,
														  false,
														  OnPurchaseCancel,
														  GameObject.Find("UI"),
														  TextAnchor.MiddleCenter,
														  null,
														  true,
														  "購入失敗");
				// Moving the popup to the last sibling draws it above the other children of its
				// parent.
				msgPopUp.transform.SetAsLastSibling();
			}
		}
		
		/// <summary>
		/// Error code 4 gets its own message with an empty title, 21 gets a message about enabling
		/// payments on the device, and any other code gets the generic failure text; every popup
		/// closes through OnPurchaseCancel.
		/// </summary>
		public void OnPurchaseFailedEvent(Product item, int errorCode)
		{
			if(null == displayParent)
			{
				GameObject ui = GameObject.Find("UI");
				displayParent = ui.transform;
			}
			if(errorCode == 4)
			{
				msgPopUp = CommonUtil.Instance.ShowMsgPop("キャンセルしました。" + string.Format("\n\nErrorCode:{0}", errorCode),
														  40,
														  false,
														  OnPurchaseCancel,
														  displayParent.gameObject,
														  TextAnchor.MiddleCenter,
														  null,
														  true,
														  string.Empty);
			}
			else if(errorCode == 21)
			{
				msgPopUp = CommonUtil.Instance.ShowMsgPop("端末の課金機能をオンにし、アプリを再起動してから、もう一度お試しください。" + string.Format("\n\nErrorCode:{0}", errorCode),
														  40,
														  false,
														  OnPurchaseCancel,
														  displayParent.gameObject,
														  TextAnchor.MiddleCenter,
														  null,
														  true,
														  "購入失敗");
			}
			else
			{
				msgPopUp = CommonUtil.Instance.ShowMsgPop("購入に失敗しました。" + string.Format("\n\nErrorCode:{0}", errorCode),
														  40,
														  false,
														  OnPurchaseCancel,
														  displayParent.gameObject,
														  TextAnchor.MiddleCenter,
														  null,
														  true,
														  "購入失敗");
			}
			msgPopUp.transform.SetAsLastSibling();
		}

		/// <summary>
		/// Stops every coroutine on this component, including a running restoration, then restarts
		/// Purchase on the whole cached reservation list; since Purchase removes the entries it
		/// handles, that list is consumed.
		/// </summary>
		public void OnPurchaseRetry()
		{
			StopAllCoroutines();
			StartCoroutine(Purchase(purchaseReservationList));
		}
		
		/// <summary>
		/// A reservation with a buy id is cancelled on the server, whose callback sets
		/// nextReservation; otherwise the loop is released here. The in-flight reservation is
		/// cleared either way.
		/// </summary>
		public void OnPurchaseCancel()
		{
			if(null != purchaseReservation && false == string.IsNullOrEmpty(purchaseReservation.tmpId))
			{
				ShopBuyGirlyCancelApi(int.Parse(purchaseReservation.tmpId));
			}
			else
			{
				nextReservation = true;
			}

			purchaseReservation = null;
		}

		/// <summary>
		/// Each queue head needs a buy id before its receipt is sent. One it already has is used as
		/// is; otherwise it is taken from the cached reservations by product id, or fetched from
		/// the server. For example, a product with no cached reservation goes through
		/// GetPurchaseResarvationApi and maybe PurchaseReservationApi before its receipt is sent.
		/// </summary>
		private IEnumerator ReflectReceiptToSever()
		{
			if(reflectReservationList.Count <= 0)
			{
				yield break;
			}
			isExecuteReflectReceipt = true;

			while(0 < reflectReservationList.Count)
			{
				nextReceipt = false;
				
				if(false == string.IsNullOrEmpty(reflectReservationList[0].tmpId))
				{
					ShopBuyGirlyApi(unityIAP.GetReceipt(reflectReservationList[0].product), reflectReservationList[0].tmpId, CallBackShopBuyGirlyApi);
				}
				else
				{
					PurchaseReservation reservation = null;
					if(null != purchaseReservationList && 0 < purchaseReservationList.Count)
					{
						// Find returns the first reservation whose product id matches, or null.
						reservation = Find(purchaseReservationList, element => {return element.productId == reflectReservationList[0].productId;}) as PurchaseReservation;
					}

					if(null != reservation)
					{
						reflectReservationList[0].tmpId = reservation.tmpId;
						// Unlike CallBackGetPurchaseResarvationAPI, this path leaves the matched
						// reservation in the cached list.
						ShopBuyGirlyApi(unityIAP.GetReceipt(reflectReservationList[0].product), reflectReservationList[0].tmpId, CallBackShopBuyGirlyApiRestoration);
					}
					else
					{
						GetPurchaseResarvationApi();
					}
				}
				
				while(nextReceipt == false)
				{
					yield return null;
				}
				
				reflectReservationList.RemoveAt(0);
			}
			isExecuteReflectReceipt = false;

			// restoreSuccessAction runs once per drained queue, and only if some item got a
			// SUCCESS reply.
			if(isSuccessReflectReceipt == true && null != restoreSuccessAction)
			{
				restoreSuccessAction();
			}
		}

		#endregion
		#region API Function
		/// <summary>
		/// An empty product id shows a popup and sends no request. Otherwise it stores productId,
		/// which CallBackPurchaseReservationApi filters by, and sends terminal, the user_id from
		/// PlayerPrefs and the product id.
		/// </summary>
		private void PurchaseReservationApi(string setProductId, ApiRequest.CallBackFunction callback)
		{
			if(string.IsNullOrEmpty(setProductId) == true)
			{
				if(null == displayParent)
				{
					GameObject ui = GameObject.Find("UI");
					displayParent = ui.transform;
				}
				msgPopUp = CommonUtil.Instance.ShowMsgPop(string.Format("未反映の購入結果の反映に失敗しました。\n\nErrorCode:{0}", UnityIAPErrorReason.PurchaseError.InvalidId),
														  40,
														  true,
														  OnRetryShopBuyGirlyAPI,
														  displayParent.gameObject,
														  TextAnchor.MiddleCenter,
														  OnLoadTitleScene,
														  true,
														  "通信エラー");
				msgPopUp.transform.SetAsLastSibling();

				return;
			}

			productId = setProductId;

			IDictionary sendParameter = new Dictionary<string, object>();

			sendParameter["terminal"]		= ApiConfig.TERMINAL;
			sendParameter["user_id"]		= PlayerPrefs.GetString("user_id");
			sendParameter[KEY_PRODUCT_ID] = setProductId;

			ApiRequest request = new ApiRequest(ApiConfig.SHOP_BUY_GIRLY_TMP, sendParameter, callback);
			ApiModule.ModuleInstance.AccessStart(request);
		}
		
		/// <summary>
		/// Only a result of 0 with a non-empty list replaces the cached reservations and starts
		/// Purchase on those matching productId; any other reply does nothing here.
		/// </summary>
		private IEnumerator CallBackPurchaseReservationApi(IDictionary receiveData)
		{
			if(CommonUtil.IsEmpty(receiveData, KEY_BUY_RESULT) == false 
			&& Convert.ToInt32(receiveData[KEY_BUY_RESULT]) == 0)
			{
				if(CommonUtil.IsEmpty(receiveData, KEY_BUY_LIST) == false)
				{
					purchaseReservationList = ConvertToPurchaseReservation(receiveData[KEY_BUY_LIST] as IList);
					var findResult = FindAll(purchaseReservationList, element => {return element.productId == productId;});
					if(0 < findResult.Count)
					{
						StartCoroutine(Purchase(findResult));
					}
				}
			}

			yield break;
		}
		
		/// <summary>
		/// Gives the queue head the buy id of the first reservation matching its store-specific id
		/// and sends its receipt, but only when such a match exists.
		/// </summary>
		private IEnumerator CallBackRestorationReservationAPI(IDictionary receiveData)
		{
			if(CommonUtil.IsEmpty(receiveData, KEY_BUY_RESULT) == false 
			&& Convert.ToInt32(receiveData[KEY_BUY_RESULT]) == 0)
			{
				if(CommonUtil.IsEmpty(receiveData, KEY_BUY_LIST) == false)
				{
					purchaseReservationList = ConvertToPurchaseReservation(receiveData[KEY_BUY_LIST] as IList);
					var findResult = FindAll(purchaseReservationList, element => {return element.productId == reflectReservationList[0].product.definition.storeSpecificId;});
					if(0 < findResult.Count)
					{
						reflectReservationList[0].tmpId = findResult[0].tmpId;
						ShopBuyGirlyApi(unityIAP.GetReceipt(reflectReservationList[0].product), reflectReservationList[0].tmpId, CallBackShopBuyGirlyApiRestoration);
					}
				}
			}
			
			yield break;
		}

		/// <summary>
		/// Calls the same endpoint as PurchaseReservationApi, but without a product id.
		/// </summary>
		private void GetPurchaseResarvationApi()
		{
			IDictionary sendParameter = new Dictionary<string, object>();
			
			sendParameter["terminal"]		= ApiConfig.TERMINAL;
			sendParameter["user_id"]		= PlayerPrefs.GetString("user_id");

			ApiRequest request = new ApiRequest(ApiConfig.SHOP_BUY_GIRLY_TMP, sendParameter, CallBackGetPurchaseResarvationAPI);
			ApiModule.ModuleInstance.AccessStart(request);
		}
		
		/// <summary>
		/// Takes the first reservation matching the queue head and removes it from the cached list
		/// so it is not handed out again. If none matches, it requests a new reservation for that
		/// product through the restoration callback. A non-zero result shows a popup with the
		/// result code.
		/// </summary>
		private IEnumerator CallBackGetPurchaseResarvationAPI(IDictionary receiveData)
		{
			if(CommonUtil.IsEmpty(receiveData, KEY_BUY_RESULT) == false
			&& Convert.ToInt32(receiveData[KEY_BUY_RESULT]) == 0)
			{
				if(CommonUtil.IsEmpty(receiveData, KEY_BUY_LIST) == false)
				{
					purchaseReservationList = ConvertToPurchaseReservation(receiveData[KEY_BUY_LIST] as IList);

					var findResult = FindAll(purchaseReservationList, element => {return element.productId == reflectReservationList[0].product.definition.storeSpecificId;});
					if(0 < findResult.Count)
					{
						reflectReservationList[0].tmpId = findResult[0].tmpId;
						purchaseReservationList.Remove(findResult[0]);
					}

					if(false == string.IsNullOrEmpty(reflectReservationList[0].tmpId))
					{
						ShopBuyGirlyApi(unityIAP.GetReceipt(reflectReservationList[0].product), reflectReservationList[0].tmpId, CallBackShopBuyGirlyApiRestoration);
					}
					else
					{
						PurchaseReservationApi(reflectReservationList[0].product.definition.storeSpecificId, CallBackRestorationReservationAPI);
					}
				}
			}
			else
			{
				msgPopUp = CommonUtil.Instance.ShowMsgPop(string.Format("未反映の購入結果の反映に失敗しました。\n\nErrorCode:{0}", Convert.ToString(receiveData[KEY_BUY_RESULT])),
														  40,
														  true,
														  OnRetryShopBuyGirlyAPI,
														  displayParent.gameObject,
														  TextAnchor.MiddleCenter,
														  OnLoadTitleScene,
														  true,
														  "通信エラー");
				msgPopUp.transform.SetAsLastSibling();
			}
			yield break;                                                           
		}

		// ガルボ通信
		private void ShopBuyGirlyCancelApi(int tmpBuyId)
		{
			// Hides the indicator while the cancel request is out; the callback shows it again.
			IDictionary sendParameter = new Dictionary<string, object>();
			sendParameter[KEY_BUY_TMP_ID]	= tmpBuyId;

			ApiRequest request = new ApiRequest(ApiConfig.SHOP_BUY_GIRLY_TMP_CANCEL, sendParameter, CallBackShopBuyGirlyCancelAPI);
			ApiModule.ModuleInstance.AccessStart(request);
			SetActiveIndicator(false);
		}
		/// <summary>
		/// Releases the Purchase loop whatever the reply contains.
		/// </summary>
		public IEnumerator CallBackShopBuyGirlyCancelAPI(IDictionary receiveData)
		{
			SetActiveIndicator(true);

			nextReservation = true;
			yield break;
		}

		// ガルボ通信
		private void ShopBuyGirlyApi(object receiptData, string tmpId, ApiRequest.CallBackFunction callback)
		{
			// A null receipt shows a popup and sends nothing; otherwise terminal, app_ver from
			// PlayerPrefs, the receipt and the buy id are sent.
			if(null == receiptData)
			{
				if(null == displayParent)
				{
					GameObject ui = GameObject.Find("UI");
					displayParent = ui.transform;
				}
				msgPopUp = CommonUtil.Instance.ShowMsgPop(string.Format("未反映の購入結果の反映に失敗しました。\n\nErrorCode:{0}", UnityIAPErrorReason.PurchaseError.NoReceipt),
														  40,
														  true,
														  OnRetryShopBuyGirlyAPI,
														  displayParent.gameObject,
														  TextAnchor.MiddleCenter,
														  OnLoadTitleScene,
														  true,
														  "通信エラー");
				msgPopUp.transform.SetAsLastSibling();

				return;
			}

			IDictionary sendParameter = new Dictionary<string, object>();
			sendParameter["terminal"]		= ApiConfig.TERMINAL;
			sendParameter["app_ver"]		= PlayerPrefs.GetString("app_ver");
			sendParameter["receipt_data"] = receiptData;
			sendParameter[KEY_BUY_TMP_ID]	= tmpId;

			ApiRequest request = new ApiRequest(ApiConfig.SHOP_BUY_GIRLY, sendParameter, callback);
			ApiModule.ModuleInstance.AccessStart(request);
		}
		
		/// <summary>
		/// This callback is also used by ReflectReceiptToSever for queue items that already had a
		/// buy id, which is why it sets both nextReservation and nextReceipt. The one-frame yield
		/// after CompletePurchase comes before either loop is released.
		/// </summary>
		private IEnumerator CallBackShopBuyGirlyApi(IDictionary receiveData)
		{
			if(null != receiveData && receiveData.Contains("buygirly_result"))
			{
				if(Convert.ToInt32(receiveData["buygirly_result"]) == (int)BuyGirlyState.SUCCESS ||
				   Convert.ToInt32(receiveData["buygirly_result"]) == (int)BuyGirlyState.REGISTERED_RECEIPT)
				{
					unityIAP.CompletePurchase(purchaseProduct);
					yield return null;
					
					nextReservation = true;
					IsSuccess = true;
					nextReceipt = true;

					purchaseProduct = null;

					if(null != reflectionAction)
					{
						reflectionAction();
					}
					
					yield break;
				}
			}

			// Any other reply, or no result key, offers a retry through OnRetryShopBuyGirlyAPI or
			// a return to the title scene.
			if(null == displayParent)
			{
				GameObject ui = GameObject.Find("UI");
				displayParent = ui.transform;
			}
			msgPopUp = CommonUtil.Instance.ShowMsgPop(string.Format("レシートが不正です。\nもう一度通信しますか？\n\nErrorCode:{0}", System.Convert.ToString(receiveData["buygirly_result"])),
													  40,
													  true,
													  OnRetryShopBuyGirlyAPI,
													  displayParent.gameObject,
													  TextAnchor.MiddleCenter,
													  OnLoadTitleScene,
													  true,
													  "通信エラー");
			msgPopUp.transform.SetAsLastSibling();
		}

		// ガルボ通信(未反映フロー)
		private IEnumerator CallBackShopBuyGirlyApiRestoration(IDictionary receiveData)
		{
			// SUCCESS completes the head's store transaction, calls reflectionAction and marks
			// restoration success. PROCESSED_RECEIPT_REGOSTRATOON or REGISTERED_RECEIPT only
			// completes the transaction and releases the loop. Any other result offers a
			// restoration retry.
			if(null != receiveData && receiveData.Contains("buygirly_result"))
			{
				if(Convert.ToInt32(receiveData["buygirly_result"]) == (int)BuyGirlyState.SUCCESS)
				{
					unityIAP.CompletePurchase(reflectReservationList[0].product);
					yield return null;
					if(null != reflectionAction)
					{
						reflectionAction();
					}
					isSuccessReflectReceipt = true;
					nextReceipt = true;
				}
				else if(Convert.ToInt32(receiveData["buygirly_result"]) == (int)BuyGirlyState.PROCESSED_RECEIPT_REGOSTRATOON ||
						Convert.ToInt32(receiveData["buygirly_result"]) == (int)BuyGirlyState.REGISTERED_RECEIPT)
				{
					unityIAP.CompletePurchase(reflectReservationList[0].product);
					yield return null;
					nextReceipt = true;
				}
				else
				{
					if(null == displayParent)
					{
						GameObject ui = GameObject.Find("UI");
						displayParent = ui.transform;
					}
					msgPopUp = CommonUtil.Instance.ShowMsgPop(string.Format("未反映の購入結果の反映に失敗しました。\n\nErrorCode:{0}", System.Convert.ToString(receiveData["buygirly_result"])),
															  40,
															  true,
															  OnRetryShopBuyGirlyRestorationAPI,
															  displayParent.gameObject,
															  TextAnchor.MiddleCenter,
															  OnLoadTitleScene,
															  true,
															  "通信エラー");
					msgPopUp.transform.SetAsLastSibling();
				}
			}
			else
			{
				if(null == displayParent)
				{
					GameObject ui = GameObject.Find("UI");
					displayParent = ui.transform;
				}
				msgPopUp = CommonUtil.Instance.ShowMsgPop(string.Format("未反映の購入結果の反映に失敗しました。\n\nErrorCode:{0}", System.Convert.ToString(receiveData["buygirly_result"])),
														  40,
														  true,
														  OnRetryShopBuyGirlyRestorationAPI,
														  displayParent.gameObject,
														  TextAnchor.MiddleCenter,
														  OnLoadTitleScene,
														  true,
														  "通信エラー");
				msgPopUp.transform.SetAsLastSibling();
			}
			
			yield break;
		}
		#endregion
		#region RetryCallback
		/// <summary>
		/// Both retries resend the queue head's receipt and buy id; they differ only in which
		/// callback handles the reply.
		/// </summary>
		public void OnRetryShopBuyGirlyAPI()
		{
			ShopBuyGirlyApi(unityIAP.GetReceipt(reflectReservationList[0].product), reflectReservationList[0].tmpId, CallBackShopBuyGirlyApi);
		}
		
		public void OnRetryShopBuyGirlyRestorationAPI()
		{
			ShopBuyGirlyApi(unityIAP.GetReceipt(reflectReservationList[0].product), reflectReservationList[0].tmpId, CallBackShopBuyGirlyApiRestoration);
		}
		#endregion

		/// <summary>
		/// Entries missing buy_tmpid or product_id are skipped. A null or empty input returns null,
		/// but an input whose entries are all skipped returns an empty list. For example,
		/// [{buy_tmpid:5, product_id:"a"}, {product_id:"b"}] gives one reservation ("5", "a").
		/// </summary>
		private List<PurchaseReservation> ConvertToPurchaseReservation(IList setList)
		{
			if(null != setList && 0 < setList.Count)
			{
				List<PurchaseReservation> result = new List<PurchaseReservation>();
				IDictionary purchaseInfo = null;
				for(int i = 0; i < setList.Count; ++i)
				{
					purchaseInfo = setList[i] as IDictionary;
					
					if(false == CommonUtil.IsEmpty(purchaseInfo, KEY_BUY_TMP_ID) &&
					   false == CommonUtil.IsEmpty(purchaseInfo, KEY_PRODUCT_ID))
					{
						result.Add(new PurchaseReservation(Convert.ToString(purchaseInfo[KEY_BUY_TMP_ID]), Convert.ToString(purchaseInfo[KEY_PRODUCT_ID])));
					}
				}
				return result;
			}
			return null;
		}

		/// <summary>
		/// Pairs a server buy id with a product id; product is set only on items queued for
		/// restoration.
		/// </summary>
		private class PurchaseReservation
		{
			public PurchaseReservation(string setTmpId, string setProductId)
			{
				tmpId = setTmpId;
				productId = setProductId;
			}
			/// <summary>
			/// The parameterless constructor satisfies the new() constraint of Find and FindAll.
			/// </summary>
			public PurchaseReservation()
				: this(string.Empty, string.Empty)
			{
			}

			public string tmpId
			{
				get;
				set;
			}
			public string productId
			{
				get;
				private set;
			}

			public Product product;
		}

		/// <summary>
		/// Fades into the "Title" scene over 0.5.
		/// </summary>
		public void OnLoadTitleScene()
		{
			FadeBase.Instance.FadeInLoadLevel("Title", 0.5f);
		}

		/// <summary>
		/// Returns null for a null or empty list or when nothing matches; if the condition throws,
		/// the exception is logged and the still-null result is returned.
		/// </summary>
		private static T Find<T> (List<T> targetList, System.Func<T, bool> condition) where T : class, new()
		{
			var isError = false;
			T result = null;
			
			if(null == targetList || targetList.Count == 0)
			{
				isError = true;
			}
			
			if(isError == false)
			{
				try
				{
					var enumerable = targetList.Where(element => {return condition(element);});
					if(null != enumerable && enumerable.Count() > 0)
					{
						result = enumerable.ToArray()[0];
					}
					else
					{
						isError = true;
					}
				}
				catch(Exception ex)
				{
					Debug.Log("[GameDataModule::Find]Message:" + ex.Message + "\nStackTrace:" + ex.StackTrace);
				}
			}
			
			if(isError == true)
			{
				return null;
			}
			
			return result;
		}
		/// <summary>
		/// Always returns a new list, empty for null or empty input; unlike Find, exceptions from
		/// the condition are not caught.
		/// </summary>
		public static List<T> FindAll<T>(List<T> targetList, System.Func<T, bool> condition) where T : class, new()
		{
			if(null == targetList || targetList.Count == 0)
			{
				return new List<T>();
			}
			
			var enumerable = targetList.Where(data => {return condition(data);});
			return enumerable.ToList<T>();
		}

		/// <summary>
		/// The indicator is created once under displayParent and reused; every call restarts its
		/// animation.
		/// </summary>
		private void CreateIndicator()
		{
			if(null == indicator)
			{
				if(null == displayParent)
				{
					GameObject ui = GameObject.Find("UI");
					displayParent = ui.transform;
				}
				indicator = Instantiate(Resources.Load(RESOURCE_INDICATOR_OBJECT)) as GameObject;
				indicator.transform.SetParent(displayParent);
				indicator.transform.localPosition = Vector3.zero;
				indicator.transform.localScale = Vector3.one;
			}
			indicator.GetComponent<IndicatorController>().StartAnimation();
		}
		
		/// <summary>
		/// The field is not cleared; Unity's null comparison treats the object as null only after
		/// Destroy takes effect.
		/// </summary>
		private void DeleteIndicator()
		{
			if(null != indicator)
			{
				Destroy(indicator);
			}
		}

		private void SetActiveIndicator(bool active)
		{
			if(null != indicator)
			{
				indicator.SetActive(active);
			}
		}
		/// <summary>
		/// finishSuccessAction is set by PurchaseStart, reflectionAction runs after each accepted
		/// receipt, and restoreSuccessAction runs when a restoration queue drains with a success.
		/// </summary>
		public UnityAction finishSuccessAction;
		public UnityAction reflectionAction;
		public UnityAction restoreSuccessAction;
		public Transform displayParent;
	}
}
