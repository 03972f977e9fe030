/*
 * Favorite registration state, numbered 1 for registered and 2 otherwise.
 */
namespace SelroTia.Enum
{
    public enum Favorite
    {
        Registed = 1,
        Unregistered = 2
    }
}
