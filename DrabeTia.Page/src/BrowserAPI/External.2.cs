/*
 * Builds a per-account folder path under the application's base directory and returns it as an
 * already completed task, so async callers can await it without any real asynchronous work.
 */
using System;
using System.Net.Mail;
using Privotec.Core.DataModel;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Api.Quotes;
using System.Threading.Tasks;
using System.Text.Json;
using System.IO;
using Privotec.Core.QuoteAdapter;
using Privotec.Glue;
using System.Reactive.Linq;
using Avalonia.Threading;
using System.Data.Common;

namespace DrabeTia.Page.BrowserAPI {
    public class External {
        static public Task<string> GetUserPath(object? pInstance, object?[]? objParams, int paramCount) {
            string account = DataCenter.Current.UserToken.Info.Account;
            // For example, account "abc" yields BaseDirectory/users/abc; nothing checks that the
            // folder exists or creates it.
            return Task.FromResult<string>(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account));
        }
    }
}
