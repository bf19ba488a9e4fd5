/*
 * Small text helpers of the login: URL unescaping, SHA-256 as lower-case hex, and the Base64 form
 * in which saved passwords are kept (UTF-8 text).
 */
using System.Security.Cryptography;
using System.Text;

namespace Privotec.Core.Protocols
{
    public static class Utility
    {
        /// <summary>
        /// Unescapes %XX sequences; '+' stays '+', so Base64 text survives.
        /// </summary>
        public static string DecodeUrl(string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : Uri.UnescapeDataString(value);
        }

        public static string GetSHA256Value(string value)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(value ?? string.Empty));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        public static string EncryByBase64(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? string.Empty));
        }

        /// <summary>
        /// Reverses EncryByBase64; text that is not Base64 gives an empty string.
        /// </summary>
        public static string DecryptFromBase64(string value)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(value ?? string.Empty));
            }
            catch (FormatException)
            {
                return string.Empty;
            }
        }
    }
}
