using System;
using UnityEngine.Purchasing;

namespace UnityPurchase
{
    /// <summary>
    /// Unity IAP 에러 사유 정의
    /// </summary>
    public class UnityIAPErrorReason
    {
        /// <summary>
        /// Unity IAP 초기화 에러 Reason Enum
        ///   <para>Reason Purchasing initialization failed.</para>
        /// </summary>
        public enum InitializeError
        {
            /// <summary>
            ///   <para>Purchase Unexpected.</para>
            /// </summary>
            PurchasingUnavailable,
            /// <summary>
            ///   <para>대응하는 제품이 검출되지 않아서 초기화에 실패했다.</para>
            /// </summary>
            NoProductsAvailable,
            /// <summary>
            ///   <para>결재가 불가능 한 플랫폼 or Google API 버전이 맞지 않는다.</para>
            /// </summary>
            AppNotKnown,

            /// <summary>
            /// 유니티 에디터 상에서 테스트 했을 때
            /// 즉, 빌드 환경이 유니티 에디터환경
            /// </summary>
            UnityEditor = 20
        }

        /// <summary>
        /// Unity IAP 구매처리 에러 Reason Enum
        /// </summary>
        public enum PurchaseError
        {
            /// <summary>
            ///   <para>Purchase Unexpected.</para>
            /// </summary>
            PurchasingUnavailable,
            /// <summary>
            ///   <para>매칭 제품에 대기 구매가 존재</para>
            /// </summary>
            ExistingPurchasePending,
            /// <summary>
            ///   <para>Google API에 제품을 구매할 수 없다.</para>
            /// </summary>
            ProductUnavailable,
            /// <summary>
            ///   <para>Signature Invalid.</para>
            /// </summary>
            SignatureInvalid,
            /// <summary>
            ///   <para>사용자에 의해 구입을 중지했다.</para>
            /// </summary>
            UserCancelled,
            /// <summary>
            ///   <para>결제가 거부되었습니다.
            /// 
            ///요금 체납(이미 게임 이용료를 지불된 상태)이라고 생각되는 등으로 지불이 거부되면 나타난다.
            /// 
            ///해결책
            ///지불이 거부되는 이유가 되는 요금과 관련된 문제가 해결되지 않는 한 해결이 불가능하다.</para>
            /// </summary>
            PaymentDeclined,
            /// <summary>
            ///   <para>Unknown error.</para>
            /// </summary>
            Unknown,
            /// <summary>
            /// 유니티 에디터 상에서 테스트 했을 때
            /// 즉, 빌드 환경이 유니티 에디터환경
            /// </summary>
            UnityEditor = 20,
            /// <summary>
            /// 결제가 불가능한 환경 ( ex) Android SDK 버전 부족)
            /// </summary>
            PaymentRestriction = 21,
            /// <summary>
            /// 구매하려는 제품의 ID가 맞지 않음
            /// </summary>
            InvalidId = 22,
            /// <summary>
            /// 인터넷에 연결되지 않음
            /// </summary>
            NotConectToNetwork = 23,
            /// <summary>
            /// 영수증이 없는데 구매처리를 하려 했다.
            /// </summary>
            NoReceipt = 24,
            /// <summary>
            /// Unity IAP 초기화에 실패하여 상품을 구매할 수 없음
            /// </summary>
            InitializeFailed = 25,

        }
    }
}
