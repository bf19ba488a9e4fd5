/*
 * Answers a browser page's environment probes and passport lookups: both PrivotecCef calls reply
 * with the string "true", and Passport.get returns one value of the current user's passport, found
 * by key.
 */
using CefNet.Avalonia.PrivotecCef;
using Privotec.Cbas.Misc;
using Privotec.Core;
using Privotec.Sdk.API2;
using System.Linq;
using System.Threading.Tasks;

namespace DrabeTia.Page.BrowserAPI.PageAPI
{
    public class PassportPage : BrowserAPI.Common
    {
        [BrowserApi("PrivotecCef.IsPrivotecCef")]
        public object IsPrivotecCef(object pInstance, object[] objParams, int paramCount)
        {
            return Task.FromResult<object>("true");
        }

        [BrowserApi("PrivotecCef.IsAsyncObj")]
        public object IsAsyncObj(object pInstance, object[] objParams, int paramCount)
        {
            return Task.FromResult<object>("true");
        }

        [BrowserApi("Passport.get")]
        public object PassportGet(object pInstance, object[] objParams, int paramCount)
        {
            // Starting from an empty string means a call with no arguments or an empty key gets ""
            // back.
            var value = string.Empty;
            if (paramCount == 0)
            {
                return Task.FromResult<object>(value);
            }
            //我要获取的通行证信息的key值
            var key = objParams[0].ToString();
            if (string.IsNullOrEmpty(key))
            {
                return Task.FromResult<object>(value);

            }
            // The passport values are copied into a dictionary that ignores case under the current
            // culture, so "Token" and "token" find the same entry. If the key is absent,
            // TryGetValue leaves value null.
            var dic = DataCenter.Current.UserToken.AuthPassport.PassportValueDictionary.ToDictionary(item => item.Key, item => item.Value, System.StringComparer.CurrentCultureIgnoreCase);
            dic.TryGetValue(key, out value);
            return Task.FromResult<object>(value);
        }
    }
}
