/*
 * Lazily fetches the data-centre configuration XML once and reads a debug switch from it.
 */
using Privotec.Core;
using System;
using System.Xml.Linq;

namespace DrabeTia.B2BApp.B2BCore
{
    static class DataCenterConfig
    {
        static XElement DataCenterConfiguration 
        { 
            get 
            {
                if (_dataCenterConfig == null)
                {
                    _dataCenterConfig = Privotec.Core.DataCenter.Current.GetConfigXml();
                }
                return _dataCenterConfig;
            }
        }

        private static bool _isGuestLoginB2C;
        private static XElement _dataCenterConfig;

        public static bool IsGuestLoginB2C()
        {
            // Only a true result is cached. While it is false, each call re-reads the cached XML,
            // and missing elements or attributes give false.
            if (!_isGuestLoginB2C)
            {
                _isGuestLoginB2C = DataCenterConfiguration.Element("Debug")?.Element("GuestLoginNoCheck")?.Attribute("enable")?.Value == "true";
            }
            return _isGuestLoginB2C;
        }
    }
}
