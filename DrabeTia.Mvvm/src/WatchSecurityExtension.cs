using DrabeTia.Glue;
using Privotec.Core;

namespace DrabeTia.Mvvm
{
    public static class WatchSecurityExtension
    {
        /// <summary>
        /// 无证券或证券无效
        /// </summary>
        public static bool IsBad(this WatchSecurity watchSecurity) => watchSecurity?.Security is null || watchSecurity.Security.IsBad();
    }
}
