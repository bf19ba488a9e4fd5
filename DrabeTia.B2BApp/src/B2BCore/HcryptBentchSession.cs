/*
 * The session of the last B2B login request: its AES-128 key decrypts the TCP auth centre's reply,
 * a 16-byte IV then AES-CBC (PKCS#7) of: result code (int32 LE), message length (int32 LE), the
 * message (GBK) and the passport content (GBK, one "key=value" entry per CRLF-ended line).
 */
using System;
using System.Security.Cryptography;
using Privotec.Core.Protocols;

namespace DrabeTia.B2BApp.B2BCore
{
    static class HcryptBentchSession
    {
        internal static byte[] SessionKey { get; set; }

        /// <summary>
        /// Decrypts a reply: the result code and message go to code and message, the passport
        /// content is returned (null when the reply cannot be read).
        /// </summary>
        public static byte[] OnSessionNotify(byte[] buffer, ref int code, ref string message)
        {
            try
            {
                using var aes = Aes.Create();
                aes.Key = SessionKey;
                var plain = aes.DecryptCbc(buffer.AsSpan(16), buffer.AsSpan(0, 16));
                code = BitConverter.ToInt32(plain, 0);
                int length = BitConverter.ToInt32(plain, 4);
                message = PrivotecHelper.GbkEncoding.GetString(plain, 8, length);
                return plain.AsSpan(8 + length).ToArray();
            }
            catch (Exception ex)
            {
                Logger.Error("认证应答解密失败: " + ex.Message);
                code = -1;
                message = "认证应答无法解密";
                return null;
            }
        }
    }
}
