using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using UnityEngine.Purchasing;
using System.Collections.Generic;

using UnityEngine.Serialization;
using System.Linq;

namespace UnityPurchase
{
    /// <summary>
    /// Flow: InitializeProduct leads to OnInitialized or OnInitializeFailed; Purchase leads to
    /// ProcessPurchase or OnPurchaseFailed; CompletePurchase then confirms the pending purchase.
    /// </summary>
    public class UnityIAP : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// FormerlySerializedAs keeps listeners saved under the old field names; removing it drops
        /// existing inspector wiring.
        /// </summary>
        [FormerlySerializedAs("restoreFinish")]
        [SerializeField]
        private RestoreFinishEvent m_restoreFinish;


        /// <summary>
        /// 스토어 컨트롤러
        /// </summary>
        private IStoreController m_Controller;
        private IExtensionProvider m_extensionProvider;

        /// <summary>
        /// Unity와 Google사이에 걸리는 시간이 엄청나게 길어서 (20초 이상)
        /// 딱 한번만 Initialize를 호출하도록 빌더는 전역변수에 저장합니다
        /// </summary>
        private ConfigurationBuilder configrationBuilder = null;

        //https://play.google.com/apps/publish/
        //여기서 Google Play에 Licensing 탭에서 확인할 수 있습니다.
        [SerializeField]
        private string googlePlayPublickKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        [FormerlySerializedAs("initializeSuccess")]
        [SerializeField]
        private InitializeSuccessEvent m_initializeSuccess = new InitializeSuccessEvent();

        [FormerlySerializedAs("initializeFailed")]
        [SerializeField]
        private InitializeFailedEvent m_initializeFailed = new InitializeFailedEvent();

        [FormerlySerializedAs("purchaseSuccess")]
        [SerializeField]
        private PurchaseSuccessEvent m_purchaseSuccess = new PurchaseSuccessEvent();

        [FormerlySerializedAs("purchaseFailed")]
        [SerializeField]
        private PurchaseFailedEvent m_purchaseFailed = new PurchaseFailedEvent();

        /// <summary>
        /// 전달이 완료된 제품들의 리스트
        /// </summary>
        private List<Product> transmitProductList = new List<Product>();

        public InitializeSuccessEvent initializeSuccess
        {
            get { return m_initializeSuccess; }
        }

        public InitializeFailedEvent initializeFailed
        {
            get { return m_initializeFailed; }
        }

        public PurchaseSuccessEvent purchaseSuccess
        {
            get { return m_purchaseSuccess; }
        }

        public PurchaseFailedEvent purchaseFailed
        {
            get { return m_purchaseFailed; }
        }

        public RestoreFinishEvent restoreFinish
        {
            get { return m_restoreFinish; }
        }

        #region 이벤트 종료

        [Serializable]
        public class InitializeSuccessEvent : UnityEvent { }

        [Serializable]
        public class InitializeFailedEvent : UnityEvent<int> { }

        [Serializable]
        public class PurchaseSuccessEvent : UnityEvent<Product> { }

        [Serializable]
        public class PurchaseFailedEvent : UnityEvent<Product, int> { }

        [Serializable]
        public class RestoreFinishEvent : UnityEvent<bool> { }
        #endregion

        /// <summary>
        /// After this the events are null and the instance cannot be used again.
        /// </summary>
        private void OnDestroy()
        {
            m_Controller = null;
            m_extensionProvider = null;

            transmitProductList.Clear();
            transmitProductList = null;

            m_initializeSuccess.RemoveAllListeners();
            m_initializeSuccess = null;

            m_initializeFailed.RemoveAllListeners();
            m_initializeFailed = null;

            m_purchaseSuccess.RemoveAllListeners();
            m_purchaseSuccess = null;

            m_purchaseFailed.RemoveAllListeners();
            m_purchaseFailed = null;

            m_restoreFinish.RemoveAllListeners();
            m_restoreFinish = null;
        }

        private bool IsInitialized()
        {
            // Both fields are set together only in OnInitialized.
            return m_Controller != null && m_extensionProvider != null;
        }

        #region 구매 초기화

        /// <summary>
        /// 상품 정보를 보냅니다
        /// 구매 초기화 첫번째 단계
        /// </summary>
        /// <param name="productArry">상품 배열 -> ProductDefine 참고</param>
        public void InitializeProduct(ProductDefinition[] productArry)
        {
            //Standard 모듈르 이용하여 ConfigrationBuilder객체를 생성합니다.
            StandardPurchasingModule standardModule = StandardPurchasingModule.Instance();
            // A new builder is created on every call, replacing any earlier one.
            configrationBuilder = ConfigurationBuilder.Instance(standardModule);

            //Configuration Builder 플랫폼별 초기화
            InitializeOfEachPlatform();

            //각 상품 리스트들을 통해서 추가 등록을 합니다.
            //Google Play와 Apple App Store가 Unity Purchase에서 Dictionary에 상품객체를 저장하는 방식이 다릅니다.
            if (configrationBuilder != null)
            {
                // productArry must not be null; rows that are null or lack an id or
                // storeSpecificId are skipped without any report.
                foreach (ProductDefinition row in productArry)
                {
                    if (row != null)
                    {
                        if (!string.IsNullOrEmpty(row.id) && !string.IsNullOrEmpty(row.storeSpecificId))
                        {
                            // Purchase and WithID look products up by row.id; the storeSpecificId
                            // is bound under the name returned by GetStoreName.
                            configrationBuilder.AddProduct(row.id, row.type, new IDs() { { row.storeSpecificId, GetStoreName() } });
                        }
                    }
                }
            }

            //Unity IAP 초기화
            UnityPurchasing.Initialize(this, this.configrationBuilder);
        }


        /// <summary>
        /// 각 플랫폼의 configretaionBuilder 초기화 메소드
        /// </summary>
        private void InitializeOfEachPlatform()
        {
            //Google Play Store, StandAlone일때만 실행됩니다.
            //Standalone는 유니티 에디터상에서 Google Play Store입니다.
            configrationBuilder.Configure<IGooglePlayConfiguration>().SetPublicKey(googlePlayPublickKey);
        }

        #endregion 구매 초기화

        #region 실제 구매 코드

        /// <summary>
        /// 버튼 터치 이벤트에서 실제 구매 요청을 위한 메소드
        /// </summary>
        /// <param name="id">상품 아이디(Case Sensitive)</param>
        public void Purchase(string id)
        {
            //SDK Initialize 유무 체크
            if (!IsInitialized())
            {
                this.CallPurchaseFailedEvent(null, UnityIAPErrorReason.PurchaseError.InitializeFailed);
                return;
            }
            else
            {
                //인터넷 연결 체크
                if (!IsConectToNetwork())
                {
                    this.CallPurchaseFailedEvent(null, UnityIAPErrorReason.PurchaseError.NotConectToNetwork);
                    return;
                }
                else
                {
                    //구매 가능한지 체크
                    if (!CanMakePayment())
                    {
                        this.CallPurchaseFailedEvent(null, UnityIAPErrorReason.PurchaseError.PaymentRestriction);
                        return;
                    }
                    else
                    {
                        //실제구매 (결제창 표시)를 하기위한 Google Play 앱
                        Product product = m_Controller.products.WithID(id);
                        if (product != null)
                        {
                            //실제 구매 요청하는 커맨드
                            m_Controller.InitiatePurchase(product);
                        }
                        else
                        {
                            this.CallPurchaseFailedEvent(null, UnityIAPErrorReason.PurchaseError.InvalidId);
                        }
                    }
                }
            }
        }

        #endregion 실제 구매 코드

        #region 구매 완료

        /// <summary>
        /// 구매 완료 처리
        /// 결제가 되고난 후 체크를 하는 메소드
        /// </summary>
        /// <param name="transmitedProduct"></param>
        public bool CompletePurchase(Product transmitedProduct)
        {
            // Matches by receipt string, not by reference. transmitedProduct must not be null. The
            // call returns false for a product never passed to ProcessPurchase or one already
            // confirmed.
            Product completeProduct = this.transmitProductList.Find(element => element.receipt == transmitedProduct.receipt);

            if (completeProduct != null)
            {
                //전달이 완료되면 전달 Product리스트에서 삭제하고 결제처리를 한다.
                this.transmitProductList.Remove(transmitedProduct);
                // Confirming closes the pending transaction in Unity IAP; until then the store
                // keeps it open.
                m_Controller.ConfirmPendingPurchase(completeProduct);

                return true;
            }
            else
            {
                //구매 완료 처리가 되지 않았다면 false 반환
                return false;
            }
        }

        #endregion 구매 완료

        #region 구매 유지


        /// <summary>
        /// 구매 복원 처리 (항상 false로 callback)
        /// </summary>
        /// <param name="callback"></param>
        public void Restore(Action<bool> callback)
        {
            // Returns without invoking callback when not initialized; otherwise the callback
            // always receives false. OnTransactionsRestored is never triggered from here.
            if (!IsInitialized())
            {
                return;
            }
            callback(false);    //딱히 Return할 값이 없어서 그냥 callback으로 Return처리를 했습니다.
        }

        public void OnTransactionsRestored(bool success)
        {
            // GetPersistentEventCount counts only inspector-wired listeners, so listeners added
            // with AddListener in code do not make this fire. The same guard is used for the
            // failure and purchase events.
            if (restoreFinish != null && 0 < restoreFinish.GetPersistentEventCount())
            {
                restoreFinish.Invoke(success);
            }
        }
        #endregion 구매 유지

        #region 기능별 메소드

        /// <summary>
        /// 사용중인 스토어 이름 얻기
        /// </summary>
        /// <returns></returns>
        public string GetStoreName()
        {
            // Always GooglePlay, so every product is registered under that store name, the editor
            // included.
            return "GooglePlay";
        }

        /// <summary>
        /// 영수증 가져오기
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public object GetReceipt(Product product)
        {
            // Returns the inner purchase dictionary with orderId filled in, or null if the receipt
            // is missing or unparsable. product must not be null.
            object payload = null;

            GooglePlayReceipt receipt = GooglePlayReceipt.GetInstance(product.receipt);
            payload = receipt != null ? receipt.payload : null;
            return payload;
        }

        /// <summary>
        /// 프로덕트 가져오기
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public Product FindProduct(Func<Product, bool> condition)
        {
            //SDK 초기화 여부 체크
            if (!IsInitialized())
            {
                // Returns null before initialization.
                return null;
            }

            List<Product> productList = m_Controller.products.all.ToList();
            var eachConditionList = productList.Where(condition);

            try
            {
                if (eachConditionList != null)
                {
                    // An empty match throws here and ends as null after a log line; an exception
                    // thrown by condition is handled the same way.
                    return eachConditionList.ToArray()[0];
                }
            }
            catch (Exception e)
            {
                Debug.Log("find error:" + e.Message);
            }

            return null;
        }

        private bool CanMakePayment()
        {
            if (!IsInitialized() || configrationBuilder == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private bool IsConectToNetwork()
        {
            // Only NotReachable counts as offline; reachability reports a network type, not
            // whether the internet is actually reachable.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        #endregion 기능별 메소드

        #region 플랫폼별 인터페이스 구현

        /// <summary>
        ///   <para>Called when Unity IAP is ready to make purchases.</para>
        /// </summary>
        /// <param name="controller">The store controller.</param>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.m_Controller = controller;
            this.m_extensionProvider = extensions;
            // Unlike the other events, this one fires without the persistent-listener check, so
            // listeners added in code also receive it.
            if (this.initializeSuccess != null)
            {
                this.initializeSuccess.Invoke();
            }
        }

        /// <summary>
        /// Unity IAP 초기화 실패 처리
        /// </summary>
        /// <param name="errorReason">초기화 실패사유코드</param>
        public void OnInitializeFailed(InitializationFailureReason errorReason)
        {
            // The cast is by numeric value, so the first members of InitializeError must keep the
            // same order as InitializationFailureReason.
            int enumValue = (int)errorReason;
            UnityIAPErrorReason.InitializeError errorReasonConvert = (UnityIAPErrorReason.InitializeError)enumValue;

            this.CallInitializeFailedEvent(errorReasonConvert);
        }

        /// <summary>
        /// 초기화 실패 이벤트 전달
        /// </summary>
        /// <param name="errorReason"></param>
        private void CallInitializeFailedEvent(UnityIAPErrorReason.InitializeError errorReason)
        {
            if (this.initializeFailed != null && 0 < this.initializeFailed.GetPersistentEventCount())
            {
                this.initializeFailed.Invoke((int)errorReason);
            }
        }

        /// <summary>
        /// 구매 완료 후 처리
        ///   <para>Called when a purchase completes.</para>
        /// </summary>
        /// <param name="purchaseEventArgs">
        ///   <para>Purchase Event.</para>
        /// </param>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEventArgs)
        {
            // The product is added before the listeners run, so a listener can call
            // CompletePurchase at once. A redelivered purchase is added again.
            this.transmitProductList.Add(purchaseEventArgs.purchasedProduct);
            if (this.purchaseSuccess != null && 0 < this.purchaseSuccess.GetPersistentEventCount())
            {
                this.purchaseSuccess.Invoke(purchaseEventArgs.purchasedProduct);
            }
            // Pending keeps the transaction open until CompletePurchase confirms it.
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// 구매 실패 처리
        ///   <para>Called when a purchase fails.</para>
        /// </summary>
        /// <param name="item"></param>
        /// <param name="failureReason">
        ///   <para>The reason for failure.</para>
        /// </param>
        public void OnPurchaseFailed(Product item, PurchaseFailureReason failureReason)
        {
            int enumValue = (int)failureReason;
            // Also a cast by numeric value; the codes defined here from 20 up are kept clear of
            // the store's own reasons.
            UnityIAPErrorReason.PurchaseError errorReasonConvert = (UnityIAPErrorReason.PurchaseError)enumValue;

            this.CallPurchaseFailedEvent(item, errorReasonConvert);
        }

        /// <summary>
        /// 구매 실패 이벤트 전달
        /// </summary>
        /// <param name="errorReason"></param>
        private void CallPurchaseFailedEvent(Product item, UnityIAPErrorReason.PurchaseError errorReason)
        {
            // item is null when the failure was detected before reaching the store.
            if (this.purchaseFailed != null && 0 < this.purchaseFailed.GetPersistentEventCount())
            {
                this.purchaseFailed.Invoke(item, (int)errorReason);
            }

        }
        #endregion 플랫폼별 인터페이스 구현
    }
}
