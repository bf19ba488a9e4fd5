// Stand-in for the embedded Chromium's cookie store: a real in-memory store shared by every
// browser stand-in, checking the URL and domain as the engine does and keeping one cookie per
// domain, path and name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CefNet
{
    public struct CefTime
    {
        internal DateTime Value;

        public static CefTime FromDateTime(DateTime time)
        {
            return new CefTime { Value = time };
        }
    }

    public struct CefCookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public bool Secure { get; set; }
        public bool HttpOnly { get; set; }
        public CefTime Creation { get; set; }
        public CefTime LastAccess { get; set; }
        public bool HasExpires { get; set; }
        public CefTime Expires { get; set; }
    }

    public class CefCookieManager
    {
        private static readonly CefCookieManager GlobalManager = new CefCookieManager();

        private readonly List<CefCookie> _cookies = new List<CefCookie>();

        /// <summary>
        /// The store is in memory and ready at once, so <paramref name="callback"/> runs before this returns.
        /// </summary>
        public static CefCookieManager GetGlobalManager(Action callback)
        {
            callback?.Invoke();
            return GlobalManager;
        }

        /// <summary>
        /// Refuses a URL that is not http(s) and a domain that the URL's host does not belong to;
        /// an empty domain makes a host-only cookie and an empty path means "/".
        /// </summary>
        public bool SetCookie(string url, CefCookie cookie, Action<bool> callback)
        {
            var host = HostOf(url);
            var domain = string.IsNullOrEmpty(cookie.Domain) ? host : cookie.Domain;
            bool ok = host != null && DomainMatches(host, domain);
            if (ok)
            {
                cookie.Domain = domain;
                cookie.Path = string.IsNullOrEmpty(cookie.Path) ? "/" : cookie.Path;
                lock (_cookies)
                {
                    _cookies.RemoveAll(c => c.Domain == cookie.Domain && c.Path == cookie.Path && c.Name == cookie.Name);
                    _cookies.Add(cookie);
                }
            }
            callback?.Invoke(ok);
            return ok;
        }

        /// <summary>
        /// The unexpired cookies a request to <paramref name="url"/> carries.
        /// </summary>
        public List<CefCookie> GetCookies(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || HostOf(url) == null)
                return new List<CefCookie>();
            lock (_cookies)
            {
                return _cookies.Where(c => DomainMatches(uri.Host, c.Domain)
                        && uri.AbsolutePath.StartsWith(c.Path)
                        && (!c.Secure || uri.Scheme == Uri.UriSchemeHttps)
                        && (!c.HasExpires || c.Expires.Value > DateTime.Now))
                    .ToList();
            }
        }

        private static string HostOf(string url)
        {
            if (url == null || !(url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                return null;
            var rest = url.Substring(url.IndexOf("://") + 3);
            var end = rest.IndexOfAny(new[] { '/', ':', '?', '#' });
            var host = (end < 0 ? rest : rest.Substring(0, end)).ToLowerInvariant();
            return host.Trim('.').Length == 0 ? null : host;
        }

        private static bool DomainMatches(string host, string domain)
        {
            host = host.TrimStart('.');
            domain = domain.ToLowerInvariant().TrimStart('.');
            return host == domain || host.EndsWith("." + domain);
        }
    }
}
