/*
 * The login's cookies for the embedded web pages: get_cookie hands the passport's values as
 * "key=value;" pairs (the server list left out) to the callback, nothing before login.
 * GetServerByDNCheck, when set, maps a page address to the server the DNS check chose; callers fall
 * back to the address itself while it is unset.
 */
using Privotec.Core;
using Privotec.Core.Auth.V1;

namespace Privotec.Sdk
{
    public static class CookieManager
    {
        public static Func<string, string> GetServerByDNCheck { get; set; }

        public static void get_cookie(Action<string> callback)
        {
            var passport = DataCenter.Current.UserToken?.AuthPassport;
            if (passport is null)
                return;
            callback?.Invoke(string.Concat(passport.PassportValueDictionary
                .Where(kv => kv.Key != AuthPassportV1.ServerInfoKey)
                .Select(kv => kv.Key + "=" + kv.Value + ";")));
        }
    }
}
