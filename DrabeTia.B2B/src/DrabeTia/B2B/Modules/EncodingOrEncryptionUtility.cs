/*
 * Hashes a string with MD5 and returns it as lowercase hex, used for MAC addresses and accounts
 * before they are stored or sent.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace DrabeTia.B2B.Modules
{
    public static class EncodingOrEncryptionUtility
    {
        public static string CalculateMD5(string str)
        {
            using (var md5Hash = MD5.Create())
            {
                // Bytes come from Encoding.Default, so non-ASCII input hashes according to the
                // runtime's default encoding.
                var data = Encoding.Default.GetBytes(str);
                var hash = md5Hash.ComputeHash(data);
                StringBuilder sBuilder = new StringBuilder();
                // Each of the 16 digest bytes becomes two hex digits, giving 32 characters.
                for (int i = 0; i < hash.Length; i++)
                {
                    sBuilder.Append(hash[i].ToString("x2"));
                }
                return sBuilder.ToString();
            }
        }
    }
}
