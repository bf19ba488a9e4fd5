/*
 * Implements IHardInfo on Windows by passing the call straight to WinHardInfoApiWrapper.
 */
namespace DrabeTia.B2BApp.B2BCore.Win
{
    class WinHardInfoApi : IHardInfo
    {
        public CHardWareInfo GetHardwareInfo()
        {
            return WinHardInfoApiWrapper.GetHardwarInfo();
        }
    }
}
