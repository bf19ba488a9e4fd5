/*
 * Serves a smaller set of page calls. The two PrivotecCef probes answer with the string "true".
 * Passport.get looks a key up, ignoring case, in the signed-in user's passport values.
 */
using System.Threading.Tasks;
using CefNet.Avalonia.PrivotecCef;
using System;
using System.Linq;

namespace DrabeTia.Page.BrowserAPI.PageAPI
{
    public class PassportPage : Common
    {
        [BrowserApi("PrivotecCef.IsPrivotecCef")]
        public object IsPrivotecCef(object pInstance, object[] objParams, int paramCount)
        {
            return Task.FromResult((object)"true");
        }

        [BrowserApi("PrivotecCef.IsAsyncObj")]
        public object IsAsyncObj(object pInstance, object[] objParams, int paramCount)
        {
            return Task.FromResult((object)"true");
        }

        [BrowserApi("Passport.get")]
        public object PassportGet(object pInstance, object[] objParams, int paramCount)
        {
            string ret = string.Empty;

            // With no arguments, or an empty first argument, the page gets an empty string.
            if (paramCount == 0)
                return Task.FromResult((object)ret);
            string key = objParams[0].ToString();
            if (string.IsNullOrEmpty(key))
                return Task.FromResult((object)ret);

            // Copies the passport values into a new dictionary with a current-culture,
            // case-insensitive comparer, so "UserId" and "userid" find the same entry.
            // ToDictionary throws if two source keys differ only by case.
            var passportRes =
                Privotec.Core.DataCenter.Current.UserToken.AuthPassport.PassportValueDictionary.ToDictionary(
                    item => item.Key, item => item.Value,
                    StringComparer.CurrentCultureIgnoreCase);
            // TryGetValue sets ret to null when the key is missing. Both branches return ret, so a
            // missing key yields null rather than the empty string.
            if (passportRes.TryGetValue(key, out ret))
            {
                return Task.FromResult((object)ret);
            }
            else
                return Task.FromResult((object)ret);
        }
    }
}
