/*
 * Wraps a call's outcome: the raw HttpResponseMessage, an AuthType that defaults to AuthCenter,
 * and the typed Data.
 */
using Syleren.Identity.Client.Domain.Shared.Enum;
using System.Net.Http;

namespace Syleren.Identity.Client.Application.Contracts.Response
{
    public class Response<T>
    {
        public HttpResponseMessage Res { get; set; }
        public AuthType Type { get; set; } = AuthType.AuthCenter;
        public T Data { get; set; }
    }
}
