/*
 * The account's cloud watch list as the programs reach it at login and logout. The two Func
 * properties are what the B2B terminal points at its local list (WatchListDataCenter); they start
 * on the B2C pair, which passes through to the self-stock protocol (Privotec.SelfStock) and its server.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.SelfStock.Common.Domain;
using Privotec.SelfStock.Protocol;

namespace Privotec.Sdk
{
    public static class UserCenter
    {
        /// <summary>Queries the watch list stamp: account, password, current version.</summary>
        public static Func<string, string, int, Task<SelfStockStamp>> QuerySelfStockStampAsync { get; set; } = QuerySelfStockStampAsyncB2C;

        /// <summary>Uploads the full watch list: account, password, securities.</summary>
        public static Func<string, string, IEnumerable<Security>, Task<bool>> UploadSelfStockAsync { get; set; } = UploadSelfStockAsyncB2C;

        public static Task<SelfStockStamp> QuerySelfStockStampAsyncB2C(string account, string password, int current_version)
            => new SelfStockProtocol().QuerySelfStockStampAsync(account, password, current_version);

        public static Task<bool> UploadSelfStockAsyncB2C(string account, string password, IEnumerable<Security> securities)
            => new SelfStockProtocol().UploadSelfStocksAsync(account, password, securities);
    }
}
