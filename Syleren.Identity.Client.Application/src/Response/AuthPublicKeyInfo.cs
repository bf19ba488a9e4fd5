/*
 * Parameters drive the RSA encryption, Version is sent as rsa_version, and the SMS calls reject a
 * key marked IsBad.
 */
using System.Security.Cryptography;

namespace Syleren.Identity.Client.Application.Contracts.Response
{
    public class AuthPublicKeyInfo
    {
        public bool IsBad { get; set; }
        public string Version { get; set; }
        public RSAParameters Parameters { get; set; }
    }
}
