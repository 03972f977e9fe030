/*
 * Platform identifiers numbered from 1, reported through IPlatformInfo.OS.
 */
namespace SelroTia.Enum
{
    public enum OperatingSystem
    {
        Android=1,
        iOS=2
    }
}
