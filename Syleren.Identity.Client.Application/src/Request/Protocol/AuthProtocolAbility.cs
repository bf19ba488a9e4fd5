using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol
{
    /// <summary>
    /// 认证协议的编码、加密能力（GBK、RSA、Base64、AES、SHA256、HmacSHA256、Json）
    /// </summary>
    public class AuthProtocolAbility : IAuthProtocolAbility
    {
        static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        static AuthProtocolAbility()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public byte[] ToGBKBytes(string sourceValue)
        {
            return Encoding.GetEncoding("GBK").GetBytes(sourceValue ?? string.Empty);
        }

        public byte[] RSAEncrypt(byte[] original_data, RSAParameters rsa_parameters, bool is_do_oaep_padding)
        {
            using var rsa = RSA.Create();
            rsa.ImportParameters(rsa_parameters);
            return rsa.Encrypt(original_data, is_do_oaep_padding ? RSAEncryptionPadding.OaepSHA1 : RSAEncryptionPadding.Pkcs1);
        }

        public string EncodeUrl(string src)
        {
            return Uri.EscapeDataString(src ?? string.Empty);
        }

        public string ToHXBase64Encode(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// 值按原样拼接（需要编码的值在加密时已经编码）
        /// </summary>
        public string MakeQueryString(IDictionary<string, string> kvs)
        {
            return string.Join("&", kvs.Select(kv => kv.Key + "=" + kv.Value));
        }

        public string AESDecrypt(string key, string encryptStr, string iv)
        {
            using var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(key);
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(encryptStr), Encoding.UTF8.GetBytes(iv)));
        }

        public string SHA256Encrypt(string input)
        {
            return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(input ?? string.Empty)));
        }

        public string HmacSHA256(string message, string secret)
        {
            return Convert.ToHexStringLower(HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret ?? string.Empty), Encoding.UTF8.GetBytes(message ?? string.Empty)));
        }

        public T DeserializeObjectByString<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, _jsonOptions);
        }
    }
}
