/*
 * Reads the guest-login debug switch from the shared data-center configuration XML, fetching that
 * XML once and caching it.
 */
using Privotec.Core;
using System.Xml.Linq;

namespace DrabeTia.B2BApp.B2BCore
{
    static class DataCenterConfig
    {
        private static bool _isGuestLoginB2C = false;
        private static XElement _dataCenterConfig = null;

        public static bool IsGuestLoginB2C()
        {
            // Only a true result is cached. While the flag is false, each call checks the
            // Debug/GuestLoginNoCheck enable attribute again, and that attribute must be exactly
            // "true".
            if (_isGuestLoginB2C == false)
            {
               
                _isGuestLoginB2C = DataCenterConfiguration.Element("Debug")?.Element("GuestLoginNoCheck")?.Attribute("enable")?.Value == "true";
            }
            return _isGuestLoginB2C;
        }
        
        private static XElement DataCenterConfiguration
        {
            get
            {
                // 目前没有新旧兼容性问题, B2B客户端使用旧版的 DataCenter
                if (_dataCenterConfig == null)
                {
                    _dataCenterConfig = DataCenter.Current.ConfigXml;
                }
                return _dataCenterConfig;
            }
        }
    }
}
