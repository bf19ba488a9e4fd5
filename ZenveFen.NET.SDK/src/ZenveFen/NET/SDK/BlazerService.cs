/*
 * Entry point of the web trade (Blazer) SDK. The host initialises it with its browser service,
 * registers the trade sites found in the passport and logs in; the web trade page then talks to it
 * through the browser bridge: Blazer.transfer hands it a Base64 QuotationRequest, which the IWorker
 * of that request type answers from the quote data (Base64 QuotationResponse back), and
 * Blazer.set / Blazer.get share TradeRecordData.
 * Login is a plain stand-in: the broker's trade engine behind the trade sites is not part of this
 * project, so a login is accepted once a trade site is registered and an account and password are
 * given.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf;

namespace ZenveFen.NET.SDK
{
    public class BlazerService
    {
        /// <summary>ErrorDetail code whose message is shown to the user as it stands.</summary>
        private const int UserMessageErrorCode = 5001;

        public static BlazerService Instance { get; } = new BlazerService();

        public IBrowserService BrowserService { get; private set; }

        /// <summary>Why the last Initialize, RegisteTradeInfo or Login failed.</summary>
        public Base.ErrorDetail ErrorDetail { get; private set; } = new Base.ErrorDetail();

        /// <summary>Values the page stores by key (Blazer.set) and reads back (Blazer.get, Blazer.auth).</summary>
        public ConcurrentDictionary<string, string> TradeRecordData { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>The host's test of whether a security belongs to one of the page's block ids
        /// (FilterSecurities requests); none keeps every security.</summary>
        public Func<Privotec.Core.Security, IEnumerable<int>, bool> FilterBlocks { get; set; }

        private readonly Dictionary<Quotation.RequestType, IWorker> _workers;

        private List<Base.WTServerInfo> _tradeServers = new List<Base.WTServerInfo>();

        private BlazerService()
        {
            _workers = typeof(IWorker).Assembly.GetTypes()
                .Where(type => type.IsClass && !type.IsAbstract && typeof(IWorker).IsAssignableFrom(type))
                .Select(type => (IWorker)Activator.CreateInstance(type, true))
                .ToDictionary(worker => worker.WorkerType);
        }

        public bool Initialize(IBrowserService browserService)
        {
            if (browserService == null)
            {
                return Fail("交易初始化失败：没有浏览器服务");
            }
            BrowserService = browserService;
            return true;
        }

        /// <summary>
        /// Registers the trade sites of the passport: a TradeRemoteServers message in protobuf JSON,
        /// e.g. {"servers":[{"name":"trade","ip":"127.0.0.1:7000","version":"1","isSsl":false}]}.
        /// </summary>
        public bool RegisteTradeInfo(string tradeInfo)
        {
            if (string.IsNullOrEmpty(tradeInfo))
            {
                return Fail("交易站点信息为空");
            }
            TradeRemoteServers servers;
            try
            {
                servers = new JsonParser(JsonParser.Settings.Default.WithIgnoreUnknownFields(true)).Parse<TradeRemoteServers>(tradeInfo);
            }
            catch (Exception ex) when (ex is InvalidProtocolBufferException || ex is InvalidJsonException)
            {
                return Fail("交易站点信息格式错误", ex.Message);
            }
            if (servers.Servers.Count == 0)
            {
                return Fail("交易站点信息中没有站点");
            }
            _tradeServers = servers.Servers.ToList();
            return true;
        }

        public IEnumerable<Base.WTServerInfo> ParseTradeAddresses()
        {
            return _tradeServers;
        }

        public Task<Base.LoginReply> Login(string account, string password, Base.ServerPermission permission, Base.AccountType accountType, Base.AuthType authType, string authCode)
        {
            if (_tradeServers.Count == 0)
            {
                Fail("未注册交易站点");
                return Task.FromResult<Base.LoginReply>(null);
            }
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password))
            {
                Fail("交易账号或密码为空");
                return Task.FromResult<Base.LoginReply>(null);
            }
            return Task.FromResult(new Base.LoginReply { UserName = account, FundAccount = account });
        }

        public void OpenTrade()
        {
            BrowserService?.OpenTrade();
        }

        /// <summary>
        /// Answers one Blazer.transfer call: a Base64 QuotationRequest in, a Base64 QuotationResponse
        /// out. A request that cannot be read, has no worker, fails or outlasts a positive timeout
        /// (milliseconds) is answered with its error message.
        /// </summary>
        public async Task<string> CEFRequestAsync(string request, int timeout)
        {
            Quotation.QuotationResponse response;
            try
            {
                var quotationRequest = Quotation.QuotationRequest.Parser.ParseFrom(Convert.FromBase64String(request));
                if (_workers.TryGetValue(quotationRequest.RequestType, out var worker))
                {
                    var work = worker.DoWork(quotationRequest.RequestData);
                    response = timeout > 0 ? await work.WaitAsync(TimeSpan.FromMilliseconds(timeout)) : await work;
                }
                else
                {
                    response = new Quotation.QuotationResponse { ErrorMessage = $"不支持的请求类型：{quotationRequest.RequestType}" };
                }
            }
            catch (Exception ex)
            {
                response = new Quotation.QuotationResponse { ErrorMessage = ex.Message };
            }
            return response.ToByteString().ToBase64();
        }

        private bool Fail(string message, string detail = "")
        {
            ErrorDetail = new Base.ErrorDetail { ErrorCode = UserMessageErrorCode, ErrorMessage = message, ErrorDetail_ = detail };
            return false;
        }
    }
}
