/*
 * Side a chat item sits on; OneChatLayout builds nothing for None.
 */
namespace SelroTia.Enum
{
    public enum IconPos
    {
        None = 0,
        Right = 1,
        Left = 2
    }
}
