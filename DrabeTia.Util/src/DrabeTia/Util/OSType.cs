/*
 * Unknown comes first, so an unset OSType value reads as Unknown.
 */
namespace DrabeTia.Util;

public enum OSType
{
    Unknown,
    UOS,
    Kylin,
    Windows,
    Linux,
    MacOS,
    Thstrader,
    // older name of MacOS, still used by callers
    Mac = MacOS,
}
