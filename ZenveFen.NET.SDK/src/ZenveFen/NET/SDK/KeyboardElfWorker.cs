/*
 * Serves keyboard lookups. The typed code is sent to the data center's security query, and the
 * returned items are optionally narrowed to the requested markets. Each remaining item becomes a
 * code, market and name entry in a SecurityFullList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf;
using Privotec.Core;
using Privotec.Core.Protocols;
namespace ZenveFen.NET.SDK
{
    internal class KeyboardElfWorker : IWorker
    {
        public Quotation.RequestType WorkerType => Quotation.RequestType.KeyboardElf;

        public async Task<Quotation.QuotationResponse> DoWork(ByteString byteString)
        {
            string code;
            IEnumerable<string> markets;
            ParseByteString.ParseKeyboardElfRequest(byteString, out code, out markets);
            IEnumerable<CodeListItem> codeListItems = await RequestKeyboardElfData(code, markets);
            return ParseKeyboardElfData(codeListItems);
        }

        /// <summary>
        /// 请求键盘精灵接口
        /// </summary>
        /// <param name="code"></param>
        /// <param name="markets"></param>
        private async Task<IEnumerable<CodeListItem>> RequestKeyboardElfData(string code, IEnumerable<string> markets)
        {
            IEnumerable<CodeListItem> codeInfos = null;
            // Only the code goes to the query; narrowing by market happens locally on the reply.
            CodeListReplyData reply = new CodeListReplyData(await DataCenter.Current.RequestQuerySecuritiesV2(code));
            // A null or empty market list returns every item. Otherwise an item stays only if its
            // market_str equals one of the requested market strings.
            if (markets == null || !markets.Any())
            {
                codeInfos = reply.data;
            }
            else
            {
                // Where is lazy, so the market test runs while ParseKeyboardElfData enumerates the
                // items, not here.
                IEnumerable<CodeListItem> filterItems = reply.data.Where(item => markets.Contains(item.market_str));
                codeInfos = filterItems;
            }
            return codeInfos;
        }

        /// <summary>
        /// 组装键盘精灵数据
        /// </summary>
        /// <param name="codeListItems"></param>
        private Quotation.QuotationResponse ParseKeyboardElfData(IEnumerable<CodeListItem> codeListItems)
        {
            Quotation.QuotationResponse response = new Quotation.QuotationResponse();
            Quotation.SecurityFullList codeList = new Quotation.SecurityFullList();
            // Items keep the order the query returned them in, and an empty list produces a
            // serialized, empty SecurityFullList.
            foreach (CodeListItem quotationCodeListItem in codeListItems)
            {
                Quotation.SecurityFullList.Types.SecurityFull securityFull = new Quotation.SecurityFullList.Types.SecurityFull();
                securityFull.Security = new Base.Security { Code = quotationCodeListItem.code, Market = quotationCodeListItem.market_str };
                securityFull.Name = quotationCodeListItem.name;
                codeList.List.Add(securityFull);
            }
            response.ResponseData = codeList.ToByteString();
            return response;
        }
    }
}
