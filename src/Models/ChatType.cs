namespace SelroTia.Models
{
    /// <summary>
    /// Values 0 to 3; OneChatLayout handles Image and BuyImage in one branch.
    /// </summary>
    public enum ChatType
    {
        Message = 0,    // メッセージ
        Stamp = 1,      // スタンプ
        Image = 2,      // 配布型画像
        BuyImage = 3    // 購入型画像
    }
}
