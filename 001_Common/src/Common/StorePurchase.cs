/*
 * Runs the Google Play purchase flow for one product and resumes unfinished purchases, bridging
 * GoogleIAB, GoogleIABEventListener and the game server through ApiAccess. PurchaseRequest
 * initialises billing; the listener's billing-supported event calls StartSubscriptionAPI, whose
 * server reply in CallBackSubscriptionAPI starts ExecutePurchase when a product id is set, or
 * ExecuteSubscriptionForAndroid to resume when it is empty. A bought item is consumed by the
 * listener, whose consume success reaches CallBackSucceed; that saves the receipt to PlayerPrefs
 * and posts it to the server, and CallBackShopBuyData clears it again. The coroutines start one
 * asynchronous step, then poll nextFlag or receiveInventQueryFlag each frame until a callback sets
 * it. QuitPurchase ends each run by removing the indicator and unbinding the billing service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Common {
	/// <summary>
	/// Store purchase.
	/// </summary>
	public class StorePurchase : MonoBehaviour {
		/// <summary>
		/// The receipt JSON and the tmp id under PREFSKEY_TMP_ID survive restarts, so
		/// ExecuteSubscriptionForAndroid can resend a receipt the server never confirmed; only
		/// CallBackShopBuyData deletes them.
		/// </summary>
		private const string PREFSKEY_RECEIPT = "receip_data";
		private const string PREFSKEY_PRODUCT_ID = "product_id";
		private const string PREFSKEY_TMP_ID = "tmp_buy_id";
		/// <summary>
		/// Keys of the server's tmp-list reply: a result code where 0 means success, and a list of
		/// dictionaries carrying product_id, buydate and buy_tmpid.
		/// </summary>
		private const string KEY_BUY_RESULT = "buygirlytmp_result";
		private const string KEY_BUY_LIST = "buygirlytmp_info";
		private const string KEY_PRODUCT_ID = "product_id";
		private const string KEY_BUY_DATE = "buydate";
		private const string KEY_BUY_TMP_ID = "buy_tmpid";
		private const string RESOURCE_INDICATOR_OBJECT = "Prefab/UI/Common/Indicator";
		private string productId = string.Empty;
		#region SUBSCRIPTION_FOR_ANDROID
		/// <summary>
		/// Success fires from CallBackShopBuyData after the server has answered; failure fires from
		/// ResultError with a message.
		/// </summary>
		private UnityAction callBackSucseed;
		private UnityAction<string> callBackFailed;
		private GameObject purchaseErrorPopUp;
		/// <summary>
		/// Filled by CallBackSubscriptionAPI; PurchaseRequest resets it to null, so a failed reply
		/// leaves no list from an earlier run.
		/// </summary>
		private  IList subscriptionList;
		/// <summary>
		/// Handshake flag: a coroutine sets it false, starts an async step and waits until
		/// CallBackShopBuyData, CallBackShopBuyGirlyCancel, ResultError or the empty-inventory path
		/// of ConsumFromPurchaseHistory sets it true.
		/// </summary>
		private bool nextFlag;
		private GameObject shopBuyGirlyErrorPopUp;
		/// <summary>
		/// Server id of the pending entry for the current purchase; it is sent with the receipt and
		/// persisted under PREFSKEY_TMP_ID.
		/// </summary>
		private string buyTmpId = string.Empty;
		private List<string> skuList;
		/// <summary>
		/// Looked up by name in PurchaseRequest the first time; the lookup expects a GameObject
		/// named GoogleIABEventListener to exist.
		/// </summary>
		private GoogleIABEventListener listener;
		public List<GooglePurchase> beforePurchaseList;
		/// <summary>
		/// Set by FinishReceiveInventQuery from the listener's inventory reply.
		/// </summary>
		private List<GooglePurchase> inventList;
		/// <summary>
		/// Second handshake flag, set by FinishReceiveInventQuery or ResultError, awaited by the
		/// inventory-query steps.
		/// </summary>
		public bool receiveInventQueryFlag;
		public bool isPurchaseSuccess;
		#endregion

		/// <summary>
		/// The indicator.
		/// </summary>
		private GameObject indicator;

		private static StorePurchase instance = null;
		private const string NAME = "Purchase";
		private const string GOOGLE_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		private const string NAME_GOOGLE_EVENT_LISTENER = "GoogleIABEventListener";

		private StorePurchase() {
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static StorePurchase Instance {
			// Reuses the cached component; otherwise finds or creates the GameObject named
			// Purchase and gets or adds the component, so there is one StorePurchase on that
			// object.
			get {
				if( null == instance ) {
					GameObject gameObject = GameObject.Find( NAME );
					if( null == gameObject ) {
						gameObject = new GameObject( NAME );
					}
					instance = gameObject.GetComponent<StorePurchase>();
					if( null == instance ) {
						instance = gameObject.AddComponent<StorePurchase>();
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// 選択された product ID (Storeに登録されたもの).
		/// </summary>
		public string ProductId {
			get {
				return productId;
			}
		}

		/// <summary>
		/// インジケータ生成処理
		/// </summary>
		private void CreateIndicator() {
			// Instantiated once under the GameObject named UI at local origin and unit scale;
			// later calls only restart its animation.
			if( null == this.indicator ) {
				GameObject ui = GameObject.Find("UI");
				this.indicator = ( GameObject ) GameObject.Instantiate( Resources.Load( RESOURCE_INDICATOR_OBJECT ) );
				this.indicator.transform.SetParent( ui.transform );
				this.indicator.transform.localPosition = Vector3.zero;
				this.indicator.transform.localScale = Vector3.one;
			}
			this.indicator.GetComponent<IndicatorController>().StartAnimation();
		}
		
		/// <summary>
		/// インジケータ削除処理
		/// </summary>
		private void DeleteIndicator() {
			// Unity's overloaded null check makes a destroyed indicator compare as null, so the
			// next CreateIndicator builds a new one.
			if( null != this.indicator ) {
				GameObject.Destroy( this.indicator );
			}
		}

		#region IF Method

		/// <summary>
		/// Sets the call back succeed.
		/// </summary>
		/// <param name="setCallBackSucceed">Set call back succeed.</param>
		public void SetCallBackSucceed( UnityAction setCallBackSucceed ) {
			callBackSucseed = setCallBackSucceed;
		}

		/// <summary>
		/// Sets the call back failed.
		/// </summary>
		/// <param name="setCallBackFailed">Set call back failed.</param>
		public void SetCallBackFailed( UnityAction<string> setCallBackFailed ) {
			callBackFailed = setCallBackFailed;
		}

		/// <summary>
		/// 決済リクエスト.
		/// </summary>
		/// <param name="setProductId">Set product identifier.</param>
		public void PurchaseRequest( string setProductId ) {
			// No indicator is shown while the title scene is loaded.
			if( !Application.loadedLevelName.Equals(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.TITLE]) ) {
				CreateIndicator();		
			}
			// A non-empty id later selects ExecutePurchase; an empty one selects the resume path.
			productId = setProductId;
			subscriptionList = null;
			//イベントリスナーの設定
			if (null == listener) {
				GameObject gameObject = GameObject.Find (NAME_GOOGLE_EVENT_LISTENER);
				listener = gameObject.GetComponent<GoogleIABEventListener> ();
			}
			// Initialisation answers asynchronously: billingSupportedEvent continues with
			// StartSubscriptionAPI, billingNotSupportedEvent reports through CallBackError.
			GoogleIAB.setAutoVerifySignatures(true);
			//GooglePlay 課金処理 初期化
			GoogleIAB.init( GOOGLE_PUBLIC_KEY );
		}

		/// <summary>
		/// 決済処理の終了.
		/// </summary>
		IEnumerator QuitPurchase() {
			// Waits one frame before removing the indicator and unbinding the service.
			yield return null;
			DeleteIndicator();
			//GooglePlay 課金処理 終了
			GoogleIAB.unbindService();
		}

		/// <summary>
		/// Start subscription api.
		/// </summary>
		public void StartSubscriptionAPI() {
			//Subscription for ANDROID
			//API共通部分
			IDictionary hash = new Dictionary<string, object>();
			// Asks the server for pending tmp entries; product_id is sent only when a product was
			// chosen, and the reply goes to CallBackSubscriptionAPI.
			hash[ "terminal" ] = ApiAccess.ApiConfig.TERMINAL;
			hash[ "user_id" ] = PlayerPrefs.GetString( "user_id" );
			if( !string.IsNullOrEmpty( this.productId ) )
				hash[ KEY_PRODUCT_ID ] = this.productId;
			ApiAccess.ApiRequest request = new ApiAccess.ApiRequest( ApiAccess.ApiConfig.SHOP_BUY_GIRLY_TMP, 
			                                                         hash, 
			                                                         new ApiAccess.ApiRequest.CallBackFunction( CallBackSubscriptionAPI )
			                                                        );
			ApiAccess.ApiModule.ModuleInstance.AccessStart(request);
		}
		
		/// <summary>
		/// 購入済みアイテム取得API 処理終了.
		/// </summary>
		/// <returns>The receive data.</returns>
		public IEnumerator CallBackSubscriptionAPI( IDictionary receiveData ) {

			// The list is kept only when the result key is present and equal to 0 and the list key
			// is present.
			if(! CommonUtil.IsEmpty( receiveData, KEY_BUY_RESULT ) && System.Convert.ToInt32(receiveData[ KEY_BUY_RESULT ]) == 0 &&
			   ! CommonUtil.IsEmpty( receiveData, KEY_BUY_LIST ) ) {
				subscriptionList = receiveData[ KEY_BUY_LIST ] as IList;
			}
			// An empty productId means no purchase was requested, so pending entries are resumed
			// with the product list from SetProductList.
			if( string.IsNullOrEmpty( productId ) )
				StartCoroutine( this.ExecuteSubscriptionForAndroid( this.skuList, subscriptionList ) );
			else
				StartCoroutine( this.ExecutePurchase( subscriptionList ) );
			yield break;
		}

		/// <summary>
		/// Starts the shop buy girly API.
		/// </summary>
		/// <param name="receiptData">Receipt data.</param>
		private void StartShopBuyGirlyAPI( object receiptData ) {
			// A null receipt returns without sending a request or invoking a callback.
			if( receiptData == null )
				return;

			IDictionary hash = new Dictionary<string, object>();
			hash[ "terminal" ] = ApiAccess.ApiConfig.TERMINAL;
			// Sends the receipt dictionary with the current buyTmpId; the reply is handled by
			// CallBackShopBuyData, the same handler used by the retry button.
			hash[ "receipt_data" ] = receiptData;
			hash[ KEY_BUY_TMP_ID ] = buyTmpId;
			ApiAccess.ApiRequest request = new ApiAccess.ApiRequest( ApiAccess.ApiConfig.SHOP_BUY_GIRLY, 
			                                                         hash, 
			                                                         new ApiAccess.ApiRequest.CallBackFunction( CallBackShopBuyData )
			                                                        );
			ApiAccess.ApiModule.ModuleInstance.AccessStart(request);
		}

		/// <summary>
		/// 指紋ゲット購入確定API 処理終了.
		/// </summary>
		/// <returns>The receive data.</returns>
		public IEnumerator CallBackShopBuyData( IDictionary receiveData ) {
			//GooglePlay 課金処理  各API毎の終了処理
			if( CommonUtil.IsEmpty( receiveData, "buygirly_result" ) || 
			   System.Convert.ToInt32( receiveData[ "buygirly_result" ] ) != 0 ) {
				// A missing result is shown as code 99, the value BuyGirlyState names NONE_STATE.
				ShopBuyGirlyErrorPopUp(CommonUtil.IsEmpty( receiveData, "buygirly_result" ) ? 99 : Convert.ToInt32( receiveData[ "buygirly_result" ] ));
			}
			
			// Runs on every reply, after any error popup, so the saved receipt is dropped, the
			// waiting coroutine resumes and the success callback fires whatever the result was.
			if( PlayerPrefs.HasKey( PREFSKEY_RECEIPT ) ) {
				PlayerPrefs.DeleteKey( PREFSKEY_RECEIPT );
			}
			if( PlayerPrefs.HasKey( PREFSKEY_TMP_ID ) ) {
				PlayerPrefs.DeleteKey( PREFSKEY_TMP_ID );
			}
			PlayerPrefs.Save();
			yield return null;
			//指紋ゲット購入確認処理の後処理	
			nextFlag = true;
			// Purchase App
			if( null != callBackSucseed )
				callBackSucseed();
		}

		/// <summary>
		/// Shop the buy girly error pop up.
		/// </summary>
		private void ShopBuyGirlyErrorPopUp( int errorCode ) {
			// Built once under UI and reactivated afterwards; replacing each ButtonClickedEvent
			// keeps repeated calls from stacking click handlers.
			if ( null == shopBuyGirlyErrorPopUp ) {
				shopBuyGirlyErrorPopUp = GameObject.Instantiate( Resources.Load( "Prefab/UI/Popup/ApiErrorPopUp" ) ) as GameObject;
				shopBuyGirlyErrorPopUp.transform.SetParent( GameObject.Find( "UI" ).transform );
				shopBuyGirlyErrorPopUp.transform.localScale = Vector3.one;
				shopBuyGirlyErrorPopUp.transform.position = Vector3.zero;
			}
			else {
				shopBuyGirlyErrorPopUp.SetActive( true );
			}

			Transform buttonContainer = shopBuyGirlyErrorPopUp.transform.FindChild( "ButtonContainer" );
			Transform buttonRetry = buttonContainer.FindChild( "ButtonRetry" );
			Transform buttonTitle = buttonContainer.FindChild( "ButtonLoadTitle" );
			Button btn = buttonRetry.GetComponent< Button >();
			btn.onClick = new Button.ButtonClickedEvent();
			btn.onClick.AddListener( () => { OnRetryShopBuyGirly(); } );
			btn = buttonTitle.GetComponent< Button >();
			btn.onClick = new Button.ButtonClickedEvent();
			btn.onClick.AddListener( () => { OnLoadTitle(); } );

			Transform errorCodeHeader = shopBuyGirlyErrorPopUp.transform.FindChild( "ErrorCode" );
			errorCodeHeader.GetComponent< Text >().text = string.Empty;

			WindowBase.WindowAppearanceAnim( shopBuyGirlyErrorPopUp );
		}

		/// <summary>
		/// Raises the retry shop buy girly event.
		/// </summary>
		private void OnRetryShopBuyGirly() {
			// Rebuilds the request from PlayerPrefs rather than from fields, deserialising the
			// saved receipt JSON back into a dictionary.
			IDictionary hash = new Dictionary<string, object>();
			hash[ "terminal" ] = ApiAccess.ApiConfig.TERMINAL;
			hash[ "receipt_data" ] = MiniJSON.Json.Deserialize( PlayerPrefs.GetString( PREFSKEY_RECEIPT ) ) as IDictionary;
			hash[ KEY_BUY_TMP_ID ] = PlayerPrefs.GetString( PREFSKEY_TMP_ID );
			ApiAccess.ApiRequest request = new ApiAccess.ApiRequest( ApiAccess.ApiConfig.SHOP_BUY_GIRLY, 
			                                                         hash, 
			                                                         new ApiAccess.ApiRequest.CallBackFunction( CallBackShopBuyData )
			                                                        );
			ApiAccess.ApiModule.ModuleInstance.AccessStart(request);
			WindowBase.WindowDeleteAnim( shopBuyGirlyErrorPopUp );
		}

		/// <summary>
		/// Raises the load title event.
		/// </summary>
		private void OnLoadTitle() {
			WindowBase.WindowDeleteAnim( shopBuyGirlyErrorPopUp );
			
			// Loads the title scene after starting the popup's close animation.
			Application.LoadLevel( CommonConst.SCENE_MST[ (int)BaseBtnController.SCENES.TITLE ] );
		}

		/// <summary>
		/// Starts the shop buy girly cancel.
		/// </summary>
		private void StartShopBuyGirlyCancel( int tmpBuyId ) {
			// The tmp id is sent as an integer; the reply goes to CallBackShopBuyGirlyCancel.
			IDictionary hash = new Dictionary<string, object>();
			hash[ KEY_BUY_TMP_ID ] = tmpBuyId;
			ApiAccess.ApiRequest request = new ApiAccess.ApiRequest( ApiAccess.ApiConfig.SHOP_BUY_GIRLY_TMP_CANCEL, 
			                                                         hash, 
			                                                         new ApiAccess.ApiRequest.CallBackFunction( CallBackShopBuyGirlyCancel )
			                                                        );
			ApiAccess.ApiModule.ModuleInstance.AccessStart(request);
		}
		
		/// <summary>
		/// Determines whether this instance is call back shop buy girly cancel.
		/// </summary>
		/// <returns><c>true</c> if this instance is call back shop buy girly cancel; otherwise, <c>false</c>.</returns>
		public IEnumerator CallBackShopBuyGirlyCancel( IDictionary receiveData ) {
			// Set before the result is read, so ExecuteSubscriptionForAndroid moves to the next
			// entry whatever the server replied.
			nextFlag = true;
			if(! CommonUtil.IsEmpty( receiveData, KEY_BUY_RESULT ) && System.Convert.ToInt32(receiveData[ KEY_BUY_RESULT ]) == 0 ) {
			}
			yield break;
		}
		
		/// <summary>
		/// Sets the product list.
		/// </summary>
		/// <param name="setList">Set list.</param>
		public void SetProductList( List< string > setList ) {
			skuList = setList;
		}
		
		/// <summary>
		/// Saves the receipt.
		/// </summary>
		/// <param name="json">JSON.</param>
		public void SaveReceipt( string json ) {
			// Called from the listener's purchase success with the raw purchase JSON;
			// CallBackSucceed later overwrites it with the six-field receipt and saves.
			PlayerPrefs.SetString(PREFSKEY_RECEIPT, json);
			PlayerPrefs.SetString (PREFSKEY_TMP_ID, buyTmpId);
		}

		/// <summary>
		/// Calls back succeed.
		/// </summary>
		/// <param name="setGooglePurchase">Set google purchase.</param>
		public void CallBackSucceed( GooglePurchase setGooglePurchase ) {
			if( setGooglePurchase == null ){
				Debug.Log( "setGooglePurchase is null" );
				return;
			}
			// The same six fields are copied in the resume path and FindPurchase, so server
			// receipts share one shape; they are saved before the request so an interrupted
			// request can be resent on the next resume.
			IDictionary hash = new Dictionary<string, object>();
			hash[ "orderId" ] = setGooglePurchase.orderId;
			hash[ "packageName" ] = setGooglePurchase.packageName;
			hash[ "productId" ] = setGooglePurchase.productId;
			hash[ "purchaseState" ] = setGooglePurchase.purchaseState;
			hash[ "purchaseTime" ] = setGooglePurchase.purchaseTime;
			hash[ "purchaseToken" ] = setGooglePurchase.purchaseToken;
			PlayerPrefs.SetString(PREFSKEY_RECEIPT, MiniJSON.Json.Serialize( hash ));
			PlayerPrefs.SetString( PREFSKEY_TMP_ID, buyTmpId );
			PlayerPrefs.Save();
			StartShopBuyGirlyAPI( hash );
		}

		/// <summary>
		/// Calls back error.
		/// </summary>
		public void CallBackError( GoogleIABEventListener.FlowEvent flowEvent, string error ) {
			// Maps the listener's stage to a message; a PURCHASE failure is not reported directly
			// but tries to consume productId, and RESTORE or OTHRE do nothing.
			switch ( flowEvent ) {
			case GoogleIABEventListener.FlowEvent.BILLING_SUPPORT:
				ResultError("購入可能なアイテムがありません。");
				break;
			case GoogleIABEventListener.FlowEvent.PURCHASE:
				StartCoroutine( PurchaseError() );
				break;
			case GoogleIABEventListener.FlowEvent.CONSUME:
				ResultError("消費型アイテム登録エラー");
				break;
			case GoogleIABEventListener.FlowEvent.QUERY_INVETORY:
				ResultError("購入履歴エラー");
				break;
			case GoogleIABEventListener.FlowEvent.CANCEL:
				ResultError("キャンセルしました。");
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// リザルトエラー処理.
		/// </summary>
		/// <param name="error">Error.</param>
		private void ResultError( string error ) {
			// Both flags are set so any coroutine waiting on either one resumes before the failure
			// callback runs.
			nextFlag = true;
			receiveInventQueryFlag = true;
			// Error
			if( null != callBackFailed )
				callBackFailed( error );
		}

		#endregion

		#region SUBSCRIPTION_FOR_ANDROID

		/// <summary>
		/// Purchases the error.
		/// </summary>
		/// <returns>The error.</returns>
		private IEnumerator PurchaseError() {
			// Waits until the consume chain ends: success goes through CallBackSucceed to
			// CallBackShopBuyData, failure through CallBackError to ResultError.
			nextFlag = false;
			listener.StartConsumeRequest( productId );
			while( !nextFlag ) {
				yield return null;
			}
		}
		
		/// <summary>
		/// 決済エラーポップアップ表示処理.
		/// </summary>
		private void OpenPurchaseErrorPopUp() {
			GameObject ui = GameObject.Find("UI");
			// OK retries the consume from purchase history; NG ends the flow through ResultError.
			purchaseErrorPopUp = CommonUtil.Instance.ShowMsgPop("決済エラー\nもう一度通信しますか？", 50, false, null, ui,TextAnchor.MiddleLeft, null);
			purchaseErrorPopUp.transform.localScale = Vector3.one;
			purchaseErrorPopUp.transform.localPosition = Vector3.zero;
			Transform popUp = purchaseErrorPopUp.transform.FindChild("PopUp");
			Transform btn = popUp.FindChild("OKButton");
			btn.GetComponent<Button>().onClick = new Button.ButtonClickedEvent();
			btn.GetComponent<Button>().onClick.AddListener(StartConsumeRequest);
			btn = popUp.FindChild("NGButton");
			btn.GetComponent<Button>().onClick = new Button.ButtonClickedEvent();
			btn.GetComponent<Button>().onClick.AddListener(ClosePurchaseErrorPopUp);
		}

		/// <summary>
		/// インターフェイス.
		/// </summary>
		public void StartConsumeRequest() {
			StartCoroutine ( ConsumFromPurchaseHistory(productId) );
		}

		/// <summary>
		/// プロダクトIDを指定して再度消費型アイテム登録処理（購入物ではなく、履歴からリストを取得する。）.
		/// </summary>
		/// <param name="setProductId">Set product identifier.</param>
		private IEnumerator ConsumFromPurchaseHistory( string setProductId ) {
			// Queries inventory for one product and waits; the last purchase in inventList is
			// consumed, and an empty result sets nextFlag so waiting coroutines continue.
			receiveInventQueryFlag = false;
			StartQueryInvetory ( setProductId );
			while( !receiveInventQueryFlag ) {
				yield return null;
			}
			//setProductId を指定して購入履歴を取得する
			if( inventList != null && inventList.Count > 0 ) {
				GooglePurchase purchase = inventList[ inventList.Count-1 ];
				listener.StartConsumeRequest( purchase.productId );
			}
			else {
				nextFlag = true;
			}			
		}

		/// <summary>
		/// Starts the query invetory.
		/// </summary>
		/// <param name="productId">Product identifier.</param>
		private void StartQueryInvetory( string productId ) {
			// Does nothing until PurchaseRequest has found the listener.
			if( null != listener ) {
				listener.StartQueryInventory( productId );
			}
		}

		/// <summary>
		/// Closes the purchase error pop up.
		/// </summary>
		private void ClosePurchaseErrorPopUp() {
			ResultError("エラー");
		}

		/// <summary>
		/// 購入処理
		/// </summary>
		/// <returns>The purchase.</returns>
		/// <param name="buyTmpList">Buy tmp list.</param>
		private IEnumerator ExecutePurchase( IList buyTmpList ) {
			// Leaves at once when there is no pending list, removing the indicator.
			if( buyTmpList == null || subscriptionList.Count <= 0 ) {
				StartCoroutine( QuitPurchase() );
				yield break;
			}
			
			bool purchasedFlag = false;
			IDictionary buyTmpData =	null;
			// Entries lacking both product_id and buydate are skipped; only the first entry
			// matching productId starts a purchase. Example: entries A, B, B with productId B buy
			// once, for the first B, and take its buy_tmpid.
			for( int i = 0; i < buyTmpList.Count; i ++ ) {
				buyTmpData = buyTmpList[ i ] as IDictionary;
				if( CommonUtil.IsEmpty( buyTmpData, KEY_PRODUCT_ID ) && 
				   CommonUtil.IsEmpty( buyTmpData, KEY_BUY_DATE ) )
					continue;
				
				isPurchaseSuccess = false;
					if( !string.IsNullOrEmpty(productId) && productId == Convert.ToString(buyTmpData[ KEY_PRODUCT_ID ]) && !purchasedFlag ) {
						if( !CommonUtil.IsEmpty( buyTmpData, KEY_BUY_TMP_ID ) )
							buyTmpId = Convert.ToString( buyTmpData[ KEY_BUY_TMP_ID ] );
						this.nextFlag = false;
						purchasedFlag = true;
						//ここで GooglePlay との実際の処理を行う
						GoogleIAB.purchaseProduct( productId );
						while( !this.nextFlag ) {
							yield return null;
						}
					}
			}
			
			StartCoroutine( QuitPurchase() );
		}


		/// <summary>
		/// 再開処理
		/// </summary>
		/// <returns>The subscription for android.</returns>
		/// <param name="productList">Product list.</param>
		/// <param name="tmpBuyList">Tmp buy list.</param>
		private IEnumerator ExecuteSubscriptionForAndroid( List<string> productList, IList tmpBuyList ) {
			
			//今回の再開用
			if( PlayerPrefs.HasKey( PREFSKEY_RECEIPT ) && PlayerPrefs.HasKey( PREFSKEY_TMP_ID ) ) {
				// Both keys present means a saved receipt was never confirmed, so it is resent
				// with its saved tmp id before anything else and the coroutine waits for the
				// reply.
				nextFlag = false;
				IDictionary saveReceipt = MiniJSON.Json.Deserialize( PlayerPrefs.GetString( PREFSKEY_RECEIPT ) ) as IDictionary;
				IDictionary receiptData = new Dictionary<string, object>();
				receiptData[ "orderId" ] = saveReceipt[ "orderId" ];
				receiptData[ "packageName" ] = saveReceipt[ "packageName" ];
				receiptData[ "productId" ] = saveReceipt[ "productId" ];
				receiptData[ "purchaseState" ] = saveReceipt[ "purchaseState" ];
				receiptData[ "purchaseTime" ] = saveReceipt[ "purchaseTime" ];
				receiptData[ "purchaseToken" ] = saveReceipt[ "purchaseToken" ];
				buyTmpId = PlayerPrefs.GetString( PREFSKEY_TMP_ID );
				StartShopBuyGirlyAPI( receiptData );
				while( !nextFlag ) {
					yield return null;
				}
			}			
			
			// Needs both lists non-empty: owned items are queried once, then each pending entry is
			// either consumed or cancelled on the server, one at a time.
			if( productList != null && productList.Count > 0 && tmpBuyList != null && tmpBuyList.Count > 0 ) {
				receiveInventQueryFlag = false;
				//購入したものがあるか確認（承認済みリスト）
				GoogleIAB.queryInventory( productList.ToArray() );
				while( !receiveInventQueryFlag ) {
					yield return null;
				}
				
				//取得できなかった承認系を処理する。
				IDictionary tmpBuyData = null;
				string tmpProductId = null;
				GooglePurchase purchaseData = null;
				List< string > consumeList = new List< string >();
				for( int i = 0; i < tmpBuyList.Count; i ++ ) {
					//今回の承認列を素数分繰り返す
					tmpBuyData = tmpBuyList[ i ] as IDictionary;
					if( !CommonUtil.IsEmpty( tmpBuyData, "product_id" ) ) {
						tmpProductId = Convert.ToString( tmpBuyData[ "product_id" ] );
						buyTmpId = Convert.ToString( tmpBuyData[ KEY_BUY_TMP_ID ] );
						if( !string.IsNullOrEmpty( tmpProductId ) ) {
							purchaseData = null;
							//今回の購入か?
							if( inventList != null && inventList.Count > 0 ) {
								purchaseData = inventList.Find( element => element.productId.Equals( tmpProductId ) );
							}
							// consumeList consumes each product once. Example: entries A(5), A(6),
							// B(7) with only A owned consume A under tmp id 5, then cancel 6 and
							// 7.
							if( purchaseData != null && !consumeList.Contains( purchaseData.productId ) ) {
								consumeList.Add( purchaseData.productId );
								nextFlag = false;
								GoogleIAB.consumeProduct( purchaseData.productId );
							}
							else {
								//指紋ゲットの購入履歴が存在しない場合
								//購入途中で失敗してこの状態になる可能性あり（購入途中でタイトル、購入キャンセル時）
								//仮バッファを削除する。
								nextFlag = false;
								StartShopBuyGirlyCancel( Convert.ToInt32( buyTmpId ) );
							}
							while( !nextFlag ) {
								yield return null;
							}
						}
					}
				}
				
			}
			StartCoroutine( QuitPurchase() );
		}

		/// <summary>
		/// Query invent resut confirmation.
		/// </summary>
		/// <param name="result">Result.</param>
		public void FinishReceiveInventQuery( List< GooglePurchase > result ) {
			// Stores the listener's purchase list and releases the coroutine waiting on
			// receiveInventQueryFlag.
			inventList = result;
			receiveInventQueryFlag = true;
		}

		/// <summary>
		/// 購入履歴が存在した場合指定時刻より現在時刻前の購入データ.
		/// </summary>
		/// <returns>The purchase.</returns>
		/// <param name="dateTime">Date time.</param>
		/// <param name="list">List.</param>
		private List< GooglePurchase > FindPurchase( DateTime dateTime, List< GooglePurchase > list ) {
			// Walks the list from its end, posting each receipt and collecting purchases newer
			// than dateTime; the first older one is posted too, then the loop stops.
			List< GooglePurchase > findList = new List< GooglePurchase >();
			DateTime baseDateTime = new DateTime( 1970, 1, 1, 0 ,0 ,0, DateTimeKind.Utc );

			//存在しないことも考えられる.
			for( int i = list.Count-1; i >= 0; i -- ) {
				IDictionary originalJson = MiniJSON.Json.Deserialize( list[ i ].originalJson ) as IDictionary;
				IDictionary hash = new Dictionary< string, object >();
				hash[ "orderId" ] = originalJson[ "orderId" ];
				hash[ "packageName" ] = originalJson[ "packageName" ];
				hash[ "productId" ] = originalJson[ "productId" ];
				hash[ "purchaseState" ] = originalJson[ "purchaseState" ];
				hash[ "purchaseTime" ] = originalJson[ "purchaseTime" ];
				hash[ "purchaseToken" ] = originalJson[ "purchaseToken" ];
				StartShopBuyGirlyAPI ( hash );
				// purchaseTime is milliseconds since the Unix epoch: 1,000,000 becomes epoch plus
				// 1000 seconds, converted to local time before comparison.
				if( ( baseDateTime.AddSeconds( list[ i ].purchaseTime * 0.001d ).ToLocalTime() - dateTime ).TotalSeconds > 0 ) {
					findList.Add( list[ i ] );
				}
				else {
					break;
				}
			}
			return findList;
		}
		
		/// <summary>
		/// リストア処理.
		/// </summary>
		/// <returns>The restore.</returns>
		/// <param name="list">List.</param>
		private IEnumerator ExcuteRestore( List< GooglePurchase > list ) {
			// Registers each purchase through CallBackSucceed and waits for nextFlag before the
			// next one.
			foreach( GooglePurchase purchase in list ) {
				nextFlag = false;
				CallBackSucceed( purchase );
				while( !nextFlag ) {
					yield return null;
				}
			}
		}
		
		/// <summary>
		/// 指紋ゲット購入処理状態
		/// </summary>
		private enum BuyGirlyState : int {
			SUCCESS							= 0,	//正常終了
			RECEIPT_REGISTER				= 11,	//レシート登録処理終了
			STORE_CHECK						= 21,
			ALLEVAN_CHECK					= 31,	//指紋ゲット正常時
			GIRLY_UPDATE					= 40,	//指紋ゲット購入成功（以下、キャンセル以外が返ってくるとお客様ヘルプセンター-購入履歴-未処理購入による。）
			PROCESSED_RECEIPT_REGOSTRATOON	= 41,	//処理済みレシートデータ登録
			BUY_TMP_ID						= 51,	//buyTmp 登録
			NONE_STATE						= 99,	//返却値なし
		}

		#endregion
	}
}
