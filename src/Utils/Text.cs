namespace SelroTia.Utils
{
    /**
     * @brief	TextField enum
     */
    internal enum Text
    {
        /// <summary>
        /// Keys for TextExt.Get; the trailing comment shows each entry's Japanese text.
        /// </summary>
        Chat ,							// チャット
        Album,							// アルバム
        MyPage,							// マイページ

        Refine,							// 絞り込み
        All,							// 全て
        Unread,							// 未読
        Read,							// 既読
        Favorite,						// お気に入り

        UserID,							// ユーザーID
        Coin,							// 所持コイン
        Sheet,							// 枚
        Purchase,						// コインの購入
        Notification,					// 通知
        Receive,						// 受信する
        NotReceive,						// 受信しない
        LanguageChoice,					// 言語選択
        InheritingCode,					// 引継ぎコード
        TakeOver,						// 引継ぐ
        Inheriting,						// 引継ぎ

        Yen,							// 円
        Settlement,						// 資金決済法
        Commercial,						// 特定商取引法
        Shop,							// 特定商取引法に基づく表記

        /// <summary>
        /// This text carries ${price} and ${coin} placeholders, and both must be substituted before
        /// display.
        /// </summary>
        PurchaseCoinConfirm,			// ${price} ${coin}枚購入しますか？
        OK,								// OK
        Cancel,							// キャンセル
        Confirm,						// 確認
        /// <summary>
        /// Carries a ${coin} placeholder to fill with the purchased count.
        /// </summary>
        PurchaseComplete,				// ${coin}枚購入しました
        PurchaseFail,					// 購入に失敗しました
        Error,							// エラー
        TakeOverComplete,				// 引継ぎに成功しました
        InputUserID,					// ユーザーIDを入力して下さい
        InputInheritingCode,			// 引継ぎコードを入力して下さい
        /// <summary>
        /// Carries a ${coin} placeholder that must be filled before display.
        /// </summary>
        BuyImage,						// 閲覧する為には 1${coin}必要です
        InsufficientCoin,				// 残コインが不足しました。
        PurchaseSuccess,				// 購入が成功しました
        Contact,						// お問い合わせ
        CommunicationError,             // 通信に失敗しました
        Retry,                          // リトライする
        AlbumEmpty,                     // アルバムがありません
        ProductionEnvironment,          // 本番環境
        DevelopEnvironment,             // 開発環境
    }
}
