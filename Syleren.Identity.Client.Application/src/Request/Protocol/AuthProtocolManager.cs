/*
 * Holds the login protocol handlers in a process-wide instance: Initial registers them, and
 * GetProtocolRequest picks the handler for a request type by asking each IsMatch in registration
 * order.
 */
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Domain.Shared.Enum;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol
{
    class AuthProtoColManager
    {
        readonly List<IAuthProtocolRequest> _protocolList = new List<IAuthProtocolRequest>();
        public AuthProtoColManager()
        {

        }
        /// <summary>
        /// Lazy creates the shared instance once, on the first read of Current; the public
        /// constructor still allows separate instances.
        /// </summary>
        private static readonly Lazy<AuthProtoColManager> _currentManager = new Lazy<AuthProtoColManager>(() =>
        {
            var manager = new AuthProtoColManager();
            return manager;
        });
        public static AuthProtoColManager Current => _currentManager.Value;

        public void Initial(AuthCenterService service, IAuthProtocolAbility ability)
        {
            // Order matters: SaltAuthRequestProtocol is asked first, so Md5AuthRequestProtocol
            // gets only the types the salt handler does not match. Calling Initial again appends
            // duplicates behind the first pair.
            RegisterProtocol(new SaltAuthRequestProtocol(service, ability));
            RegisterProtocol(new Md5AuthRequestProtocol(service, ability));
        }

        void RegisterProtocol(IAuthProtocolRequest protocol)
        {
            _protocolList.Add(protocol);
        }

        public IAuthProtocolRequest GetProtocolRequest(Dto.AuthRequestType type)
        {
            // Returns null before Initial has run, or when no handler matches.
            return _protocolList.FirstOrDefault(pro => pro.IsMatch(type));
        }
    }
}
