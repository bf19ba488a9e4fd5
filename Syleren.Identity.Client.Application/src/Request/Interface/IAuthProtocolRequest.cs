/*
 * Defines one auth handler, which says which request type it serves and turns a request into a
 * session response.
 */
using System.Threading.Tasks;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Response;
using Syleren.Identity.Client.Application.Contracts.Dto;

namespace Syleren.Identity.Client.Application.Contracts.Request.Interface
{
    public interface IAuthProtocolRequest
    {
       /// <summary>
       /// A caller can use this to pick, from several handlers, the one for a given type.
       /// </summary>
       public bool IsMatch(AuthRequestType type);
       public Task<Response<AuthSessionInfo>> HandleRequest(AuthRequestBase request);
    }
}
