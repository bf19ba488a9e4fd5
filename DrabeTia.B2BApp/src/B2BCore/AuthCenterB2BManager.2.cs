/*
 * Lazily creates one shared auth-center client on first access, picks its type from the first
 * configured auth-center item and gives it the whole item list; later reads return the same
 * instance.
 */
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.CBAS;
using DrabeTia.Page.SDK;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.B2BApp.B2BCore
{
    /// <summary>
    /// Token管理器
    /// </summary>
    class AuthCenterB2BManager
    {
        private static IAuthCenterB2B _manager = null;
        public static IAuthCenterB2B AuthCenterB2B
        {
            get
            {
                if (_manager == null)
                {
                    List<AuthCenterItem> authCenterItems = ProductConfigB2B.Current.AuthCenterItems;
                    // First() throws InvalidOperationException when no auth-center items are
                    // configured, and only the first item's connection type decides which
                    // implementation is built.
                    AuthCenterItem authCenterItem = authCenterItems.First();
                    if (authCenterItem.ConnectType == CenterConnectType.TCP)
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
