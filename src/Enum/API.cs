/*
 * Collects the server endpoint paths for registration, login, account transfer, favorites, chat
 * records, image and coin purchases, legal texts and data lists.
 */
namespace SelroTia.Enum
{
    static class API
    {
        public const string USER_REGIST = "/user/regist";								// ユーザー登録
        public const string USER_LOGIN = "/user/login";									// ユーザー認証
        public const string USER_INHERITING = "/user/inheriting";						// 引継ぎ
        public const string FAVORITE = "/favorite";										// お気に入り登録,解除
        public const string CHAT_GET = "/chat/get";										// チャット消化記録の取得
        public const string PURCHASE_IMAGE = "/purchase/image";						// 配布型画像の購入
        /// <summary>
        /// Coin purchase runs in stages: PURCHASE_COIN_PRE opens a provisional transaction, after
        /// which PURCHASE_COIN_CANCEL aborts it or PURCHASE_COIN confirms it.
        /// </summary>
        public const string PURCHASE_COIN_PRE = "/purchase/coin/pre";					// コイン購入 仮トランザクション
        public const string PURCHASE_COIN_CANCEL = "/purchase/coin/cancel";				// コイン購入 仮トランザクション中止
        public const string PURCHASE_COIN = "/purchase/coin";							// コイン購入 確定
        public const string PURCHASE_LIST = "/purchase/list";							// コイン単価情報リスト
        public const string OTHER_GET_DATA = "/other/get_data";							// 特商法・資金決済法法文取得
        public const string DATA_IMAGE = "/data/image";									// 配布型画像リスト取得
        public const string DATA_STAMP = "/data/stamp";									// スタンプリスト取得
    }
}
