/*
 * Forwards hardware info requests to the static X11HardInfoApiWapper.
 */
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
