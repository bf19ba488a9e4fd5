/*
 * Default interface methods that turn a password or text into the ciphertext sent to the auth
 * center, built on helpers inherited from IAuthProtocolBase. EncryptPasswordWidthSalt recovers a
 * salt from the salt response and HMACs the password with it. SecondEncryptPasswordWidthSalt then
 * XOR-masks that result and Base64-encodes it, and EncryptString performs the final RSA step.
 */
using Syleren.Identity.Client.Application.Contracts.Request.Response;
using Syleren.Identity.Client.Application.Contracts.Response;
using System.Security.Cryptography;
using System.Text;

namespace Syleren.Identity.Client.Application.Contracts.Request.Interface
{
    public interface IAuthProtocolAbility : IAuthProtocolBase
    {

        /// <summary>
        /// [[ 密码密文 ]] RSA加密密文
        /// </summary>
        string EncryptString(string value, RSAParameters rsa)
        {
            byte[] byte_arr = ToGBKBytes(value);
            // Order: GBK bytes, RSA, ToHXBase64Encode, then EncodeUrl on the Base64 text; the
            // protocol methods put this result straight into form or query parameters.
            byte[] enc_arr = RSAEncrypt(byte_arr, rsa, false);
            string b64 = ToHXBase64Encode(enc_arr);
            return EncodeUrl(b64);
        }

        /// <summary>
        /// [[ 密码密文 ]] SHA256+HmacSHA256加盐加密
        /// </summary>
        string EncryptPasswordWidthSalt(string password, string crnd, AuthSaltResponse saltRsp, AuthPublicKeyInfo public_key)
        {
            // SHA256加盐加密
            string shaStr = SHA256Encrypt(crnd + saltRsp.Result.Dsk);
            // Ssv must be valid Base64 or FromBase64String throws FormatException, and the SHA-256
            // text must be at least as long as the decoded text for the XOR.
            byte[] base64Byte = System.Convert.FromBase64String(saltRsp.Result.Ssv);
            string base64EncodeStr = Encoding.ASCII.GetString(base64Byte);
            // 异或
            string xorStr = Helpers.HandleXOR(base64EncodeStr, shaStr);

            string salt = string.Empty;
            // Each '$' segment containing '=' overwrites salt with the part after its first '=',
            // so the last one wins: 'a=1$b=2' yields '2'. A segment like 'k=' splits to one piece,
            // so [1] throws.
            var propertyArr = xorStr.Split(new char[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var property in propertyArr)
            {
                if (property.Contains('='))
                {
                    salt = property.Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries)[1];
                }
            }
            if (string.IsNullOrEmpty(salt))
            {
                throw new System.ArithmeticException("Salt Arithmetic error");
            }
            //HmacSHA256加盐加密
            string hmac = HmacSHA256(password, salt);
            // The HMAC output, not the raw password, is what the second stage masks with Dsv and
            // RSA-encrypts.
            return SecondEncryptPasswordWidthSalt(hmac, saltRsp.Result.Dsv, public_key);
        }

        /// <summary>
        /// [[ 密码密文 ]] 二级加密
        /// </summary>
        string SecondEncryptPasswordWidthSalt(string password, string dsv, AuthPublicKeyInfo public_key)
        {
            string sha256 = SHA256Encrypt(dsv);
            // sha256 must be at least as long as password or HandleXOR throws; the Base64 step
            // turns the masked bytes back into printable text for EncryptString.
            password = Helpers.HandleXOR(password, sha256);
            string base64 = System.Convert.ToBase64String(Encoding.ASCII.GetBytes(password));
            return this.EncryptString(base64, public_key.Parameters);
        }
    }
}
