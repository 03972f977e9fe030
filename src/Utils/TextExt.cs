/*
 * Turns a Text enum value into a UI string in the user's chosen language. It picks the Chinese
 * table when settings say Chinese and the Japanese table for any other language. It can also fill
 * string.Format placeholders, localizing any argument that is itself a Text value.
 */
using System.Linq;
using SelroTia.Managers;

namespace SelroTia.Utils
{
    static class TextExt
    {
        /// <summary>
        /// Indexed by the Text enum's numeric value, so both tables must keep the same order and
        /// length as that enum.
        /// </summary>
        private static readonly string[] m_japanese =
        {
            "チャット", "アルバム", "マイページ",
            "絞り込み", "全て", "未読", "既読", "お気に入り",
            "ユーザーID", "所持コイン", "枚", "コインの購入", "通知", "受信する", "受信しない", "言語選択", "引継ぎコード", "引継ぐ", "引継ぎ",
            "円", "資金決済法", "特定商取引法", "特定商取引法に基づく表記",
            "{0} {1}枚購入しますか？", "OK", "キャンセル", "確認", "コインを購入しました", "購入に失敗しました", "エラー", "引継ぎに成功しました",
            "ユーザーIDを入力して下さい", "引継ぎコードを入力して下さい", "閲覧する為にはコインが必要です\n{0}{2} → {1}{2}", "残コインが{0}{1}不足しました。",
            "購入が成功しました", "お問い合わせ", "通信に失敗しました", "リトライする", "アルバムがありません", "本番環境", "開発環境",
        };

        private static readonly string[] m_chinese =
        {
            "聊天", "相簿", "我的頁面",
            "篩選", "全部", "未讀", "已讀", "收藏",
            "用戶ID", "持有金幣", "枚", "購買金幣", "通知", "接收", "不接收", "選擇語言", "引繼碼", "進行引繼", "引繼",
            "日圓", "資金結算法", "特定商業交易法", "特定商業交易法相關標示",
            "{0} 要購買{1}枚嗎？", "OK", "取消", "確認", "已購買金幣", "購買失敗", "錯誤", "引繼成功",
            "請輸入用戶ID", "請輸入引繼碼", "瀏覽需要金幣\n{0}{2} → {1}{2}", "剩餘金幣不足{0}{1}。",
            "購買成功", "聯絡我們", "通訊失敗", "重試", "沒有相簿", "正式環境", "開發環境",
        };

        public static string Get(this Text text, params object[] args)
        {
            var texts = DataManager.Inst.SettingData.language == Language.Chinese ? m_chinese : m_japanese;
            if (args.Length == 0)
            {
                return texts[(int)text];
            }
            // Text arguments are localized first. For example, the coin prompt "{0}{2} → {1}{2}"
            // with 150, 50 and Text.Sheet gives "150枚 → 50枚" in Japanese.
            return string.Format(texts[(int)text], args.Select(arg => arg is Text ? ((Text)arg).Get() : arg).ToArray());
        }
    }
}
