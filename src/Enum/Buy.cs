/*
 * Marks whether an item can be bought; values start at 1, not 0.
 */
namespace SelroTia.Enum
{
    public enum Buy
    {
        Available = 1,
        NotAvailable = 2
    }
}
