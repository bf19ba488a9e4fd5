/*
 * The SDK's HTTP connection. Its proxy provider is the system proxy setting (http_proxy /
 * https_proxy), read again by CreateProxyProvider; runs point it at the local stand-in server.
 */
using System.Net;
using System.Net.Http.Headers;

namespace Privotec.Core
{
    public class NetworkResponse
    {
        public HttpStatusCode StatusCode { get; set; }
        public byte[] Body { get; set; } = Array.Empty<byte>();
    }

    public class NetworkManager
    {
        class ProxyProvider : IWebProxy
        {
            public IWebProxy Proxy = HttpClient.DefaultProxy;
            public ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) => Proxy.GetProxy(destination);
            public bool IsBypassed(Uri host) => Proxy.IsBypassed(host);
        }

        readonly ProxyProvider _proxy = new ProxyProvider();

        public static NetworkManager Current { get; } = new NetworkManager();

        public HttpClient HttpClient { get; }

        NetworkManager()
        {
            HttpClient = new HttpClient(new HttpClientHandler { Proxy = _proxy, UseProxy = true }) { Timeout = TimeSpan.FromSeconds(15) };
        }

        public void CreateProxyProvider()
        {
            var address = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
            _proxy.Proxy = string.IsNullOrEmpty(address) ? HttpClient.DefaultProxy : new WebProxy(address, true);
        }

        /// <summary>
        /// POST of raw bytes; header entries go on the request (Content-* ones on its content).
        /// The body is read in blocks of bufferSize bytes.
        /// </summary>
        public async Task<NetworkResponse> PostAsync(string url, byte[] data, HttpClient client, Dictionary<string, string> header, int bufferSize)
        {
            var content = new ByteArrayContent(data ?? Array.Empty<byte>());
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            foreach (var kv in header ?? new Dictionary<string, string>())
            {
                if (kv.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                else
                    request.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
            }
            using var response = await (client ?? HttpClient).SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            using var stream = await response.Content.ReadAsStreamAsync();
            var body = new MemoryStream();
            await stream.CopyToAsync(body, Math.Max(bufferSize, 1));
            return new NetworkResponse { StatusCode = response.StatusCode, Body = body.ToArray() };
        }
    }
}
