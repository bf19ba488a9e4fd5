/*
 * CommonOptions carries the client identity fields that AuthCenterService copies into each
 * TrackInfo, and TrackInfo adds the URL, path, method, timing, status and parsed result of one
 * sent request for the trace handler.
 */
using Syleren.Identity.Client.Domain.Shared.Enum;

namespace Syleren.Identity.Client.Application.Contracts.Dto
{
    public class CommonOptions
    {
        public string ClientId { get; set; }
        public string Version { get; set; }
        public string Imei { get; set; }
        public string SdkVersion { get; set; }
    }

    public class TrackInfo : CommonOptions
    {
        public string Url { get; set; }
        public string Path { get; set; }
        public long ElapsedMilliseconds { get; set; }
        public string Method { get; set; }
        /// <summary>
        /// Holds the status enum name, such as NotFound; Code takes the numeric form when no other
        /// code was parsed.
        /// </summary>
        public string StatusCode { get; set; }
        public AuthType Auth { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
        public string Name { get; set; }
    }
}
