/*
 * Returns, as an already completed task, the logged-in account's folder under the app's base
 * directory, such as base/users/account; the three parameters are not read.
 */
using Privotec.Core;

using System;
using System.IO;
using System.Threading.Tasks;

namespace DrabeTia.Page.BrowserAPI
{
    public class External
    {
        public static Task<string> GetUserPath(object pInstance, object[] objParams, int paramCount)
        {
            string mAccount = DataCenter.Current.UserToken.Info.Account;
            string userDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", mAccount);
            return Task.FromResult(userDirectory);
        }

    }
}
