/*
 * Holds a purchase receipt's signed data and signature; ReceiptData fills them through write-only
 * setters and turns the inner Receipt into JSON.
 */
namespace SelroTia.Data
{
    [System.Serializable]
    class Receipt
    {
        public string signedData;		// 実際に支払いした内容(Android only)。
        public string signature;		// 認証用データ(Android only)。
    }

    [System.Serializable]
    class ReceiptData
    {
        public Receipt receipt = new Receipt();
        public uint id;


        public string Signature { set { receipt.signature = value; } }
        public string SignedData { set { receipt.signedData = value; } }
        /// <summary>
        /// Only the inner Receipt is serialized, so id never appears in this JSON.
        /// </summary>
        public string ReceiptJson { get { return Newtonsoft.Json.JsonConvert.SerializeObject(receipt); } }
    }
}
