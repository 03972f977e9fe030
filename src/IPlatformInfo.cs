/*
 * Facts each platform supplies: operating system, data storage path and language code.
 */
using SelroTia.Enum;

namespace SelroTia
{
    public interface IPlatformInfo
    {
        OperatingSystem OS { get; }									// OS
        string FilePath { get; }									// データ保存場所
        string Language { get; }									// 言語コード
    }
}
