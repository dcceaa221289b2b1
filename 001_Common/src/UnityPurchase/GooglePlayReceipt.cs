/*
 * Unpacks a receipt JSON string in three layers: the outer object gives TransactionID and a
 * Payload string, Payload parses to an object with signature and a json string, and json parses to
 * the purchase data kept in payload. GetInstance is the only way to build one and returns null for
 * empty input or text MiniJSON cannot parse. Inner layers that fail to parse leave their
 * properties null. When the purchase data lacks orderId, one is made from TEST_ORDER_ID and the
 * transaction id.
 */
using MiniJSON;
using System;
using System.Collections;

namespace UnityPurchase
{
    public class GooglePlayReceipt
    {
        //SandBox일때는 주문 번호가 없기때문에 대체 string
        public const string TEST_ORDER_ID = "SandBox";

        public string receipt { get; private set; }
        public IDictionary payload { get; private set; }
        public string transactionId { get; private set; }
        public string signature { get; private set; }

        private GooglePlayReceipt(string setReceipt)
        {
            this.receipt = setReceipt;

            // as IDictionary yields null when the JSON is valid but not an object, such as an
            // array, which GetInstance lets through; every derived property is then null.
            IDictionary receipt = Json.Deserialize(setReceipt) as IDictionary;
            // MiniJSON returns a Dictionary, whose non-generic indexer gives null for a missing
            // key, so an absent TransactionID becomes null instead of throwing.
            this.transactionId = receipt != null ? receipt["TransactionID"] as string : null;

            IDictionary dicPayload = receipt != null ? Json.Deserialize(Convert.ToString(receipt["Payload"])) as IDictionary : null;    //interanl 데이터
            this.signature = dicPayload != null ? Convert.ToString(dicPayload["signature"]) : null;

            IDictionary tempPayload = null;
            if (dicPayload != null && dicPayload.Contains("json") && dicPayload["json"] != null)
            {
                tempPayload = Json.Deserialize(Convert.ToString(dicPayload["json"])) as IDictionary;
            }
            this.payload = tempPayload;

            //SandBox Mode일때는 orderID가 없기때문에 transaction_id를 대체 orderID로 사용
            if (this.payload != null)
            {
                if ((!this.payload.Contains("orderId")) || (this.payload["orderId"] == null))
                {
                    // Example: with transaction id T1 and no orderId, the dictionary gets orderId
                    // SandBox_T1; this edits the parsed dictionary in place, not the raw receipt
                    // string.
                    this.payload["orderId"] = TEST_ORDER_ID + "_" + this.transactionId;
                }
            }
            else
            {
                this.payload = null;
            }
        }

        /// <summary>
        /// 영수증 문자열로 인스턴스를 생성하여 인스턴스를 반환합니다
        /// </summary>
        /// <param name="recieptJson">영수증 정보</param>
        /// <returns></returns>
        public static GooglePlayReceipt GetInstance(string recieptJson)
        {
            if (!string.IsNullOrEmpty(recieptJson))
            {
                // The string is parsed here only as a test; the constructor parses it again.
                if (Json.Deserialize(recieptJson) != null)
                {
                    return new GooglePlayReceipt(recieptJson);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public override string ToString()
        {
            // Returns the input unchanged, so a filled-in orderId does not appear here.
            return this.receipt;
        }
    }
}
