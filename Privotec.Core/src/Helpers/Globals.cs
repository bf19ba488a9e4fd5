/*
 * HTTP GETs of the SDK, read as text. One HttpClient serves every call; it takes the system proxy
 * (http_proxy / https_proxy), which is how runs point these requests at the local stand-in server.
 * A failed request is logged and gives an empty string.
 */
using Privotec.Core.Protocols;

namespace Privotec.Core
{
    public static class Globals
    {
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        /// <summary>
        /// The body as UTF-8 text (or the charset the server names). The encrypt flag is kept for
        /// its callers; every request is sent the same way.
        /// </summary>
        public static async Task<string> HttpGetStringAsync(string url, bool encrypt = true)
        {
            try
            {
                return await _httpClient.GetStringAsync(url);
            }
            catch (Exception ex)
            {
                Logger.Warning($"HttpGetStringAsync {url} failed: {ex.Message}");
                return string.Empty;
            }
        }

        /// <summary>
        /// The body read as GBK text, whatever the server says.
        /// </summary>
        public static async Task<string> HttpGetGbkStringAsync(string url)
        {
            try
            {
                var bytes = await _httpClient.GetByteArrayAsync(url);
                return PrivotecHelper.GbkEncoding.GetString(bytes);
            }
            catch (Exception ex)
            {
                Logger.Warning($"HttpGetGbkStringAsync {url} failed: {ex.Message}");
                return string.Empty;
            }
        }
    }
}
