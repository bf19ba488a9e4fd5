/*
 * Implements IHardInfo on Linux by passing the call straight to X11HardInfoApiWapper.
 */
using System.Net.NetworkInformation;

namespace DrabeTia.B2BApp.B2BCore.Linux
{
    class X11HardInfoApi : IHardInfo
    {
        public CHardWareInfo GetHardwareInfo()
        {
            return X11HardInfoApiWapper.GetHardwareInfo();
        }
    }
}
