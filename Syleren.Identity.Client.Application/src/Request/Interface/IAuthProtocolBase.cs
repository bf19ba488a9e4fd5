/*
 * Declares the shared helpers that auth protocols use to build and read messages: GBK encoding,
 * RSA, AES, SHA-256 and HMAC, URL and query-string building, and JSON parsing.
 */
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Syleren.Identity.Client.Application.Contracts.Request.Interface
{
    public interface IAuthProtocolBase
    {
        /// <summary>
        /// 转换成GBK码
        /// </summary>
        /// <param name="sourceValue">值</param>
        /// <returns></returns>
        byte[] ToGBKBytes(string sourceValue);
        /// <summary>
        /// Setting the flag to true selects OAEP padding instead of PKCS#1 v1.5, and both sides
        /// must agree on the padding.
        /// </summary>
        byte[] RSAEncrypt(byte[] original_data, RSAParameters rsa_parameters, bool is_do_oaep_padding);
        string EncodeUrl(string src);
        string ToHXBase64Encode(byte[] data);
        /// <summary>
        /// Builds a query string from key-value pairs, for example for signing or for a URL.
        /// </summary>
        string MakeQueryString(IDictionary<string, string> kvs);
        string AESDecrypt(string key, string encryptStr, string iv);
        string SHA256Encrypt(string input);
        string HmacSHA256(string message, string secret);
        T DeserializeObjectByString<T>(string json);

    }
}
