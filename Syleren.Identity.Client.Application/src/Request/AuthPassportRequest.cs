/*
 * Passport call input: SessionInfo must be set and not IsBad, and QsId, Version and Imei are sent
 * as form fields.
 */
using Syleren.Identity.Client.Application.Contracts.Response;

namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthPassportRequest : AuthRequestBase
    {
        public string QsId { get; set; }
        public string Version { get; set; }
        public string Imei { get; set; }
        public AuthSessionInfo SessionInfo { get; set; }
    }
}
