/*
 * Lazily creates and caches one authentication-center client. The first access reads the product's
 * AuthCenterItems, creates the TCP client when the first item's ConnectType is Tcp, and assigns it
 * the full item list, which starts resolving and ping-ranking the server endpoints.
 */
using System.Collections.Generic;
using System.Linq;
using static Privotec.Core.Globals;

namespace DrabeTia.B2BApp.B2BCore
{
    static class AuthCenterB2BManager
    {
        static IAuthCenterB2B _manager;
        public static IAuthCenterB2B AuthCenterB2B
        {
            get
            {
                if (_manager == null)
                {
                    List<AuthCenterItem> authCenterItems = ProductConfigB2B.Current.AuthCenterItems;
                    // Only the first item decides the client type, and an empty AuthCenterItems
                    // list makes First() throw here.
                    var firstConnectType = authCenterItems.First().ConnectType;
                    if (firstConnectType == AuthConnectType.Tcp)
                    {
                        _manager = new AuthCenterTcpB2B();
                    }
                    _manager.AuthCenterItemList = authCenterItems;
                }

                return _manager;
            }
        }
    }
}
