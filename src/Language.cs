/*
 * Supported UI languages, numbered from 1 rather than 0.
 */
namespace SelroTia
{
    internal enum Language
    {
        Japanese = 1,
        Chinese = 2
    }
}
